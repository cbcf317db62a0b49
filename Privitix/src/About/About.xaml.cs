/*
 * Shows the About window with the running version and checks for updates when the window loads.
 * Window_Loaded subscribes to UpdateManager.UpdatesCheckFinished and starts the check. The handler
 * unsubscribes, hides the searching panel and reveals one status panel. Panel changes go through
 * the window's Dispatcher, so the handler can run on any thread. The restart and install buttons
 * then run the library or exe update on the main application window's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Threading;
using System.Windows.Threading;
using Garsatra.Logs;
using Garsatra.GoogleAnalytics;
using Garsatra.Update;
using Garsatra.Language;
using Garsatra.Notifications;

namespace Garsatra.About
{
    /// <summary>
    /// About.xaml etkileşim mantığı
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();

            var v = ApplicationManager.instance.GARSATRA_VERSION;
            this.lblVersion.Content = string.Format("{0}.{1}.{2}", v.Major.ToString(), v.Minor.ToString(), v.Build.ToString());

            // An analytics event is appended each time an About window is constructed.
            GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("preferences_general", "about_garsatra", "open");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The handler is detached before closing so a check that finishes later does not touch
            // this window.
            try
            { UpdateManager.UpdatesCheckFinished -= new EventHandler<UpdateEventArgs>(UpdateManager_CheckFinished); }
            catch { }

            this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                // The link is opened by passing its address to the shell. Any failure is caught
                // and reported as a notification that includes the address.
                System.Diagnostics.Process.Start(e.Uri.ToString());
            }
            catch
            {
                NotificationManager.Instance.ShowSimpleText(string.Format(LanguageManager.Instance.Notify_CantNavigate, e.Uri), NotificationActionType.NONE, null);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is attached before the check starts so that a quick completion is not
            // missed.
            UpdateManager.UpdatesCheckFinished += new EventHandler<UpdateEventArgs>(UpdateManager_CheckFinished);
            UpdateManager.BeginCheckUpdates();
        }

        private void UpdateManager_CheckFinished(object sender, UpdateEventArgs e)
        {
            try
            {
                // The handler detaches itself first, so each check updates the panels at most
                // once.
                UpdateManager.UpdatesCheckFinished -= new EventHandler<UpdateEventArgs>(UpdateManager_CheckFinished);

                // A two-second pause runs before any panel changes.
                Thread.Sleep(2000);

                HideSearchingPanel();

                // Only one status panel is shown, in this order of priority: unable to check, then
                // exe ready, then library ready, otherwise up to date.
                if (!e.IsAbleToCheckUpdates)
                {
                    ShowUnableCheck();
                }
                else
                {
                    if (e.IsExeReadyToUpdate)
                    {
                        ShowEXEready();
                    }
                    else
                        if (e.IsLibraryReadyToUpdate)
                        {
                            ShowDLLready();
                        }
                        else
                            ShowActual();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged here and are not passed on to whoever raised the event.
                Logger.Instance.WriteExceptionToLog("About.UpdateManager_CheckFinished", ex);
            }
        }

        private void HideSearchingPanel()
        {
            // Dispatcher.Invoke runs the change on the window's UI thread and blocks until it is
            // done.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action<object>)delegate(object obj)
            {
                this.pnlSearching.Visibility = Visibility.Hidden;
            }, null);
        }

        private void ShowUnableCheck()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action<object>)delegate(object obj)
            {
                this.pnlCantCheck.Visibility = Visibility.Visible;
            }, null);
        }

        private void ShowEXEready()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action<object>)delegate(object obj)
            {
                this.pnlEXEfound.Visibility = Visibility.Visible;
            }, null);
        }

        private void ShowDLLready()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action<object>)delegate(object obj)
            {
                this.pnlDLLfound.Visibility = Visibility.Visible;
            }, null);
        }

        private void ShowActual()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action<object>)delegate(object obj)
            {
                this.pnlActual.Visibility = Visibility.Visible;
            }, null);
        }

        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
            // This work is queued on the main application window's dispatcher rather than on the
            // About window's.
            ApplicationManager.instance.Window.Dispatcher.Invoke(DispatcherPriority.Normal, (Action<object>)delegate(object obj)
            {
                // The library is updated only if it is not already current. The application is
                // restarted in either case.
                if (!LibraryUpdater.IsLibraryUpdated())
                    LibraryUpdater.UpdateDll();

                ApplicationManager.instance.ActionRestart();
            }, null);
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            ApplicationManager.instance.Window.Dispatcher.Invoke(DispatcherPriority.Normal, (Action<object>)delegate(object obj)
            {
                ExeUpdater.UpdateExe();
            }, null);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing the window by any route also detaches the handler.
            UpdateManager.UpdatesCheckFinished -= new EventHandler<UpdateEventArgs>(UpdateManager_CheckFinished);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // A new, non-modal ThirdParty window opens on every click.
            ThirdParty tp = new ThirdParty();
            tp.Show();
        }
    }
}
