using System;

namespace DalvoVel.Models
{
    /// <summary>
    /// Class reprenting Latitude, Longitude and Address
    /// </summary>
    public class Location
    {

        /// <summary>
        /// Longitude
        /// </summary>
        public double Longitude { get; set; }
        /// <summary>
        /// Latitude
        /// </summary>
        public double Latitude { get; set; }
        /// <summary>
        /// Full address
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// status of location => see status enum
        /// </summary>
        public LocationStatus Status { get; set; }
        /// <summary>
        /// Forms descriptions for status
        /// </summary>
        public string StatusDescription { get; set; }
        /// <summary>
        /// Instantiate Location Object
        /// </summary>
        public Location()
        {
        }

        /// <summary>
        /// Instantiate Location Object with latitude and longitude
        /// </summary>
        /// <param name="latitude">Latitude</param>
        /// <param name="longitude">Longitude</param>
        public Location(double latitude, double longitude)
        {
            // Latitude comes first here, the reverse of the property order. The parameterless
            // constructor leaves both coordinates at zero and Status as Unknown.
            this.Latitude = latitude;
            this.Longitude = longitude;
        }
    }
}
