/*
 * Color swatch button that draws the base button slices, then a rounded rectangle filled with
 * ShapeColor and inset 5 pixels from each side. ShapeColor binds two-way by default, and each
 * change rebuilds the per-state cache and redraws.
 */
using System.Windows;
using System.Windows.Media;

namespace Garsatra.Editor.View.Buttons
{
    public class MSEditorColorPicker : MSEditorButton
    {
        public static readonly DependencyProperty ShapeColorProperty =
        DependencyProperty.Register("ShapeColor", typeof(Color), typeof(MSEditorColorPicker),
            new FrameworkPropertyMetadata(Colors.Blue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ColorChangedCallback));

        public Color ShapeColor
        {
            get { return (Color)GetValue(ShapeColorProperty); }
            set { SetValue(ShapeColorProperty, value); }
        }

        public MSEditorColorPicker()
            : base()
        {
        }

        private static void ColorChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as MSEditorColorPicker).updateCache();
            (obj as MSEditorColorPicker).InvalidateVisual();
        }

        protected override void drawCache(DrawingContext dc, Rect rect)
        {
            base.drawCache(dc, rect);

            Brush br = new SolidColorBrush(ShapeColor);
            // In Stroke the swatch drops one pixel to match the pressed look. For example, a 30 by
            // 22 button gives (5,6,20,12) instead of (5,5,20,12).
            if (ButtonState == MSButtonState.Stroke)
            {
                dc.DrawRoundedRectangle(br, new Pen(Brushes.Transparent, 0), new Rect(5, 6, rect.Width - 10, rect.Height - 10), 4.0, 4.0);
            }
            else
            {
                dc.DrawRoundedRectangle(br, new Pen(Brushes.Transparent, 0), new Rect(5, 5, rect.Width - 10, rect.Height - 10), 4.0, 4.0);
            }   
        }
    }
}
