/*
 * Declares the avicap32 and user32 calls and capture-window message numbers: a caller creates a
 * capture window, drives it by sending these messages through the SendMessage wrappers, and
 * destroys it with DestroyWindow.
 */
using System;
using System.Runtime.InteropServices;

namespace Garsatra.Webcam.Source
{
    /// <summary>
    /// Video for Windows capture (avicap32) and the window calls that drive a capture window.
    /// </summary>
    static class NativeAvicap
    {
        /// <summary>
        /// Capture messages are offsets from 0x400, the first message number Windows leaves to
        /// applications; driver connect, for example, is 0x400 + 10 = 0x40A.
        /// </summary>
        public const int WM_CAP_START = 0x400;
        public const int WM_CAP_DRIVER_CONNECT = WM_CAP_START + 10;
        public const int WM_CAP_DRIVER_DISCONNECT = WM_CAP_START + 11;
        public const int WM_CAP_FILE_SAVEDIB = WM_CAP_START + 25;
        public const int WM_CAP_SET_PREVIEW = WM_CAP_START + 50;
        public const int WM_CAP_SET_PREVIEWRATE = WM_CAP_START + 52;
        public const int WM_CAP_SET_SCALE = WM_CAP_START + 53;

        /// <summary>
        /// Fills the name and version buffers (padded strings of the given lengths) of driver
        /// index; false when there is no such driver.
        /// </summary>
        [DllImport("avicap32.dll", CharSet = CharSet.Ansi)]
        public static extern bool capGetDriverDescriptionA(short wDriverIndex,
            [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpszName, int cbName,
            [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpszVer, int cbVer);

        /// <summary>
        /// EntryPoint binds the ANSI export, so callers use the name without the A suffix.
        /// </summary>
        [DllImport("avicap32.dll", EntryPoint = "capCreateCaptureWindowA", CharSet = CharSet.Ansi)]
        public static extern IntPtr capCreateCaptureWindow(string lpszWindowName, int dwStyle, int x, int y, int nWidth, int nHeight, IntPtr hWndParent, int nID);

        [DllImport("user32.dll")]
        public static extern bool DestroyWindow(IntPtr hWnd);

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            // Widening both int arguments to IntPtr fits the pointer-sized parameters of 32- and
            // 64-bit processes; the pointer-sized result is cut back to int.
            return (int)SendMessageA(hWnd, msg, (IntPtr)wParam, (IntPtr)lParam);
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, string lParam)
        {
            // For messages whose lParam is text, such as a file name, the string is passed as an
            // ANSI buffer.
            return (int)SendMessageA(hWnd, msg, (IntPtr)wParam, lParam);
        }

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr SendMessageA(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr SendMessageA(IntPtr hWnd, int msg, IntPtr wParam, string lParam);
    }
}
