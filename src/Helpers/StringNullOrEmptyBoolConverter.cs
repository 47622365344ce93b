using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalvoVel.Helpers
{
    /// <summary>
    /// Text => true when it is not null or empty
    /// </summary>
    public class StringNullOrEmptyBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-string value, such as a number, gives false because the cast yields null.
            return !string.IsNullOrEmpty(value as string);
        }

        /// <summary>
        /// One-way only; a two-way binding through this converter throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
