/*
 * Declares asynchronous voter lookups by ID number, returning either a Voter or a VoterAllDetails
 * model.
 */
using System.Threading.Tasks;
using DalvoVel.Models;

namespace DalvoVel.Services.VoterService
{
    public interface IVoterApiDataServices
    {
        Task<Voter> GetVoterAsync(string voterIdNumber);
        Task<VoterAllDetails> GetVoterAllDetailAsync(string voterIdNumber);
    }
}
