/*
 * Supplies device positions as Models.Location values, taken either from coordinates saved in
 * Settings or from Xamarin.Essentials geolocation. GetLastKnownLocationAsync only reads the stored
 * settings and returns null when nothing usable is stored. GetLocationAsync tries the platform's
 * cached fix first and falls back to a fresh medium-accuracy request. It turns every failure into
 * a Location at 0,0 whose Status and StatusDescription give the reason, so it never returns null.
 */
using System;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using Xamarin.Essentials;

namespace DalvoVel.Services.Location
{
    public class LocationService : ILocationService
    {
        public async Task<Models.Location> GetLastKnownLocationAsync()
        {
            // 0,0 is treated as the unset marker, so a real position at exactly 0,0 reads as
            // unknown, while a location with only one zero coordinate is still returned.
            if (Settings.Longitude == 0.0 && Settings.Latitude == 0.0)
                return null;


            // Settings are read synchronously; Task.FromResult only wraps the value so the method
            // fits the async interface.
            return await Task.FromResult(new Models.Location(Settings.Latitude, Settings.Longitude));
        }
        public async Task<Models.Location> GetLocationAsync()
        {
            try
            {
                var lastKnownPosition = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                // A cached fix whose longitude is exactly 0 is treated as absent and triggers a
                // fresh request.
                if (lastKnownPosition != null && lastKnownPosition.Longitude != 0)
                {
                    return new Models.Location{ Latitude = lastKnownPosition.Latitude,
                        Longitude = lastKnownPosition.Longitude,
                        Status = LocationStatus.Known }; 
                }
                else
                {
                    // Medium accuracy with a 10-second timeout limits how long the fallback waits
                    // for a fix.
                    var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                    var geoLocation = await Xamarin.Essentials.Geolocation.GetLocationAsync(request);
                    if (geoLocation != null)
                    {
                        return new Models.Location { Latitude = geoLocation.Latitude, 
                            Longitude = geoLocation.Longitude, 
                            Status = LocationStatus.Known }; 
                    }
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception
                return new Models.Location { Latitude = 0.0, 
                    Longitude = 0.0, 
                    Status = LocationStatus.DeviceIncapable, 
                    StatusDescription = fnsEx.Message }; 
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Handle not enabled on device exception                
                return new Models.Location {
                    Latitude = 0.0,
                    Longitude = 0.0,
                    Status = LocationStatus.GPSDisabled,
                    StatusDescription = fneEx.Message
                };
            }
            catch (PermissionException pEx)
            {
                // Handle permission exception
                return new Models.Location { Latitude = 0.0, 
                    Longitude = 0.0, 
                    Status = LocationStatus.PermissionNotGranted, 
                    StatusDescription = pEx.Message }; 
            }
            catch (Exception ex)
            {
                // Unable to get location
                return new Models.Location { Latitude = 0.0, 
                    Longitude = 0.0, 
                    Status = LocationStatus.Unknown, 
                    StatusDescription = ex.Message }; 
            }

            // Reached when the cache had no usable fix and the fresh request returned null.
            return new Models.Location { Latitude = 0.0, 
                Longitude = 0.0, 
                Status = LocationStatus.Unknown, 
                StatusDescription = "Could not retrieve your current location" }; 
        }
    }
}
