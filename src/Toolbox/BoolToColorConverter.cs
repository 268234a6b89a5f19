/*
 * Turns a bound value into a brush for one-way WPF bindings: Green when it is the bool false, and
 * Red for true, null or any non-bool value.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ObreRel.Toolbox
{
    //
    // Summary:
    //      boolean and color converter (and mix of a combination of several values)
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool input, null included, falls through to Red.
            if (value is bool && (bool)value == false)
            {
                return Brushes.Green;
            }
            return Brushes.Red;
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
