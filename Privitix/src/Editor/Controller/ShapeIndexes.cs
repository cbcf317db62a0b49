/*
 * Numbers the editor tools, Pen 0 through Blur 7.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;
using Garsatra.Editor.View.Components;
using Garsatra.Editor.Shapes;

namespace Garsatra.Editor.Controller
{
    public enum ShapeIndexes
    {
        Pen,
        Rect,
        Line,
        Oval,
        Arrow,
        Text,
        Bubble,
        Blur,
        /// <summary>
        /// Crop jumps to 10, leaving 8 and 9 unnamed.
        /// </summary>
        Crop = 10,
    };
}
