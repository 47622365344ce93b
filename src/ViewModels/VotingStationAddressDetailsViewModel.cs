/*
 * Looks up and shows the voting station for a place, a voting-district entry or the device
 * location, and can open driving directions to it. OnNavigatedTo picks the lookup from the
 * navigation parameters: PlaceId first, then VDNumberText, otherwise GPS. Every path fills
 * VotingAddressInfo through the GIS service and ends in AssignGISInformation. That method sets the
 * bound text, the pin and LatLong or, when no station is found, shows an alert and returns to the
 * search page. Positions sent later as "NewLocationInfo" messages rerun the location lookup,
 * Destroy removes that subscription, and Settings.Latitude and Settings.Longitude serve as the
 * shared fallback position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Models.GISMapProvider;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.GISMapService;
using DalvoVel.Services.Location;
using DalvoVel.ViewModels;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Location = DalvoVel.Models.Location;

namespace DalvoVel.ViewModels
{
    public class VotingStationAddressDetailsViewModel : BaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly IGISMapProviderService _gISMapProviderService;
        /// <summary>
        /// Stored alongside the base class's AnalyticsService, which the methods below use instead.
        /// </summary>
        private readonly IAnalyticsService _analyticsService;
        private readonly ILocationService _locationService;
        private Location _currentLocation;
        /// <summary>
        /// Holds only CurrentLocation, so the map shows a single pin.
        /// </summary>
        private List<Location> pins;

        private string _Ward;
        private string _latLong;
        private string _voterRollWardDistrict;
        private string _votingStationName;
        private string _votingStationLocationTown;
        private string _votingStationLocationSuburb;
        private string _votingStationLocationStreet;
        private string _votingStationDelimitation;

        public DelegateCommand NavigateToLocationCommand { get; }
        public DelegateCommand SearchAnother { get; }

        public VotingStationAddressDetailsViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPageDialogService dialogService, IGISMapProviderService gISMapProviderService, ILocationService locationService)
            : base(navigationService, analyticsService)
        {
            Title = "Find voting station";
            _dialogService = dialogService;
            _gISMapProviderService = gISMapProviderService;
            _analyticsService = analyticsService;
            _locationService = locationService;
            NavigateToLocationCommand = new DelegateCommand(OnNavigateToLocationCommand);
            SearchAnother = new DelegateCommand(OnSearchAnother);
        }

        public Location CurrentLocation
        {
            get { return _currentLocation; }
            set => SetProperty(ref _currentLocation, value);
        }

        public List<Location> Pins
        {
            get { return pins; }
            set => SetProperty(ref pins, value);
        }

        public string Ward
        {
            get { return _Ward; }
            set => SetProperty(ref _Ward, value);
        }
        public string LatLong
        {
            get { return _latLong; }
            set => SetProperty(ref _latLong, value);
        }

        public string VoterRollWardDistrict
        {
            get { return _voterRollWardDistrict; }
            set
            {
                SetProperty(ref _voterRollWardDistrict, value);
            }
        }

        public string VotingStationName
        {
            get { return _votingStationName; }
            set
            {
                SetProperty(ref _votingStationName, value);
            }
        }

        public string VotingStationLocationTown
        {
            get { return _votingStationLocationTown; }
            set
            {
                SetProperty(ref _votingStationLocationTown, value);
            }
        }

        public string VotingStationLocationSuburb
        {
            get { return _votingStationLocationSuburb; }
            set
            {
                SetProperty(ref _votingStationLocationSuburb, value);
            }
        }

        public string VotingStationLocationStreet
        {
            get { return _votingStationLocationStreet; }
            set
            {
                SetProperty(ref _votingStationLocationStreet, value);
            }
        }

        public string VotingStationDelimitation
        {
            get { return _votingStationDelimitation; }
            set
            {
                SetProperty(ref _votingStationDelimitation, value);
            }
        }

        /// <summary>
        /// Set only by the location and place lookups; the voting-district path fills
        /// VotingAddressInfo directly.
        /// </summary>
        public RootAddressInformation AddressInfo { get; set; }
        public RootVotingDistrictAddress VotingAddressInfo { get; set; }

        public async void OnNavigateToLocationCommand()
        {
            // LatLong stays empty until AssignGISInformation has run, so the command does nothing
            // before a station is shown.
            if (string.IsNullOrEmpty(LatLong)) return;
            IsBusy = true;

            // LatLong is "lat,lon" with '.' decimals, as built in AssignGISInformation, so
            // invariant parsing works in any culture. Example: "-33.9,18.4" gives lat -33.9 and
            // lon 18.4; a part that fails to parse leaves 0.
            var latlong = LatLong.Split(',');
            double.TryParse(latlong[0], NumberStyles.Number, CultureInfo.InvariantCulture, out var lat);
            double.TryParse(latlong[1], NumberStyles.Number, CultureInfo.InvariantCulture, out var lon);


            // Opens the platform maps app with driving directions to the station.
            await Map.OpenAsync(lat, lon, new MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Driving });
            IsBusy = false;
        }

        public async void OnSearchAnother()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/FindYourVotingStationPage");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // The ward text is applied whichever lookup runs below.
                if (parameters != null && parameters.ContainsKey("VoterAddressWardInfo"))
                {
                    VoterRollWardDistrict = parameters["VoterAddressWardInfo"]?.ToString();
                }

                // PlaceId wins over VDNumberText when both are present.
                if (parameters != null && parameters.ContainsKey("PlaceId"))
                {
                    AssignByPlace(parameters["PlaceId"]?.ToString());
                }
                else if (parameters != null && parameters.ContainsKey("VDNumberText"))
                {
                    AssignByVotingDistrict(parameters["VDNumberText"].ToString());
                }
                else // Location Services
                {
                    GetGpsLocation();
                }

                // Runs on every arrival; the method drops any earlier subscription first, so only
                // one handler exists.
                SubscribeToReceiveNewLocationInfo();
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "VotingStationAddressDetailsViewModel.OnNavigatedTo()" } });
            }
        }

        private async void GetGpsLocation()
        {
            try
            {
                // A last known location is enough: the values already in Settings are then used
                // unchanged and no fresh fix is requested.
                if ((await _locationService.GetLastKnownLocationAsync()) == null)
                {
                    var locator = await _locationService.GetLocationAsync();

                    // Any status other than Known shows the service's description and stops
                    // without a lookup.
                    if (locator.Status != LocationStatus.Known)
                    {
                        await _dialogService.DisplayAlertAsync("Location", locator.StatusDescription, "Ok");
                        return;
                    }
                    Settings.Latitude = locator.Latitude;
                    Settings.Longitude = locator.Longitude;
                }
                await AssignByCurrentLocation();
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "VotingStationAddressDetailsViewModel.GetGpsLocation()" } });
            }
        }

        private async Task AssignByCurrentLocation(double? latitude = null, double? longitude = null)
        {
            try
            {

                IsBusy = true;
                // Coordinates passed in from a NewLocationInfo message win; otherwise the stored
                // Settings position is used. The address found supplies the VDNumber that selects
                // the voting station.
                AddressInfo = await _gISMapProviderService.GetAddressInfo(new Location(latitude ?? Settings.Latitude, longitude ?? Settings.Longitude));
                VotingAddressInfo = await _gISMapProviderService.GetVotingStation(AddressInfo.VDNumber);

                // The first station's coordinates are passed on; if they are null,
                // AssignGISInformation falls back to Settings.
                await AssignGISInformation(VotingAddressInfo.VotingStation?.FirstOrDefault()?.Latitude, VotingAddressInfo.VotingStation?.FirstOrDefault()?.Longitude);

            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "VotingStationAddressDetailsViewModel.AssignByCurrentLocation()" } });
                // Unlike the place and district paths, a failure here is also shown to the user in
                // a dialog.
                await _dialogService.DisplayAlertAsync("Voting Station", Resources.Landing_ServiceDataError, "Ok");
            }
            finally
            {
                IsBusy = false;

            }
        }

        private async void AssignByPlace(string placeID)
        {
            try
            {
                IsBusy = true;
                AddressInfo = await _gISMapProviderService.GetAddressInfo(placeID);
                VotingAddressInfo = await _gISMapProviderService.GetVotingStation(AddressInfo.VDNumber);
                await AssignGISInformation(VotingAddressInfo.VotingStation?.FirstOrDefault()?.Latitude, VotingAddressInfo.VotingStation?.FirstOrDefault()?.Longitude);
            }
            catch (Exception e)
            {
                // Failures are only tracked; no dialog is shown and the page keeps its previous
                // values.
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "VotingStationAddressDetailsViewModel.AssignByPlace()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void AssignByVotingDistrict(string vdPossibleText)
        {
            try
            {
                IsBusy = true;
                // Text with a comma is split into two values for a geographic search, e.g. "-26.2,
                // 28.0" becomes "-26.2" and "28.0", and only the first two parts are used;
                // anything else is trimmed and used as a voting-district number.
                if (vdPossibleText.Contains(","))
                {
                    VotingAddressInfo = await _gISMapProviderService.GetVotingStationByGeo(vdPossibleText.Split(',')[0].Trim(), vdPossibleText.Split(',')[1].Trim());
                }
                else
                {
                    VotingAddressInfo = await _gISMapProviderService.GetVotingStation(vdPossibleText.Trim());
                }
                await AssignGISInformation(VotingAddressInfo.VotingStation?.FirstOrDefault()?.Latitude, VotingAddressInfo.VotingStation?.FirstOrDefault()?.Longitude);
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "VotingStationAddressDetailsViewModel.AssignByVotingDistrict()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task AssignGISInformation(double? latitude = null, double? longitude = null)
        {
            // A missing or empty station list shows a message and returns to the search page
            // without changing the displayed values.
            if (VotingAddressInfo.VotingStation == null || VotingAddressInfo.VotingStation.Count == 0)
            {
                await _dialogService.DisplayAlertAsync("Voting Station", "There is no voting station in this area. Please search another area or refine your search.", "Ok");
                OnSearchAnother();
                return;
            }
            // Ward and VotingStationDelimitation hold the same three parts and differ only in
            // separator spacing.
            Ward = VotingAddressInfo.Ward + ", " + VotingAddressInfo.Municipality + ", " + VotingAddressInfo.Province;
            // Null coordinates fall back to Settings; a missing street name becomes an empty
            // address.
            CurrentLocation = new Location { Latitude = latitude ?? Settings.Latitude, Longitude = longitude ?? Settings.Longitude, Address = VotingAddressInfo.VotingStation[0].StreetName ?? "" };
            Pins = new List<Location> { CurrentLocation };
            // ToString uses the current culture, so decimal commas are replaced to keep the comma
            // between the two values unique. Example: in a comma-decimal culture -33,9 and 18,4
            // become "-33.9,18.4".
            LatLong = CurrentLocation.Latitude.ToString().Replace(',', '.') + "," + CurrentLocation.Longitude.ToString().Replace(',', '.');
            VotingStationName = VotingAddressInfo.VotingStation.FirstOrDefault()?.Name;
            VotingStationLocationTown = VotingAddressInfo.VotingStation.FirstOrDefault()?.Town;
            VotingStationLocationSuburb = VotingAddressInfo.VotingStation.FirstOrDefault()?.Suburb;
            VotingStationLocationStreet = VotingAddressInfo.VotingStation.FirstOrDefault()?.StreetName;
            VotingStationDelimitation = VotingAddressInfo.Ward + " , " + VotingAddressInfo.Municipality + " , " + VotingAddressInfo.Province;
        }

        public void SubscribeToReceiveNewLocationInfo()
        {
            // Removing any earlier handler first means that when OnNavigatedTo runs again no
            // second one is added.
            MessagingCenter.Unsubscribe<string, string>(this, "NewLocationInfo");
            MessagingCenter.Subscribe<string, string>(this, "NewLocationInfo", async (sender, arg) =>
            {
                try
                {
                    IsBusy = true;
                    // Messages carry "lat|lon", e.g. "-26.2|28.0"; double.Parse uses the current
                    // culture, and a malformed message throws and is tracked below.
                    double latitude = double.Parse(arg.Split('|')[0]);
                    double longitude = double.Parse(arg.Split('|')[1]);

                    // The passed coordinates replace the Settings position for this lookup only;
                    // AssignByCurrentLocation also clears IsBusy in its own finally block.
                    await AssignByCurrentLocation(latitude, longitude);

                }
                catch (Exception e)
                {
                    AnalyticsService.TrackError(e, new Dictionary<string, string> { { "MessagingCenterSubscription", "LocationAddressSearchViewModel.SubscribeToReceiveNewLocationInfo()" } });
                }
                finally
                {
                    IsBusy = false;
                }

            });
        }

        public override void Destroy()
        {
            // Without this, MessagingCenter would keep calling this view model after its page is
            // destroyed.
            MessagingCenter.Unsubscribe<string, string>(this, "NewLocationInfo");

            base.Destroy();
        }
    }
}
