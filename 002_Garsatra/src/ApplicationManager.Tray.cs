using System;
using System.Windows;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.TrayIcon;

namespace Garsatra
{
    public partial class ApplicationManager
    {
        public TrayIconManager trayIcon;

        partial void StartTray()
        {
            try
            {
                trayIcon = new TrayIconManager();
                SettingsManager settings = SettingsManager.Instance;
                if (settings.ShowTipAtStart)
                {
                    string tip = LanguageManager.Instance.Text(Phrases.Main_StartupBalloonMain);
                    if (settings.CropIsKeyEnabled)
                        tip += string.Format(LanguageManager.Instance.Text(Phrases.Main_StartupBalloonCrop), settings.CropHotKeyName);
                    if (settings.FullscreenIsKeyEnabled)
                        tip += string.Format(LanguageManager.Instance.Text(Phrases.Main_StartupBalloonFull), settings.FullscreenHotKeyName);
                    trayIcon.ShowBalloon(tip, "Garsatra", null, 5000);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("ApplicationManager.StartTray", ex);
            }
        }

        partial void StartChecks()
        {
            try
            {
                SettingsManager settings = SettingsManager.Instance;
                if (settings.NumberOfStarts == 0)
                {
                    settings.LaunchAtStartUp = MessageBox.Show(LanguageManager.Instance.Text(Phrases.Main_AskRunAtStartup), "Garsatra",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                }
                settings.NumberOfStarts++;
                settings.Save();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("ApplicationManager.StartChecks", ex);
            }
            // Writes or removes the Run entry as LaunchAtStartUp says.
            new CheckStartupInRegistryCommand().Execute();
            new UpdateAtStartCommand().Execute();
        }

        partial void CloseTray()
        {
            if (trayIcon != null)
                trayIcon.Dispose();
        }
    }
}
