/*
 * Declares asynchronous retrieval of electoral events of a given type, and of by-election events
 * of a given type under a parent event.
 */
using DalvoVel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.Services.ElectoralEvents
{
    public interface IElectoralEvent
    {
        Task<List<ElectoralEvent>> GetAllElectoralEventsAsync(int ElectoralEventTypeID);
        Task<List<ElectoralEvent>> GetAllByElectionsElectoralEventsAsync(int ByElectionsElectoralEventTypeID, int ParentEventID);
    }
}
