/*
 * Binding converter that negates a bool in both directions. Because it is also a markup extension,
 * it can be used inline without declaring a resource.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Helpers
{
    /// <summary>
    /// true => false, false => true; usable as {helpers:InverseBoolConverter}
    /// </summary>
    public class InverseBoolConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negation is its own inverse, so two-way bindings round-trip.
            return !(bool)value;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Hands back this same instance as the markup value.
            return this;
        }
    }
}
