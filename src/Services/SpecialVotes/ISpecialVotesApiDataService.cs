/*
 * Declares asynchronous special-vote operations. These cover status by ID number and EEID and
 * submitting an application request. They also cover lookups of upcoming votes, application
 * reasons by EETypeID and dates by EEID and application type.
 */
using DalvoVel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.Services.SpecialVotes
{
    public interface ISpecialVotesApiDataService
    {
        Task<List<SpecialVotesStatusResponse>> GetSpecialVotesStatusAsync(string idNumber, int EEID);
        Task<int> ApplyForSpecialVotesAsync(SpecialVotesApplyRequest specialVotesApplyRequest);
        Task<List<UpComingSpecialVote>> GetUpComingSpecialVotesAsync();
        Task<List<SpecialVoteApplicationReason>> GetSpecialVotesApplicationReasonAsync(int EETypeID);
        Task<List<SpecialVoteDate>> GetSpecialVoteDatesAsync(int EEID, int ApplicationTypeID);
        /// <summary>
        /// Reports as a bool whether PW capture is open for the given EEID.
        /// </summary>
        Task<bool> IsSpecialVotePWCaptureOpen(int EEID);
    }
}
