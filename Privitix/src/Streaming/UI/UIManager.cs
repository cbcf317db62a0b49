using System;
using System.Windows;
using Garsatra.Measure;
using Garsatra.Streaming.UI;
using Garsatra.Webcam.Source;
using Garsatra.Webcam.WPF_UI;

namespace Garsatra.Native
{
    /// <summary>
    /// Owns one recording window and the webcam picture shown over the recorded area, so that the
    /// webcam is recorded with the screen.
    /// </summary>
    public class UIManager
    {
        /// <summary>
        /// The size of the capture window that AvicapSource creates.
        /// </summary>
        private const int WebcamPixelWidth = 640;
        private const int WebcamPixelHeight = 480;

        private BigWindow bigWindow;
        private WebcamWindow webcamWindow;
        private AvicapSource source;

        public BigWindow ShowWindow()
        {
            bigWindow = new BigWindow(this);
            bigWindow.PositionInUnitsChanged += (sender, e) => PlaceWebcam(e.RegionInUnits);
            bigWindow.Show();
            return bigWindow;
        }

        /// <summary>
        /// Shows the webcam in the bottom right corner of the region; false when no camera
        /// connects.
        /// </summary>
        public bool SetupWebcam(Rect region)
        {
            CloseWebcam();
            webcamWindow = new WebcamWindow
            {
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                ShowActivated = false,
                Owner = bigWindow,
                Width = MeasuresProvider.FromPixelsToUnitsX(WebcamPixelWidth),
                Height = MeasuresProvider.FromPixelsToUnitsY(WebcamPixelHeight)
            };
            PlaceWebcam(region);
            webcamWindow.Show();
            source = new AvicapSource(new WPFSafeInvoker(webcamWindow.Dispatcher));
            if (source.Register(webcamWindow.Handle))
            {
                source.Start();
                return true;
            }
            CloseWebcam();
            return false;
        }

        public void CloseWebcam()
        {
            if (source != null)
            {
                source.Dispose();
                source = null;
            }
            if (webcamWindow != null)
            {
                webcamWindow.Close();
                webcamWindow = null;
            }
        }

        /// <summary>
        /// Keeps the webcam inside the region where it fits, against its right and bottom edges.
        /// </summary>
        private void PlaceWebcam(Rect region)
        {
            if (webcamWindow == null)
            {
                return;
            }
            webcamWindow.Left = Math.Max(region.Left, region.Right - webcamWindow.Width);
            webcamWindow.Top = Math.Max(region.Top, region.Bottom - webcamWindow.Height);
        }
    }
}
