using System.Windows;

namespace Garsatra.Editor.Controller
{
	/// <summary>
	/// Класс с вспомогательными функциями редактора.
	/// </summary>
	public class Tools
	{
		/// <summary>
		/// The class is empty and has no members.
		/// </summary>
		public Tools()
		{
		}
	}
}
