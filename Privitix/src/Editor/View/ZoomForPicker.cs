/*
 * Shows a zoom factor as a rounded percentage and turns a percentage back into a factor. Example:
 * 1.25 displays as 125, and 125 converts back to 1.25.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Garsatra.Editor.View
{
    [ValueConversion(typeof(double), typeof(double))]
    public class ZoomForPicker : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double val = (double)value;
            return Math.Round(val * 100);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double val = (double)value;
            return val / 100;
        }
    }
}
