/*
 * Declares asynchronous NPE ballot result lookups for an electoral event, either for the whole
 * event or narrowed to one province.
 */
using DalvoVel.Models;
using System.Threading.Tasks;

namespace DalvoVel.Services.ElectionCandidates
{
    public interface INPEBallotResultsApiDataService
    {
        Task<NPEBallotElectoralElectionResult> GetNPEBallotElectoralElectionResultAsync(int ElectoralEventID);
        Task<NPEBallotProvinceResult> GetNPEBallotProvinceResultAsync(int ElectoralEventID, int ProvinceID);
     
    }
}
