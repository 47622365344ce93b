/*
 * Declares asynchronous retrieval of a Location model, either current or last known.
 */
using System.Threading.Tasks;

namespace DalvoVel.Services.Location
{
    public interface ILocationService
    {
        Task<DalvoVel.Models.Location> GetLocationAsync();

        Task<DalvoVel.Models.Location> GetLastKnownLocationAsync();
    }
}
