/*
 * Builds and runs the two-window webcam UI: a main window that hosts the AvicapSource preview, and
 * an owned controls window laid over it at the same size and position. Open creates both windows,
 * an invoker on the main window's dispatcher and the capture source, then wires up the controls'
 * events. Those events are re-raised as this class's own events, which WebCameraManager handles.
 * The public Set methods drive the source and the visible controls on the UI thread, and Close
 * disposes the source before closing both windows.
 */
using System;
using System.Windows;
using Garsatra.Editor;
using Garsatra.Files;
using Garsatra.Language;
using Garsatra.Measure;
using Garsatra.Notifications;
using Garsatra.Webcam.Source;

namespace Garsatra.Webcam.WPF_UI
{
    class WPFInterface
    {
        /// <summary>
        /// The capture size in pixels, matching AvicapSource's 640 by 480. MeasuresProvider
        /// converts these to WPF units so both windows are sized to the preview.
        /// </summary>
        private const int WebcamPixelWidth = 640; 
        private const int WebcamPixelHeight = 480;

        private WPFSafeInvoker invoker;
        private AvicapSource source;

        private WebcamWindow mainWindow;
        private ControlsWindow controlsWindow;

        public WPFInterface()
        {
        }

        /// <summary>
        /// Order matters here. The main window must be shown before its handle exists for the
        /// source, and the invoker needs its dispatcher. If no camera connects, Failed is raised
        /// and a notice is shown, but the control events are still subscribed.
        /// </summary>
        public void Open()
        {
            try
            {
                CreateAndShowMain();
                invoker = new WPFSafeInvoker(mainWindow.Dispatcher);
                CreateAndShowControls();
                if (!CreateSource())
                {
                    OnFailed();
                    NotificationManager.Instance.ShowSimpleText(LanguageManager.Instance.NoWebcam, 2);
                }
                SubscribeToControlsEvents();
            }
            catch
            {
                OnFailed();
            }
        }
        private void CreateAndShowMain()
        {
            mainWindow = new WebcamWindow();
            mainWindow.Width = MeasuresProvider.FromPixelsToUnitsX(WebcamPixelWidth);
            mainWindow.Height = MeasuresProvider.FromPixelsToUnitsY(WebcamPixelHeight);
            mainWindow.Show();
        }
        private void CreateAndShowControls()
        {
            controlsWindow = new ControlsWindow();
            controlsWindow.Width = MeasuresProvider.FromPixelsToUnitsX(WebcamPixelWidth);
            controlsWindow.Height = MeasuresProvider.FromPixelsToUnitsY(WebcamPixelHeight);
            controlsWindow.Show();
            // Owner is set after Show; this keeps the controls window above the main window and
            // ties it to it.
            controlsWindow.Owner = mainWindow;
            SetSamePositions();
        }

        private void SetSamePositions()
        {
            controlsWindow.Top = mainWindow.Top;
            controlsWindow.Left = mainWindow.Left;
            // From here on, the controls window follows every move of the main window.
            // CloseWindows removes this handler.
            mainWindow.LocationChanged += Handle_LocationChanged;
        }

        private void Handle_LocationChanged(object sender, EventArgs e)
        {
            invoker.Invoke(delegate
            {
                controlsWindow.Top = mainWindow.Top;
                controlsWindow.Left = mainWindow.Left;
            });
        }

        private bool CreateSource()
        {
            //activate webcam
            bool result = false;
            
            // WPFSafeInvoker.Invoke runs the delegate synchronously, so result is set before it is
            // returned. If the dispatch fails, result stays false.
            invoker.Invoke(delegate
            {
                source = new AvicapSource(invoker);
                result = source.Register(mainWindow.Handle);
            });

            return result;
        }

        private void SubscribeToControlsEvents()
        {
            controlsWindow.StartTimeout += Handle_StartTimeout;
            controlsWindow.CancelTimeout += Handle_CancelTimeout;
            controlsWindow.PictureAccepted += Handle_PictureAccepted;
            controlsWindow.Retry += Handle_Retry;
            mainWindow.WindowClosed += Handle_WindowClosed;
        }

        private void Handle_StartTimeout()
        {
            OnStartTimeout();
        }
        private void Handle_CancelTimeout()
        {
            OnCancelTimeout();
        }
        /// <summary>
        /// Relies on SetStillPicture having stored pathToSave. The frame is saved there as a DIB,
        /// read back as an MImage and passed up with the title. If saving fails or anything throws,
        /// no event is raised.
        /// </summary>
        private void Handle_PictureAccepted(FileTitle title)
        {
            try
            {
                if (source.Save(pathToSave))
                {
                    OnPictureAccepted(MImage.FromBMPfile(pathToSave), title);
                }
            }
            catch
            {
            }
        }
        private void Handle_Retry()
        {
            OnRetry();
        }
        /// <summary>
        /// Disposes the capture source before telling listeners that the window has closed.
        /// </summary>
        private void Handle_WindowClosed(object sender, EventArgs e)
        {
            CloseSource();
            OnClosed();
        }
        
        public void Activate()
        {
            try
            {
                mainWindow.Activate();
            }
            catch { 
            }
        }
        
        public void SetPreview()
        {
            invoker.Invoke(delegate
            {
                source.Start();
                controlsWindow.SetPreview();
            });
        }
        public void SetTimeout(int timeoutInMilliseconds)
        {
            invoker.Invoke(delegate
            {
                controlsWindow.SetTimeout(timeoutInMilliseconds);
            });
        }

        /// <summary>
        /// Target file for Handle_PictureAccepted; it is set before the preview is stopped.
        /// </summary>
        private string pathToSave;
        public void SetStillPicture(string thePathToSave)
        {
            pathToSave = thePathToSave;
            // Preview is stopped and the picture-ready controls are shown in one dispatcher call.
            invoker.Invoke(delegate
            {
                source.Stop();
                controlsWindow.SetPictureReady();
            });
        }

        /// <summary>
        /// The source is disposed before the windows close, so the driver is disconnected while the
        /// host of its capture window still exists.
        /// </summary>
        public void Close()
        {
            CloseSource();
            CloseWindows();
        }

        /// <summary>
        /// Each close runs in its own dispatcher call and try block, so a failure while closing the
        /// controls window still lets the main window close.
        /// </summary>
        private void CloseWindows()
        {
            try
            {
                invoker.Invoke(delegate
                {
                    controlsWindow.Close();
                    mainWindow.LocationChanged -= Handle_LocationChanged;
                });
            }
            catch { }
            try
            {
                invoker.Invoke(delegate
                {
                    mainWindow.Close();
                });
            }
            catch { }
        }

        private void CloseSource()
        {
            try
            {
                if (source != null)
                {
                    source.Dispose();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// These events repeat the controls window's events for WebCameraManager. Failed is added
        /// from Open and Closed from the main window's WindowClosed.
        /// </summary>
        public event SimpleEvent StartTimeout;
        protected virtual void OnStartTimeout()
        {
            if (StartTimeout != null)
            {
                StartTimeout();
            }
        }

        public event SimpleEvent CancelTimeout;
        protected virtual void OnCancelTimeout()
        {
            if (CancelTimeout != null)
            {
                CancelTimeout();
            }
        }

        public event PictureEvent PictureAccepted;
        protected virtual void OnPictureAccepted(MImage image, FileTitle title)
        {
            if (PictureAccepted != null)
            {
                PictureAccepted(image, title);
            }
        }

        public event SimpleEvent Retry;
        protected virtual void OnRetry()
        {
            if (Retry != null)
            {
                Retry();
            }
        }

        public event SimpleEvent Failed;
        protected virtual void OnFailed()
        {
            if (Failed != null)
            {
                Failed();
            }
        }

        public event SimpleEvent Closed;
        protected virtual void OnClosed()
        {
            if (Closed != null)
            {
                Closed();
            }
        }
    }
}
