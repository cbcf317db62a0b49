/*
 * Pairs a native window handle with a double-precision bounding rectangle.
 */
using System;
using System.Windows;

namespace Garsatra.Screenshot
{
    public struct WindowsRectInfo
    {
        public Rect wndRect;
        public IntPtr wndHandle;
    }
}
