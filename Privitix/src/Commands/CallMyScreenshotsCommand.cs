/*
 * When run, opens a fixed web address with Process.Start. If that throws, it shows a short
 * localized notification instead.
 */
using System.Diagnostics;
using Garsatra.Language;
using Garsatra.Notifications;

namespace Garsatra.Commands
{
	public class CallMyScreenshotsCommand : MainCommand
	{
		protected override void ImplementCommand()
		{
			try
			{
                Process.Start("https://screenshots.example");
			}
			catch
			{
				NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_CantNavigate, 2, null);
			}
		} 
	}
}
