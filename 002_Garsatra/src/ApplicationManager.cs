using System;
using System.Windows.Threading;
using Garsatra.Language;
using Garsatra.Logs;

namespace Garsatra
{
    /// <summary>
    /// The running program: what the launcher handed over, start-up and shutdown, and the actions
    /// that hotkeys and menus run.
    /// </summary>
    public partial class ApplicationManager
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

            // The drop zone (I), last.
            StartDropzone();
        }

        public void shutdown()
        {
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
            // IsLoggedIn goes first: the push channel restarts on the token change and must find
            // the user logged out.
            AppSettings.SettingsManager.Instance.IsLoggedIn = false;
            AppSettings.SettingsManager.Instance.Token = string.Empty;
            AppSettings.SettingsManager.Instance.Save();
            ReportLogout();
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
            AppSettings.SettingsManager.Instance.IsDropzoneShown = !AppSettings.SettingsManager.Instance.IsDropzoneShown;
            AppSettings.SettingsManager.Instance.Save();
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

        // The drop zone and the sign-out report (I), written in ApplicationManager.Account.cs so
        // that this class builds without them.
        partial void StartDropzone();
        partial void ReportLogout();
    }
}
