/*
 * Static entry point for opening the application's secondary windows from any thread. Each public
 * Show method marshals a private TryShow method onto the main window's dispatcher, where a
 * WindowHandler bound to one window type shows the window. Feedback and account requests reuse the
 * settings handler and pass a callback that calls a method on the settings window. Nothing is
 * shown until ApplicationMainWindow has been set, because without a main window there is no
 * dispatcher to run on.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Interop;
using Garsatra.About;
using Garsatra.AppSettings;
using Garsatra.Commands;
using Garsatra.Editor;
using Garsatra.Files;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Measure;
using Garsatra.Native;
using Garsatra.Notifications;
using Garsatra.Server;
using Garsatra.Webcam;
using Garsatra.Login;


namespace Garsatra
{
    public class WindowsManager
    {        
        /// <summary>
        /// Provides the dispatcher for every Show call; it is set through ApplicationMainWindow.
        /// </summary>
        private static MainWindow mainWindow = null;
        /// <summary>
        /// One handler per window type, created when the class is first used.
        /// </summary>
        private static WindowHandler settingsHandler = new WindowHandler(typeof(SettingsWindow));
        private static WindowHandler loginHandler = new WindowHandler(typeof(MLoginWindow));
        private static WindowHandler aboutHandler = new WindowHandler(typeof(Garsatra.About.About));
        private static WindowHandler installedAppsHandler = new WindowHandler(typeof(AddingExternalEditor));
        private static WindowHandler proxyHandler = new WindowHandler(typeof(ProxyParameters));

        public static MainWindow ApplicationMainWindow
        {
            set { mainWindow = value; }
        }

        private delegate void MainThreadAction();
        /// <summary>
        /// Blocks the caller until the action has run on the main thread. Exceptions from the
        /// action are logged under the [Action] tag, and failures of the dispatch itself under the
        /// plain tag; neither reaches the caller. With no main window set, the call does nothing.
        /// </summary>
        private static void ExecuteInMainThread(MainThreadAction action)
        {
            if (mainWindow != null)
            {
                try
                {
                    mainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<object>((obj) =>
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception ex) { Logger.Instance.WriteExceptionToLog("WindowsManager.ExecuteInMainThread[Action]", ex); }
                    }), null);
                }
                catch (Exception ex) { Logger.Instance.WriteExceptionToLog("WindowsManager.ExecuteInMainThread", ex); }
            }
        }
        public static void ShowSettingsWindow()
        {
            ExecuteInMainThread(TryShowSettingsWindow);
        }
        public static void ShowFeedbackWindow()
        {
            ExecuteInMainThread(TryShowFeedbackWindow);
        }
        public static void ShowAccountWindow()
        {
            ExecuteInMainThread(TryShowAccountWindow);
        }
        private static void TryShowSettingsWindow()
        {
            settingsHandler.ShowWindow(null);
        }
        private static void TryShowFeedbackWindow()
        {
            // Uses the settings handler, so feedback opens in the settings window; the callback
            // receives that window and calls SetFeedbackFromOutside on it.
            settingsHandler.ShowWindow(delegate(Window window)
                                        {
                                            (window as SettingsWindow).SetFeedbackFromOutside();
                                        }
            );
        }
        private static void TryShowAccountWindow()
        {
            // Like the feedback case, but the callback calls SetAccountFromOutside on the settings
            // window.
            settingsHandler.ShowWindow(delegate(Window window)
            {
                (window as SettingsWindow).SetAccountFromOutside();
            }
            );
        }

        public static void ShowLoginWindow()
        {            
            ExecuteInMainThread(TryShowLoginWindow);
        }
        private static void TryShowLoginWindow()
        {
            loginHandler.ShowWindow();
        }
      
        public static void ShowAboutWindow()
        {
            ExecuteInMainThread(TryShowAboutWindow);
        }
        private static void TryShowAboutWindow()
        {
            aboutHandler.ShowWindow();
        }

        public static void ShowAddingExternalAppWindow()
        {
            ExecuteInMainThread(TryShowExternalAppWindow);
        }
        private static void TryShowExternalAppWindow()
        {
            installedAppsHandler.ShowWindow();
        }

        public static void ShowProxySettingsWindow()
        {
            ExecuteInMainThread(TryShowProxySettingsWindow);
        }
        private static void TryShowProxySettingsWindow()
        {
            proxyHandler.ShowWindow();
        }
    }
}
