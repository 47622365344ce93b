/*
 * Registers the host's platform services in the Prism container: one SQLite database file inside
 * the data folder given at construction, and a permissions service that only records a request to
 * open the location settings. The folder is created before the database path is built, and every
 * consumer of IPlatformDb shares the single registered instance.
 */
using System.IO;
using System.Threading.Tasks;
using DalvoVel.Services;
using DalvoVel.Services.Location;
using Prism;
using Prism.Ioc;
using SQLite;
using StandIns;

namespace DalvoVel.Host
{
    /// <summary>The platform side that a phone head would hold: the app's SQLite file and the device's settings.</summary>
    public class PlatformInitializer : IPlatformInitializer
    {
        readonly string _dataFolder;

        public PlatformInitializer(string dataFolder)
        {
            _dataFolder = dataFolder;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // This does nothing when the folder already exists, and it must run first because
            // SQLite creates a missing database file but not its missing folders.
            Directory.CreateDirectory(_dataFolder);
            containerRegistry.RegisterInstance<IPlatformDb>(new PlatformDb(Path.Combine(_dataFolder, "DalvoVel.db3")));
            containerRegistry.RegisterSingleton<IPermissionsService, PermissionsService>();
        }

        class PlatformDb : IPlatformDb
        {
            public PlatformDb(string path)
            {
                Connection = new SQLiteAsyncConnection(path);
            }

            public SQLiteAsyncConnection Connection { get; }
        }

        class PermissionsService : IPermissionsService
        {
            public Task OpenLocationSettingsAsync()
            {
                // The location settings are never opened; the request is written to the phone log,
                // and the method completes at once.
                Phone.Record("The phone's location settings open");
                return Task.CompletedTask;
            }
        }
    }
}
