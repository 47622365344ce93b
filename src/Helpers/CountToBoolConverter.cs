/*
 * Binding converter that turns a count into true when it is above zero.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalvoVel.Helpers
{
    /// <summary>
    /// Count => true when there is at least one
    /// </summary>
    public class CountToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so anything but a boxed int throws.
            return (int)value > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: converting back always throws.
            throw new NotSupportedException();
        }
    }
}
