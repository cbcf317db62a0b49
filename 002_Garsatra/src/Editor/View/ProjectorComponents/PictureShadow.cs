using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Garsatra.Editor.View.ProjectorComponents
{
    public class PictureShadow
    {
        /// <summary>
        /// Opaque white fill for the rectangle the glow is drawn from; the glow, not the fill, is
        /// the visible shadow.
        /// </summary>
        private static Brush fakeRectBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

        public const double shadowOffsetTop = 15;
        public const double shadowOffsetBottom = 20;
        public const double shadowOffsetLeft = 15;
        public const double shadowOffsetRight = 15;

        public const double smallTopOffset = 8;
        public const double smallLeftOffset = 6;
        public const double smallRightOffset = 6;
        public const double smallBottomOffset = 2;

        public static void DrawShadowOnContext(DrawingContext dc, int pictureWidth, int pictureHeight)
        {
            DrawShadowOnContext(dc, 0, 0, pictureWidth, pictureHeight);
        }

        public static void DrawShadowOnContext(DrawingContext dc, double xoffset, double yoffset,
            double pictureWidth, double pictureHeight)
        {
            // Inset rectangle size, e.g. a 100x50 picture gives 88x40, so the glow starts slightly
            // inside the picture edges.
            double newNettoWidth = pictureWidth - smallLeftOffset - smallRightOffset; 
            double newNettoHeight = pictureHeight - smallTopOffset - smallBottomOffset;

            // Pictures too small for the inset (up to 12 wide or 10 high) fall back to a weaker
            // glow around the full rectangle, avoiding a zero or negative size.
            if (newNettoWidth > 0 && newNettoHeight > 0)
            {
                OuterGlowBitmapEffect glow_1 = new OuterGlowBitmapEffect();
                glow_1.GlowColor = Color.FromArgb(255, 50, 50, 50);
                glow_1.GlowSize = 18;
                glow_1.Opacity = 0.5;
                dc.PushEffect(glow_1, null);
                dc.DrawRectangle(fakeRectBrush, null,
                    new Rect(xoffset + smallLeftOffset, yoffset + smallTopOffset, newNettoWidth, newNettoHeight));
                // Pop must pair with PushEffect, or the glow would apply to everything drawn later
                // on the context.
                dc.Pop();
            }
            else
            {
                OuterGlowBitmapEffect glow_1 = new OuterGlowBitmapEffect();
                glow_1.GlowColor = Color.FromArgb(255, 50, 50, 50);
                glow_1.GlowSize = 10;
                glow_1.Opacity = 0.4;
                dc.PushEffect(glow_1, null);
                dc.DrawRectangle(fakeRectBrush, null,
                    new Rect(xoffset, yoffset, pictureWidth, pictureHeight));
                dc.Pop();
            }
        }
    }
}
