using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Garsatra.Analytics;
using Garsatra.AppDataExchange;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Dropzone;
using Garsatra.GoogleAnalytics;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Notifications;
using Garsatra.Notifications.Net;
using Garsatra.SystemTools;
using Garsatra.TrayIcon;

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
        public TrayIconManager trayIcon;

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
            // Notifications first, before anything can show a toast.
            NotificationManager.Instance.Init();

            StartTray();
            // A trial run of the crop overlays, so that the first region shot opens at once.
            Screenshot.Crop.CropManager.Instance.InitRun();
            new GarsatraURLScheme(pathToExe).CheckAndCorrect();
            new PrivitixURLScheme(pathToExe).CheckAndCorrect();
            new FacebookLoginURLScheme(pathToExe).CheckAndCorrect();
            NewExplorerContextMenuManager.RefreshGarsatraItems(pathToExe);
            StartChecks();

            GoogleAnalyticsProvider.Start();
            MSAnalyticsManager.Instance.Start();

            // Push notifications while signed in; the client follows signing in and out.
            NetNotificationsManager.Instance.Start();

            // The drop zone, last: it shows when IsDropzoneShown, and from then on follows it.
            DropzoneManager.Start();
        }

        public void shutdown()
        {
            CloseTray();
            NetNotificationsManager.Instance.Stop();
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
            // IsLoggedIn goes first: the push channel restarts on the token change and must find
            // the user logged out.
            AppSettings.SettingsManager.Instance.IsLoggedIn = false;
            AppSettings.SettingsManager.Instance.Token = string.Empty;
            AppSettings.SettingsManager.Instance.Save();
            AnalyticsCollector.Logout("ApplicationManager.ActionLogout");
        }

        /// <summary>
        /// A region shot, followed by the after-shot action of the settings.
        /// </summary>
        public static void ActionCrop_Key()
        {
            AnalyticsCollector.EventCroppedHotkeyActivated("ApplicationManager.ActionCrop_Key");
            new ProcessBitmapDecorator(new CropShotCommand(false)).Execute();
        }

        public static void ActionFullscreen_Key()
        {
            AnalyticsCollector.EventFullscreenHotkeyActivated("ApplicationManager.ActionFullscreen_Key");
            new ProcessBitmapDecorator(new FullShotCommand()).Execute();
        }

        /// <summary>
        /// A region shot that is uploaded at once.
        /// </summary>
        public static void ActionCropNUpload_Key()
        {
            new ImmediateUploadDecorator(new CropShotCommand(false)).Execute();
        }

        /// <summary>
        /// A region shot over the picture taken as it starts.
        /// </summary>
        public static void ActionFrozenCrop_Key()
        {
            new ProcessBitmapDecorator(new CropShotCommand(true)).Execute();
        }

        public void ActionShowGarsatraEditor_Key()
        {
            new LastScreenshotOpenCommand().Execute();
        }

        public void ActionShowHideDropZone_Key()
        {
            AppSettings.SettingsManager.Instance.IsDropzoneShown = !AppSettings.SettingsManager.Instance.IsDropzoneShown;
            AppSettings.SettingsManager.Instance.Save();
        }

        public void ActionFullscreenAfter10seconds_Key()
        {
            new ProcessBitmapDecorator(new FullShot10Command()).Execute();
        }

        /// <summary>
        /// After a language switch: every bound text and the tray menu read their phrases again.
        /// </summary>
        public static void RefreshSavedPhrases()
        {
            LanguageManager.Instance.Refresh();
        }

        /// <summary>
        /// Writes the game-shot folder and the MFG key and modifier, as the settings hold them now,
        /// to the side files that the game-capture program reads.
        /// </summary>
        public static void RefreshSettingsForMFG()
        {
            var settings = AppSettings.SettingsManager.Instance;
            AppSettings.SettingsManager.SavePathToGameShots(settings.PathForPrivitixGames);
            AppSettings.SettingsManager.SaveHotKeyValue(settings.MFGKey);
            AppSettings.SettingsManager.SaveHotKeyModifier(settings.MFGModifier);
        }

        /// <summary>
        /// Puts a shortcut to the newest game-capture program (msnapgames.exe, with its icon) on
        /// the desktop, through the Windows shell.
        /// </summary>
        public static void CreateMFGLink()
        {
            try
            {
                var search = new Games.MsnapgamesSearch();
                string exe = search.FindLatestPrivitixGames();
                if (exe == string.Empty)
                {
                    Logger.Instance.WriteMessageToLog("ApplicationManager.CreateMFGLink", "msnapgames.exe not found");
                    return;
                }
                string link = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                    LanguageManager.Instance.Text(Phrases.Games_WindowTitle) + ".lnk");
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                dynamic shortcut = shell.CreateShortcut(link);
                shortcut.TargetPath = exe;
                shortcut.WorkingDirectory = System.IO.Path.GetDirectoryName(exe);
                string ico = search.FindIco();
                if (ico != string.Empty)
                    shortcut.IconLocation = ico;
                shortcut.Save();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("ApplicationManager.CreateMFGLink", ex);
            }
        }

        /// <summary>
        /// The tray icon and the start balloon.
        /// </summary>
        private void StartTray()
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

        /// <summary>
        /// The first-run question, then the start-up registry and update checks.
        /// </summary>
        private void StartChecks()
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

        private void CloseTray()
        {
            if (trayIcon != null)
                trayIcon.Dispose();
        }
    }
}
