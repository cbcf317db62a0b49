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
        }

        public static void ActionCrop_Key()
        {
            TakeCrop(false);
        }

        public static void ActionFullscreen_Key()
        {
            TakeFullShot();
        }

        public static void ActionCropNUpload_Key()
        {
            TakeCropAndUpload();
        }

        public static void ActionFrozenCrop_Key()
        {
            TakeCrop(true);
        }

        public void ActionShowGarsatraEditor_Key()
        {
            OpenLastScreenshot();
        }

        public void ActionShowHideDropZone_Key()
        {
        }

        public void ActionFullscreenAfter10seconds_Key()
        {
            TakeFullShotAfter10Seconds();
        }

        // Written in ApplicationManager.Screenshots.cs, which builds once the commands that it runs
        // and the editor do.

        static partial void TakeCrop(bool frozen);

        static partial void TakeCropAndUpload();

        static partial void TakeFullShot();

        static partial void TakeFullShotAfter10Seconds();

        static partial void OpenLastScreenshot();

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
