/*
 * WPF value converter that turns a category number into its display name.
 */
using System;
using System.Windows.Data;

namespace Garsatra.VideoShare
{
    [ValueConversion(typeof(object), typeof(String))]
    public class CategoryConverter : IValueConverter
    {
        /// <summary>
        /// Parses the text of value as an int, so 12 or "12" gives 12, and returns
        /// YoutubeCategories[12].ShownName. Null, non-numeric text or any exception from the lookup
        /// all yield an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int category;
            string categoryName = string.Empty;

            if (value != null && Int32.TryParse(value.ToString(), out category))
            {
                try
                {
                    categoryName = VideoShareWindow.YoutubeCategories[category].ShownName;
                }
                catch
                {}
            }

            return categoryName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back always throws, so a binding that writes to its source through this
            // converter fails.
            throw new NotSupportedException();
        }
    }
}
