/*
 * Declares asynchronous NPE candidate-list lookups for one party in an electoral event, at
 * national level or within one province.
 */
using DalvoVel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.Services.ElectionCandidates
{
    public interface INPECandidates
    {
        Task<List<NPENationalCandidate>> GetNPECandidates_NationalAsync(int ElectoralEventID, int PartyID);

        Task<List<NPEProvincialCandidate>> GetNPECandidates_ProvincialAsync(int ElectoralEventID, int ProvinceID, int PartyID);

    }
}
