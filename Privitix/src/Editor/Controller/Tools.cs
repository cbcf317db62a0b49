using System.Windows;
using System.Windows.Media;

namespace Garsatra.Editor.Controller
{
	/// <summary>
	/// Класс с вспомогательными функциями редактора.
	/// </summary>
	public class Tools
	{
		/// <summary>
		/// Holds no state; the helpers are static.
		/// </summary>
		public Tools()
		{
		}

		/// <summary>
		/// Translucent black that shape shadows are painted with.
		/// </summary>
		public static Brush ShapeShadowBrush()
		{
			SolidColorBrush brush = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
			brush.Freeze();
			return brush;
		}

		/// <summary>
		/// The halo colour around a selected shape: the shape's colour, half transparent.
		/// </summary>
		public static Color GetGlowColor(Color color)
		{
			return Color.FromArgb(128, color.R, color.G, color.B);
		}
	}
}
