using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Measure;
using Garsatra.Notifications;
using Garsatra.Screenshot;
using Garsatra.Screenshot.Crop;

namespace Garsatra.Native.Crop
{
	/// <summary>
	/// The crop overlay choices: hint, magnifier and outlined windows.
	/// </summary>
	public class CropProperties
	{
		public bool isHintVisible;
		public bool isMagnifierVisible;
		public bool doHighlightWindows;
	}

	/// <summary>
	/// A picture that cannot be taken counts as cancelled, after a notice.
	/// </summary>
	public enum CropResultType { SUCCEEDED, CANCELLED_BY_USER }

	/// <summary>
	/// The picture of one crop, when it succeeded.
	/// </summary>
	public class CropResult
	{
		public CropResultType result = CropResultType.CANCELLED_BY_USER;
		public BitmapSource bitmap;
	}

	public delegate void CropResultReceiver(CropResult cropResult);

	/// <summary>
	/// A screenshot taken for the editor through the region crop of the screenshots
	/// (Screenshot.Crop), whose overlays take the hint, magnifier and outline choices and the hint
	/// text from the settings, as the properties hold them.
	/// </summary>
	public static class CropManager
	{
		/// <summary>
		/// Time for the overlays to leave the screen before the area is taken.
		/// </summary>
		private static readonly TimeSpan OverlaysGoneDelay = TimeSpan.FromMilliseconds(100);

		/// <summary>
		/// Starts the crop; the receiver gets the area dragged, or the window clicked, taken from
		/// the screen once the overlays are gone (from the picture frozen at the start when
		/// isFrozen), or CANCELLED_BY_USER.
		/// </summary>
		public static void StartCrop(CropResultReceiver receiver, CropProperties properties, string hint, bool isFrozen)
		{
			List<WindowsRectInfo> windows = null;
			NativeHelper.GetWindowsRects(ref windows);
			MagnifierImage.Instance.Frozen = isFrozen;
			try
			{
				Screenshot.Crop.CropManager.Instance.Start(Receive(receiver, windows, isFrozen));
			}
			catch
			{
				// A selection that failed to open leaves the crop ready for the next one, and its
				// receiver gets CANCELLED_BY_USER.
				Screenshot.Crop.CropManager.Instance.CancelSelecting();
				throw;
			}
		}

		/// <summary>
		/// The answer of the screenshots' crop, turned into the picture for the receiver.
		/// </summary>
		private static CropResultCallback Receive(CropResultReceiver receiver, List<WindowsRectInfo> windows, bool isFrozen)
		{
			return delegate(Screenshot.Crop.CropResult crop)
			{
				Rectangle area = Rectangle.Empty;
				if (crop.type == Screenshot.Crop.CropResultType.Area || crop.type == Screenshot.Crop.CropResultType.AreaWithCursor)
					area = crop.ToPixelArea();
				else if (crop.type == Screenshot.Crop.CropResultType.Point)
				{
					// The topmost window under the click, as the selection outlined it.
					foreach (WindowsRectInfo window in windows)
					{
						if (window.wndRect.Contains(crop.position))
						{
							area = new Rectangle((int)window.wndRect.X, (int)window.wndRect.Y, (int)window.wndRect.Width, (int)window.wndRect.Height);
							break;
						}
					}
				}
				area.Intersect(SystemInformation.VirtualScreen);

				if (area.IsEmpty)
				{
					receiver(new CropResult());
					return;
				}
				DispatcherTimer timer = new DispatcherTimer();
				timer.Interval = OverlaysGoneDelay;
				timer.Tick += delegate
				{
					timer.Stop();
					receiver(Take(area, isFrozen, crop.type == Screenshot.Crop.CropResultType.AreaWithCursor));
				};
				timer.Start();
			};
		}

		private static CropResult Take(Rectangle area, bool isFrozen, bool withCursor)
		{
			CropResult result = new CropResult();
			try
			{
				if (isFrozen && !withCursor)
				{
					result.bitmap = new CroppedBitmap(MagnifierImage.Instance.BackScreenshot,
						new Int32Rect(area.X - (int)ScreenMeasures.Xmin, area.Y - (int)ScreenMeasures.Ymin, area.Width, area.Height));
					result.bitmap.Freeze();
				}
				else
					result.bitmap = ScreenshotMaker.MakeAreaShot(area, withCursor);
				result.result = CropResultType.SUCCEEDED;
			}
			catch (Exception ex)
			{
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailScreenshot, 5);
				Logger.Instance.WriteExceptionToLog("Native.Crop.CropManager.Take", ex);
			}
			return result;
		}
	}
}
