/*
 * Drives a Video for Windows capture driver through NativeAvicap. Register checks that a driver
 * exists, creates a capture child window inside the given host handle and connects driver 0 to it.
 * Start and Stop turn live preview in that window on and off, Save writes the current frame to a
 * DIB file, and Dispose disconnects the driver and destroys the window. The window handle and
 * isConnected are the state these calls share, so Register must run first; the other methods
 * either check for a zero handle or fall into their catch blocks.
 */
using System;
using Garsatra.Webcam.WPF_UI;
using Garsatra.Logs;


namespace Garsatra.Webcam.Source
{
    class AvicapSource
    {
        private const int PreviewRate = 1;
        private const int DeviceID = 0;

        private bool isConnected;
        private WPFSafeInvoker invoker;
        private IntPtr window;

        /// <summary>
        /// Capture window size in pixels, passed to capCreateCaptureWindow; nothing in this class
        /// changes it.
        /// </summary>
        private int width = 640, height = 480;
        public int Width { get { return width; } }
        public int Height { get { return height; } }

        public AvicapSource(WPFSafeInvoker theInvoker)
        {
            invoker = theInvoker;
        }
        /// <summary>
        /// Probes driver indices 0 through 9 and returns true if any of them answers with a
        /// description. An exception on one index is logged and the loop goes on. The buffers are
        /// padded to 100 characters to match the lengths passed with them.
        /// </summary>
        private bool FindDevices()
        {
            bool bRet = false;

            string capDrvName = "".PadRight(100);
            string capDrvVer = "".PadRight(100);

            for (Int16 index = 0; index < 10; index++)
            {
                //Driver的名称存放在capDrvName变量中，版本号存放在变量capDrvVer中
                try
                {
                    if (NativeAvicap.capGetDriverDescriptionA(index, ref capDrvName, 100, ref capDrvVer, 100))
                    {
                        bRet = true;
                    }
                }
                catch (Exception ex) { Logger.Instance.WriteExceptionToLog("Avicap detect source", ex); }
            }
            return bRet;
        }

        public bool Register(IntPtr windowHandle)
        {
            try
            {
                isConnected = false;

                if (!FindDevices())
                {
                    return false;
                }
                // The window is sized width by height at the host's top-left corner and parented
                // to windowHandle, so the preview appears inside the host window.
                window = NativeAvicap.capCreateCaptureWindow(string.Empty, 0x40000000 | 0x10000000, 0, 0, width, height, windowHandle, 0);

                if (window != IntPtr.Zero)
                {
                    // A nonzero reply means driver DeviceID connected, and only then are scaling
                    // and the preview rate set. Register returns this flag, so a zero handle from
                    // window creation also ends with false, without a log entry.
                    if (NativeAvicap.SendMessage(window, NativeAvicap.WM_CAP_DRIVER_CONNECT, DeviceID, 0) != 0)
                    {
                        isConnected = true;
                        NativeAvicap.SendMessage(window, NativeAvicap.WM_CAP_SET_SCALE, 1, 0);
                        NativeAvicap.SendMessage(window, NativeAvicap.WM_CAP_SET_PREVIEWRATE, PreviewRate, 0);
                    }
                    else
                    {
                        Logger.Instance.WriteMessageToLog("AvicapSource.Register", "Can't connect to webcam");
                    }
                }
            }
            catch
            {
                return false;
            }
            return isConnected;
        }

        public void Start()
        {
            try
            {
                // Nonzero wParam turns preview on. Before Register has created a window, this is a
                // no-op.
                if (window != IntPtr.Zero)
                {
                    NativeAvicap.SendMessage(window, NativeAvicap.WM_CAP_SET_PREVIEW, 1, 0);
                }
            }
            catch
            {
            }
        }
        public void Stop()
        {
            try
            {
                if (window != IntPtr.Zero)
                {
                    NativeAvicap.SendMessage(window, NativeAvicap.WM_CAP_SET_PREVIEW, 0, 0);
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Asks the driver to write the frame held by the capture window to filename. A nonzero
        /// reply counts as success, and any exception returns false.
        /// </summary>
        public bool Save(string filename)
        {
            try
            {
                return NativeAvicap.SendMessage(window, NativeAvicap.WM_CAP_FILE_SAVEDIB, 0, filename) != 0;
            }
            catch
            {
                return false;
            }
        }
        
        public void Dispose()
        {
            try
            {
                if (window != IntPtr.Zero)
                {
                    // Disconnect is sent only for a driver that Register actually connected; the
                    // capture window is destroyed either way.
                    if (isConnected)
                    {
                        NativeAvicap.SendMessage(window, NativeAvicap.WM_CAP_DRIVER_DISCONNECT, 0, 0);
                        isConnected = false;
                    }
                    FreeCaptureWindow();
                }
            }
            catch
            {
            }
        }
        private void FreeCaptureWindow()
        {
            try
            {
                NativeAvicap.DestroyWindow(window);
            }
            catch
            {
            }
        }
    }
}
