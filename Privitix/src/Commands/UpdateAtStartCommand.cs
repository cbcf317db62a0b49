/*
 * Runs a single update check on the main thread at start-up. If an exe update is ready and a tray
 * icon exists, a balloon offers it with ExeUpdater.UpdateExe as its action. If only a library
 * update is ready, the library is updated at once. A silent update then starts, and the command
 * reports finished.
 */
using System;
using Garsatra.Update;
using Garsatra.Language;
using Garsatra.TrayIcon;

namespace Garsatra.Commands
{
    public class UpdateAtStartCommand : MainCommand
    {
        protected override void ImplementCommand()
        {
            // The command stays unfinished here; RaiseCommandFinished is only called from the
            // check's completion handler.
            ExecuteInMainThread(DoCheckUpdate);
        }

        private void DoCheckUpdate()
        {
            UpdateManager.UpdatesCheckFinished += new EventHandler<UpdateEventArgs>(
                UpdateManager_UpdatesCheckFinished
                );
            UpdateManager.BeginCheckUpdates();
        }

        private void UpdateManager_UpdatesCheckFinished(object sender, UpdateEventArgs e)
        {
            // The handler detaches itself so that later checks, such as one from the About window,
            // do not run it again.
            UpdateManager.UpdatesCheckFinished -= new EventHandler<UpdateEventArgs>(
                UpdateManager_UpdatesCheckFinished
                );

            if (e.IsAbleToCheckUpdates)
            {
                if (e.IsExeReadyToUpdate)
                {
                    // Without a tray icon, a ready exe update is not announced.
                    if (ApplicationManager.instance.trayIcon != null)
                        ApplicationManager.instance.trayIcon.ShowBalloon(
                            LanguageManager.Instance.Update_NewReadyMessage,
                            LanguageManager.Instance.Update_NewReadyTitle,
                            ExeUpdater.UpdateExe,
                            5000
                            );
                }
                else
                    if (e.IsLibraryReadyToUpdate) LibraryUpdater.UpdateDll();
            }

            // The silent update starts whether or not the check succeeded.
            UpdateManager.StartSilentUpdate();

            RaiseCommandFinished();
        }
    }
}
