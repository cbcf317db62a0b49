using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Garsatra.Analytics;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Measure;
using Garsatra.Native;
using Garsatra.Notifications;
using Garsatra.Screenshot;
using Garsatra.Screenshot.Crop;

namespace Garsatra.Commands
{
	/// <summary>
	/// Region shot: an area or a window is chosen on the crop overlays, and its picture finishes
	/// the command. A frozen crop shows and cuts the picture of the screens taken as it starts; a
	/// live one takes the area from the screen once the overlays are gone, as does a held
	/// selection, with the cursor. A cancelled crop finishes nothing.
	/// </summary>
	public class CropShotCommand : ShotCommand
	{
		/// <summary>
		/// Time for the overlays to leave the screen before the area is taken.
		/// </summary>
		private static readonly TimeSpan OverlaysGoneDelay = TimeSpan.FromMilliseconds(100);

		private readonly bool frozen;
		private string foregroundTitle;
		private string centerTitle;
		private List<WindowsRectInfo> windows;

		public CropShotCommand(bool isFrozen)
		{
			frozen = isFrozen;
		}

		protected override void ImplementCommand()
		{
			MainCommand.ExecuteInMainThread(StartCrop);
		}

		private void StartCrop()
		{
			try
			{
				// Read before the overlays come up and take the foreground.
				foregroundTitle = NativeHelper.GetForegroundWindowTitle();
				centerTitle = NativeHelper.GetCenterWindowTitle();
				NativeHelper.GetWindowsRects(ref windows);

				AnalyticsCollector.StartCroppedScreenshot("CropShotCommand.StartCrop", !frozen);
				MagnifierImage.Instance.Frozen = frozen;
				CropManager.Instance.Start(Handle_CropResult);
			}
			catch (Exception ex)
			{
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailScreenshot, 5);
				Logger.Instance.WriteExceptionToLog("CropShotCommand.StartCrop", ex);
				// A selection that failed to open leaves the crop ready for the next one.
				CropManager.Instance.CancelSelecting();
			}
		}

		private void Handle_CropResult(CropResult result)
		{
			System.Drawing.Rectangle area = System.Drawing.Rectangle.Empty;
			string title = foregroundTitle;
			WindowsRectInfo window;

			if (result.type == CropResultType.Area || result.type == CropResultType.AreaWithCursor)
			{
				area = result.ToPixelArea();
			}
			else if (result.type == CropResultType.Point && FindWindow(result.position, out window))
			{
				area = new System.Drawing.Rectangle((int)window.wndRect.X, (int)window.wndRect.Y, (int)window.wndRect.Width, (int)window.wndRect.Height);
				title = NativeHelper.GetWindowTitle(window.wndHandle);
			}
			// A window may reach beyond the screens.
			area.Intersect(System.Windows.Forms.SystemInformation.VirtualScreen);

			if (area.IsEmpty)
			{
				AnalyticsCollector.CroppedShotCancelled("CropShotCommand.Handle_CropResult", !frozen);
				return;
			}

			DispatcherTimer timer = new DispatcherTimer();
			timer.Interval = OverlaysGoneDelay;
			timer.Tick += delegate
			{
				timer.Stop();
				Finish(result.type, area, title);
			};
			timer.Start();
		}

		private void Finish(CropResultType type, System.Drawing.Rectangle area, string title)
		{
			try
			{
				BitmapSource picture;
				if (frozen && type != CropResultType.AreaWithCursor)
				{
					picture = new CroppedBitmap(MagnifierImage.Instance.BackScreenshot,
						new Int32Rect(area.X - (int)ScreenMeasures.Xmin, area.Y - (int)ScreenMeasures.Ymin, area.Width, area.Height));
					picture.Freeze();
				}
				else
					picture = ScreenshotMaker.MakeAreaShot(area, type == CropResultType.AreaWithCursor);

				if (type == CropResultType.Point)
					AnalyticsCollector.CroppedShotOfWindowSucceded("CropShotCommand.Finish", !frozen, area.Width, area.Height);
				else
					AnalyticsCollector.CroppedShotOfAreaSucceded("CropShotCommand.Finish", !frozen, area.Width, area.Height);

				RaiseCommandFinished(new ScreenshotFinishedEventArgs(picture, NameFormatter.FormatFileName(title, centerTitle), new AreaAdvising()));
			}
			catch (Exception ex)
			{
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailScreenshot, 5);
				Logger.Instance.WriteExceptionToLog("CropShotCommand.Finish", ex);
			}
		}

		/// <summary>
		/// The topmost window at the point, edges included, as the selection outlined it.
		/// </summary>
		private bool FindWindow(Point point, out WindowsRectInfo found)
		{
			foreach (WindowsRectInfo info in windows)
			{
				if (point.X >= info.wndRect.Left && point.X <= info.wndRect.Right && point.Y >= info.wndRect.Top && point.Y <= info.wndRect.Bottom)
				{
					found = info;
					return true;
				}
			}
			found = new WindowsRectInfo();
			return false;
		}
	}
}
