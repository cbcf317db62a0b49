/*
 * Holds an image as a flat byte array of 4 bytes per pixel, stored row by row with no padding and
 * in B, G, R, A order within each pixel. Pixels are filled from a BitmapSource or set one at a
 * time, and the buffer can be turned back into a BitmapSource. Enlarging copies each pixel into a
 * factor-by-factor block of a second buffer. It then overlays a cross on the enlarged middle
 * pixel: a darkened band plus lighter lines along its edges.
 */
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;

namespace Garsatra.Screenshot.Crop
{
    public class PictureBufferARGB: IPictureBufferARGB
    {
        private const int bytesPerPixel = 4;

        public int Height { get; private set; }
        public int Width { get; private set; }

        private int rawStride;
        private byte[] buffer;

        public PictureBufferARGB(int width, int height)
        {
            Height = height;
            Width = width;
            rawStride = width * bytesPerPixel;
            buffer = new byte[rawStride * height];
        }

        /// <summary>
        /// The offset is y*rawStride + x*4; for example, x 3 and y 2 in a 10-pixel-wide buffer give
        /// 80 + 12 = 92. Coordinates are not range-checked, so out-of-range values read a
        /// neighbouring row or throw IndexOutOfRangeException.
        /// </summary>
        public void getPixel(int x, int y, out byte A, out byte R, out byte G, out byte B)
        {
            int xpos = x * bytesPerPixel;
            int ypos = y * rawStride;

            B = buffer[xpos + ypos];
            G = buffer[xpos + ypos + 1];
            R = buffer[xpos + ypos + 2];
            A = buffer[xpos + ypos + 3];
        }

        public void setPixel(int x, int y, byte A, byte R, byte G, byte B)
        {
            int xpos = x * bytesPerPixel;
            int ypos = y * rawStride;

            buffer[xpos + ypos] = B; 
            buffer[xpos + ypos + 1] = G; 
            buffer[xpos + ypos + 2] = R;
            buffer[xpos + ypos + 3] = A; 
        }

        /// <summary>
        /// rawStride is used as the destination stride, so the source must use 4 bytes per pixel
        /// and sourceRect must fit within Width and Height.
        /// </summary>
        public void copyFromBitmapSource(BitmapSource bsource, Int32Rect sourceRect)
        {
            bsource.CopyPixels(sourceRect, buffer, rawStride, 0);
        }

        /// <summary>
        /// The format is passed through unchanged, but rawStride assumes 4 bytes per pixel. It
        /// should therefore be a 32-bit format whose byte order matches B, G, R, A, such as Bgra32.
        /// </summary>
        public BitmapSource toBitmapSource(double DpiX, double DpiY, PixelFormat format)
        {
            return BitmapSource.Create(
                Width, Height, DpiX, DpiY,
                format, null,
                buffer, rawStride);
        }

        public PictureBufferARGB enlarge(int factor)
        {
            PictureBufferARGB rv = new PictureBufferARGB(Width * factor, Height * factor);
            doEnlarge(factor, ref rv);

            return rv;
        }

        /// <summary>
        /// result must already be at least Width*factor by Height*factor; a null result is skipped
        /// silently.
        /// </summary>
        public void enlarge(int factor, ref PictureBufferARGB result)
        {
            if (result != null)
            {
                doEnlarge(factor, ref result);
            }
        }

        /// <summary>
        /// Each source pixel fills a block; with factor 3, pixel (2,1) is copied to x 6..8 and y
        /// 3..5.
        /// </summary>
        private void doEnlarge(int factor, ref PictureBufferARGB newBuffer)
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    byte A, B, G, R;
                    getPixel(x, y, out A, out R, out G, out B);
                    
                    int newX = x * factor;
                    int newY = y * factor;

                    for (int nx = 0; nx < factor; nx++)
                    {
                        for (int ny = 0; ny < factor; ny++)
                        {
                            newBuffer.setPixel(newX + nx, newY + ny, A, R, G, B);
                        }
                    }
                }
            }

            AddCross(ref newBuffer, factor, Width, Height);
            addExtraLinesToCross(ref newBuffer, factor, Width, Height);
        }

        /// <summary>
        /// The middle pixel index rounds down for even sizes, so a width of 4 gives column 1. With
        /// width 5 and factor 4, the band covers columns 8..11. Every pixel of that column band and
        /// of the matching row band outside the middle block is darkened twice, to 0.8*0.8 = 0.64
        /// of its value, so the middle block keeps its colour.
        /// </summary>
        public void AddCross(ref PictureBufferARGB imageBuffer, int factor, int pxWidth, int pxHeight)
        {
            int pxMiddleX = (pxWidth - 1) / 2;
            int pxMiddleY = (pxHeight - 1) / 2;

            int left = pxMiddleX * factor;
            int right = pxMiddleX * factor + factor;

            int top = pxMiddleY * factor;
            int bottom = pxMiddleY * factor + factor;

            for (int y = 0; y < imageBuffer.Height; y++)
            {
                if (y < top || y >= bottom)
                {
                    for (int x = left; x < right; x++)
                    {
                        mixMainCross(imageBuffer, x, y);
                        mixMainCross(imageBuffer, x, y);
                    }
                }
            }

            for (int x = 0; x < imageBuffer.Width; x++)
            {
                if (x < left || x >= right)
                {
                    for (int y = top; y < bottom; y++)
                    {
                        mixMainCross(imageBuffer, x, y);
                        mixMainCross(imageBuffer, x, y);
                    }
                }
            }
        }

        void mixMainCross(PictureBufferARGB img, int x, int y)
        {
            byte A,R,G,B;
            img.getPixel(x, y, out A, out R, out G, out B);

            R = (byte)(0.8 * R);
            G = (byte)(0.8 * G);
            B = (byte)(0.8 * B);

            img.setPixel(x, y, A, R, G, B);
        }

        /// <summary>
        /// The edge lines sit one pixel outside the band, so band columns 8..11 give lines at
        /// columns 7 and 12. Rows top and bottom are lightened the same way, except where x lies
        /// between left and right.
        /// </summary>
        private void addExtraLinesToCross(ref PictureBufferARGB lensImage, int factor, int pxWidth, int pxHeight)
        {
            int pxMiddleX = (pxWidth - 1) / 2;
            int pxMiddleY = (pxHeight - 1) / 2;

            int left = pxMiddleX * factor - 1;
            int right = left + factor + 1;

            int top = pxMiddleY * factor - 1;
            int bottom = top + factor + 1;

            for (int y = 0; y < lensImage.Height; y++)
            {
                if (y <= top || y >= bottom)
                {
                    mixExtraCross(lensImage, left, y);
                    mixExtraCross(lensImage, right, y);
                }
            }

            for (int x = 0; x < lensImage.Width; x++)
            {
                if (x < left || x > right)
                {
                    mixExtraCross(lensImage, x, top);
                    mixExtraCross(lensImage, x, bottom);
                }
            }
        }

        /// <summary>
        /// Scales each colour channel by 0.8 and adds 51, which lightens toward white without
        /// overflow: 255 stays 255 and 0 becomes 51. Alpha is kept.
        /// </summary>
        void mixExtraCross(PictureBufferARGB img, int x, int y)
        {
            byte A, R, G, B;
            img.getPixel(x, y, out A, out R, out G, out B);

            R = (byte)(0.8 * R + 51);
            G = (byte)(0.8 * G + 51);
            B = (byte)(0.8 * B + 51);

            img.setPixel(x, y, A, R, G, B);
        }
    }
}
