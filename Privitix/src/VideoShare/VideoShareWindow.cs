/*
 * Previews a recorded screencast in a WPF window and then saves, uploads or discards it. A
 * MediaElement plays the file whose path the constructor takes, and a slider tracks and seeks its
 * position. A 50 ms DispatcherTimer keeps the slider in step, and on its first tick it pauses the
 * video so the window opens on a still frame. Save copies the file to a chosen path on a
 * thread-pool thread, upload renames it with a timestamp before handing it to FileUploadCommand,
 * and retry deletes it and reopens the streaming window. Window_Loaded_1 creates both timers, so
 * handlers that touch them depend on it having run.
 */
namespace Garsatra.VideoShare
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    using Garsatra.Commands;
    using Garsatra.GoogleAnalytics;
    using Garsatra.Language;
    using Garsatra.Logs;
    using Garsatra.Notifications;
    using Garsatra.AppSettings;
    using Garsatra.Webcam.WPF_UI.Components;
    using Garsatra.Streaming;

    public partial class VideoShareWindow : Window
    {
        /// <summary>
        /// Shared by all instances; buttonPP shows PlayButton while paused and PauseButton while
        /// playing, and StopOrPlay swaps them.
        /// </summary>
        private static readonly ImageSource PlayButton =
            new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Images/play.png"));
        private static readonly ImageSource PauseButton =
            new BitmapImage(new Uri("pack://application:,,,/Privitix;component/Images/pause.png"));

        /// <summary>
        /// Changed only by StopOrPlay; it starts false, so the first toggle plays.
        /// </summary>
        private bool _isPlaying;
        private DispatcherTimer _mediaTimer;
        /// <summary>
        /// True while the user presses or drags the slider; while it is set, mediaTimer_Tick stops
        /// writing the slider so it does not overwrite the user's choice.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Set by a press on the slider so that the value change caused by clicking the track seeks
        /// the video even though no thumb drag began; slider_ValueChanged clears it after that one
        /// seek.
        /// </summary>
        private bool _isForceClick;
        /// <summary>
        /// Ticks left before the initial pause. At 1, the first tick of _mediaTimer, whichever call
        /// started it, pauses playback, moves the slider to 0 and stops the timer; afterwards the
        /// count stays 0 and ticks only update the slider.
        /// </summary>
        private int _wait = 1;
        private DispatcherTimer _loadTimer;
        /// <summary>
        /// Limits how many times loadTimer_Tick reassigns the source; each retry uses one.
        /// </summary>
        private int _loadTries = 3;
        /// <summary>
        /// Set when MediaOpened fires; it stops further reload attempts.
        /// </summary>
        private bool _isVideoLoaded;

        /// <summary>
        /// Path of the recording; UploadButton_Click replaces it with the renamed path so later
        /// handlers act on the moved file.
        /// </summary>
        public string FileName;
        public string Extension;
        public string Mime;

        public VideoShareWindow(string name, string theExtension, string theMime)
        {
            InitializeComponent();
            FileName = name;
            Extension = theExtension;
            Mime = theMime;
            buttonPP.Source = PauseButton;
        }

        /// <summary>
        /// Runs every 50 ms while _mediaTimer is started and copies the playback position in
        /// seconds into the slider, the same unit MediaOpened uses for slider.Maximum. Exceptions
        /// are swallowed so a failing tick does not propagate out of the timer.
        /// </summary>
        private void mediaTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!_isDragging)
                {
                    // Because _isDragging and _isForceClick are both false here,
                    // slider_ValueChanged ignores this programmatic change and does not seek.
                    slider.Value = mediaElement.Position.TotalSeconds;
                }
                if (_wait > 0)
                {
                    _wait--;
                    if (_wait == 0)
                    {
                        mediaElement.Pause();
                        slider.Value = 0;
                        _mediaTimer.Stop();
                    }
                }
            }
            catch
            {
            }
        }

        private void mediaElement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StopOrPlay();
        }

        /// <summary>
        /// Flips between playing and paused. The flag and the timer change even when the media call
        /// throws. Starting the timer while playing keeps the slider moving, and stopping it while
        /// paused freezes the slider.
        /// </summary>
        private void StopOrPlay()
        {
            if (_isPlaying)
            {
                try
                {
                    mediaElement.Pause();
                    buttonPP.Source = PlayButton;
                }
                catch
                {
                }

                _mediaTimer.Stop();
                _isPlaying = false;
            }
            else
            {
                try
                {
                    mediaElement.Play();
                    buttonPP.Source = PauseButton;
                }
                catch
                {
                }

                _mediaTimer.Start();
                _isPlaying = true;
            }
        }

        /// <summary>
        /// Releases the media, stops the timer and detaches its tick handler, then reports the
        /// close to analytics.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                mediaElement.Stop();
                mediaElement.Close();
            }
            catch
            {
            }

            _mediaTimer.Stop();
            _mediaTimer.Tick -= mediaTimer_Tick;
            GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("video_player", "close_button", "");
        }

        /// <summary>
        /// Fires once the source has loaded. It stops the reload timer, sizes the slider to the
        /// duration in seconds (a 90.5 s video gives Maximum 90.5) and starts _mediaTimer, whose
        /// first tick does the initial pause. If the media has no known duration,
        /// NaturalDuration.TimeSpan throws and the catch skips the rest, which leaves the slider
        /// unsized and the timer stopped.
        /// </summary>
        private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                _loadTimer.Stop();
                _isVideoLoaded = true;
                var d = mediaElement.NaturalDuration.TimeSpan;
                slider.Minimum = 0;
                slider.Maximum = d.TotalSeconds;
                _mediaTimer.Start();
            }
            catch
            {
            }
        }

        private void slider_DragStarted(object sender, DragStartedEventArgs e)
        {
            _isDragging = true;
        }

        /// <summary>
        /// Seeks to the thumb's final position when the drag ends; clearing _isDragging afterwards
        /// lets the timer drive the slider again.
        /// </summary>
        private void slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            mediaElement.Position = TimeSpan.FromSeconds(slider.Value);
            _isDragging = false;
        }

        /// <summary>
        /// Starts playback as soon as the element is in the tree while the button shows the play
        /// image; the first _mediaTimer tick then pauses it, which matches that image.
        /// </summary>
        private void mediaElement_Loaded(object sender, RoutedEventArgs e)
        {
            mediaElement.Play();
            buttonPP.Source = PlayButton;
        }


        /// <summary>
        /// Seeks only for changes made by the user during a press or drag; changes made by the
        /// timer return early. A track click sets _isForceClick, and clearing it after one seek
        /// lets later timer updates be ignored again.
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_isForceClick && !_isDragging)
            {
                return;
            }

            mediaElement.Position = TimeSpan.FromSeconds(slider.Value);
            _isForceClick = false;
        }

        /// <summary>
        /// Rewinds to the start when the video ends; _isPlaying and the timer keep their current
        /// state.
        /// </summary>
        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            mediaElement.Position = TimeSpan.Zero;
        }

        /// <summary>
        /// The preview event fires before the slider handles the press, so both flags are already
        /// set when the click moves the value and slider_ValueChanged seeks.
        /// </summary>
        private void slider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isForceClick = true;
            _isDragging = true;
        }

        /// <summary>
        /// Ends user control of the slider on release, so timer updates stop seeking.
        /// </summary>
        private void slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
        }

        /// <summary>
        /// Space toggles playback, like a click on the video.
        /// </summary>
        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                StopOrPlay();
            }
        }

        /// <summary>
        /// Asks for a target path with a filter built from the extension ("mp4" gives "mp4
        /// files|*.mp4") and a default name of "Screencast" plus the date as a four-digit year and
        /// two-digit month and day, so month 5 becomes "05". The window closes before the copy
        /// starts, and the copy runs on the thread pool, off the UI thread.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            var dialog = new SaveFileDialog
            {
                AddExtension = true,
                Filter = string.Format("{0} files|*.{0}", Extension),
                ValidateNames = true
            };
            var now = DateTime.Now;
            dialog.FileName = string.Format("Screencast {0:D4}-{1:D2}-{2:D2}", now.Year, now.Month, now.Day);
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                // Cancelling leaves the window open and the file untouched.
                return;
            }

            Close();

            // If File.Copy throws on the worker thread, the exception is logged and the source
            // file is kept. The source file is deleted only after a successful copy.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                try
                {
                    File.Copy(this.FileName, dialog.FileName, true);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("VideoShareWindow", ex);
                    return;
                }
                // The analytics calls run only after the copy has succeeded.
                GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("video_player", "save_button", "click");
                Analytics.AnalyticsCollector.VideoLocallySaved();
                try
                {
                    // A delete failure is logged, and the notification still appears.
                    File.Delete(this.FileName);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("VideoShareWindow", ex);
                }
                // The notification's callback opens Explorer with the saved file selected, using
                // the path the lambda captured from the dialog.
                NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.RVideo_FileSaved, 2, (t) => Process.Start("explorer.exe", "/Select, \"" + dialog.FileName + "\""));
            }, null);
        }

        /// <summary>
        /// Closes the window, renames the recording within its folder to a timestamped name and
        /// starts an upload. For a recording at 09:05, the date-first setting gives "YYYY-MM-DD
        /// 09-05 Screencast.ext" and the other setting gives "Screencast 09-05 DD-MM-YYYY.ext". Any
        /// exception before uploaded is set is logged, and the video is reopened through
        /// ShowVideoCommand.
        /// </summary>
        private void UploadButton_Click(object sender, EventArgs e)
        {
            bool uploaded = false;
            try
            {
                Close();

                var now = DateTime.Now;
                var newFileName = SettingsManager.Instance.Settings_DateIsBeforeName
                                     ? String.Format("{0,4:D4}-{1,2:D2}-{2,2:D2} {3,2:D2}-{4,2:D2} Screencast.{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, Extension)
                                     : string.Format("Screencast {3,2:D2}-{4,2:D2} {2,2:D2}-{1,2:D2}-{0,4:D4}.{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, Extension);
                var destinationPath = Path.Combine(Path.GetDirectoryName(this.FileName), newFileName);
                // The name has minute resolution, so two recordings in the same minute get the
                // same name; File.Move throws when the destination exists, and the catch then
                // reopens the video under its old path.
                File.Move(this.FileName, destinationPath);
                GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("video_player", "default_upload_button", "click");
                // Assigned only after the move, so handlers that run later, including
                // singleCmd_CommandFinished, use the renamed path.
                this.FileName = destinationPath;
                var cmd = new FileUploadCommand(this.FileName, null, null, false);
                // Subscribed before Execute so that a finish raised during Execute still reaches
                // the handler.
                cmd.CommandFinished += singleCmd_CommandFinished;
                cmd.Execute();
                uploaded = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("VideoShare.UploadButton_Click", ex);
            }
            if (!uploaded)
            {
                var cmd = new ShowVideoCommand(this.FileName, this.Extension, this.Mime);
                cmd.Execute();
            }
        }

        /// <summary>
        /// Reacts only to FilesUploadedEventArgs and ignores other argument types. A failed upload
        /// reopens the renamed video, and a successful one deletes the local file, swallowing
        /// delete errors.
        /// </summary>
        void singleCmd_CommandFinished(object sender, CommandFinishedEventArgs ea)
        {
            var args = ea as FilesUploadedEventArgs;
            if (args != null)
            {
                if (!args.Succeeded)
                {
                    var cmd = new ShowVideoCommand(this.FileName, this.Extension, this.Mime);
                    cmd.Execute();
                }
                else
                {
                    try
                    {
                        File.Delete(this.FileName);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Discards the recording and returns to the streaming window to record again; delete
        /// errors are ignored so the streaming window opens in every case.
        /// </summary>
        public void btnRetry_Click(object sender, EventArgs e)
        {
            Close();
            try
            {
                File.Delete(this.FileName);
            }
            catch
            {
            }
            StreamingManager.Instance.ShowStreamWindow();
        }

        /// <summary>
        /// Logs a missing file but still assigns the source. It then creates the timers: 500000
        /// ticks of 100 ns is 50 ms for the media timer, and 30000 ticks is 3 ms for the load
        /// timer.
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(FileName))
            {
                Logger.Instance.WriteMessageToLog("VideoShareWindow", "Media file doesn't exist");
            }
            mediaElement.Source = new Uri(this.FileName);
            
            _mediaTimer = new DispatcherTimer { Interval = new TimeSpan(500000) };
            _mediaTimer.Tick += mediaTimer_Tick;
            _loadTimer = new DispatcherTimer { Interval = new TimeSpan(30000) };
            _loadTimer.Tick += loadTimer_Tick;
        }

        /// <summary>
        /// While the video has not opened, each tick reassigns the source, up to _loadTries times
        /// (3). On the last try the timer stops and detaches this handler, so no more retries run.
        /// </summary>
        private void loadTimer_Tick(object sender, EventArgs e)
        {
            if (!_isVideoLoaded && _loadTries > 0)
            {
                _loadTries--;
                try
                {
                    mediaElement.Source = new Uri(this.FileName);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("VideoShare.LoadTimer", ex);
                }
                if (_loadTries == 0)
                {
                    _loadTimer.Stop();
                    _loadTimer.Tick -= loadTimer_Tick;
                }
            }
        }

        /// <summary>
        /// A click anywhere on the grid toggles playback, like a click on the video.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StopOrPlay(); 
        }
    }
}
