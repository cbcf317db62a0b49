/*
 * Draws the magnifier: a translucent rounded box with a 3-unit margin around the bitmap from
 * MagnifierImage, with an optional text strip laid over the bottom of the image. Draw places the
 * box in the requested corner around the cursor and reports whether and where it drew, so the
 * overlay can keep other labels clear of it. Text content is passed on to a DrawnMagnifierText,
 * while ShowText and HideText only switch whether it is painted.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Garsatra.Logs;

namespace Garsatra.Screenshot.Crop
{
	public class DrawnMagnifier
	{
		public const int ImageMargin = 3;
		/// <summary>
		/// Distance between the cursor and the magnifier box; the overlay adds it to the size when
		/// testing fits.
		/// </summary>
		public const int OffsetFromCross = 10;
		const double CornerRadius = 3;
		private DrawnMagnifierText text = new DrawnMagnifierText();
		private Brush mainBrush = new SolidColorBrush(Color.FromArgb(118, 0x00, 0x00, 0x00));
		private bool isTextShown;
		
		private bool isShown;

		public bool IsShown
		{
			get
			{
				return isShown;
			}

			set
			{
				isShown = value;
			}
		}

		/// <summary>
		/// Example: a 120 by 120 image gives a 126 by 126 box. Read from the image on each call, so
		/// it follows the current bitmap.
		/// </summary>
		public int Width
		{
			get
			{
				return MagnifierImage.Instance.Width + 2 * ImageMargin;
			}
		}

		public int Height
		{
			get
			{
				return MagnifierImage.Instance.Height + 2 * ImageMargin;
			}
		}

		/// <summary>
		/// Returns isDrawn false and an empty rect when hidden or for None. Any exception is logged
		/// and swallowed, and isDrawn then stays false, though magnifierRect may already hold the
		/// box.
		/// </summary>
		public void Draw(DrawingContext dc, Point point, DrawnPositions position, out bool isDrawn, out Rect magnifierRect)
		{
			isDrawn = false;
			magnifierRect = Rect.Empty;
			try
			{
				if (isShown && position != DrawnPositions.None)
				{
					Point origin = GetOrigin(point, position);
					Point imageOrigin = new Point(origin.X + ImageMargin, origin.Y + ImageMargin);
					magnifierRect = new Rect(origin, new Size(Width, Height));
					dc.DrawRoundedRectangle(mainBrush, null, magnifierRect, CornerRadius, CornerRadius);
					BitmapSource image = MagnifierImage.Instance.Bitmap;
					dc.DrawImage(image, new Rect(imageOrigin, new Size(image.Width, image.Height)));
					if (isTextShown)
					{
						// The strip is textHeight tall and ends at the image's bottom edge,
						// covering its lowest rows.
						Point textOrigin = new Point(origin.X + ImageMargin, origin.Y + ImageMargin + image.Height - DrawnMagnifierText.textHeight);
						Point textFinish = new Point(origin.X + ImageMargin + image.Width, origin.Y + ImageMargin + image.Height);
						text.DrawText(dc, new Rect(textOrigin, textFinish));
					}
					isDrawn = true;
				}
			}
			catch (Exception ex)
			{
				Logger.Instance.WriteExceptionToLog("DrawnMagnifier.Draw", ex);
			}
		}

		/// <summary>
		/// Moves the box OffsetFromCross away from the point toward the requested corner. None
		/// leaves (0, 0), but Draw never calls this for None.
		/// </summary>
		private Point GetOrigin(Point pos, DrawnPositions position)
		{
			Point origin = new Point(0, 0);
			switch (position)
			{
				case DrawnPositions.NorthWest:
					origin.X = pos.X - OffsetFromCross - Width;
					origin.Y = pos.Y - OffsetFromCross - Height;
					break;
				case DrawnPositions.NorthEast:
					origin.X = pos.X + OffsetFromCross;
					origin.Y = pos.Y - OffsetFromCross - Height;
					break;
				case DrawnPositions.SouthWest:
					origin.X = pos.X - OffsetFromCross - Width;
					origin.Y = pos.Y + OffsetFromCross;
					break;
				case DrawnPositions.SouthEast:
					origin.X = pos.X + OffsetFromCross;
					origin.Y = pos.Y + OffsetFromCross;
					break;
			}
			return origin;
		}

		/// <summary>
		/// The two-string form sets left and right text and the one-string form sets centred text;
		/// each clears the other mode.
		/// </summary>
		public void SetText(string coord, string color)
		{
			text.SetLeftRight(coord, color);
		}
		
		public void SetText(string size)
		{
			text.SetCenter(size);
		}

		public void ShowText()
		{
			isTextShown = true;
		}

		public void HideText()
		{
			isTextShown = false;
		}
	}
}
