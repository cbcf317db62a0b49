/*
 * A TextBox that draws a light gray hint in its own font while it holds no text. Each text change
 * forces a redraw so the hint appears or disappears. Changing the hint also redraws, and gaining
 * focus selects the whole content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Garsatra
{
    public class Placeholder : TextBox
    {
        public static readonly DependencyProperty PlaceholderHintProperty;

        public Placeholder()
        {
            // Transparent so the hint drawn in OnRender, beneath the template's visuals, is not
            // covered.
            this.Background = System.Windows.Media.Brushes.Transparent;
        }

        static Placeholder()
        {
            // Defaults to an empty string, so no hint shows until one is set.
            PlaceholderHintProperty = DependencyProperty.Register("PlaceholderHint",
                typeof(string), typeof(Placeholder), new FrameworkPropertyMetadata(

                "",FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public string PlaceholderHint
        {
            get { return (string)GetValue(PlaceholderHintProperty); }
            set { SetValue(PlaceholderHintProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Forces OnRender to run again so the hint is shown or removed as Text becomes empty
            // or not.
            this.InvalidateVisual();
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            this.SelectAll();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (Text == "")
            {
                System.Windows.Media.FormattedText placeholder = new System.Windows.Media.FormattedText(
                    PlaceholderHint, 
                    System.Globalization.CultureInfo.CurrentCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new System.Windows.Media.Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch),
                    this.FontSize, 
                    System.Windows.Media.Brushes.LightGray);

                // Placed 3 units from the top-left corner, regardless of Padding.
                drawingContext.DrawText(placeholder, new System.Windows.Point(3, 3));
            }
        }
    }
}
