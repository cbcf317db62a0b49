/*
 * Removes the application from Windows startup and shows a notice if removal fails; the
 * LaunchAtStartUp setting is cleared and the command reports finished either way.
 */
using Garsatra.AppSettings;
using Garsatra.Language;
using Garsatra.Notifications;
using Garsatra.SystemTools;

namespace Garsatra.Commands
    {
        public class RemoveStartupInRegistryCommand : MainCommand {
            protected override void ImplementCommand()
            {
                    if (!RunOnWindowsStartup.RemoveAppFromStartup())
                    {
                        NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Notify_FailStartupRemove);
                    }
                    SettingsManager.Instance.LaunchAtStartUp = false;

                RaiseCommandFinished();
            }
        }
    }
