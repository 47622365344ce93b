/*
 * Drives a map page that resolves a voter's location to GIS address data and forwards it to the
 * confirm address page. OnNavigatedTo either looks up a place ID chosen earlier or takes the
 * device's GPS position. It then subscribes to "NewLocationInfo" messages that carry a picked
 * point as "lat|long". Each path fills AddressInfo through the map provider service, and
 * AssignGISInformation then updates the pin, LatLong, ward and VD display. OnSubmitCommandExecuted
 * turns AddressInfo into navigation parameters and adds ward change text when the resolved voting
 * district differs from the voter roll's; Destroy removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

using Xamarin.Forms;

using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.GISMapService;
using DalvoVel.Services.Location;
using DalvoVel.Models;
using DalvoVel.Models.GISMapProvider;
using DalvoVel.Helpers;

namespace DalvoVel.ViewModels.Address
{
    public class LocationAddressSearchNonLevelViewModel : BaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly IGISMapProviderService _gISMapProviderService;
        private readonly ILocationService _locationService;
        private Location _currentLocation;
        /// <summary>
        /// Starts as an empty list so the map binding has a collection before any lookup. It is
        /// always replaced and never mutated, so SetProperty sees a new reference and raises change
        /// notification.
        /// </summary>
        private List<Location> _pins = new List<Location>();
        private string _ward;
        private string _vdNumber;
        private string _formattedGISAddress;
        private string _latLong;
        /// <summary>
        /// Holds the voter roll ward and voting district as "ward|vd", for example "12|34". Index 1
        /// is the VD number compared with the GIS result.
        /// </summary>
        private string _voterRollWardDistrict;
        private string idNumber;
        private bool levelOneAddress;
        private bool gISFollowUp;
        /// <summary>
        /// Null until a lookup succeeds; submit does nothing while it is null.
        /// </summary>
        public RootAddressInformation AddressInfo { get; set; }

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand SubmitCommand { get; }

        public LocationAddressSearchNonLevelViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IGISMapProviderService gISMapProviderService,
            ILocationService locationService) : base(navigationService, analyticsService)
        {
            Title = "Address map";
            _dialogService = dialogService;
            _gISMapProviderService = gISMapProviderService;
            _locationService = locationService;
            CancelCommand = new DelegateCommand(OnCancelCommandExecuted);
            SubmitCommand = new DelegateCommand(OnSubmitCommandExecuted);
        }

        public Location CurrentLocation 
        { 
            get
            {
                return _currentLocation;
            }
            set => SetProperty(ref _currentLocation, value);
        }

        public List<Location> Pins
        {
            get => _pins;
            set => SetProperty(ref _pins, value);
        }

        public string Ward
        {
            get { return _ward; }
            set => SetProperty(ref _ward, value);
        }

        public string VDNumber
        {
            get { return _vdNumber; }
            set => SetProperty(ref _vdNumber, value);
        }

        public string FormattedGISAddress
        {
            get { return _formattedGISAddress; }
            set => SetProperty(ref _formattedGISAddress, value);
        }

        public string LatLong
        {
            get { return _latLong; }
            set => SetProperty(ref _latLong, value);
        }

        public string VoterRollWardDistrict
        {
            get => _voterRollWardDistrict;
            set
            {
                SetProperty(ref _voterRollWardDistrict, value);
            }
        }

        public string IDNumber
        {
            get { return idNumber; }
            set => SetProperty(ref idNumber, value);
        }

        public bool LevelOneAddress
        {
            get { return levelOneAddress; }
            set => SetProperty(ref levelOneAddress, value);
        }

        public bool GISFollowUp
        {
            get { return gISFollowUp; }
            set => SetProperty(ref gISFollowUp, value);
        }

        /// <summary>
        /// Only clears the flags and the pin, with no navigation. AddressInfo keeps its last value,
        /// so a later submit still sends it without street fields.
        /// </summary>
        public void OnCancelCommandExecuted()
        {
            GISFollowUp = false;
            LevelOneAddress = false;
            Pins = new List<Location>();
        }

        public async void OnSubmitCommandExecuted()
        {
            try
            {
                if (AddressInfo == null)
                    return;

                var param = new NavigationParameters();

                // Street parts are forwarded only for level-one addresses; otherwise the confirm
                // page gets no street, suburb or town from here.
                if (levelOneAddress)
                {
                    param.Add("StreetNumber", AddressInfo.StreetNr);
                    param.Add("StreetName", AddressInfo.StreetName);
                    param.Add("Suburb", AddressInfo.Suburb);
                    param.Add("Town", AddressInfo.Town);
                }

                // The follow-up flag sent is the inverse of LevelOneAddress, not the GISFollowUp
                // property. The confirm page parses it back from its string form.
                param.Add("GISFollowUp", !LevelOneAddress);
                param.Add("VoterIDNumber", IDNumber);
                param.Add("MapVDNumber", AddressInfo.VDNumber);
                param.Add("MapWardNumber", AddressInfo.Ward);
                param.Add("Province", AddressInfo.Province);
                param.Add("LatLong", LatLong);

                if (HasAddressLocationChanged())
                {
                    // For example, AddressInfo VD "34567" and Ward "8" with roll "12|34" give
                    // current "Voting District Number 34567, Ward 8" and previous "Voting District
                    // Number 34, Ward 12". The confirm page treats a non-blank current string as a
                    // district change.
                    var currentAddressWardInfo = "Voting District Number " + AddressInfo.VDNumber + ", Ward " + AddressInfo.Ward;
                    var previousAddressWardInfo = "Voting District Number " + VoterRollWardDistrict.Split('|')[1] + ", Ward " + VoterRollWardDistrict.Split('|')[0];
                    param.Add("CurrentAddressWardInfo", currentAddressWardInfo);
                    param.Add("PreviousAddressWardInfo", previousAddressWardInfo);
                }

                // A relative URI, so the confirm page is pushed onto the current stack rather than
                // replacing it.
                await NavigationService.NavigateAsync("ConfirmAddressDetailsPage", param);

            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.OnSubmitCommandExecuted()" } });
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Returning with no parameters leaves the current lookup and subscription as they are.
            if (parameters.Count == 0)
            {
                return;
            }

            try
            {
                IDNumber = parameters["VoterIDNumber"]?.ToString();

                if (parameters != null && parameters.ContainsKey("VoterAddressWardInfo"))
                {
                    VoterRollWardDistrict = parameters["VoterAddressWardInfo"]?.ToString();
                }

                // A place ID means an address was chosen from search, and AddressType then says
                // whether it is level one. Without one, the device position is used and the result
                // is flagged for GIS follow-up.
                if (parameters != null && parameters.ContainsKey("PlaceId"))
                {
                    bool.TryParse(parameters["AddressType"]?.ToString(), out var addressType);
                    LevelOneAddress = addressType;
                    // AssignByPlace is async void, so the subscription below runs before the
                    // lookup finishes.
                    AssignByPlace(parameters["PlaceId"]?.ToString());
                }
                else
                {
                    GISFollowUp = true;
                    GetGpsLocation();
                }

                SubscribeToReceiveNewLocationInfo();

            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.OnNavigatedTo()" } });
            }
        }

        private async void GetGpsLocation()
        {
            try
            {
                IsBusy = true;

                // A fresh fix is requested only when there is no last known location. Its
                // coordinates are saved to Settings, which AssignByCurrentLocation reads when
                // given no arguments.
                var lastKnownLocation = await _locationService.GetLastKnownLocationAsync();

                if (lastKnownLocation == null)
                {
                    var locator = await _locationService.GetLocationAsync();

                    // Any status other than Known shows the service's description and stops
                    // without a lookup.
                    if (locator.Status != LocationStatus.Known)
                    {
                        await _dialogService.DisplayAlertAsync("Location", locator.StatusDescription, "Ok");
                        return;
                    }
                    Settings.Longitude = locator.Longitude;
                    Settings.Latitude = locator.Latitude;
                }

                await AssignByCurrentLocation();
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.GetGpsLocation()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Null arguments fall back to the Settings coordinates, both for the lookup and, through
        /// AssignGISInformation, for the pin.
        /// </summary>
        private async Task AssignByCurrentLocation(double? latitude = null, double? longitude = null)
        {
            try
            {
                IsBusy = true;
                AddressInfo = await _gISMapProviderService.GetAddressInfo(new Location(latitude ?? Settings.Latitude, longitude ?? Settings.Longitude));
                // Exceptions from the lookup are caught here, so awaiting callers never see them.
                // This finally clears IsBusy even while a caller's own busy period is still open.
                AssignGISInformation(latitude, longitude);
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.AssignByCurrentLocation()" } });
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
                // The place's own coordinates position the pin, and a level-one place also turns
                // GISFollowUp on.
                AssignGISInformation(AddressInfo.Latitude, AddressInfo.Longitude);

                if (levelOneAddress)
                {
                    GISFollowUp = true;
                }

            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.AssignByPlace()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void AssignGISInformation(double? latitude = null, double? longitude = null)
        {
            // Joins ward, municipality and province into one display string, for example "8,
            // Municipality, Province".
            Ward = AddressInfo.Ward + ", " + AddressInfo.Municipality + ", " + AddressInfo.Province;

            CurrentLocation = new Location()
            {
                Latitude = latitude ?? Settings.Latitude,
                Longitude = longitude ?? Settings.Longitude,
                Address = AddressInfo.StreetNr + " " + AddressInfo.StreetName
            };

            Pins = new List<Location>() { CurrentLocation };
            // F6 keeps six decimals, and the Replace turns a culture's decimal comma into a dot so
            // the separator comma stays the only one. For example, 1.5 in a comma-decimal culture
            // becomes "1,500000" and then "1.500000".
            LatLong = CurrentLocation.Latitude.ToString("F6").Replace(',', '.') + "," + CurrentLocation.Longitude.ToString("F6").Replace(',', '.');
            VDNumber = AddressInfo.VDNumber;
            FormattedGISAddress = AddressInfo.Formatted_Address;
        }

        /// <summary>
        /// Reports a change only when a voter roll value exists and its VD part differs from the
        /// GIS VD number. For example, "12|34" against VD "34" gives false, and a blank roll value
        /// never counts as a change.
        /// </summary>
        private bool HasAddressLocationChanged()
        {
            if (!string.IsNullOrWhiteSpace(VoterRollWardDistrict))
            {
                var voterRollvD = VoterRollWardDistrict.Split('|')[1];

                if (voterRollvD != AddressInfo.VDNumber)
                    return true;
            }
            return false;
        }

        private void SubscribeToReceiveNewLocationInfo()
        {
            // Only messages with a string sender and a string argument reach this handler. The
            // argument is "latitude|longitude", and a parse failure is logged while the current
            // address is left unchanged.
            MessagingCenter.Subscribe<string, string>(this, "NewLocationInfo", async (sender, arg) =>
            {
                try
                {
                    IsBusy = true;
                    var latitude = double.Parse(arg.Split('|')[0]);
                    var longitude = double.Parse(arg.Split('|')[1]);
                    await AssignByCurrentLocation(latitude, longitude);
                    // A manually picked point is treated as not level one and is marked for
                    // follow-up, so submit omits the street fields.
                    GISFollowUp = true;
                    LevelOneAddress = false;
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
            // Without this call, the MessagingCenter would keep invoking the handler on this
            // instance after its page is gone.
            MessagingCenter.Unsubscribe<string, string>(this, "NewLocationInfo");
            base.Destroy();
        }
    }
}
