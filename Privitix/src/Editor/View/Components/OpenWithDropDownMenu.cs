/*
 * A drop-down menu anchored to the bottom-right corner, with its distance from the right edge set
 * by a dependency property. It fills its stack with OpenWithMenuItem rows for external
 * applications.
 */
using System.Windows;

namespace Garsatra.Editor.View.Components
{
    public class OpenWithDropDownMenu : DropDownMenu
    {
        /// <summary>
        /// The default is 100. As usual in WPF, the callback does not fire for the default, so the
        /// margin applies only once Right is assigned.
        /// </summary>
        public static DependencyProperty RightProperty =
        DependencyProperty.Register("Right", typeof(double), typeof(OpenWithDropDownMenu), new FrameworkPropertyMetadata((double)100, new PropertyChangedCallback(RightChanged)));

        public double Right
        {
            get { return (double)GetValue(RightProperty); }
            set { SetValue(RightProperty, value); }
        }

        private static void RightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            OpenWithDropDownMenu control = obj as OpenWithDropDownMenu;
            // Replaces the whole Margin with a right-only margin, so any left, top or bottom
            // margin set elsewhere is cleared on each change.
            control.Margin = new Thickness(0, 0, (double)e.NewValue, 0);
        }

        public OpenWithDropDownMenu()
            : base()
        {
            CanBeShown = true;
            VerticalAlignment = VerticalAlignment.Bottom;
            HorizontalAlignment = HorizontalAlignment.Right;
        }

        public override void SetCornerRadius(CornerRadius radius)
        {
            // The passed radius is ignored: only the top corners are rounded by 3, and the bottom
            // edge stays square.
            base.SetCornerRadius(new CornerRadius(3, 3, 0, 0));
        }

        public void AddApplication(SystemTools.ApplicationInfo info, int index, RunExternalEditor run)
        {
            // The index is passed through unchanged; the item later saves it as the selected
            // application and hands it to the runner.
            var item = new OpenWithMenuItem(info, index, run);
            stack.Children.Add(item);
        }
    }
}
