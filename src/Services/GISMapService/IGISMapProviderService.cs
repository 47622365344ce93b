/*
 * Declares asynchronous map provider lookups: address details from a location or place ID, voting
 * station data by district number or coordinates, and place autocompletion.
 */
using DalvoVel.Models;
using DalvoVel.Models.GISMapProvider;
using System.Threading.Tasks;

namespace DalvoVel.Services.GISMapService
{
	public interface IGISMapProviderService
    {
        Task<RootAddressInformation> GetAddressInfo(DalvoVel.Models.Location cn);
        Task<RootAddressInformation> GetAddressInfo(string placeID);
        Task<RootVotingDistrictAddress> GetVotingStation(string votingDistrictNumber, bool returnGeometry = false);
        /// <summary>
        /// Latitude and longitude arrive as strings rather than numbers; geometry is left out
        /// unless returnGeometry is true.
        /// </summary>
        Task<RootVotingDistrictAddress> GetVotingStationByGeo(string latitude, string longitude, bool returnGeometry = false);
        Task<PlaceAutoComplete> GetAutoCompleteInfo(string input, bool levelOneOnly = false);
    }
}
