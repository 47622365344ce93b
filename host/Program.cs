/*
 * Runs the app in a console. Unless DALVOVEL_API_URL is already set, it first starts a local stub
 * API and points that variable at it, then picks the data folder, starts the phone and loops: it
 * prints new log entries, reads one step and passes it to the phone. The loop ends on "quit" or at
 * the end of input, and only a server started here is disposed.
 */
using System;
using System.IO;
using System.Linq;
using DalvoVel.ApiServer;
using Xamarin.Essentials;

namespace DalvoVel.Host
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project host [-- --maintenance] [--offline] [--data FOLDER]: starts the stub server (unless DALVOVEL_API_URL
        /// is set), then the app, and reads one step a line (set, tap, back, yes, no, gps, maptap, network, quit).
        /// </summary>
        public static void Main(string[] args)
        {
            StubServer server = null;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DALVOVEL_API_URL")))
            {
                server = StubServer.Start(args.Contains("--maintenance"));
                // The app finds its API through this variable, so it must be set before the phone
                // starts.
                Environment.SetEnvironmentVariable("DALVOVEL_API_URL", server.BaseUrl);
            }
            var dataIndex = Array.IndexOf(args, "--data");
            // "--data" with no value after it, as in "host -- --data", falls back to
            // LocalApplicationData/DalvoVel.
            var data = dataIndex >= 0 && dataIndex + 1 < args.Length ? args[dataIndex + 1]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DalvoVel");
            Console.WriteLine($"API {Environment.GetEnvironmentVariable("DALVOVEL_API_URL")}, data folder {data}");
            Console.WriteLine("Steps: set <Property> <value|@List[i]>, tap <Command> [value|@List[i]], back, yes, no, gps <lat> <lon>, maptap <lat> <lon>, network on|off, quit");

            // This is set before the phone starts, so the app sees no network from launch.
            if (args.Contains("--offline"))
                Connectivity.Set(NetworkAccess.None);
            var phone = ConsolePhone.Start(data);
            int shown = 0;
            while (true)
            {
                Console.Write(phone.Describe(shown));
                // The log count is remembered, so the next Describe call is given how many entries
                // were already printed.
                shown = phone.Log.Count;
                Console.Write("> ");
                var line = Console.ReadLine();
                // ReadLine gives null when the input ends, for example a piped script, and that
                // ends the loop like "quit".
                if (line == null || line.Trim() == "quit") break;
                var problem = phone.Do(line);
                if (problem != null) Console.WriteLine("!! " + problem);
            }
            server?.Dispose();
        }
    }
}
