/*
 * Holds a fixed screen rectangle in pixels, set once through the constructor, and works out the
 * far edges and unit-based values from it on each read. Horizontal values go through
 * MeasuresProvider's X conversion and vertical ones through its Y conversion.
 */
using System.Windows;
namespace Garsatra.Measure
{
	/// <summary>
	/// Big screen measures
	/// </summary>
	public class BigScreenMeasures
	{
		public int TopInPixels
		{
			get
			{
				return topInPixels;
			}
		}

		public double TopInUnits
		{
			get
			{
				// Recomputed on every read, so it follows whatever scale MeasuresProvider applies
				// at that moment.
				return MeasuresProvider.FromPixelsToUnitsY(topInPixels);
			}
		}

		public int LeftInPixels
		{
			get
			{
				return leftInPixels;
			}
		}

		public double LeftInUnits
		{
			get
			{
				return MeasuresProvider.FromPixelsToUnitsX(leftInPixels);
			}
		}

		public int HeightInPixels
		{
			get
			{
				return heightInPixels;
			}
		}

		public double HeightInUnits
		{
			get
			{
				return MeasuresProvider.FromPixelsToUnitsY(heightInPixels);
			}
		}

		public int WidthInPixels
		{
			get
			{
				return widthInPixels;
			}
		}

		public double WidthInUnits
		{
			get
			{
				return MeasuresProvider.FromPixelsToUnitsX(widthInPixels);
			}
		}

		public int BottomInPixels
		{
			get
			{
				// Edge just past the last row: a top of 100 with a height of 50 gives 150.
				return topInPixels + heightInPixels;
			}
		}

		public int RightInPixels
		{
			get
			{
				return leftInPixels + widthInPixels;
			}
		}


		/// <summary>
		/// Constructor by known top-left angle mesures.
		/// </summary>
		public BigScreenMeasures(int left, int top, int width, int height)
		{
			topInPixels = top;
			leftInPixels = left;
			heightInPixels = height;
			widthInPixels = width;

		}

		/// <summary>
		/// Checks whether this measures are the one as "measures" are.
		/// </summary>
		public bool SameWith(BigScreenMeasures measures)
		{
			// Compares the pixel fields only. The argument must not be null, because its fields
			// are read directly.
			return topInPixels == measures.topInPixels && leftInPixels == measures.leftInPixels && widthInPixels == measures.widthInPixels && heightInPixels == measures.heightInPixels;
		}

		private int topInPixels;

		private int leftInPixels;

		private int heightInPixels;

		private int widthInPixels;
	}
}
