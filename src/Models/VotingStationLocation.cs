/*
 * A voting station's street address and map coordinates.
 */
namespace DalvoVel.Models
{
    public class VotingStationLocation
    {
        public string Town { get; set; }
        public string Suburb { get; set; }
        public string Street { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
