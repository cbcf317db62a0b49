using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Garsatra.Editor.View.Components
{
    /// <summary>
    /// One entry of a DropDownMenu: it lights up under the pointer, and a left click chooses it and
    /// closes the menu that holds it.
    /// </summary>
    public class DropDownItem : Border
    {
        private static readonly Brush highlight = new SolidColorBrush(Color.FromArgb(255, 70, 110, 170));

        public DropDownItem()
        {
            // A nearly transparent background keeps the whole entry clickable.
            Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
            Cursor = Cursors.Hand;
        }

        protected void SetChild(UIElement child)
        {
            Child = child;
        }

        protected virtual void ItemChosen()
        {
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            Background = highlight;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
        }

        /// <summary>
        /// The press stays here, so the window's click handling does not close the menu first.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            DropDownMenu menu = (Parent as FrameworkElement)?.Parent as DropDownMenu;
            if (menu != null)
            {
                menu.Hide();
            }
            ItemChosen();
            e.Handled = true;
        }
    }
}
