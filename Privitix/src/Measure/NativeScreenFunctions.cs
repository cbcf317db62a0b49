/*
 * Imports the Win32 EnumDisplayMonitors call, which invokes the supplied delegate once per monitor
 * with its handle, device context and bounds, stopping early if the delegate returns false.
 */
using System;
using System.Runtime.InteropServices;

namespace Garsatra.Measure {
    internal static class NativeScreenFunctions {
        [DllImport("user32.dll", EntryPoint = "EnumDisplayMonitors")]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);

        public delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData);

        /// <summary>
        /// Field order must stay left, top, right, bottom to match the native rectangle passed by
        /// reference.
        /// </summary>
        public struct RECT {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
    }
}
