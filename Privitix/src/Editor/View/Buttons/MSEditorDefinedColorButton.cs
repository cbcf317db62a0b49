/*
 * Draws the base button slices, then a rounded swatch of Color inset 5 pixels, one pixel lower in
 * Stroke. Color is a plain property, so a change shows only after the cache is rebuilt.
 */
using System.Windows;
using System.Windows.Media;

namespace Garsatra.Editor.View.Buttons
{
    public class MSEditorDefinedColorButton : MSEditorButton
    {
        public Color Color { get; set; }

        protected override void drawCache(DrawingContext dc, Rect rect)
        {
            base.drawCache(dc, rect);

            Brush br = new SolidColorBrush(Color);
            if (ButtonState == MSButtonState.Stroke)
            {
                dc.DrawRoundedRectangle(br, new Pen(Brushes.Transparent, 0), new Rect(5, 6, rect.Width - 10, rect.Height - 10), 4.0, 4.0);
                return;
            }
            dc.DrawRoundedRectangle(br, new Pen(Brushes.Transparent, 0), new Rect(5, 5, rect.Width - 10, rect.Height - 10), 4.0, 4.0);
        }
    }
}
