/*
 * Loads an image file into a raw pixel copy and can rebuild a WPF bitmap from it later.
 * FromBMPfile decodes the first frame into a tightly packed byte buffer along with its size, pixel
 * format and palette, and turns any failure into null. ToBitmapSource then writes that buffer into
 * a new WriteableBitmap at the caller's DPI.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garsatra
{
    public class MImage
    {
        int pixelWidth;
        int pixelHeight;
        int stride;
        byte[] imagebuffer;
        PixelFormat format;
        BitmapPalette palette;

        /// <summary>
        /// Returns null instead of throwing when the file cannot be opened or decoded.
        /// </summary>
        public static MImage FromBMPfile(string filepath)
        {
            try
            {
                return TryCreateFromBMP(filepath);
            }
            catch
            {
                return null;
            }
        }

        #region help functions declarations

        private static MImage TryCreateFromBMP(string filename)
        {
            MImage I = new MImage();
            using (System.IO.FileStream strm = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                // OnLoad decodes the pixels before the using block closes the stream.
                // PreservePixelFormat keeps the file's own format, so the buffer layout matches
                // the stored format.
                BitmapDecoder dec = BitmapDecoder.Create(
                    strm, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                BitmapFrame frame = dec.Frames[0];
                I.pixelWidth = frame.PixelWidth;
                I.pixelHeight = frame.PixelHeight;
                // Row length in bytes, rounded up with no extra padding: 10 pixels at 24 bits
                // gives (240+7)/8 = 30, and 3 pixels at 1 bit gives 1.
                I.stride = (frame.PixelWidth * frame.Format.BitsPerPixel + 7) / 8;
                I.imagebuffer = new byte[I.stride * I.pixelHeight];
                I.format = frame.Format;
                I.palette = frame.Palette;
                frame.CopyPixels(I.imagebuffer, I.stride, 0);
            }
            return I;

        }

        public BitmapSource ToBitmapSource(double dpiX, double dpiY)
        {
            var source = new WriteableBitmap(
                pixelWidth, pixelHeight, dpiX, dpiY, format, palette);

             var sourceRect = new System.Windows.Int32Rect(0, 0, pixelWidth, pixelHeight);
            source.WritePixels(sourceRect, imagebuffer, stride, 0);
            return source;
        }

        #endregion 

    }
}
