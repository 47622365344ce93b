/*
 * Lets the user find a home visit address in one of two ways: typing a search, which fills a list
 * of place predictions from the map provider service, or switching to the device's current GPS
 * position. TextChanged queries the service once the keyword reaches four characters, and keeps
 * the list, its visibility, the selection and EnableProceed consistent with each other. GPS
 * coordinates are read through the location service and stored in Settings, with a request for
 * location permission on Android when it is missing. OnLocationAddressCommandExecuted forwards the
 * values received in OnNavigatedTo, plus the looked-up address details, to the next page; when
 * nothing was chosen, it first asks whether to continue without a found address.
 */
using DalvoVel.Helpers;
using Acr.UserDialogs;
using DalvoVel.Models;
using DalvoVel.Models.GISMapProvider;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.GISMapService;
using DalvoVel.Services.Location;
using DalvoVel.Services.VoterService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Plugin.Permissions;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PrismApplication = Prism.PrismApplicationBase;

namespace DalvoVel.ViewModels
{
    public class HomeVisitAddressSearchViewModel : BaseViewModel
    {
        private readonly IGISMapProviderService _gISMapProviderService;
        private readonly ILocationService _locationService;
        private readonly IPageDialogService _dialogService;
        private readonly IPermissionsService _permissionsService;
        /// <summary>
        /// Read by TextChanged only when TextChangedCommand runs; setting it alone triggers no
        /// search.
        /// </summary>
        private string _searchKeyword;
        private Prediction _selectedPredictionItem;
        /// <summary>
        /// Received as VoterAddressWardInfo and passed back out under the same key; nothing else
        /// here reads it.
        /// </summary>
        private string _voterRollWardDistrict;
        /// <summary>
        /// Holds "lat,long" text built from Settings once GPS succeeds; a non-empty value lets the
        /// switch skip another GPS request.
        /// </summary>
        private string _locationLatLong;
        private string idNumber;
        /// <summary>
        /// True only while the keyword has at least four characters, as set by TextChanged.
        /// </summary>
        private bool _isButtonEnabled = false;
        private bool _homeVisit = false;
        private string _contactNumber = string.Empty;
        private string _headingText = string.Empty;
        private string _email = string.Empty;
        private bool _useCurrentLocation = false;
        /// <summary>
        /// Set only when there is something to proceed with: a selected item, a list item chosen,
        /// or a GPS position.
        /// </summary>
        private bool _enableProceed = false;
        private bool _searchViewVisibility = false;
        private bool _isCapturedOnBehalfOf = false;
        private SpecialVoteApplicationReason _selectedReason;
        private UpComingSpecialVote _selectedEvent;

        /// <summary>
        /// PredictionList is created once here and afterwards only cleared and refilled, so views
        /// bound to it keep the same instance.
        /// </summary>
        public HomeVisitAddressSearchViewModel(INavigationService navigationService,
            IAnalyticsService analyticsService,
            IGISMapProviderService gISMapProviderService,
            ILocationService locationService,
            IPageDialogService dialogService,
            IPermissionsService permissionsService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: HomeVisitAddressSearch");
            Title = "Special vote application";
            TextChangedCommand = new DelegateCommand(TextChanged);
            _gISMapProviderService = gISMapProviderService;
            _locationService = locationService;
            _dialogService = dialogService;
            _permissionsService = permissionsService;
            PredictionList = new ObservableCollection<Prediction>();
            ItemSelectedCommand = new DelegateCommand<Prediction>(OnItemSelected);
            SwitchSelectedCommand = new DelegateCommand<string>(OnSwitchItemSelected);
            LoadLocationAddressCommand = new DelegateCommand(OnLocationAddressCommandExecuted);
            LoadLocationSettingsCommand = new DelegateCommand(OnLoadLocationSettingsCommand);
            IsButtonEnabled = false;
        }

        public DelegateCommand LoadLocationAddressCommand { get; }

        public DelegateCommand TextChangedCommand { get; }

        public DelegateCommand LoadLocationSettingsCommand { get; }

        public bool IsButtonEnabled
        {
            get
            {
                return _isButtonEnabled;
            }
            set
            {
                SetProperty(ref _isButtonEnabled, value);
            }
        }

        public bool HomeVisit
        {
            get
            {
                return _homeVisit;
            }
            set
            {
                SetProperty(ref _homeVisit, value);
            }
        }

        public string ContactNumber
        {
            get
            {
                return _contactNumber;
            }
            set
            {
                SetProperty(ref _contactNumber, value);
            }
        }

        public string HeadingText
        {
            get
            {
                return _headingText;
            }
            set
            {
                SetProperty(ref _headingText, value);
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                SetProperty(ref _email, value);
            }
        }

        public string SearchKeyword
        {
            get
            {
                return _searchKeyword;
            }
            set
            {
                SetProperty(ref _searchKeyword, value);
            }
        }

        public bool UseCurrentLocation
        {
            get
            {
                return _useCurrentLocation;
            }
            set
            {
                SetProperty(ref _useCurrentLocation, value);
            }
        }

        public bool EnableProceed
        {
            get
            {
                return _enableProceed;
            }
            set
            {
                SetProperty(ref _enableProceed, value);
            }
        }

        public bool SearchViewVisibility
        {
            get
            {
                return _searchViewVisibility;
            }
            set
            {
                SetProperty(ref _searchViewVisibility, value);
            }
        }

        public ObservableCollection<Prediction> PredictionList { get; set; }

        /// <summary>
        /// In this class it is only ever set to null, by TextChanged; a value must come from
        /// outside.
        /// </summary>
        public Prediction SelectedPredictionItem
        {
            get
            {
                return _selectedPredictionItem;
            }
            set
            {
                SetProperty(ref _selectedPredictionItem, value);
            }
        }

        public string VoterRollWardDistrict
        {
            get
            {
                return _voterRollWardDistrict;
            }
            set
            {
                SetProperty(ref _voterRollWardDistrict, value);
            }
        }

        public string LocationLatLong
        {
            get
            {
                return _locationLatLong;
            }
            set
            {
                SetProperty(ref _locationLatLong, value);
            }
        }

        public string IDNumber
        {
            get
            {
                return idNumber;
            }
            set => SetProperty(ref idNumber, value);
        }

        public bool IsCapturedOnBehalfOf
        {
            get
            {
                return _isCapturedOnBehalfOf;
            }
            set
            {
                SetProperty(ref _isCapturedOnBehalfOf, value);
            }
        }

        public SpecialVoteApplicationReason SelectedReason
        {
            get
            {
                return _selectedReason;
            }
            set
            {
                if (_selectedReason != value)
                {
                    _selectedReason = value;
                }
            }
        }

        public UpComingSpecialVote SelectedEvent
        {
            get
            {
                return _selectedEvent;
            }
            set
            {
                SetProperty(ref _selectedEvent, value);
            }
        }

        public DelegateCommand<Prediction> ItemSelectedCommand { get; private set; }

        public DelegateCommand<string> SwitchSelectedCommand { get; private set; }

        /// <summary>
        /// Refreshes predictions for the current keyword. For example, "Main" (4 characters)
        /// enables the button and refills the list from the service, while "Mai" disables the
        /// button and clears the list.
        /// </summary>
        public async void TextChanged()
        {
            try
            {
                if (SearchKeyword?.Length >= 4)
                {
                    IsButtonEnabled = true;
                    // The list is cleared only after the reply arrives, so the earlier predictions
                    // stay in place while the query runs.
                    PlaceAutoComplete results = await _gISMapProviderService.GetAutoCompleteInfo(SearchKeyword, true);
                    PredictionList.Clear();
                    if (results != null && results.Predictions != null)
                    {
                        foreach (Prediction item in results.Predictions)
                        {
                            // Null entries in the reply are skipped, so the list holds only real
                            // predictions.
                            if (item != null)
                                PredictionList.Add(item);
                        }
                    }
                }
                else
                {
                    IsButtonEnabled = false;
                    PredictionList.Clear();
                }
                // When the keyword equals the selected item's short description, visibility is
                // left as it is; otherwise the list is shown only if it has entries.
                if (SelectedPredictionItem?.ShortDescription != SearchKeyword)
                {
                    SearchViewVisibility = PredictionList?.Count() > 0;
                }

                // An empty keyword resets list, visibility and selection; a null keyword does not
                // match this check, because null?.Length compares as null.
                if (SearchKeyword?.Length == 0)
                {
                    PredictionList.Clear();
                    SearchViewVisibility = false;
                    SelectedPredictionItem = null;
                }

                // An empty list cannot keep a selection.
                if (PredictionList?.Count() == 0) SelectedPredictionItem = null;

                // Proceeding needs both at least one prediction and a selected item.
                EnableProceed = (PredictionList?.Count() > 0 && SelectedPredictionItem is not null);
            }
            catch (Exception ex)
            {
                // Failures are only logged: the user sees no alert, and the list keeps whatever
                // state it had reached.
                AnalyticsService.TrackError(ex,
                    new Dictionary<string, string>
                    {
                        { "Method", "MainAddressSearchViewModel.TextChanged()" }
                    });
            }
        }

        /// <summary>
        /// Copies the chosen prediction's short description into the keyword, hides the list and
        /// allows proceeding; SelectedPredictionItem is not changed here.
        /// </summary>
        private void OnItemSelected(Prediction selectedItem)
        {
            SearchKeyword = selectedItem.ShortDescription;
            SearchViewVisibility = false;
            EnableProceed = true;
        }

        /// <summary>
        /// Runs when the current-location switch changes; the string argument is not used.
        /// GetGpsLocation is called only when the switch is on and no coordinates are held yet; if
        /// both fail, the switch is turned back off and proceeding is disabled.
        /// </summary>
        private async void OnSwitchItemSelected(string value)
        {
            if (UseCurrentLocation && (!string.IsNullOrWhiteSpace(LocationLatLong) || await GetGpsLocation()))
            {
                // F6 keeps six decimals, and commas become dots so that a culture with a comma
                // decimal separator still yields a "lat,long" pair; e.g. -26.2041 becomes
                // "-26.204100".
                LocationLatLong = Settings.Latitude.ToString("F6").Replace(',', '.') + "," + Settings.Longitude.ToString("F6").Replace(',', '.');
                EnableProceed = true;
            }
            else
            {
                EnableProceed = false;
                UseCurrentLocation = false;
            }
        }

        /// <summary>
        /// Returns true only when fresh coordinates were stored in Settings. On Android with
        /// permission not granted, it defers to OnLoadPermissionSettingsCommand; any other status
        /// except Known shows its description in an alert and returns false.
        /// </summary>
        private async Task<bool> GetGpsLocation()
        {
            try
            {
                IsBusy = true;
                bool isSuccess = false;
                var locator = await _locationService.GetLocationAsync();
                 
                if (locator.Status == Models.LocationStatus.PermissionNotGranted && Device.RuntimePlatform == Device.Android)
                {
                    isSuccess = await OnLoadPermissionSettingsCommand();
                }
                else if (locator.Status != Models.LocationStatus.Known)
                {
                    await _dialogService.DisplayAlertAsync("Location", locator.StatusDescription, "Ok");
                    isSuccess = false;
                }
                else
                {
                    Settings.Longitude = locator.Longitude;
                    Settings.Latitude = locator.Latitude;
                    isSuccess = true;
                }

                return isSuccess;
            }
            catch (Exception ex)
            {
                // An exception is logged and falls through to the final return false; finally
                // clears IsBusy on every path.
                AnalyticsService.TrackError(ex,
                    new Dictionary<string, string>
                    {
                        { "Method", "MainAddressSearchViewModel.GetGpsLocation()" }
                    });
            }
            finally
            {
                IsBusy = false;
            }
            return false;
        }

        /// <summary>
        /// Builds the parameters shared by every outcome, then picks a path. With no current
        /// location and no selected prediction, it asks whether to continue without an address;
        /// otherwise it looks up the address and sends it on.
        /// </summary>
        public async void OnLocationAddressCommandExecuted()
        {
            try
            {
                IsBusy = true;
                NavigationParameters param = new()
                {
                    { "VoterAddressWardInfo", VoterRollWardDistrict },
                    { "VoterIDNumber", IDNumber },
                    { "ContactNumber", ContactNumber },
                    { "Email", Email },
                    { "IsCapturedOnBehalfOf", IsCapturedOnBehalfOf },
                    { "SelectedReason", SelectedReason },
                    { "HomeVisit", HomeVisit },
                    { "SelectedEvent", SelectedEvent }
                };


                // Answering No returns without navigating; the finally block still clears IsBusy.
                if (!UseCurrentLocation && SelectedPredictionItem is null)
                {
                    bool result = await _dialogService.DisplayAlertAsync("Address not found", Resources.HomeVisitAddressSearch_AddressNotFound, "Yes", "No");

                    if (result)
                    {
                        // An event whose lEETypeID is 1 goes to province and municipality
                        // selection, with the event also saved in Application.Current.Properties;
                        // any other event goes straight to address confirmation.
                        if (SelectedEvent.lEETypeID is 1)
                        {
                            // The old entry is removed first because dictionary Add throws on an
                            // existing key; SavePropertiesAsync then persists the dictionary.
                            if (Application.Current.Properties.ContainsKey("SelectedEvent"))
                            {
                                Application.Current.Properties.Remove("SelectedEvent");
                            }
                           
                            Application.Current.Properties.Add("SelectedEvent", SelectedEvent);
                            await Application.Current.SavePropertiesAsync();

                            await NavigationService.NavigateAsync($"ProvinceAndMunicipalitySelectionPage", param);
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("ConfirmHomeVisitAddressPage", param);

                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else if (UseCurrentLocation || SelectedPredictionItem != null)
                {
                    // A current position is looked up by the coordinates in Settings, and a
                    // prediction by its PlaceId.
                    var addressInfo = UseCurrentLocation
                        ? await _gISMapProviderService.GetAddressInfo(new Location(Settings.Latitude, Settings.Longitude))
                        : await _gISMapProviderService.GetAddressInfo(SelectedPredictionItem.PlaceId);
                    // A GPS position always counts as a specific address, and a prediction counts
                    // only if its Types include "street_address". The value is a nullable bool
                    // that is null when Types is null; only true passes the check below, so null
                    // and false send no address details.
                    var isSpecificAddress = UseCurrentLocation ? true : SelectedPredictionItem.Types?.Any(name => name.Equals("street_address"));
                    param.Add("LevelOneAddress", isSpecificAddress);
                    if (isSpecificAddress == true)
                    {
                        param.Add("MunicipalityID", addressInfo.MunicipalityID);
                        param.Add("VDNumber", addressInfo.VDNumber);
                        param.Add("StreetNumber", addressInfo.StreetNr);
                        param.Add("StreetName", addressInfo.StreetName);
                        param.Add("Suburb", addressInfo.Suburb);
                        param.Add("Town", addressInfo.Town);
                        param.Add("Province", addressInfo.Province);
                        param.Add("ProvinceID", addressInfo.ProvinceID);
                        // Uses the default ToString rather than the F6 form used for
                        // LocationLatLong, with commas still turned into dots.
                        param.Add("LatLong", addressInfo.Latitude.ToString().Replace(',', '.') + "," + addressInfo.Longitude.ToString().Replace(',', '.'));
                    }
                    // Specific and non-specific addresses go to the same confirmation page; only
                    // LevelOneAddress and the detail keys differ.
                    await NavigationService.NavigateAsync("ConfirmHomeVisitAddressPage", param);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex,
                    new Dictionary<string, string>
                    {
                        { "Method", "MainAddressSearchViewModel.OnLocationAddressCommandExecuted()" }
                    });
                // Any failure in lookup or navigation is logged and shown as a generic service
                // error.
                await _dialogService.DisplayAlertAsync("Address search", Resources.Landing_ServiceDataError, "Ok");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Enable Permissions
        /// </summary>
        public async Task<bool> OnLoadPermissionSettingsCommand()
        {
            // Requests the location permission and, if it is granted, reads the position once.
            // Returns true only when a Known position was stored in Settings; a denial, an unknown
            // position or an exception gives false.
            try
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });
                var status = results[Permission.Location];

                if (status == PermissionStatus.Granted)
                {
                    var locator = await _locationService.GetLocationAsync();
                    if (locator.Status == Models.LocationStatus.Known)
                    {
                        Settings.Longitude = locator.Longitude;
                        Settings.Latitude = locator.Latitude;
                        return true;
                    }
                }
            }
            catch(Exception ex)
            {
                AnalyticsService.TrackError(ex,
                    new Dictionary<string, string>
                    {
                        { "Method", "SYTERIAAppSettingsViewModel.OnLoadPermissionSettingsCommand()" }
                    });
            }

            return false;
        }

        /// <summary>
        /// Opens the system location settings through the permissions service; nothing here
        /// re-reads the location afterwards.
        /// </summary>
        public async void OnLoadLocationSettingsCommand()
        {
            await _permissionsService.OpenLocationSettingsAsync();
        }

        /// <summary>
        /// State is loaded only when some parameters arrived, so navigating with none keeps the
        /// previous values. Unlike the other strings, a missing VoterAddressWardInfo or
        /// VoterIDNumber becomes null rather than empty.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.Count != 0)
            {
                SelectedEvent = parameters["SelectedEvent"] as UpComingSpecialVote;
                VoterRollWardDistrict = parameters["VoterAddressWardInfo"]?.ToString();
                IDNumber = parameters["VoterIDNumber"]?.ToString();
                HeadingText = "The SYTERIA needs enough address details to locate you to cast your special vote";
                ContactNumber = parameters["ContactNumber"]?.ToString() ?? string.Empty;
                Email = parameters["Email"]?.ToString() ?? string.Empty;
                SelectedReason = parameters["SelectedReason"] as SpecialVoteApplicationReason;
                // A missing or unparsable flag leaves the out variable false.
                _ = bool.TryParse(parameters["IsCapturedOnBehalfOf"]?.ToString(), out var isCapturedOnBehalfOf);
                IsCapturedOnBehalfOf = isCapturedOnBehalfOf;
                _ = bool.TryParse(parameters["HomeVisit"]?.ToString(), out var homeVisit);
                HomeVisit = homeVisit;
            }
        }
    }
}
