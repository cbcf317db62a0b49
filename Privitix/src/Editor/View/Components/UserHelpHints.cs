/*
 * Delegate types for showing, closing and filling help hints and for launching an external editor.
 */
using System.Windows;
using System.Windows.Controls;
using Garsatra.Editor.Controller;

namespace Garsatra.Editor.View.Components
{
    public delegate void HintShower();
    public delegate void HintCloser();
    public delegate void HintContentsSetter(string title, string text, double left);
    public delegate void RunExternalEditor(int index, string fullpath, string friendlyName);
    /// <summary>
    /// The order differs from ShapeIndexes: Arrow is 0 here, while Pen is 4.
    /// </summary>
    public enum HintIndex { Arrow, Rectangle, Line, Oval, Pen, Text, Bubble, Blur, Crop, Resize };
}
