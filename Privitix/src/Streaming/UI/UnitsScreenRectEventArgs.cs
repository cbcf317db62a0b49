/*
 * Event data that carries one screen region, fixed when constructed and read through
 * RegionInUnits.
 */
using System;
using System.Windows;

namespace Garsatra.Streaming.UI
{
	public class UnitsScreenRectEventArgs : EventArgs
	{
		private Rect rect;

		public Rect RegionInUnits {
			get {
				return rect;
			}
		}

		public UnitsScreenRectEventArgs (Rect unitsRegion)
		{
			rect = unitsRegion;
		}
	}
}
