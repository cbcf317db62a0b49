using System;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Garsatra.Screenshot;

namespace Garsatra.Native
{
	/// <summary>
	/// Takes pictures of the screen; areas are given in screen pixels.
	/// </summary>
	public static class ScreenshotMaker
	{
		/// <summary>
		/// After waiting delayMilliseconds, captures every screen as one picture (allScreens), or
		/// only the screen under the cursor.
		/// </summary>
		public static BitmapSource MakeMultipleShot(int delayMilliseconds, bool allScreens)
		{
			if (delayMilliseconds > 0)
				Thread.Sleep(delayMilliseconds);
			return MakeAreaShot(allScreens ? SystemInformation.VirtualScreen : Screen.FromPoint(Cursor.Position).Bounds, false);
		}

		/// <summary>
		/// Captures one area of the screen as it is now, with the mouse cursor drawn in when asked.
		/// </summary>
		public static BitmapSource MakeAreaShot(Rectangle area, bool withCursor)
		{
			using (Bitmap bitmap = new Bitmap(area.Width, area.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					// CopyFromScreen takes a single CopyPixelOperation; a combination is refused.
					graphics.CopyFromScreen(area.Left, area.Top, 0, 0, area.Size, CopyPixelOperation.SourceCopy);
					if (withCursor)
						NativeHelper.DrawCursor(graphics, area.Left, area.Top);
				}
				IntPtr hBitmap = bitmap.GetHbitmap();
				try
				{
					BitmapSource picture = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
					picture.Freeze();
					return picture;
				}
				finally
				{
					NativeHelper.DeleteObject(hBitmap);
				}
			}
		}
	}
}
