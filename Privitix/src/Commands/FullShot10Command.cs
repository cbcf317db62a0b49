/*
 * Takes a full-screen screenshot after a 10-second countdown shown in a Timer10sec window. The
 * active flag, the lock and the reset event are static, so every instance shares them. A second
 * invocation during a countdown restarts the running countdown instead of starting another. Only
 * the first instance later raises CommandFinished with the picture. Timer work runs on the UI
 * thread, where the DispatcherTimer ticks.
 */
using System;
using Garsatra.Screenshot;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Notifications;
using System.Windows.Threading;
using Garsatra.Native;

namespace Garsatra.Commands
{
	public class FullShot10Command : ShotCommand
	{
		private DispatcherTimer timer;
		private Timer10sec timerWindow;
		private static object marker = new object();
		private static bool isActive = false;
		private static event EventHandler reset;
		protected override void ImplementCommand()
		{
			try
			{
				MainCommand.ExecuteInMainThread(StartAction);
			}
			catch (Exception ex)
			{
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailScreenshot, 5);
				Logger.Instance.WriteExceptionToLog("FullShotCommand.ImplementCommand", ex);
			}
		}

		private void StartAction()
		{
			try
			{
				lock (marker)
				{
					if (isActive == true)
					{
						if (reset != null)
						{
							// Runs the active instance's ResetAction, which restarts its 10-second
							// wait and its countdown window.
							reset(this, EventArgs.Empty);
						}
					}
					else
					{
						timer = new DispatcherTimer();
						timer.Interval = new TimeSpan(0, 0, 10);
						timer.Tick += Handle_Timer;
						timer.Start();

						timerWindow = new Timer10sec();
						timerWindow.Show();
						timerWindow.Start();

						// Subscribed so later invocations can reach this instance through the
						// static event.
						reset += ResetAction;
						isActive = true;
					}

				}
			}
			catch (Exception ex)
			{
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailScreenshot, 5);
				Logger.Instance.WriteExceptionToLog("FullShotCommand.ImplementCommand", ex);
			}
		}

		private void ResetAction(object sender, EventArgs ea)
		{
			lock (marker)
			{
				if (isActive == true)
				{
					timer.Stop();
					timer.Start();
					timerWindow.Start();
				}
			}
		}

		private void Handle_Timer(object sender, EventArgs e)
		{
			lock (marker)
			{
				// Clearing the flag and the handler lets the next invocation start a fresh
				// countdown.
				isActive = false;
				reset -= ResetAction;
				timer.Stop();
			}

			MainCommand.ExecuteInMainThread(Screenshot);
		}



		private void Screenshot()
		{

			try
			{
				// The countdown window is closed before capture; errors while closing are
				// swallowed so the shot still happens.
				timerWindow.Hide();
				timerWindow.Close();
			}
			catch
			{ }

			System.Windows.Media.Imaging.BitmapSource img = ScreenshotMaker.MakeMultipleShot(0, true);
			Analytics.AnalyticsCollector.FullscreenShot("FullShot10Command.Screenshot", img.PixelWidth, img.PixelHeight);
			// The title is built from the foreground and centre window titles.
			var title = NameFormatter.FormatFileName(NativeHelper.GetForegroundWindowTitle(), NativeHelper.GetCenterWindowTitle());
			var advice = new AreaAdvising();
			RaiseCommandFinished(new ScreenshotFinishedEventArgs(img, title, advice));
		}
	}
}
