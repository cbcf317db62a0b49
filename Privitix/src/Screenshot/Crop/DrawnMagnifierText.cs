/*
 * Draws one line of light text over a dark translucent strip in one of two modes: a left text and
 * a right text together, or a single centred text. Setting one mode clears the other, so DrawText
 * paints whichever strings are non-null.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Garsatra.Screenshot.Crop
{
	public class DrawnMagnifierText
	{
		public const double textHeight = 14.0;
		/// <summary>
		/// Padding from the strip's edges.
		/// </summary>
		public const double textOffset = 1;

		private string leftText;
		private string rightText;
		private string centerText;
		
		private Brush backgroundBrush = new SolidColorBrush(Color.FromArgb(118, 0x00, 0x00, 0x00));
		private Brush foregroundBrush = Brushes.GhostWhite;

		public void SetLeftRight(string left, string right)
		{
			leftText = left;
			rightText = right;
			centerText = null;
		}

		public void SetCenter(string center)
		{
			centerText = center;
			rightText = leftText = null;
		}

		public void DrawText(DrawingContext dc, Rect textRect)
		{
			dc.DrawRectangle(backgroundBrush, null, textRect);
			if (rightText != null)
			{
				// With right alignment and no width limit, FormattedText ends at the origin's x,
				// so the origin is the strip's right edge minus padding.
				Point rightOrigin = new Point(textRect.Right - DrawnMagnifierText.textOffset, textRect.Top + DrawnMagnifierText.textOffset);
				FormattedText ftextRight = PrepareText(rightText);
				ftextRight.TextAlignment = TextAlignment.Right;
				dc.DrawText(ftextRight, rightOrigin);
			}
			if (leftText != null)
			{
				Point leftOrigin = new Point(textRect.Left + DrawnMagnifierText.textOffset, textRect.Top + DrawnMagnifierText.textOffset);
				FormattedText ftextLeft = PrepareText(leftText);
				ftextLeft.TextAlignment = TextAlignment.Left;
				dc.DrawText(ftextLeft, leftOrigin);
			}
			if (centerText != null)
			{
				// With centre alignment, the origin x marks the middle of the text.
				Point centerOrigin = new Point((textRect.Left + textRect.Right) / 2, textRect.Top + DrawnMagnifierText.textOffset);
				FormattedText ftextCenter = PrepareText(centerText);
				ftextCenter.TextAlignment = TextAlignment.Center;
				dc.DrawText(ftextCenter, centerOrigin);
			}

		}

		private FormattedText PrepareText(string text)
		{
			FormattedText ftext = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Tahoma"), 9.5, foregroundBrush);
			return ftext;
		}
	}
}
