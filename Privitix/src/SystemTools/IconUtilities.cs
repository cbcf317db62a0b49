/*
 * Converts a System.Drawing icon into a WPF ImageSource by way of a GDI bitmap handle, which
 * ToImageSource frees before returning.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System;

namespace Garsatra.SystemTools
{
    static class IconUtilities
    {
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        public static ImageSource ToImageSource(Icon icon)
        {
            // GetHbitmap gives the caller a new GDI handle; without the DeleteObject below, every
            // call would leak one.
            IntPtr ptr = icon.ToBitmap().GetHbitmap();
            ImageSource source = Imaging.CreateBitmapSourceFromHBitmap(
                                     ptr,
                                     IntPtr.Zero,
                                     Int32Rect.Empty,
                                     BitmapSizeOptions.FromEmptyOptions());
            // SetLastError on the import lets Win32Exception pick up the reason DeleteObject
            // failed.
            if (!DeleteObject(ptr))//release the HBitmap
                throw new System.ComponentModel.Win32Exception();
            return source;

        }
    }
}
