/*
 * Declares one asynchronous operation that opens location settings and returns nothing.
 */
using System.Threading.Tasks;

namespace DalvoVel.Services.Location
{
    public interface IPermissionsService
    {
        Task OpenLocationSettingsAsync();

    }
}
