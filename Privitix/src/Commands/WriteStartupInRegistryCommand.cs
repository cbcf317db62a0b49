/*
 * Adds the application to Windows start-up, shows a notification if that fails, and records
 * launch-at-start-up in the settings.
 */
using Garsatra.AppSettings;
using Garsatra.SystemTools;
using Garsatra.Notifications;
using Garsatra.Language;

namespace Garsatra.Commands
{
    public class WriteStartupInRegistryCommand : MainCommand
    {
        protected override void ImplementCommand()
        {
            // WriteAppToStartup returns false on failure. The setting below is still turned on in
            // that case.
            if (!RunOnWindowsStartup.WriteAppToStartup())
            {
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailStartupAdd, NotificationActionType.NONE, null);
            }
            // The check at start-up keeps the entry only while this is set.
            SettingsManager.Instance.LaunchAtStartUp = true;
            RaiseCommandFinished();
        }
    }
}
