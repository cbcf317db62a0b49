/*
 * Binding converter that maps a folder list to Visibility. It returns Collapsed for null, for
 * anything that isn't a List<Folder>, and for an empty list, and Visible for one or more folders.
 * ConvertBack throws, so the converter suits only one-way bindings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Garsatra.Editor.View.Components
{
    [ValueConversion(typeof(List<Folder>), typeof(Visibility))]
    public class FolderCountToVisibilityConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<Folder> items = value as List<Folder>;
            if (items == null || items.Count == 0)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IValueConverter members
    }
}
