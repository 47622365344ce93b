/*
 * Declares asynchronous lookups down a hierarchy of areas: provinces, municipalities, wards and
 * voting districts, where each lower level takes the identifiers of the levels above it.
 */
using DalvoVel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.Services.Delimitation
{
    public interface IDelimitation
    {

        Task<List<DelimProvince>> GetAllProvincesAsync(int ElectoralEventID);
        /// <summary>
        /// Unlike GetAllProvincesAsync, this takes no electoral event identifier.
        /// </summary>
        Task<List<DelimProvince>> GetProvincesAsync();
        /// <summary>
        /// Also takes typeCodde, which the other lookups lack.
        /// </summary>
        Task<List<DelimMunicipality>> GetAllMunicipalitiesAsync(int ElectoralEventID, int ProvinceID, int typeCodde);
        Task<List<DelimWard>> GetAllWardsAsync(int ElectoralEventID, int ProvinceID, int MunicipalityID);
        Task<List<DelimVotingDistrict>> GetAllVotingDistrictsAsync(int ElectoralEventID, int ProvinceID, int MunicipalityID, int WardID);


    }
}
