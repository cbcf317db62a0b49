/*
 * Reads the monitors from Windows Forms on each call, so a display change shows up on the next
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Garsatra.Measure
{
    /// <summary>
    /// The monitors, in pixels, as ScreenMeasures and BigScreenMeasures.
    /// </summary>
    public static class ScreenProvider
    {
        public static ScreenMeasures PrimaryScreen
        {
            get { return new ScreenMeasures(Screen.PrimaryScreen); }
        }

        public static IEnumerable<BigScreenMeasures> EnumerateBigScreens()
        {
            // ToList copies the bounds once, in Screen.AllScreens order, so later enumeration does
            // not read the monitors again.
            return Screen.AllScreens.Select(s => new BigScreenMeasures(s.Bounds.Left, s.Bounds.Top, s.Bounds.Width, s.Bounds.Height)).ToList();
        }
    }
}
