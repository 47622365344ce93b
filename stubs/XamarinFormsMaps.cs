// Stand-in for Xamarin.Forms.Maps: the map control's data (region, pins, type) and its tap event; no map is drawn.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        Distance(double meters) { Meters = meters; }
        public double Meters { get; }
        public double Kilometers => Meters / 1000;
        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center; LatitudeDegrees = latitudeDegrees; LongitudeDegrees = longitudeDegrees;
        }
        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => Distance.FromKilometers(LatitudeDegrees * 111.32 / 2);
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
            => new MapSpan(center, 2 * radius.Kilometers / 111.32, 2 * radius.Kilometers / 111.32);
    }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public enum MapType { Street, Satellite, Hybrid }

    public class Pin : Element
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public PinType Type { get; set; }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position position) { Position = position; }
        public Position Position { get; }
    }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new List<Pin>();
        public MapType MapType { get; set; }
        public MapSpan VisibleRegion { get; private set; }
        public event EventHandler<MapClickedEventArgs> MapClicked;

        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;

    }
}
