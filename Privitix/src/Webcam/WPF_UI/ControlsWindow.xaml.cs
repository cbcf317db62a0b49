/*
 * Overlay window holding three control grids for the webcam flow: preview, countdown and
 * picture-ready. SetPreview, SetTimeout and SetPictureReady each hide all grids and then show one.
 * The click handlers turn button presses into internal events that WPFInterface relays onward.
 */
using System;
using System.Windows;
using Garsatra.Webcam.WPF_UI.Components;
using Garsatra.Language;
using System.Windows.Controls;
using Garsatra.Files;

namespace Garsatra.Webcam.WPF_UI
{
    public partial class ControlsWindow : Window
    {
        /// <summary>
        /// Set by SetPictureReady and handed on by btnOk_Click; it is null until SetPictureReady
        /// has run.
        /// </summary>
        private FileTitle title;
        
        public ControlsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised by the start-countdown button. WPFInterface relays it to WebCameraManager, which
        /// moves from PreviewState to TimeoutState.
        /// </summary>
        internal event SimpleEvent StartTimeout;
        protected virtual void OnStartTimeout()
        {
            if (StartTimeout != null)
            {
                StartTimeout();
            }
        }

        internal event SimpleEvent CancelTimeout;
        protected virtual void OnCancelTimeout()
        {
            if (CancelTimeout != null)
            {
                CancelTimeout();
            }
        }

        internal event TitleDelegate PictureAccepted;
        protected virtual void OnPictureAccepted(FileTitle title)
        {
            if (PictureAccepted != null)
            {
                PictureAccepted(title);
            }
        }

        internal event SimpleEvent Retry;
        protected virtual void OnRetry()
        {
            if (Retry != null)
            {
                Retry();
            }
        }

        internal event SimpleEvent Failed;
        protected virtual void OnFailed()
        {
            if (Failed != null)
            {
                Failed();
            }
        }

        /// <summary>
        /// Each Set method calls this first, so exactly one grid is visible afterwards.
        /// </summary>
        private void HideAll()
        {
            gridPictureReadyControls.Visibility = Visibility.Hidden;
            gridPreviewControls.Visibility = Visibility.Hidden;
            gridTimeoutControls.Visibility = Visibility.Hidden;
        }
        public void SetPreview()
        {
            HideAll();
            gridPreviewControls.Visibility = Visibility.Visible;
        }
        public void SetTimeout(int timeoutInMilliseconds)
        {
            HideAll();
            gridTimeoutControls.Visibility = Visibility.Visible;
            timer.Start();
        }
        public void SetPictureReady()
        {
            HideAll();
            gridPictureReadyControls.Visibility = Visibility.Visible;
            // The title takes the localized webcam file name and the time the picture became
            // ready, not the time it is accepted.
            title = new FileTitle(LanguageManager.Instance.Webcam_Filename, DateTime.Now);
        }
        #region UI interaction
        private void btnRetry_Click(object sender, EventArgs e)
        {
            OnRetry();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            OnPictureAccepted(title);
        }

        private void btnCancelTimeout_Click(object sender, EventArgs e)
        {
            OnCancelTimeout();
        }

        private void btnStartTimeout_Click(object sender, EventArgs e)
        {
            OnStartTimeout();
        }
        #endregion
    }
}
