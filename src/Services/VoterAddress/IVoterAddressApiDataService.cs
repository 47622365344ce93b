/*
 * Declares asynchronous voter address calls: reading a VoterRollAddress or VoterRegAddress by ID
 * number, and updating a VoterRollAddress with a StatusMessage result.
 */
using DalvoVel.Models;
using System.Threading.Tasks;

namespace DalvoVel.Services.VoterAddress
{
    public interface IVoterAddressApiDataService
    {
        Task<VoterRollAddress> GetVoterAddressAsync(string idNumber);
        Task<VoterRegAddress> GetVoterRegAddressAsync(string idNumber);
        Task<StatusMessage> UpdateVoterAddressAsync(VoterRollAddress address);
    }
}
