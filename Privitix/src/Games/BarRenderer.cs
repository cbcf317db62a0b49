/*
 * Draws a one-line banner, a fixed orange label followed by caller-supplied white text on a black
 * strip, and writes it to disk as a PNG or BMP image. RenderPicture measures both strings in DIPs
 * and draws them into a DrawingVisual. It then scales the size by the stored dpi, and
 * SaveVisualToPath rasterises and encodes the result.
 */
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garsatra.Games
{
    public class BarRenderer
    {
        private const double YOffset = 10;
        private const double XOffset = 15;
        private const double SpaceAfterLabel = 10;
        /// <summary>
        /// Defaults of 96 make the pixel size equal the DIP size, while 192 doubles both
        /// dimensions.
        /// </summary>
        private double dpiX = 96;
        private double dpiY = 96;
        /// <summary>
        /// Stays empty unless a text-taking constructor ran, in which case the image holds only the
        /// orange label.
        /// </summary>
        private string text = string.Empty;

        public BarRenderer() { }

        public BarRenderer(string theText)
        {
            text = theText;
        }

        public BarRenderer(double theDpiX, double theDpiY)
        {
            dpiX = theDpiX;
            dpiY = theDpiY;
        }

        public BarRenderer(double theDpiX, double theDpiY, string theText)
        {
            dpiX = theDpiX;
            dpiY = theDpiY;
            text = theText;
        }

        public void RenderMessage(string path, BarRendererFormat format)
        {
            RenderPicture(text, path, format);
        }

        private void RenderPicture(string label, string path, BarRendererFormat format)
        {
            FormattedText orangeText = FormatText("Garsatra", Color.FromArgb(255, 255, 144, 0));
            FormattedText text2Draw = FormatText(label, Colors.White);
            // Width is both side margins plus the two text widths and the gap; e.g. a label 80
            // wide and a text 120 wide give 30 + 80 + 10 + 120 = 240 DIPs.
            double width = 2 * XOffset + orangeText.Width + SpaceAfterLabel + text2Draw.Width;
            // Height uses only the orange label's height plus equal top and bottom margins.
            double height = YOffset + orangeText.Height + YOffset;

            DrawingVisual textVisual = new DrawingVisual();
            using (DrawingContext dc = textVisual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.Black, null, new Rect(new Size(width, height)));
                dc.DrawText(orangeText, new Point(XOffset, YOffset));
                // The second text's y is shifted so that its bottom edge lines up with the orange
                // label's bottom edge.
                dc.DrawText(text2Draw, new Point(XOffset + orangeText.Width + SpaceAfterLabel, YOffset + orangeText.Height - text2Draw.Height));
            }

            //calculate size in dots-per-inches
            int dotWidth = (int)(width * dpiX / 96.0);
            // For example, 240 × 40 DIPs at 144 dpi becomes 360 × 60 pixels, and the int cast
            // truncates any fraction.
            int dotHeight = (int)(height * dpiY / 96.0);

            SaveVisualToPath(textVisual, dotWidth, dotHeight, path, format);
        }

        private void SaveVisualToPath(DrawingVisual visual, int pixelWidth, int pixelHeight, string path, BarRendererFormat format)
        {
            // The bitmap is rendered at the renderer's dpi, matching the scaled pixel size, so content
            // drawn in DIPs fills the whole image.
            RenderTargetBitmap target = new RenderTargetBitmap(pixelWidth, pixelHeight, dpiX, dpiY, PixelFormats.Pbgra32);
            target.Render(visual);

            BitmapEncoder encoder;
            // For PNG the Pbgra32 render is converted to Rgb24 first, dropping the alpha channel,
            // whereas BMP encodes the render as is.
            if (format == BarRendererFormat.FormatPNG)
            {
                encoder = new PngBitmapEncoder();
                var src = new FormatConvertedBitmap();
                src.BeginInit();
                src.Source = target;
                src.DestinationFormat = PixelFormats.Rgb24;
                src.EndInit();

                encoder.Frames.Add(BitmapFrame.Create(src));
            } else
            {
                encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(target));
            }

            // FileMode.Create replaces any existing file at path.
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                encoder.Save(stream);
            }
        }

        private static FormattedText FormatText(string text, Color color)
        {
            var font = new Typeface(new FontFamily("Calibri"), FontStyles.Normal, FontWeights.SemiBold, FontStretches.Normal);
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, font, 20, new SolidColorBrush(color));
        }
    }
}
