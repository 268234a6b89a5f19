/*
 * Maps a bound value to DataGrid header visibility for one-way bindings: the bool true shows
 * column headers only, while false, null or any non-bool value hides all headers.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace ObreRel.Toolbox
{
    //
    // Summary:
    //      boolean and visibility converter (and mix of a combination of several values)
    public class BoolToHeadersVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value == true)
            {
                return DataGridHeadersVisibility.Column;
            }
            return DataGridHeadersVisibility.None;
        }

        /// <summary>
        /// Throws, so only source-to-target bindings can use this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
