using System;
using System.ComponentModel;
using System.Windows.Media;

namespace Garsatra.Editor.Parameters
{
	/// <summary>
	/// The style a shape is drawn with: stroke width, colour, line style and shadow. Each change is
	/// announced under the property's own name, which the controller and the commands use as the
	/// parameter name.
	/// </summary>
	public class ShapeParameters : ScaledParameters, INotifyPropertyChanged, ICloneable
	{
		private double width = 8;
		private Color shapeColor = Colors.Red;
		private LineStyle lineStyle = LineStyle.Solid;
		private bool hasShadow = true;

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Stroke width as chosen in the editor, in screen units.
		/// </summary>
		public double Width
		{
			get { return width; }
			set
			{
				if (width != value)
				{
					width = value;
					NotifyPropertyChanged("Width");
				}
			}
		}

		public Color ShapeColor
		{
			get { return shapeColor; }
			set
			{
				if (shapeColor != value)
				{
					shapeColor = value;
					NotifyPropertyChanged("ShapeColor");
				}
			}
		}

		public LineStyle ShapeLineStyle
		{
			get { return lineStyle; }
			set
			{
				if (lineStyle != value)
				{
					lineStyle = value;
					NotifyPropertyChanged("ShapeLineStyle");
				}
			}
		}

		public bool HasShadow
		{
			get { return hasShadow; }
			set
			{
				if (hasShadow != value)
				{
					hasShadow = value;
					NotifyPropertyChanged("HasShadow");
				}
			}
		}

		/// <summary>
		/// A frozen solid brush of the current colour.
		/// </summary>
		public Brush ShapeBrush
		{
			get
			{
				SolidColorBrush brush = new SolidColorBrush(shapeColor);
				brush.Freeze();
				return brush;
			}
		}

		/// <summary>
		/// Copies the values only; the copy has no subscribers.
		/// </summary>
		public object Clone()
		{
			ShapeParameters copy = new ShapeParameters();
			copy.width = width;
			copy.shapeColor = shapeColor;
			copy.lineStyle = lineStyle;
			copy.hasShadow = hasShadow;
			copy.scale = scale;
			return copy;
		}

		/// <summary>
		/// Announces every property, so bound views refresh after the whole set is replaced.
		/// </summary>
		public void NotifyAllChanged()
		{
			NotifyPropertyChanged("Width");
			NotifyPropertyChanged("ShapeColor");
			NotifyPropertyChanged("ShapeLineStyle");
			NotifyPropertyChanged("HasShadow");
		}
	}
}
