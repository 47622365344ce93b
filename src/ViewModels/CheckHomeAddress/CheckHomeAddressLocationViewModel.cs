/*
 * Lets a voter pick a home address, either from the device's GPS position or from an autocomplete
 * search, and routes to one of two detail pages. TextChanged fills PredictionList and sets
 * EnableProceed, and OnSwitchItemSelected sets it for the GPS path.
 * OnLocationAddressCommandExecuted checks that flag, resolves the address through the GIS service,
 * and hands over to AssignGISInformation. That method compares the voter's registered voting
 * district with the address's district to pick the page. OnNavigatedTo supplies the ID number and,
 * for a known user, the voter details that AssignGISInformation relies on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DalvoVel.Models;
using DalvoVel.Models.GISMapProvider;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.GISMapService;
using DalvoVel.Services.Location;
using DalvoVel.Services.VoterService;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using DalvoVel.Services.PersistentUser;
using System.Runtime.CompilerServices;

namespace DalvoVel.ViewModels.CheckHomeAddress
{
    public class CheckHomeAddressLocationViewModel : BaseViewModel
    {
        readonly IGISMapProviderService _gISMapProviderService;
        readonly ILocationService _locationService;
        private readonly IPageDialogService _dialogService;
        private readonly IVoterApiDataServices _voterApiDataServices;
        private readonly IPersistentUserService _persistentUserService;

        private string _searchKeyword;
        private bool _useCurrentLocation = false;
        private bool _knownAuthenticatedUser = false;
        private bool _enableProceed = false;
        private bool _searchViewVisibility = false;
        private Prediction _selectedPredictionItem;
        private string _voterRollWardDistrict;
        private string _locationLatLong;
        private string idNumber;
        private string idNumberFormatted;
        private Voter voterDetails;

        public DelegateCommand LoadLocationAddressCommand { get; }
        public DelegateCommand TextChangedCommand { get; }
        public DelegateCommand LoadLocationSettingsCommand { get; }
        public DelegateCommand SearchAnotherCommand { get; }


        /// <summary>
        /// Only these commands are created here; LoadLocationSettingsCommand stays null.
        /// </summary>
        public CheckHomeAddressLocationViewModel(INavigationService navigationService, IAnalyticsService analyticsService,
            IGISMapProviderService gISMapProviderService, ILocationService locationService, IPageDialogService dialogService, IVoterApiDataServices voterApiDataServices, IPersistentUserService persistentUserService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: CheckHomeAddress");
            this.Title = "Check home address";
            TextChangedCommand = new DelegateCommand(TextChanged);
            _gISMapProviderService = gISMapProviderService;
            _locationService = locationService;
            _dialogService = dialogService;
            _voterApiDataServices = voterApiDataServices;
            _persistentUserService = persistentUserService;
            PredictionList = new ObservableCollection<Prediction>();
            ItemSelectedCommand = new DelegateCommand<Prediction>(OnItemSelected);
            SwitchSelectedCommand = new DelegateCommand<string>(OnSwitchItemSelected);
            LoadLocationAddressCommand = new DelegateCommand(OnLocationAddressCommandExecuted);
            SearchAnotherCommand = new DelegateCommand(OnSearchAnotherCommandExecuted);
        }

        public string SearchKeyword
        {
            get { return _searchKeyword; }
            set
            {
                SetProperty(ref _searchKeyword, value);
            }
        }

        public bool UseCurrentLocation
        {
            get { return _useCurrentLocation; }
            set
            {
                SetProperty(ref _useCurrentLocation, value);
            }
        }

        public bool KnownAuthenticatedUser
        {
            get { return _knownAuthenticatedUser; }
            set
            {
                SetProperty(ref _knownAuthenticatedUser, value);
            }
        }

        public bool EnableProceed
        {
            get { return _enableProceed; }
            set
            {
                SetProperty(ref _enableProceed, value);
            }
        }

        public bool SearchViewVisibility
        {
            get { return _searchViewVisibility; }
            set
            {
                SetProperty(ref _searchViewVisibility, value);
            }
        }

        public ObservableCollection<Prediction> PredictionList { get; set; }

        public Prediction SelectedPredictionItem
        {
            get { return _selectedPredictionItem; }
            set => SetProperty(ref _selectedPredictionItem, value);
        }

        public string VoterRollWardDistrict
        {
            get { return _voterRollWardDistrict; }
            set
            {
                SetProperty(ref _voterRollWardDistrict, value);
            }
        }

        public string LocationLatLong
        {
            get { return _locationLatLong; }
            set
            {
                SetProperty(ref _locationLatLong, value);
            }
        }

        public string IDNumber
        {
            get { return idNumber; }
            set => SetProperty(ref idNumber, value);
        }
         
        public string IDNumberFormatted
        {
            get { return idNumberFormatted; }
            set => SetProperty(ref idNumberFormatted, value);
        }

        public Voter VoterDetails
        {
            get { return voterDetails; }
            set => SetProperty(ref voterDetails, value);
        }
        /// <summary>
        /// Set by AssignByCurrentLocation or AssignByPlace and read by AssignGISInformation and
        /// HasAddressLocationChanged, so it is null until one of those lookups has run.
        /// </summary>
        public RootAddressInformation AddressInfo { get; set; }

        #region Bindings
        public DelegateCommand<Prediction> ItemSelectedCommand { get; private set; }

        public DelegateCommand<string> SwitchSelectedCommand { get; private set; }
        #endregion

        /// <summary>
        /// Searches once the keyword has at least 4 characters, then works out list visibility and
        /// EnableProceed from the list and the current selection.
        /// </summary>
        public async void TextChanged()
        {
            try
            {
                if (SearchKeyword?.Length >= 4)
                {
                    var keyword = SearchKeyword;
                    var results = await _gISMapProviderService.GetAutoCompleteInfo(keyword, false);
                    // The keyword may have changed while the lookup was awaited. Results for an
                    // older keyword are dropped so they cannot overwrite a newer list.
                    if (keyword != SearchKeyword) return;
                    PredictionList.Clear();
                    if (results != null && results.Predictions != null)
                    {
                        foreach (var item in results.Predictions.Where(x => x != null))
                        {
                            PredictionList.Add(item);
                        }
                    }
                }
                // When the text equals the selected prediction's short description the list stays
                // hidden, so choosing an item does not reopen it.
                if (this.SelectedPredictionItem?.ShortDescription != SearchKeyword)
                    SearchViewVisibility = PredictionList?.Count() > 0;

                if (SearchKeyword?.Length == 0)
                {
                    PredictionList.Clear();
                    SearchViewVisibility = false;
                    this.SelectedPredictionItem = null;
                }

                if (PredictionList?.Count() == 0)
                    this.SelectedPredictionItem = null;

                // Proceeding needs both a non-empty list and a selection. For example, a
                // 3-character keyword leaves any earlier list in place, so a selection made
                // earlier can still enable Proceed.
                this.EnableProceed = PredictionList?.Count() > 0 && this.SelectedPredictionItem != null;
            }
            catch (Exception e)
            {
                this.AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "CheckHomeAddressLocationViewModel.Autocomplete" } });
            }
        }


        private void OnItemSelected(Prediction selectedItem)
        {
            // SelectedPredictionItem is not assigned here, so it must come from the view's binding
            // for the place lookup to run later.
            SearchKeyword = selectedItem.ShortDescription;
            SearchViewVisibility = false;
            EnableProceed = true;
        }

        private async void OnSwitchItemSelected(string value)
        {
            // The condition short-circuits: GPS is queried only when no LatLong text exists yet.
            // Either way, the text below is rebuilt from the stored Settings coordinates.
            if (UseCurrentLocation && (!string.IsNullOrWhiteSpace(LocationLatLong) || await GetGpsLocation()))
            {
                // Six decimals with any comma swapped for a dot keeps the text culture-neutral.
                // For example, -26.1041234 becomes "-26.104123" even where the decimal separator
                // is a comma.
                LocationLatLong = Helpers.Settings.Latitude.ToString("F6").Replace(',', '.') + "," + Helpers.Settings.Longitude.ToString("F6").Replace(',', '.');
                EnableProceed = true;
            }
            else
            {
                // Turning the switch back off also covers a failed GPS attempt, so the view never
                // shows location on without coordinates.
                EnableProceed = false;
                UseCurrentLocation = false;
            }
        }

        /// <summary>
        /// Returns true only when coordinates were stored in Settings. On Android a missing
        /// permission goes through the permission request instead of an alert. Any exception is
        /// logged and yields false, and IsBusy is always reset.
        /// </summary>
        private async Task<bool> GetGpsLocation()
        {
            try
            {
                IsBusy = true;
                bool isSuccess = false;
                var locator = await _locationService.GetLocationAsync();

                if (locator.Status == LocationStatus.PermissionNotGranted && Device.RuntimePlatform == Device.Android)
                {
                    isSuccess = await OnLoadPermissionSettingsCommand();
                }
                else if (locator.Status != LocationStatus.Known)
                {
                    await _dialogService.DisplayAlertAsync("Location", locator.StatusDescription, "Ok");
                    isSuccess = false;
                }
                else
                {
                    Helpers.Settings.Longitude = locator.Longitude;
                    Helpers.Settings.Latitude = locator.Latitude;
                    isSuccess = true;
                }
                return isSuccess;
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "CheckHomeAddressLocationViewModel.GetGpsLocation()" } });
            }
            finally { IsBusy = false; }
            return false;
        }

        public async void OnLocationAddressCommandExecuted()
        {
            try
            {
                IsBusy = true;

                // The missing-choice alert comes before the EnableProceed check, so an empty form
                // explains itself, while other blocked cases return silently.
                if (!UseCurrentLocation && SelectedPredictionItem == null)
                {
                    await _dialogService.DisplayAlertAsync("Address search", "Use current location or search for your address", "Ok");
                    return;
                }

                if (EnableProceed == false) return;

                // Current location takes priority when both a prediction and the switch are set.
                if (UseCurrentLocation)
                    await AssignByCurrentLocation();
                else if (SelectedPredictionItem != null && !UseCurrentLocation)
                    await AssignByPlace(SelectedPredictionItem.PlaceId);
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "CheckHomeAddressLocationViewModel.OnLocationAddressCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Without arguments, the coordinates saved in Settings by the GPS or permission paths are
        /// used.
        /// </summary>
        private async Task AssignByCurrentLocation(double? latitude = null, double? longitude = null)
        {
            AddressInfo = await _gISMapProviderService.GetAddressInfo(new Location(latitude ?? Helpers.Settings.Latitude, longitude ?? Helpers.Settings.Longitude));
            await AssignGISInformation();
        }

        private async Task AssignByPlace(string placeID)
        {
            AddressInfo = await _gISMapProviderService.GetAddressInfo(placeID);
            await AssignGISInformation();
        }

        /// <summary>
        /// Needs AddressInfo to be set. If it is null, the first line throws, which is logged and
        /// shown as the service error alert.
        /// </summary>
        private async Task AssignGISInformation()
        {
            try
            {
                var GISWard = AddressInfo.Ward + ", " + AddressInfo.Municipality + ", " + AddressInfo.Province;

                // Known users arrive with VoterDetails from navigation. Otherwise the voter is
                // fetched once by ID number and reused on later attempts.
                if (VoterDetails == null)
                {
                    VoterDetails = await _voterApiDataServices.GetVoterAsync(this.IDNumber);
                }

                var navParams = new NavigationParameters();
                navParams.Add("VoterIDNumber", this.IDNumber);

                // The voter's district number is compared as text with the address's trimmed
                // VDNumber. When neither side has a value, both are null and compare equal, so the
                // matching page is chosen.
                if (VoterDetails?.VotingStation?.Delimitation?.VDNumber.ToString() == AddressInfo.VDNumber?.Trim())
                {
                    navParams.Add("VoterDetails", VoterDetails);
                    await NavigationService.NavigateAsync("CheckHomeAddressDetailsPage", navParams);
                }
                else
                {
                    // On a mismatch, the voting station for the address's district is looked up.
                    // Its details are added only when at least one station comes back, so the next
                    // page must cope with them missing.
                    RootVotingDistrictAddress roots = await _gISMapProviderService.GetVotingStation(AddressInfo.VDNumber, false);
                    VotingStation votStation = roots?.VotingStation?.FirstOrDefault();
                    if (votStation != null)
                    {
                        navParams.Add("GISVotingStationName", votStation.Name);
                        navParams.Add("GISStreet", votStation.StreetName);
                        navParams.Add("GISSurburb", votStation.Suburb);
                        navParams.Add("GISTown", votStation.Town);

                    }

                    navParams.Add("VoterDetails", VoterDetails);
                    navParams.Add("GISWard", GISWard);
                    await NavigationService.NavigateAsync("CheckHomeAddressDetailsINonPage", navParams);
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "CheckHomeAddressLocationViewModel.AssignGISInformation" } });
                await _dialogService.DisplayAlertAsync("Check home address", Resources.Landing_ServiceDataError, "Ok");
                
            }

        }

        /// <summary>
        /// Compares the text before the first '|' of VoterRollWardDistrict with the address's
        /// VDNumber. For example, "32901234|Ward 5" yields "32901234". An empty value counts as
        /// unchanged.
        /// </summary>
        private bool HasAddressLocationChanged()
        {
            if (!string.IsNullOrWhiteSpace(VoterRollWardDistrict))
            {
                if (VoterRollWardDistrict.Split('|')[0] != AddressInfo.VDNumber)
                    return true;
            }
            return false;
        }

        public async void OnSearchAnotherCommandExecuted()
        {
            // The leading '/' makes this an absolute Prism navigation, which replaces the current
            // navigation stack.
            await NavigationService.NavigateAsync("/Index/Navigation/CheckHomeAddressAccessPage");
        }

        /// <summary>
        /// Asks for location permission and, if granted, reads the position again. It returns true
        /// only when that read is Known and the coordinates are saved to Settings; a denial or
        /// exception gives false.
        /// </summary>
        public async Task<bool> OnLoadPermissionSettingsCommand()
        {
            try
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });
                PermissionStatus status = results[Permission.Location];

                if (status == PermissionStatus.Granted)
                {
                    var locator = await _locationService.GetLocationAsync();
                    if (locator.Status == LocationStatus.Known)
                    {
                        Helpers.Settings.Longitude = locator.Longitude;
                        Helpers.Settings.Latitude = locator.Latitude;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "SYTERIAAppSettingsViewModel.OnLoadPermissionSettingsCommand()" } });
            }
            return false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // State is only set up on New or Forward navigation, so returning to this page keeps
            // the earlier search and voter data.
            var navMode = parameters.GetNavigationMode();

            if (navMode == NavigationMode.New || navMode == NavigationMode.Forward)
            {
                this.IDNumber = parameters["VoterIDNumber"]?.ToString();

                // A missing or unparsable flag leaves isKnownUser false, which leads to the
                // stored-user check.
                bool.TryParse(parameters["KnownAuthenticatedUser"]?.ToString(), out bool isKnownUser);

                if (isKnownUser)
                {
                    KnownAuthenticatedUser = true;
                    VoterDetails = parameters["VoterDetails"] as Voter;
                    // Needs an ID number of at least 13 characters and throws otherwise. For a
                    // 13-character ID, characters 10 to 13 (its last four) stay visible after the
                    // mask.
                    IDNumberFormatted = "****** *** " + IDNumber.Substring(9, 4);
                }
                else
                {
                    PersistentUserCheck();
                }
            }
        }

        /// <summary>
        /// Runs without being awaited, so the ID may arrive after navigation has finished. Only the
        /// first stored user is used, and an ID of "0" or null is treated as having no stored user.
        /// </summary>
        private async void PersistentUserCheck()
        {
            var _persistentUserGet = await _persistentUserService.GetAll();
            string persistentID = _persistentUserGet?.FirstOrDefault()?.sIDNumber;

            if (persistentID != null && persistentID != "0")
            {
                this.IDNumber =persistentID;
                KnownAuthenticatedUser = true;
                IDNumberFormatted = "****** *** " + IDNumber.Substring(9, 4);
            }
        }
    }
}
