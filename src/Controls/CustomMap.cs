/*
 * A Map subclass with two bindable properties, a center Location and a pin list, which keep their
 * values in the bindable store so XAML bindings can set them. The constructor subscribes to
 * MapClicked, so each tap on any instance is broadcast through MessagingCenter with sender
 * "CustomMap" and message "NewLocationInfo".
 */
using System.Collections.Generic;
using DalvoVel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DalvoVel.Controls
{
    /// <summary>
    /// Map bound to a center location and pins; a tap on the map sends "NewLocationInfo" ("latitude|longitude")
    /// </summary>
    public class CustomMap : Map
    {
        public static readonly BindableProperty CenterRegionProperty =
            BindableProperty.Create(nameof(CenterRegion), typeof(Location), typeof(CustomMap), null);

        public static readonly BindableProperty CustomPinsProperty =
            BindableProperty.Create(nameof(CustomPins), typeof(List<Location>), typeof(CustomMap), null);

        public CustomMap()
        {
            MapClicked += OnMapClicked;
        }

        public Location CenterRegion
        {
            get => (Location)GetValue(CenterRegionProperty);
            set => SetValue(CenterRegionProperty, value);
        }

        public List<Location> CustomPins
        {
            get => (List<Location>)GetValue(CustomPinsProperty);
            set => SetValue(CustomPinsProperty, value);
        }

        private void OnMapClicked(object sender, MapClickedEventArgs e)
        {
            // The interpolation uses the current culture, e.g. "-33.9|18.4", or "-33,9|18,4" under
            // a culture with a decimal comma.
            MessagingCenter.Send<string, string>(nameof(CustomMap), "NewLocationInfo", $"{e.Position.Latitude}|{e.Position.Longitude}");
        }
    }
}
