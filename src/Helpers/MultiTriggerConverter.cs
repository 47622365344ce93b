using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalvoVel.Helpers
{
    /// <summary>
    /// Text length => true when something has been entered (for MultiTrigger conditions)
    /// </summary>
    public class MultiTriggerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects an int such as a text length; null throws.
            return (int)value > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
