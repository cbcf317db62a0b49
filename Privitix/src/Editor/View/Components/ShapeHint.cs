/*
 * Builds a hint panel from two stacked text blocks; Title and Description write straight into
 * them, and an empty description collapses so the panel shrinks to the title alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Garsatra.Editor.View.Components
{
    /// <summary>
    /// The tool hint shown under the toolbar: a bold title over a description, which is left out
    /// when empty.
    /// </summary>
    public class ShapeHint : Border
    {
        private TextBlock title;
        private TextBlock description;

        public ShapeHint()
        {
            Background = new SolidColorBrush(Color.FromArgb(230, 40, 40, 40));
            CornerRadius = new CornerRadius(3);
            Padding = new Thickness(8, 5, 8, 5);
            // The hint ignores the pointer, so it never takes hover or clicks from what lies
            // beneath it.
            IsHitTestVisible = false;
            title = new TextBlock { Foreground = Brushes.White, FontWeight = FontWeights.Bold };
            description = new TextBlock { Foreground = Brushes.GhostWhite };
            var panel = new StackPanel();
            panel.Children.Add(title);
            panel.Children.Add(description);
            Child = panel;
        }

        public string Title
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public string Description
        {
            get { return description.Text; }
            set
            {
                description.Text = value;
                // Collapsed rather than Hidden, so an empty description takes no room below the
                // title; null and an empty string are treated alike.
                description.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
