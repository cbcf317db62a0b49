/*
 * Converts a LineStyle binding value into a button state for two buttons, one per style, so the
 * button that matches the current style shows as pressed and the other as active.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Garsatra.Editor.View.Buttons;
using Garsatra.Editor.Parameters;

namespace Garsatra.Editor.Controller
{
    [ValueConversion(typeof(LineStyle), typeof(MSButtonState))]
    public class LineTypeToSolidButtonStateConverter : IValueConverter
    {

        public object Convert(object value, Type targetType,
            object Parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed to LineStyle, so a null value or a value that is not a
            // LineStyle throws. For Dashed this returns Active.
            return (LineStyle)value == LineStyle.Solid ? MSButtonState.Pressed : MSButtonState.Active;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(LineStyle), typeof(MSButtonState))]
    public class LineTypeToDashedButtonStateConverter : IValueConverter
    {

        public object Convert(object value, Type targetType,
            object Parameter, System.Globalization.CultureInfo culture)
        {
            // Mirror of the solid converter: Dashed gives Pressed, and Solid or any other style
            // gives Active.
            return (LineStyle)value == LineStyle.Dashed ? MSButtonState.Pressed : MSButtonState.Active;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
