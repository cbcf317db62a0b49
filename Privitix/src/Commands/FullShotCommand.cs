/*
 * Takes a full screenshot on the calling thread, logs its size to analytics, names it from the
 * foreground and center window titles, and passes the image, title and a new AreaAdvising to
 * finish handlers.
 */
using System;
using System.Windows;
using Garsatra.Screenshot;
using System.Windows.Media.Imaging;
using Garsatra.Analytics;
using Garsatra.AppSettings;
using Garsatra.Files;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.Language;
using Garsatra.SystemTools;
using Garsatra.Native;

namespace Garsatra.Commands
{
	/// <summary>
	/// Immediate full screenshot. Failures are shown and logged, and no finish event is raised.
	/// </summary>
	public class FullShotCommand : ShotCommand
	{
		protected override void ImplementCommand()
		{
			try
			{
				BitmapSource img = ScreenshotMaker.MakeMultipleShot(0, true);
				AnalyticsCollector.FullscreenShot("FullShotCommand.ImplementCommand", img.PixelWidth, img.PixelHeight);
				var title = NameFormatter.FormatFileName(NativeHelper.GetForegroundWindowTitle(), NativeHelper.GetCenterWindowTitle());
				var advice = new AreaAdvising();
				// Handlers run inside the try, so an exception they throw is reported as a failed
				// screenshot.
				RaiseCommandFinished(new ScreenshotFinishedEventArgs(img, title, advice));
			}
			catch (Exception ex)
			{
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailScreenshot, 5);
				Logger.Instance.WriteExceptionToLog("FullShotCommand.ImplementCommand", ex);
			}
		}
	}
}
