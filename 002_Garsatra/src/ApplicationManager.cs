using System;
using System.Windows.Threading;
using Garsatra.Analytics;
using Garsatra.GoogleAnalytics;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Notifications;

namespace Garsatra
{
    /// <summary>
    /// The running program: what the launcher handed over, start-up and shutdown, and the actions
    /// that hotkeys and menus run.
    /// </summary>
    public class ApplicationManager
    {
        public static readonly ApplicationManager instance = new ApplicationManager();

        /// <summary>
        /// The hidden main window; only its dispatcher is used.
        /// </summary>
        public DispatcherObject Window;
        public string pathToExe = string.Empty;
        public bool useHttp10;
        public Version EXEVersion = new Version(0, 0);
        public int DLLVersion;
        /// <summary>
        /// While set (the settings window is taking a new chord), hotkeys run nothing.
        /// </summary>
        public bool BlockHotKeys;

        /// <summary>
        /// Raised by shutdown: the launcher ends the process.
        /// </summary>
        public event EventHandler NeedShutdown;

        public Version GARSATRA_VERSION
        {
            get { return EXEVersion; }
        }

        public void start()
        {
            // Notifications and usage statistics; keep these last.
            NotificationManager.Instance.Init();
            GoogleAnalyticsProvider.Start();
            MSAnalyticsManager.Instance.Start();
        }

        public void shutdown()
        {
            GoogleAnalyticsProvider.Stop();
            MSAnalyticsManager.Instance.Stop();
            var handler = NeedShutdown;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void ActionExit()
        {
            shutdown();
        }

        public void ActionRestart()
        {
            shutdown();
        }

        public void ActionLogout()
        {
        }

        public static void ActionCrop_Key()
        {
        }

        public static void ActionFullscreen_Key()
        {
        }

        public static void ActionCropNUpload_Key()
        {
        }

        public static void ActionFrozenCrop_Key()
        {
        }

        public void ActionShowGarsatraEditor_Key()
        {
        }

        public void ActionShowHideDropZone_Key()
        {
        }

        public void ActionFullscreenAfter10seconds_Key()
        {
        }

        /// <summary>
        /// After a language switch: every bound text and the tray menu read their phrases again.
        /// </summary>
        public static void RefreshSavedPhrases()
        {
            LanguageManager.Instance.Refresh();
        }

        public static void RefreshSettingsForMFG()
        {
        }

        public static void CreateMFGLink()
        {
        }
    }
}
