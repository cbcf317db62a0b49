/*
 * Binding converter that shows an element only for a non-empty string; null, empty text and any
 * non-string value give Collapsed. Converting back always yields an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Garsatra.Editor.View.Components
{
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Visibility.Collapsed;
            if (null != (value as string) && (value as string) != "")
            {
                visibility = Visibility.Visible;
            }
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "";
        }
    }
}
