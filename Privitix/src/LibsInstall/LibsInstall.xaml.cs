/*
 * Downloads four support files to the temp folder, copies three of them next to the executable,
 * runs the fourth silently as an installer, and registers one of the copied DLLs with regsvr32.
 * All of this runs on one thread-pool thread, which reports status text, a progress value and a
 * final success flag through events. The window subscribes to those events when it loads and
 * forwards each one to the UI thread. On success it closes itself after five seconds. Closing the
 * window unsubscribes, aborts the work and exits the application. The stages must run in order,
 * because each reads path fields that the previous stage sets.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Garsatra.Language;
using Garsatra.Streaming.Recording;
using Garsatra.Server;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows.Threading;

namespace Garsatra.LibsInstall
{
    /// <summary>
    /// Runs the install pipeline. Its only shared state between stages is the abort flag and the
    /// temp and destination path fields.
    /// </summary>
    class LibProcessing
    {

        #region Consts

        private const string DshowLibName = "DirectShowLib-2005.dll";
        private const string FilterName = "GarsatraFilter.dll";
        private const string CrtName = "msvcr110.dll";
        private const string CodecsInstallerName = "opencodecs_0.85.17777.exe";

        #endregion


        /// <summary>
        /// Cleared by Abort and checked at the start of each stage and before each download. An
        /// abort therefore takes effect at the next boundary and does not interrupt a download or
        /// child process that is already running.
        /// </summary>
        bool isWorking = true;

        /// <summary>
        /// These events are raised on the pool thread, so handlers that touch UI must marshal to
        /// their dispatcher.
        /// </summary>
        public delegate void InformationSetter(string infoText);
        public event InformationSetter Info;
        void OnInfo(string text)
        {
            if (Info != null) Info(text);
        }


        public delegate void ResultSetter(bool isSucceded);
        public event ResultSetter Result;
        void OnResult(bool result)
        {
            if (Result != null) Result(result);
        }

        public delegate void SetPercent(double percent);
        public event SetPercent Percent;
        /// <summary>
        /// The int argument is widened to double for the event; callers pass absolute positions on
        /// a 0–100 scale.
        /// </summary>
        void OnPercent(int value)
        {
            if (Percent != null) Percent(value);
        }


        string directShowTempPath;
        string filterTempPath;
        string crtTempPath;
        string codecsPath;

        string directshowRealPath;
        string filterRealPath;
        string crtRealPath;

        public void Start()
        {
            // The && chain short-circuits, so the first stage returning false skips all later
            // stages. Result is raised once with the combined outcome, because every stage catches
            // its own exceptions.
            ThreadPool.QueueUserWorkItem(new WaitCallback((obj) =>
            {
                //если загружены все библиотеки - продожаем
                bool isSucceded = DownloadLibs() && CopyLibs() && SetupCodecs() && RegisterFilter();
                OnResult(isSucceded);
            }));
        }


        public void Abort()
        {
            isWorking = false;
        }

        bool DownloadLibs()
        {
            bool isDownloaded = false;

            if (isWorking == false) return false;

            try
            {
                OnInfo(LanguageManager.Instance.InsCodecs_Downloading);

                // The three libraries get random temp names. The installer keeps its real name, so
                // its path can already exist from a previous run; DownloadFileFromServer removes
                // it first.
                directShowTempPath = CreateTmp();
                filterTempPath = CreateTmp();
                crtTempPath = CreateTmp();
                codecsPath = CreateTmp(CodecsInstallerName);

                // Each file reports its fixed percent (10, 20, 30, 40) when its download returns,
                // whether or not it succeeded. A failure stops the chain before the next file.
                isDownloaded = DownloadFile(DshowLibName, directShowTempPath, 10)
                            && DownloadFile(FilterName, filterTempPath, 20)
                                && DownloadFile(CrtName, crtTempPath, 30)
                                    && DownloadFile(CodecsInstallerName, codecsPath, 40);

            }

            catch (Exception ex) { WriteSpecialLog(ex); }

            return isDownloaded;
        }

        string CreateTmp()
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        }

        string CreateTmp(string name)
        {
            return Path.Combine(Path.GetTempPath(), name);
        }

        /// <summary>
        /// percent is the absolute progress value to show after this file, not an increment.
        /// </summary>
        bool DownloadFile(string fileName, string destName, int percent)
        {
            if (isWorking == false) return false;

            // The download address is the fixed base address followed by the bare file name.
            bool isDowloaded = DownloadFileFromServer("https://static.vendor.example/windows/support/" + fileName, destName);
            OnPercent(percent);
            return isDowloaded;
        }


        bool DownloadFileFromServer(string address, string destName)
        {
            bool result = false;

            try
            {
                // Any leftover file at the destination is deleted before downloading into it.
                if (File.Exists(destName))
                {
                    File.Delete(destName);
                }

                var client = new InternetClient();
                client.DownloadFile(address, destName);

                result = true;
            }

            catch (Exception ex) { WriteSpecialLog(ex); }

            return result;
        }

        bool CopyLibs()
        {
            if (isWorking == false) return false;

            bool result = false;

            try
            {
                // Destinations are in the directory of ApplicationManager.instance.pathToExe, and
                // each keeps its real library name.
                string executeLocation = Path.GetDirectoryName(ApplicationManager.instance.pathToExe);

                directshowRealPath = Path.Combine(executeLocation, DshowLibName);
                filterRealPath = Path.Combine(executeLocation, FilterName);
                crtRealPath = Path.Combine(executeLocation, CrtName);

                OnPercent(45);

                // A library already present at its destination is left untouched, so an existing
                // copy is kept rather than replaced.
                if (!File.Exists(directshowRealPath))
                    File.Copy(directShowTempPath, directshowRealPath, true);

                if (!File.Exists(filterRealPath))
                    File.Copy(filterTempPath, filterRealPath, true);

                if (!File.Exists(crtRealPath))
                    File.Copy(crtTempPath, crtRealPath, true);
                OnPercent(50);
                result = true;
            }

            catch (Exception ex) { WriteSpecialLog(ex); }

            return result;
        }

        /// <summary>
        /// Runs the downloaded installer with "/S". Success needs the process to exit within 60
        /// seconds with exit code 0. On a timeout this returns false, and the process is not killed
        /// by this code.
        /// </summary>
        bool SetupCodecs()
        {
            if (isWorking == false) return false;

            bool result = false;

            try
            {
                OnInfo(LanguageManager.Instance.InsCodecs_Installing);

                var psi = new ProcessStartInfo();
                psi.FileName = codecsPath;
                psi.Arguments = "/S";
                var process = new Process();
                process.StartInfo = psi;
                process.Start();

                if (process.WaitForExit(60 * 1000) && process.ExitCode == 0)
                {
                    result = true;
                    OnPercent(75);
                }
            }
            catch (Exception ex) { WriteSpecialLog(ex); }

            return result;
        }

        /// <summary>
        /// Success depends only on regsvr32 finishing within 60 seconds; its exit code does not
        /// affect the result.
        /// </summary>
        bool RegisterFilter()
        {
            if (isWorking == false) return false;

            bool result = false;

            try
            {
                var psi = new ProcessStartInfo();
                psi.FileName = "regsvr32";
                // The path is quoted so that a directory containing spaces reaches regsvr32 as one
                // argument.
                psi.Arguments = "\"" + filterRealPath + "\"";
                var process = new Process();
                process.StartInfo = psi;
                process.Start();

                if (process.WaitForExit(60 * 1000))
                {
                    result = true;
                    OnPercent(100);
                }
            }
            catch (Exception ex) { WriteSpecialLog(ex); }

            return result;
        }

        bool CheckInstall()
        {
            if (isWorking == false) return false;
            bool result = false;

            try
            {
                var checker = new RecordingChecker();
                result = checker.CheckRecordAvailable();
                OnPercent(100);
            }
            catch
            {

            }

            return result;
        }

        /// <summary>
        /// Appends the full exception text plus a blank line to special.log under the local
        /// application data folder, creating the folder if needed. Its own errors are swallowed, so
        /// logging can never throw out of a stage's catch block.
        /// </summary>
        void WriteSpecialLog(Exception ex)
        {
            try
            {
                string specdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garsatra");
                if (!Directory.Exists(specdir))
                {
                    Directory.CreateDirectory(specdir);
                }

                string logSpecialFile = Path.Combine(specdir, "special.log");

                using(var fs = new FileStream(logSpecialFile,FileMode.Append))
                {
                    byte[] msg = Encoding.UTF8.GetBytes(ex.ToString() + "\n\n");
                    fs.Write(msg, 0, msg.Length);
                }
            }
            catch { }
        }

    }
    /// <summary>
    /// Логика взаимодействия для LibsInstall.xaml
    /// </summary>
    public partial class LibsInstall : Window
    {

        /// <summary>
        /// Created and subscribed in Window_Loaded_1, which the closing handler relies on.
        /// </summary>
        LibProcessing processing;

        public LibsInstall()
        {
            InitializeComponent();

            // Five-second delay used only after a successful install, so the result stays visible
            // before the window closes.
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 5);
            timer.Tick += timer_Tick;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Stopped first so that the tick closes the window only once.
            timer.Stop();
            Close();
        }

        void process_Info(string info)
        {

            // Invoke is synchronous, so the worker thread waits until the text is set on the UI
            // thread.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<string>((s) =>
                {
                    activity.Text = s;
                }), info);
        }

        void process_Result(bool result)
        {

            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<bool>((s) =>
            {
                // Both outcomes show a localized message, but only success starts the auto-close
                // timer; on failure the window stays open until the user closes it.
                activity.Text = s ? LanguageManager.Instance.InsCodecs_OK : LanguageManager.Instance.InsCodecs_Fail;
                if (s)
                {
                    timer.Start();
                }
            }), result);
        }

        void process_Percent(double value)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action<double>((d) =>
            {
                workProgress.Value = d;
            }), value);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Handlers are detached before aborting, so events that the worker raises while
            // finishing its current step no longer reach this window.
            processing.Info -= process_Info;
            processing.Percent -= process_Percent;
            processing.Result -= process_Result;
            timer.Tick -= timer_Tick;
            processing.Abort();
            // Closing this window, by button, timer or otherwise, always ends the application
            // through ActionExit.
            ApplicationManager.instance.ActionExit();
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            processing = new LibProcessing();
            processing.Info += process_Info;
            processing.Percent += process_Percent;
            processing.Result += process_Result;
            processing.Start();

        }

        /// <summary>
        /// Goes through Window_Closing, so the button also aborts the work and exits the
        /// application.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        System.Windows.Threading.DispatcherTimer timer;

    }
}
