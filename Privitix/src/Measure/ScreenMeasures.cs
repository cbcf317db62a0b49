/*
 * Takes one snapshot of a screen's outer bounds and working area, in whole pixels, when the object
 * is built. It then returns each edge and size either as stored or turned into units through
 * MeasuresProvider, and works out right and bottom edges by adding. Static members read the left
 * and top of the virtual screen that all monitors cover together. SameWith tells whether two
 * snapshots describe the same screen rectangle.
 */
using System.Windows;
using System.Windows.Forms;
using System.Drawing;

namespace Garsatra.Measure
{
	/// <summary>
	/// Screen measures
	/// </summary>
	public class ScreenMeasures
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
				// The unit value is converted again on every read and never cached, so it follows
				// whatever MeasuresProvider returns at that moment.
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
				// Matches Rectangle.Bottom: a screen at top 0 with height 1080 gives 1080, which
				// is the first row below the screen.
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

		public int WorkingAreaTopInPixels
		{
			get
			{
				return workingAreaTopInPixels;
			}
		}

		public double WorkingAreaTopInUnits
		{
			get
			{
				return MeasuresProvider.FromPixelsToUnitsY(workingAreaTopInPixels);
			}
		}

		public int WorkingAreaLeftInPixels
		{
			get
			{
				return workingAreaLeftInPixels;
			}
		}

		public double WorkingAreaLeftInUnits
		{
			get
			{
				return MeasuresProvider.FromPixelsToUnitsX(workingAreaLeftInPixels);
			}
		}

		public int WorkingAreaHeightInPixels
		{
			get
			{
				return workingAreaHeightInPixels;
			}
		}

		public double WorkingAreaHeightInUnits
		{
			get
			{
				return MeasuresProvider.FromPixelsToUnitsY(workingAreaHeightInPixels);
			}
		}

		public int WorkingAreaWidthInPixels
		{
			get
			{
				return workingAreaWidthInPixels;
			}
		}

		public double WorkingAreaWidthInUnits
		{
			get
			{
				return MeasuresProvider.FromPixelsToUnitsX(workingAreaWidthInPixels);
			}
		}

		/// <summary>
		/// Computed in units, so rounding can differ slightly from converting
		/// WorkingAreaRightInPixels.
		/// </summary>
		public double WorkingAreaRightInUnits
		{
			get
			{
				return WorkingAreaLeftInUnits + WorkingAreaWidthInUnits;
			}
		}

		public double WorkingAreaBottomInUnits
		{
			get
			{
				return WorkingAreaTopInUnits + WorkingAreaHeightInUnits;
			}
		}

		public int WorkingAreaRightInPixels
		{
			get
			{
				// Built from the stored pixel fields, so this stays an exact integer, unlike
				// WorkingAreaRightInUnits.
				return workingAreaLeftInPixels + workingAreaWidthInPixels;
			}
		}

		public int WorkingAreaBottomInPixels
		{
			get
			{
				return workingAreaTopInPixels + workingAreaHeightInPixels;
			}
		}


		/// <summary>
		/// Left edge of the area that all screens cover together, in pixels.
		/// </summary>
		public static double Xmin
		{
			get
			{
				// This can be negative when a monitor is placed left of or above the primary one.
				// The int is widened to double.
				return SystemInformation.VirtualScreen.Left;
			}
		}

		/// <summary>
		/// Top edge of the area that all screens cover together, in pixels.
		/// </summary>
		public static double Ymin
		{
			get
			{
				return SystemInformation.VirtualScreen.Top;
			}
		}

		/// <summary>
		/// Constructor by known screen
		/// </summary>
		public ScreenMeasures(Screen screen)
		{
			// Rectangle is a struct, so its values are copied here. A later change to the screen
			// layout does not reach this object.
			Rectangle bounds = screen.Bounds;
			topInPixels = bounds.Top;
			leftInPixels = bounds.Left;
			heightInPixels = bounds.Height;
			widthInPixels = bounds.Width;
			
			Rectangle workingArea = screen.WorkingArea;
			workingAreaTopInPixels = workingArea.Top;
			workingAreaLeftInPixels = workingArea.Left;
			workingAreaHeightInPixels = workingArea.Height;
			workingAreaWidthInPixels = workingArea.Width;
		}

		/// <summary>
		/// Checks whether this measures are the one as "measures" are.
		/// </summary>
		public bool SameWith(ScreenMeasures measures)
		{
			// Only the outer bounds are compared, so two snapshots whose working areas differ, as
			// after moving the taskbar, still count as the same. A null argument throws.
			return topInPixels == measures.topInPixels && leftInPixels == measures.leftInPixels && widthInPixels == measures.widthInPixels && heightInPixels == measures.heightInPixels;
		}

		/// <summary>
		/// These fields are set only in the constructor and never written again.
		/// </summary>
		private int topInPixels;

		private int leftInPixels;

		private int heightInPixels;

		private int widthInPixels;

		private int workingAreaTopInPixels;

		private int workingAreaLeftInPixels;

		private int workingAreaHeightInPixels;

		private int workingAreaWidthInPixels;
	}
}
