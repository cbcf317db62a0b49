/*
 * Names the cursor styles: round, double round, text and custom.
 */
using System.Windows.Controls;
using Garsatra.Editor.Shapes;
using System.Windows;
using Garsatra.Editor.Controller;

namespace Garsatra.Editor.View.Components
{
    public enum CursorType { Round, DoubleRound, Text, Custom }
}
