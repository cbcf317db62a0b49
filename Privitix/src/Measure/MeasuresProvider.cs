/*
 * Holds the unit-to-pixel factors as shared state. They start at 1 (96 DPI) until code assigns
 * them, and the conversions multiply units by them or divide pixels by them.
 */
namespace Garsatra.Measure
{
    /// <summary>
    /// Converts between screen pixels and WPF units with the factors the main window reads from
    /// its device transform (1.25 at 120 DPI).
    /// </summary>
    public static class MeasuresProvider
    {
        private const double UnitsPerInch = 96;

        static MeasuresProvider()
        {
            XfromUnitsToPixelsFactor = 1;
            YfromUnitsToPixelsFactor = 1;
        }

        public static double XfromUnitsToPixelsFactor { get; set; }
        public static double YfromUnitsToPixelsFactor { get; set; }

        public static double DpiX
        {
            // Example: a factor of 1.25 gives 96 × 1.25 = 120 DPI.
            get { return UnitsPerInch * XfromUnitsToPixelsFactor; }
        }

        public static double DpiY
        {
            get { return UnitsPerInch * YfromUnitsToPixelsFactor; }
        }

        public static double FromPixelsToUnitsX(this double pixels)
        {
            // Example: at a factor of 1.25, 150 pixels become 120 units; FromUnitsToPixelsX turns
            // them back into 150.
            return pixels / XfromUnitsToPixelsFactor;
        }

        public static double FromPixelsToUnitsX(this int pixels)
        {
            return FromPixelsToUnitsX((double)pixels);
        }

        public static double FromPixelsToUnitsY(this double pixels)
        {
            return pixels / YfromUnitsToPixelsFactor;
        }

        public static double FromUnitsToPixelsX(double units)
        {
            return units * XfromUnitsToPixelsFactor;
        }

        public static double FromUnitsToPixelsY(double units)
        {
            return units * YfromUnitsToPixelsFactor;
        }
    }
}
