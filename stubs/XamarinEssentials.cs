// Stand-in for Xamarin.Essentials: device APIs. Connectivity and the location are device values that the host or a
// test sets; launches (browser, map, dialler, e-mail) are recorded through StandIns.Phone; Preferences are kept in memory.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using StandIns;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) { NetworkAccess = access; }
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static NetworkAccess _access = NetworkAccess.Internet;

        public static NetworkAccess NetworkAccess => _access;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>The device's connectivity changes (set by the host / a test).</summary>
        public static void Set(NetworkAccess access)
        {
            _access = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { DesiredAccuracy = accuracy; Timeout = timeout; }
        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class FeatureNotSupportedException : Exception { public FeatureNotSupportedException(string message) : base(message) { } }
    public class FeatureNotEnabledException : Exception { public FeatureNotEnabledException(string message) : base(message) { } }
    public class PermissionException : UnauthorizedAccessException { public PermissionException(string message) : base(message) { } }

    public static class Geolocation
    {
        /// <summary>The device's position (set by the host / a test); null while the GPS has no fix.</summary>
        public static Location Current { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current);

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            // The request's accuracy and timeout are ignored. Having no fix throws here, whereas
            // Xamarin.Essentials throws FeatureNotEnabledException only when location services are
            // off, and can return null when no fix arrives in time.
            if (Current == null)
                throw new FeatureNotEnabledException("Location services are not enabled on the device.");
            return Task.FromResult(Current);
        }
    }

    public static class Preferences
    {
        /// <summary>
        /// The values live only in memory for this process and are lost on exit, unlike
        /// Xamarin.Essentials, which stores them in the platform's settings.
        /// </summary>
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        static T Get<T>(string key, T defaultValue) { lock (_values) return _values.TryGetValue(key, out var v) ? (T)v : defaultValue; }
        static void Put(string key, object value) { lock (_values) _values[key] = value; }

        public static double Get(string key, double defaultValue) => Get<double>(key, defaultValue);
        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);
        public static void Set(string key, double value) => Put(key, value);
        public static void Set(string key, int value) => Put(key, value);
        public static void Clear() { lock (_values) _values.Clear(); }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            // No browser opens and the launch mode is ignored; the URI is only recorded.
            Phone.Record($"Browser opens {uri}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Phone.Record($"Phone dials {number}");
    }

    public class EmailMessage
    {
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Phone.Record($"E-mail to {string.Join(", ", message.To)}");
            return Task.CompletedTask;
        }
    }

    public enum NavigationMode { Driving }

    public class MapLaunchOptions
    {
        public NavigationMode NavigationMode { get; set; }
    }

    public class Placemark
    {
        public string CountryName { get; set; }
        public string Locality { get; set; }
        public string SubLocality { get; set; }
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            // No map app opens here; the coordinates and mode are only recorded, whereas
            // Xamarin.Essentials launches the platform's map.
            Phone.Record($"Map opens {latitude},{longitude} ({options?.NavigationMode})");
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            Phone.Record($"Map opens {placemark.SubThoroughfare} {placemark.Thoroughfare}, {placemark.SubLocality}, {placemark.Locality}, {placemark.CountryName} ({options?.NavigationMode})");
            return Task.CompletedTask;
        }
    }
}
