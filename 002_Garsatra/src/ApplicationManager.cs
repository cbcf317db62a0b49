using System;
using System.Diagnostics;
using System.Windows.Threading;
using Garsatra.AppDataExchange;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.SystemTools;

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

        /// <summary>
        /// Start-up, run by the main window once its handle, hotkeys and scale factors are set.
        /// </summary>
        public void start()
        {
            // Notifications (J) start here, before anything can show a toast.

            StartTray();
            new GarsatraURLScheme(pathToExe).CheckAndCorrect();
            new PrivitixURLScheme(pathToExe).CheckAndCorrect();
            new FacebookLoginURLScheme(pathToExe).CheckAndCorrect();
            NewExplorerContextMenuManager.RefreshGarsatraItems(pathToExe);
            StartChecks();

            // Analytics (K) start here.

            // Push notifications (J) start here.

            // The drop zone (I) shows here when IsDropzoneShown.
        }

        public void shutdown()
        {
            CloseTray();
            var handler = NeedShutdown;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void ActionExit()
        {
            shutdown();
        }

        /// <summary>
        /// Starts the launcher again (it loads the newest library) and ends this copy.
        /// </summary>
        public void ActionRestart()
        {
            try
            {
                // The new copy must start on its own, not hand its start to this one.
                MainWindowManager.SaveMainWindwHandle(0);
                Process.Start(pathToExe);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("ApplicationManager.ActionRestart", ex);
            }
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

        // Written in ApplicationManager.Tray.cs, so that this class, which most of the library uses,
        // builds without the tray menu and the main window's commands.

        /// <summary>
        /// The tray icon and the start balloon.
        /// </summary>
        partial void StartTray();

        /// <summary>
        /// The first-run question, then the start-up registry and update checks.
        /// </summary>
        partial void StartChecks();

        partial void CloseTray();
    }
}
