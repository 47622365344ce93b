/*
 * Declares asynchronous lookups of ballot results and by-election contestants, each keyed by an
 * electoral event ID and narrowed by province, municipality or ward IDs.
 */
using DalvoVel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.Services.ElectionCandidates
{
    public interface ILGEBallotResultsApiDataService
    {
        Task<LGEBallotMunicipalityResult> GetLGEBallotMunicipalityResultAsync(int ElectoralEventID, int ProvinceID, int MunicipalityID);
        Task<LGEBallotWardResult> GetLGEBallotWardResultAsync(int ElectoralEventID, int ProvinceID, int MunicipalityID, int WardID);
        /// <summary>
        /// Unlike the other members, municipality and ward are nullable here, VDnumber is a string,
        /// and the event ID comes last.
        /// </summary>
        Task<LGEVotingBallots> GetBallotsForVotingDistrinctAsync(int? MunicipalID, int? WardID, string VDnumber, int EEID);
        Task<List<ByElectionPRContestants>> GetByElectionPRContestants(int ElectoralEventID, int MunicipalityID);
        /// <summary>
        /// GetByElectionMunicWard is overloaded: without WardID it yields ByElectionPRContestants,
        /// and with WardID it yields ByElectionWardContestants.
        /// </summary>
        Task<List<ByElectionPRContestants>> GetByElectionMunicWard(int ElectoralEventID, int MunicipalityID);
        Task<List<ByElectionWardContestants>> GetByElectionMunicWard(int ElectoralEventID, int MunicipalityID, int WardID);
        Task<List<ByElectionWardContestants>> GetByElectionWardContestants(int ElectoralEventID, int MunicipalityID,int WardID);
      


    }
}
