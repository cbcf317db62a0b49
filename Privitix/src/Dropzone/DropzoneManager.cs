using System.ComponentModel;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Language;
using Garsatra.Notifications;

namespace Garsatra.Dropzone
{
    /// <summary>
    /// Shows the drop zone while SettingsManager.IsDropzoneShown is set, and hands what is dropped
    /// on it to FilesDroppedCommand.
    /// </summary>
    public static class DropzoneManager
    {
        private static DropzoneWindow window;

        /// <summary>
        /// Start-up, on the main thread: shows the zone if it is to be shown, and follows the
        /// setting from then on.
        /// </summary>
        public static void Start()
        {
            SettingsManager.Instance.PropertyChanged += Settings_PropertyChanged;
            Refresh();
        }

        private static void Settings_PropertyChanged(object sender, PropertyChangedEventArgs ea)
        {
            if (ea.PropertyName == "IsDropzoneShown")
                MainCommand.ExecuteInMainThread(Refresh);
        }

        /// <summary>
        /// Hiding tells how to show the zone again, when its hotkey is set.
        /// </summary>
        private static void Refresh()
        {
            if (SettingsManager.Instance.IsDropzoneShown)
            {
                if (window == null)
                {
                    window = new DropzoneWindow();
                    window.FilesDropped += Window_FilesDropped;
                }
                window.Show();
            }
            else if (window != null && window.IsVisible)
            {
                window.Hide();
                if (SettingsManager.Instance.DropzoneIsKeyEnabled)
                    NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.Text(Phrases.Dropzone_HideTooltip) + SettingsManager.Instance.DropzoneHotKeyName, 5);
            }
        }

        private static void Window_FilesDropped(object sender, DroppedFilesEventArgs ea)
        {
            new FilesDroppedCommand(ea.FilePaths, ea.ScreenBasePoint).Execute();
        }
    }
}
