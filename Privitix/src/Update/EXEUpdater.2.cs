/*
 * Checks an update description for a newer executable version and downloads an updater, a launcher
 * and an archive into the temp folder. Later it starts the two programs and shuts the application
 * down. ExeUpdateIsReady must return true before UpdateEXE is called, because UpdateEXE reads the
 * static path fields that the download fills in. All state is static and shared by every caller,
 * and only UpdateEXE takes lockUpdate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using Garsatra.Logs;
using Garsatra.Server;

using Newtonsoft.Json;

namespace Garsatra.Update
{
    class EXEUpdater
    {
        /// <summary>
        /// URLs read from the "last" entry by NeedExeUpdated; they are reset to null at the start
        /// of each check.
        /// </summary>
        static string archiveUrl = null;
        static string updaterUrl = null;
        static string launcherUrl = null;

        /// <summary>
        /// Temp-folder targets set by DownloadEXEUpdate and read by UpdateEXE; they are null after
        /// a failed download.
        /// </summary>
        static string archivePath = null;
        static string updaterPath = null;
        static string launcherPath = null;

        static Action<object> he;

        static object lockUpdate = new object();

        /// <summary>
        /// Downloads only when NeedExeUpdated finds a newer version; true means all three downloads
        /// completed.
        /// </summary>
        public static bool ExeUpdateIsReady(Dictionary<string, object> jsonUpdateObj)
        {
            bool result = false;

            if (NeedExeUpdated(jsonUpdateObj))
            {
                result = DownloadEXEUpdate();
            }

            return result;
        }

        private static bool NeedExeUpdated(Dictionary<string, object> jsonUpdateObj)
        {
            archiveUrl = null;
            updaterUrl = null;
            launcherUrl = null;

            bool result = false;

            // The indexer throws if the "last" key is absent, and it runs outside the try, so only
            // a present but null entry returns false quietly.
            if (jsonUpdateObj["last"] != null)
            {
                try
                {
                    // The "last" value is turned back into JSON text and parsed again as its own
                    // dictionary.
                    Dictionary<string, object> updateProps = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonUpdateObj["last"].ToString());

                    // Version compares numerically by component. A running 1.2.0 against a
                    // "number" of "1.10" gives 1.2 < 1.10, so an update is needed. A malformed
                    // number or a missing key throws, is logged and yields false.
                    Version latestVersion = new Version(updateProps["number"].ToString());
                    archiveUrl = updateProps["url"].ToString();
                    updaterUrl = updateProps["updater"].ToString();
                    launcherUrl = updateProps["launcher"].ToString();

                    result = (ApplicationManager.instance.EXEVersion < latestVersion);
                }
                catch (Exception e)
                {
                    Logger.Instance.WriteExceptionToLog("EXEUpdater.NeedExeUpdated", e);
                }
            }

            return result;
        }

        private static bool DownloadEXEUpdate()
        {
            bool result = false;

            try
            {
                // Path.GetTempPath ends with a directory separator, so plain concatenation gives a
                // full file path. Leftover files from an earlier run are deleted before
                // downloading.
                updaterPath = Path.GetTempPath() + "update.exe";
                if (File.Exists(updaterPath))
                {
                    File.Delete(updaterPath);
                }

                launcherPath = Path.GetTempPath() + "Launcher.exe";
                if (File.Exists(launcherPath))
                {
                    File.Delete(launcherPath);
                }

                archivePath = Path.GetTempPath() + "mono.zip";
                if (File.Exists(archivePath))
                {
                    File.Delete(archivePath);
                }

                using (InternetClient webClient = new InternetClient())
                {
                    // Files are fetched in order. If one fails, the rest are skipped and the catch
                    // clears all three paths, though files already fetched stay on disk.
                    webClient.DownloadFile(updaterUrl, updaterPath);
                    webClient.DownloadFile(launcherUrl, launcherPath);
                    webClient.DownloadFile(archiveUrl, archivePath);
                }

                result = true;
            }
            catch (Exception e)
            {
                Logger.Instance.WriteExceptionToLog("EXEUpdater.DownloadEXEUpdate", e);
                updaterPath = null;
                archivePath = null;
                launcherPath = null;
            }

            return result;
        }

        public static void UpdateEXE()
        {
            lock (lockUpdate)
            {
                // Invoke runs the delegate synchronously on the main window's dispatcher thread
                // with null as its argument, so the lock is held until both starts and the
                // shutdown call have run.
                ApplicationManager.instance.Window.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<object>(delegate(object obj)
                    {
                        try
                        {
                            Process process = new Process();
                            process.StartInfo.FileName = updaterPath;
                            // The executable path is wrapped in quotes so a path containing spaces
                            // reaches each program as one argument.
                            process.StartInfo.Arguments = String.Format("\"{0}\"", ApplicationManager.instance.pathToExe);
                            process.Start();

                            Process process2 = new Process();
                            process2.StartInfo.FileName = launcherPath;
                            process2.StartInfo.Arguments = String.Format("\"{0}\"", ApplicationManager.instance.pathToExe);
                            process2.Start();

                            // Reached only after both processes started. If either Start throws,
                            // for example because a path is null after a failed download, the
                            // error is logged and the application keeps running; an updater
                            // already started is not stopped.
                            ApplicationManager.instance.shutdown();
                        }
                        catch (Exception e)
                        {
                            Logger.Instance.WriteExceptionToLog("EXEUpdater.UpdateEXE", e);
                        }
                    }), null);
            }
        }
    }
}
