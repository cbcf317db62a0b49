/*
 * Callback type that takes a bitmap by reference and outputs a width and height for an index.
 */
using System.Windows.Controls;
using System.Windows;
using Garsatra.Editor.View.Components;
using System.Windows.Media.Imaging;


namespace Garsatra.Editor.Shapes
{
    public delegate void CacheUpdater(ref BitmapSource source, out double width, 
    out double height, int index);
}
