// Stand-in for Xamarin.Forms.Maps: the map control and its tap event (the app's CustomMap builds on them); no map is drawn.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position position) { Position = position; }
        public Position Position { get; }
    }

    public class Map : View
    {
        public event EventHandler<MapClickedEventArgs> MapClicked;

        /// <summary>What a platform's map renderer calls when the user taps the map.</summary>
        public void SendMapClicked(Position position) => MapClicked?.Invoke(this, new MapClickedEventArgs(position));
    }
}
