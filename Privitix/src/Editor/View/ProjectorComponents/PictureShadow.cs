/*
 * Draws a dark blurred glow with a white rectangle over it, into a caller's DrawingContext, as the
 * backdrop for a picture. The glow is rendered off-screen into a bitmap and then drawn as an
 * image. The public overloads choose the rectangle and glow strength, and DrawGlow does the
 * drawing.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Garsatra.Editor.View.ProjectorComponents
{
    public class PictureShadow
    {
        /// <summary>
        /// Opaque white, drawn over the glow's center so only the blurred rim shows.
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
            // The small offsets inset the glow, e.g. a 200x150 picture gives a 188x140 rectangle
            // at (6, 8) with an 18-unit glow at half opacity.
            double newNettoWidth = pictureWidth - smallLeftOffset - smallRightOffset; 
            double newNettoHeight = pictureHeight - smallTopOffset - smallBottomOffset;

            if (newNettoWidth > 0 && newNettoHeight > 0)
            {
                DrawGlow(dc, new Rect(xoffset + smallLeftOffset, yoffset + smallTopOffset, newNettoWidth, newNettoHeight), 18, 0.5);
            }
            else
            {
                DrawGlow(dc, new Rect(xoffset, yoffset, pictureWidth, pictureHeight), 10, 0.4);
            }
        }

        /// <summary>
        /// A dark glow of the given size around rect, under the white rectangle itself. A pushed
        /// BitmapEffect no longer renders since WPF 4, so the glow is a blurred rectangle drawn as
        /// an image.
        /// </summary>
        private static void DrawGlow(DrawingContext dc, Rect rect, double glowSize, double opacity)
        {
            DrawingVisual glow = new DrawingVisual();
            glow.Effect = new BlurEffect { Radius = glowSize };
            using (DrawingContext glowContext = glow.RenderOpen())
            {
                // The alpha value is truncated, so an opacity of 0.5 gives 127. The rectangle is
                // placed glowSize in from the corner, which leaves a margin on every side for the
                // blur to spread into.
                glowContext.DrawRectangle(new SolidColorBrush(Color.FromArgb((byte)(255 * opacity), 50, 50, 50)), null,
                    new Rect(glowSize, glowSize, rect.Width, rect.Height));
            }
            // At 96 DPI one pixel matches one device-independent unit. A 188x140 rectangle with an
            // 18-unit glow needs a 224x176 bitmap.
            var image = new RenderTargetBitmap((int)(rect.Width + 2 * glowSize), (int)(rect.Height + 2 * glowSize), 96d, 96d, PixelFormats.Pbgra32);
            image.Render(glow);
            // Moving the image back by glowSize lines its inner rectangle up with rect.
            dc.DrawImage(image, new Rect(rect.X - glowSize, rect.Y - glowSize, image.Width, image.Height));
            // Drawn after the image so it sits on top of the glow.
            dc.DrawRectangle(fakeRectBrush, null, rect);
        }
    }
}
