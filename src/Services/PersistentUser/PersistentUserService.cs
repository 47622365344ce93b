/*
 * Keeps the voter's ID number in a local SQLite table of PersistentVoter rows, reached through
 * IPlatformDb. The constructor makes sure the table exists before any method runs. The save
 * methods insert only when the table is empty and update otherwise, so they add a row only when
 * none exists yet. Lookups either confirm a given ID number or return every stored row.
 */
using DalvoVel.Models;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using System.Collections.Generic;

namespace DalvoVel.Services.PersistentUser
{
    public class PersistentUserService : IPersistentUserService
    {
        private readonly IPlatformDb _platformDb;

        public PersistentUserService(IPlatformDb platformDb)
        {
            _platformDb = platformDb;
            // Wait blocks the constructor until the table exists, so later queries never run
            // against a missing table.
            _platformDb.Connection.CreateTableAsync<PersistentVoter>().Wait();
        }

        public async Task<int> SavePersistentUserAsync(string sIdNumber)
        {
            var savedPersistentUser = await _platformDb.Connection.Table<PersistentVoter>().ToListAsync();

            int results = 0;
            if (savedPersistentUser.Count == 0)
            {
                results = await _platformDb.Connection.InsertAsync(new PersistentVoter { sIDNumber = sIdNumber });
            }
            else
            {
                // The update carries over the first stored row's lVoterId together with the new ID
                // number; the returned value is the number of rows the insert or update affected.
                results = await _platformDb.Connection.UpdateAsync(new PersistentVoter { lVoterId = savedPersistentUser[0].lVoterId, sIDNumber = sIdNumber });
            }
            return results;
        }
        public async Task<int> SavePersistentUserAsync(PersistentVoter persistentVoter)
        {
            var savedPersistentUser = await _platformDb.Connection.Table<PersistentVoter>().ToListAsync();
            int results = 0;
            if (savedPersistentUser.Count == 0)
            {
                results = await _platformDb.Connection.InsertAsync(persistentVoter);
            }
            else
            {
                // Unlike the string overload, this update uses the passed object's own lVoterId
                // instead of the stored row's.
                results = await _platformDb.Connection.UpdateAsync(persistentVoter);
            }
            return results;
        }

        public async Task<string> GetPersistentUserAsync(string sIDnumber)
        {
            string voterId = string.Empty;
            // Returns the ID number only if a row matches it exactly and an empty string
            // otherwise, so the result works as an existence check for that number.
            var _persistentVoter = await _platformDb.Connection.FindAsync<PersistentVoter>(c => c.sIDNumber == sIDnumber);
            if (_persistentVoter != null)
                voterId = _persistentVoter.sIDNumber;

            return voterId;
        }
        public async Task<List<PersistentVoter>> GetAll()
        {
            return await _platformDb.Connection.Table<PersistentVoter>().ToListAsync();
        }
    }
}
