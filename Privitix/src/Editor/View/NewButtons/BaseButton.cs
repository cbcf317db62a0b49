using System.Windows.Controls;
using System.Windows.Media;

namespace Garsatra.Editor.View.NewButtons
{
    /// <summary>
    /// Base of the toolbar buttons: a transparent canvas that takes the pointer over its whole
    /// area and draws itself again on Refresh when its state changes.
    /// </summary>
    public abstract class BaseButton : Canvas
    {
        protected BaseButton()
        {
            Background = Brushes.Transparent;
        }

        protected void Refresh()
        {
            InvalidateVisual();
        }
    }
}
