/*
 * Paints a localized hint as black text on a near-white box placed in one corner around a point.
 * The text is measured once at construction, and Width and Height expose that size so the overlay
 * can test which corners fit before calling Draw. IsShown is write-only and gates all painting.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Garsatra.Language;

namespace Garsatra.Screenshot.Crop
{
	public class DrawnHint
	{
		/// <summary>
		/// Gap between the point and the nearest edges of the box.
		/// </summary>
		public double HintOffset = 10;

		private string text = LanguageManager.Instance.Crop_MagnifierHint;
		private Brush backgroundBrush = new SolidColorBrush(Color.FromArgb(215, 0xFF, 0xFF, 0xFF));
		private Brush foregroundBrush = Brushes.Black;
		private FormattedText ftext;

		private bool isShown;

		public bool IsShown
		{
			set
			{
				isShown = value;
			}
		}

		public double Width
		{
			get
			{
				return ftext.Width;
			}
		}

		public double Height
		{
			get
			{
				return ftext.Height;
			}
		}

		public DrawnHint()
		{
			ftext = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Tahoma"), 9.5, foregroundBrush);
		}

		public void Draw(DrawingContext dc, Point pos, DrawnPositions position)
		{
			if (isShown)
			{
				// Each case moves the box HintOffset away from the point on both axes, toward the
				// requested corner. None matches no case and draws nothing.
				switch (position)
				{
					case DrawnPositions.NorthWest:
						Point org1 = new Point(pos.X - HintOffset - ftext.Width, pos.Y - HintOffset - ftext.Height);
						dc.DrawRectangle(backgroundBrush, null, new Rect(org1, new Size(ftext.Width, ftext.Height)));
						dc.DrawText(ftext, org1);
						break;
					case DrawnPositions.NorthEast:
						Point org2 = new Point(pos.X + HintOffset, pos.Y - HintOffset - ftext.Height);
						dc.DrawRectangle(backgroundBrush, null, new Rect(org2, new Size(ftext.Width, ftext.Height)));
						dc.DrawText(ftext, org2);
						break;
					case DrawnPositions.SouthEast:
						Point org3 = new Point(pos.X + HintOffset, pos.Y + HintOffset);
						dc.DrawRectangle(backgroundBrush, null, new Rect(org3, new Size(ftext.Width, ftext.Height)));
						dc.DrawText(ftext, org3);
						break;
					case DrawnPositions.SouthWest:
						Point org4 = new Point(pos.X - HintOffset - ftext.Width, pos.Y + HintOffset);
						dc.DrawRectangle(backgroundBrush, null, new Rect(org4, new Size(ftext.Width, ftext.Height)));
						dc.DrawText(ftext, org4);
						break;
				}
			}
		}
	}
}
