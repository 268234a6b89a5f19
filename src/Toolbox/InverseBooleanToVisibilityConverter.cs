using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ObreRel.Toolbox
{
    //
    // Summary:
    //      inveerse boolean and visibility converter (and mix of a combination of several values)
    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True collapses; false, null or a non-bool value shows.
            return ((value is bool) && (bool)value) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both map back to true.
            return (value is Visibility) && ((Visibility)value) != Visibility.Visible;
        }
    }
}
