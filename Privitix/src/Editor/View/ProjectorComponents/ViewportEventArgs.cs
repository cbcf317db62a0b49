/*
 * Event data that holds a viewport width and height in public fields, set by the constructor
 * without any checks.
 */
using System;
using System.Windows;

namespace Garsatra.Editor.View.ProjectorComponents
{
    public class ViewportEventArgs:EventArgs
    {

        public double ViewportWidth;
        public double ViewportHeight;

        public ViewportEventArgs(double viewportWidth, double viewportHeight)
            : base()
        {
            ViewportWidth = viewportWidth;
            ViewportHeight = viewportHeight;
        }
    }
}
