/*
 * Picks the localized caption for a shadow toggle from a bool binding value: true gives the
 * remove-shadow text and false gives the add-shadow text.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Garsatra.Editor.Shapes;
using Garsatra.Language;


namespace Garsatra.Editor.View
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class AddShadowToImageToStringConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so it must be a bool; a null would throw here.
            if ((bool)value)
                return LanguageManager.Instance.Editor_RemoveShadowFromImage;
            return LanguageManager.Instance.Editor_AddShadowToImage;
        }

        /// <summary>
        /// Converting back ignores its input and always returns false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
    }
}
