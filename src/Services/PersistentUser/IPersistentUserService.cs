/*
 * Declares asynchronous PersistentVoter storage: saving by ID number string or by full model,
 * fetching a string by ID number, and listing all records.
 */
using DalvoVel.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalvoVel.Services.PersistentUser
{
    public interface IPersistentUserService
    {
        Task<int> SavePersistentUserAsync(string sIDnumber);

        Task<string> GetPersistentUserAsync(string sIDnumber);

        Task<int> SavePersistentUserAsync(DalvoVel.Models.PersistentVoter persistentVoter);

        Task<List<PersistentVoter>> GetAll();
    }
}
