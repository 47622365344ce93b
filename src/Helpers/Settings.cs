/*
 * Device preferences behind static properties, each stored under its own property name as the key.
 * Unset values read as 0.0 for coordinates and Production for the environment.
 */
using Xamarin.Essentials;

namespace DalvoVel.Helpers
{
    /// <summary>
    /// App settings kept on the device
    /// </summary>
    public static class Settings
    {
        public static double Latitude
        {
            get => Preferences.Get(nameof(Latitude), 0.0);
            set => Preferences.Set(nameof(Latitude), value);
        }

        public static double Longitude
        {
            get => Preferences.Get(nameof(Longitude), 0.0);
            set => Preferences.Set(nameof(Longitude), value);
        }

        public static APIEnvironment EnvironmentAPI
        {
            // Stored as an int, because the enum is cast in and out of a numeric preference.
            get => (APIEnvironment)Preferences.Get(nameof(EnvironmentAPI), (int)APIEnvironment.Production);
            set => Preferences.Set(nameof(EnvironmentAPI), (int)value);
        }
    }

    public enum APIEnvironment
    {
        Production
    }
}
