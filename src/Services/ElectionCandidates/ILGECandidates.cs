/*
 * Declares asynchronous candidate-list lookups for one electoral event, scoped by ward, by
 * municipality, or by municipality together with a party.
 */
using DalvoVel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.Services.ElectionCandidates
{
    public interface ILGECandidates
    {
        Task<List<LGEWardCandidate>> GetLGEWardCandidates(int ElectoralEventID, int WardID);


        Task<List<LGEPRCandidate>> GetLGEPRCandidatesAsync(int ElectoralEventID, int MunicipalityID);

        Task<List<ByElectionPRListCandidates>> GetByElectionPRListCandidates(int ElectoralEventID, int MunicipalityID, int PartyID);
        


    }
}
