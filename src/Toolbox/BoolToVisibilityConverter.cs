/*
 * Converts between bool and Visibility in both directions, and a string parameter "Invert" (any
 * letter case) flips the result each way; false maps to Hidden, which keeps the element's layout
 * space, rather than to Collapsed.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ObreRel.Toolbox
{
    //
    // Summary:
    //      boolean and visibility converter (and mix of a combination of several values)
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-bool values count as false.
            bool bValue = value is bool && (bool)value;
            string strParam = parameter as string;

            if (strParam != null && strParam.Equals("Invert", StringComparison.OrdinalIgnoreCase))
            {
                bValue = !bValue;
            }

            // Example: true with "Invert" becomes false, giving Hidden.
            return (bValue ? Visibility.Visible : Visibility.Hidden);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Visibility)
            {
                var bValue = (Visibility)value == Visibility.Visible;
                string strParam = parameter as string;

                if (strParam != null && strParam.Equals("Invert", StringComparison.OrdinalIgnoreCase))
                {
                    bValue = !bValue;
                }

                return bValue;
            }

            // A non-Visibility value yields false even when "Invert" is given.
            return false;
        }
    }
}
