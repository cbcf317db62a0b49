/*
 * Previews a recording without an embedded player: a click on the grid opens the file in the
 * application the system associates with it. Save copies the file to a chosen path on the thread
 * pool and deletes the source after a successful copy. Upload renames the file with a timestamp
 * and runs FileUploadCommand, and on failure reopens the video through ShowVideoCommand. Retry
 * deletes the file and shows the streaming window. Upload replaces fileName with the renamed path,
 * and the handlers that run afterwards use that path.
 */
namespace Garsatra.VideoShare
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Windows.Input;

    using Garsatra.Commands;
    using Garsatra.GoogleAnalytics;
    using Garsatra.Language;
    using Garsatra.Logs;
    using Garsatra.Notifications;
    using Garsatra.AppSettings;
    using Garsatra.Webcam.WPF_UI.Components;
    using Garsatra.Streaming;
    public partial class VideoShareWindowXP : Window
    {
        /// <summary>
        /// Path of the recording; UploadButton_Click changes it to the renamed path, which
        /// singleCmd_CommandFinished and ShowVideoCommand then use.
        /// </summary>
        public string fileName;
        public string mimeType;
        public string extension;

        public VideoShareWindowXP(string name, string theExtension, string theMime)
        {
            InitializeComponent();
            fileName = name;
            extension = theExtension;
            mimeType = theMime;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("video_player", "close_button", "");
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Sets no default file name, only a filter built from the extension. The window closes
        /// only after the user confirms, and the copy then runs on a thread-pool thread.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            var dialog = new SaveFileDialog();
            dialog.AddExtension = true;
            dialog.Filter = string.Format("{0} files|*.{0}", extension);
            dialog.ValidateNames = true;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Close();

                ThreadPool.QueueUserWorkItem(obj =>
                {
                    try
                    {
                        File.Copy(fileName, dialog.FileName, true);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.WriteExceptionToLog("VideoShareWindow", ex);
                        // When the copy fails, the error text also appears in a message box raised
                        // from the worker thread, and the source file is kept.
                        System.Windows.MessageBox.Show(ex.Message);
                        return;
                    }
                    GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("video_player", "save_button", "click");
                    Analytics.AnalyticsCollector.VideoLocallySaved();
                    try
                    {
                        // Runs only after a successful copy; delete errors are logged, and the
                        // notification still appears.
                        File.Delete(fileName);
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.WriteExceptionToLog("VideoShareWindow", ex);
                    }
                    NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.RVideo_FileSaved, 2, (t) => Process.Start("explorer.exe", string.Format("/Select, \"{0}\"", dialog.FileName)));
                }, null);
            }
        }

         /// <summary>
         /// Builds the timestamped name with the date first or last, per the setting, and with
         /// zero-padded hours and minutes, so 9:05 gives "09-05". If the move or anything else
         /// before uploaded is set throws, the video is reopened under whatever path fileName holds
         /// at that moment.
         /// </summary>
         private void UploadButton_Click(object sender, EventArgs e)
         {
             bool uploaded = false;
             try
             {
                 var position = Mouse.GetPosition(this);
                 this.PointToScreen(position);

                 Close();
                 var now = DateTime.Now;
                 var newFileName = SettingsManager.Instance.Settings_DateIsBeforeName
                                     ? String.Format("{0,4:D4}-{1,2:D2}-{2,2:D2} {3,2:D2}-{4,2:D2} Screencast.{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, extension)
                                     : string.Format("Screencast {3,2:D2}-{4,2:D2} {2,2:D2}-{1,2:D2}-{0,4:D4}.{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, extension);
                 var destinationPath = Path.Combine(Path.GetDirectoryName(this.fileName), newFileName);
                 File.Move(fileName, destinationPath);
                 GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("video_player", "default_upload_button", "click");
                 this.fileName = destinationPath;
                 var cmd = new FileUploadCommand(this.fileName, null, null, false);
                 cmd.CommandFinished += singleCmd_CommandFinished;
                 cmd.Execute();
                 uploaded = true;

             }
             catch(Exception ex)
             {
                 Logger.Instance.WriteExceptionToLog("VideoShare.UploadButton_Click", ex);
             }
             if (!uploaded)
             {
                 var cmd = new ShowVideoCommand(this.fileName, this.extension, this.mimeType);
                 cmd.Execute();
             }
         }

        /// <summary>
        /// Acts only on upload results: a failure reopens the video, and a success deletes the
        /// local copy, ignoring delete errors.
        /// </summary>
        void singleCmd_CommandFinished(object sender, CommandFinishedEventArgs ea)
        {
            var args = ea as FilesUploadedEventArgs;
            if (args != null)
            {
                if (!args.Succeeded)
                {
                    var cmd = new ShowVideoCommand(this.fileName, this.extension, this.mimeType);
                    cmd.Execute();
                }
                else
                {
                    try
                    {
                        File.Delete(this.fileName);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the recording, ignoring errors, and returns to the streaming window.
        /// </summary>
        public void btnRetry_Click(object sender, EventArgs e)
        {
            Close();
            try
            {
                File.Delete(this.fileName);
            }
            catch
            {
            }
            StreamingManager.Instance.ShowStreamWindow();
        }

        /// <summary>
        /// Passes the file path to the shell, which opens it in the associated program; failures
        /// are logged but not shown to the user.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
             try
             {
                 Process.Start(fileName);
             }
             catch(Exception ex)
             {
                 Logger.Instance.WriteExceptionToLog("VideoShareWindowXP", ex);
             }
        }
   }
}
