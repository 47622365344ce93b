using System;
using System.IO;
using System.Linq;
using DalvoVel.ApiServer;
using DalvoVel.Host;
using DalvoVel.Models;
using Newtonsoft.Json.Linq;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalvoVel.Tests
{
    /// <summary>
    /// One run of the app as a test drives it: the stub server in-process with fresh seed data, DALVOVEL_API_URL
    /// pointed at it, a new data folder (optionally holding a saved voter ID), and the app through the host's
    /// platform initializer, started and idle.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public StubServer Server { get; }
        public ConsolePhone Phone { get; private set; }
        public string DataFolder { get; }

        public AppSession(string savedIdNumber = null, bool maintenance = false, bool network = true)
        {
            Server = StubServer.Start(maintenance);
            // This is set before ConsolePhone.Start at the end of the constructor, so the app's
            // requests go to this session's stub server.
            Environment.SetEnvironmentVariable("DALVOVEL_API_URL", Server.BaseUrl);
            DataFolder = Path.Combine(Path.GetTempPath(), "dalvovel-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            // A PersistentVoter row written before the app opens the database makes the app start
            // with a saved voter.
            if (savedIdNumber != null)
                using (var db = new SQLiteConnection(Path.Combine(DataFolder, "DalvoVel.db3")))
                {
                    db.CreateTable<PersistentVoter>();
                    db.Insert(new PersistentVoter { sIDNumber = savedIdNumber });
                }
            // Preferences and Geolocation are static and outlive a session. They are reset so that
            // one test cannot leak state into the next.
            Preferences.Clear();
            Geolocation.Current = null;
            while (StandIns.Phone.Answer(false)) MainLoop.WaitIdle();
            MainLoop.Invoke(() => Connectivity.Set(network ? NetworkAccess.Internet : NetworkAccess.None));
            // Log entries from earlier sessions and from the connectivity change are dropped, so
            // Log holds only this session's entries.
            StandIns.Phone.TakeLog();
            Phone = ConsolePhone.Start(DataFolder);
        }

        public string PageName => Phone.PageName;

        public T ViewModel<T>() => Assert.IsType<T>(Phone.ViewModel);

        /// <summary>Carries out the steps, one a line, as typed in the host; fails on a step the host refuses, or after which the app crashed or a navigation failed.</summary>
        public AppSession Steps(params string[] lines)
        {
            foreach (var line in lines)
            {
                var logged = Phone.Log.Count;
                // A refusal by the host takes precedence. Otherwise the first crash or failed
                // navigation logged during this step is reported.
                var problem = Phone.Do(line) ?? Phone.Log.Skip(logged).FirstOrDefault(e => e.StartsWith("The app crashed") || e.StartsWith("Navigation to "));
                Assert.True(problem == null, $"'{line}' on {PageName}: {problem}\n{Phone.Describe()}");
            }
            return this;
        }

        /// <summary>Asserts the current page, showing the screen when it is another.</summary>
        public AppSession At(string pageName)
        {
            Assert.True(pageName == PageName, $"expected {pageName}, at:\n{Phone.Describe()}");
            return this;
        }

        public JArray Stored(string collection)
        {
            // The collection is cloned under the store's lock, so the test reads a snapshot that
            // the server thread cannot change.
            lock (Server.Store.Sync) return (JArray)Server.Store[collection].DeepClone();
        }

        public void Dispose()
        {
            Server.Dispose();
            // A folder that cannot be deleted is left behind rather than failing the test.
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
