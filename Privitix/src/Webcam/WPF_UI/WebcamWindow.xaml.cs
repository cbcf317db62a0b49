/*
 * Main webcam window that exposes its Win32 handle for the capture driver and reports its closing
 * through WindowClosed.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Garsatra.Webcam.WPF_UI
{
    public partial class WebcamWindow : Window
    {
        public WebcamWindow()
        {
            InitializeComponent();
        }
	
	
        public IntPtr Handle
        {
            get
            {
                // The handle is zero until the window has been shown, which is why WPFInterface
                // shows this window before it creates the source.
                WindowInteropHelper h = new WindowInteropHelper(this);
                return h.Handle;
            }
        }
        
        public event EventHandler WindowClosed;
        protected void OnWindowClosed()
        {
            if (WindowClosed != null)
            {
                WindowClosed(this, EventArgs.Empty);
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            OnWindowClosed();
        }
    }
}
