using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Garsatra.Native;

namespace Garsatra.Screenshot.Crop
{
	/// <summary>
	/// The picture of all screens taken as a selection starts, and the enlarged piece of it around
	/// the cursor that the magnifier shows, with a cross on the middle pixel.
	/// </summary>
	public class MagnifierImage
	{
		private const int PixelsAround = 12;
		private const int Factor = 4;
		private const double Dpi = 96;

		private static readonly MagnifierImage instance = new MagnifierImage();

		private PictureBufferARGB screen;
		private PictureBufferARGB piece = new PictureBufferARGB(2 * PixelsAround + 1, 2 * PixelsAround + 1);
		private PictureBufferARGB enlarged = new PictureBufferARGB((2 * PixelsAround + 1) * Factor, (2 * PixelsAround + 1) * Factor);

		public static MagnifierImage Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Set for a frozen crop: the overlays show BackScreenshot and the area is cut from it.
		/// </summary>
		public bool Frozen { get; set; }

		/// <summary>
		/// All screens as PrepareBackScreenshot found them; its top-left pixel is the screen point
		/// (ScreenMeasures.Xmin, ScreenMeasures.Ymin).
		/// </summary>
		public BitmapSource BackScreenshot { get; private set; }

		/// <summary>
		/// The enlarged piece around the last position.
		/// </summary>
		public BitmapSource Bitmap { get; private set; }

		/// <summary>
		/// The colour of the pixel at the last position.
		/// </summary>
		public Color CenterColor { get; private set; }

		public int Width
		{
			get { return enlarged.Width; }
		}

		public int Height
		{
			get { return enlarged.Height; }
		}

		public void PrepareBackScreenshot()
		{
			System.Drawing.Rectangle bounds = SystemInformation.VirtualScreen;
			BackScreenshot = ScreenshotMaker.MakeAreaShot(bounds, false);
			screen = new PictureBufferARGB(bounds.Width, bounds.Height);
			screen.copyFromBitmapSource(BackScreenshot, new Int32Rect(0, 0, bounds.Width, bounds.Height));

			System.Drawing.Point cursor = Cursor.Position;
			SetNewPosition(new System.Drawing.Point(cursor.X - bounds.Left, cursor.Y - bounds.Top));
		}

		/// <summary>
		/// The position counts from the top-left of BackScreenshot; pixels beyond its edges are
		/// black.
		/// </summary>
		public void SetNewPosition(System.Drawing.Point position)
		{
			if (screen == null)
				return;

			byte a, r, g, b;
			for (int x = 0; x < piece.Width; x++)
			{
				for (int y = 0; y < piece.Height; y++)
				{
					int sx = position.X - PixelsAround + x;
					int sy = position.Y - PixelsAround + y;
					if (sx >= 0 && sy >= 0 && sx < screen.Width && sy < screen.Height)
					{
						screen.getPixel(sx, sy, out a, out r, out g, out b);
						piece.setPixel(x, y, 255, r, g, b);
					}
					else
						piece.setPixel(x, y, 255, 0, 0, 0);
				}
			}

			piece.getPixel(PixelsAround, PixelsAround, out a, out r, out g, out b);
			CenterColor = Color.FromRgb(r, g, b);
			piece.enlarge(Factor, ref enlarged);
			Bitmap = enlarged.toBitmapSource(Dpi, Dpi, PixelFormats.Bgr32);
		}
	}
}
