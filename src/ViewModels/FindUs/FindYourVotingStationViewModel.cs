/*
 * Lets the user choose where to look for a voting station, either by typing an address completed
 * from the map provider's autocomplete predictions or by switching to the device's GPS position.
 * TextChanged fills PredictionList as the text changes, and OnItemSelected copies a chosen
 * prediction back into the text. OnSwitchItemSelected gets a fix through GetGpsLocation, which may
 * ask for permission through OnLoadPermissionSettingsCommand and stores coordinates in Settings.
 * OnLocationAddressCommandExecuted then picks one of these sources and navigates to the address
 * details page, forwarding the ward information that OnNavigatedTo received.
 */
using DalvoVel.Helpers;
using DalvoVel.Models.GISMapProvider;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.GISMapService;
using DalvoVel.Services.Location;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace DalvoVel.ViewModels.FindUs
{
    public class FindYourVotingStationViewModel : BaseViewModel
    {
        private readonly IGISMapProviderService _gISMapProviderService;
        private readonly ILocationService _locationService;
        private readonly IPageDialogService _dialogService;
        private readonly IPermissionsService _permissionsService;

        public DelegateCommand LoadLocationAddressCommand { get; }
        public DelegateCommand TextChangedCommand { get; }
        public DelegateCommand LoadLocationSettingsCommand { get; }

        string _searchKeyword;
        bool _useCurrentLocation = false;
        bool _enableProceed = false;
        bool _searchViewVisibility = false;
        Prediction _selectedPredictionItem;
        string _voterRollWardDistrict;
        /// <summary>
        /// Coordinates as "latitude,longitude" text, set only by OnSwitchItemSelected; once it
        /// holds a value, turning the switch on again reuses Settings without asking for a new GPS
        /// fix.
        /// </summary>
        string _locationLatLong;

        public FindYourVotingStationViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IGISMapProviderService gISMapProviderService, ILocationService locationService, IPageDialogService dialogService, IPermissionsService permissionsService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: VotingStationFinder");
            Title = "Find voting station";
            TextChangedCommand = new DelegateCommand(TextChanged);
            this._gISMapProviderService = gISMapProviderService;
            this._locationService = locationService;
            this._dialogService = dialogService;
            this._permissionsService = permissionsService;
            PredictionList = new ObservableCollection<Prediction>();
            ItemSelectedCommand = new DelegateCommand<Prediction>(OnItemSelected);
            SwitchSelectedCommand = new DelegateCommand<string>(OnSwitchItemSelected);
            LoadLocationAddressCommand = new DelegateCommand(OnLocationAddressCommandExecuted);
            LoadLocationSettingsCommand = new DelegateCommand(OnLoadLocationSettingsCommand);
        }

        public string SearchKeyword
        {
            get { return this._searchKeyword; }
            set { SetProperty(ref this._searchKeyword, value); }
        }

        public bool UseCurrentLocation
        {
            get => this._useCurrentLocation;
            set { SetProperty(ref this._useCurrentLocation, value); }
        }

        public bool EnableProceed
        {
            get => this._enableProceed;
            set { SetProperty(ref this._enableProceed, value); }
        }

        public bool SearchViewVisibility
        {
            get => this._searchViewVisibility;
            set { SetProperty(ref this._searchViewVisibility, value); }
        }

        public ObservableCollection<Prediction> PredictionList { get; set; }

        public Prediction SelectedPredictionItem
        {
            get => this._selectedPredictionItem;
            set => SetProperty(ref this._selectedPredictionItem, value);
        }

        public string VoterRollWardDistrict
        {
            get { return this._voterRollWardDistrict; }
            set { SetProperty(ref this._voterRollWardDistrict, value); }
        }

        public string LocationLatLong
        {
            get { return this._locationLatLong; }
            set { SetProperty(ref this._locationLatLong, value); }
        }

        public DelegateCommand<Prediction> ItemSelectedCommand { get; private set; }

        public DelegateCommand<string> SwitchSelectedCommand { get; private set; }

        /// <summary>
        /// Runs on each text change. Lookups start only at four or more characters, so "Mai" makes
        /// no request and leaves the current predictions in place, while "Main" queries the
        /// provider.
        /// </summary>
        public async void TextChanged()
        {
            try
            {
                if (this.SearchKeyword?.Length >= 4)
                {
                    var keyword = SearchKeyword;
                    var results = await this._gISMapProviderService.GetAutoCompleteInfo(keyword, false);
                    // The keyword is captured before the await and compared after it. A reply for
                    // "Main" that arrives after the text has become "Main S" is therefore dropped
                    // instead of replacing the newer predictions.
                    if (keyword != SearchKeyword) return;
                    PredictionList.Clear();

                    if (results != null)
                    {
                        if (results.Predictions != null)
                        {
                            foreach (var item in results.Predictions)
                            {
                                if (item != null)
                                    PredictionList.Add(item);
                            }
                        }
                    }
                    // Proceed is enabled after any lookup of four or more characters, even one
                    // with no predictions, because OnLocationAddressCommandExecuted can send the
                    // typed text on its own.
                    EnableProceed = true;
                }

                // While the text equals the selected prediction's short description, visibility is
                // left unchanged, so text that came from a chosen prediction does not reopen the
                // list.
                if (this.SelectedPredictionItem?.ShortDescription != this.SearchKeyword)
                {
                    this.SearchViewVisibility = PredictionList?.Count() > 0;
                }

                // Only an empty string resets here; a null keyword skips this block because the
                // null-conditional length is null, not zero.
                if (this.SearchKeyword?.Length == 0)
                {
                    PredictionList.Clear();
                    this.SearchViewVisibility = false;
                    this.SelectedPredictionItem = null;
                }


                // With no predictions listed, any earlier selection is dropped, so navigation
                // falls back to the typed keyword rather than a stale place id.
                if (PredictionList?.Count() == 0)
                    this.SelectedPredictionItem = null;
            }
            catch (Exception ex)
            {
                // Errors are reported to analytics and not rethrown, since an async void method
                // has no caller to receive them.
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Method", "FindYourVotingStationViewModel.TextChanged()" } });
            }
        }

        /// <summary>
        /// Does not set SelectedPredictionItem itself; it only puts the short description into the
        /// search text, closes the list and allows proceeding.
        /// </summary>
        private void OnItemSelected(Prediction selectedItem)
        {
            SearchKeyword = selectedItem.ShortDescription;
            SearchViewVisibility = false;
            EnableProceed = true;
        }


        /// <summary>
        /// The outcome depends on UseCurrentLocation. When it is on, the method reuses an existing
        /// LocationLatLong or asks for a GPS fix. When it is off or the fix fails, proceed is
        /// disabled and the switch is forced off.
        /// </summary>
        private async void OnSwitchItemSelected(string value)
        {
            if (this.UseCurrentLocation && (!string.IsNullOrWhiteSpace(this.LocationLatLong) || await GetGpsLocation()))
            {
                // Six decimals are used, and any comma is replaced by a dot so that a
                // comma-decimal culture still yields exactly one separating comma: -25.7461 and
                // 28.1881 become "-25.746100,28.188100".
                LocationLatLong = $"{Settings.Latitude.ToString("F6").Replace(',', '.')},{Settings.Longitude.ToString("F6").Replace(',', '.')}";
                EnableProceed = true;
            }
            else
            {
                EnableProceed = false;
                UseCurrentLocation = false;
            }
        }

        /// <summary>
        /// Returns true only when a known position was written to Settings. On Android with
        /// permission not granted it defers to OnLoadPermissionSettingsCommand; any other status
        /// that is not known shows its description in an alert and gives false.
        /// </summary>
        async Task<bool> GetGpsLocation()
        {
            try
            {
                IsBusy = true;
                bool isSuccess = false;
                var locator = await _locationService.GetLocationAsync();

                if (locator.Status == DalvoVel.Models.LocationStatus.PermissionNotGranted && Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    isSuccess = await OnLoadPermissionSettingsCommand();
                }
                else if (locator.Status != DalvoVel.Models.LocationStatus.Known)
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
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Method", "FindYourVotingStationViewModel.GetGpsLocation()" } });
            }
            finally
            {
                IsBusy = false;
            }
            // Reached only after an exception has been logged.
            return false;
        }

        /// <summary>
        /// Branch order sets the priority: an alert when there is no current location, selection or
        /// text, then current location, then the selected prediction's place id, then the raw text
        /// sent as "VDNumberText". The ward information goes with every navigation, and the early
        /// return still passes through finally, which clears IsBusy.
        /// </summary>
        public async void OnLocationAddressCommandExecuted()
        {
            try
            {
                IsBusy = true;
                var param = new NavigationParameters();
                param.Add("VoterAddressWardInfo", VoterRollWardDistrict);

                if (!UseCurrentLocation && SelectedPredictionItem == null && string.IsNullOrWhiteSpace(SearchKeyword))
                {
                    await _dialogService.DisplayAlertAsync("Address search", "Use current location or search for an address", "Ok");
                    return;
                }
                else if (UseCurrentLocation && _locationService.GetLastKnownLocationAsync() != null)
                {
                    await NavigationService.NavigateAsync("VotingStationAddressDetailsPage", param);
                }
                else if (SelectedPredictionItem != null && !UseCurrentLocation)
                {
                    param.Add("PlaceId", SelectedPredictionItem.PlaceId);
                    await NavigationService.NavigateAsync("VotingStationAddressDetailsPage", param);
                }
                else if (!string.IsNullOrWhiteSpace(SearchKeyword) && !UseCurrentLocation)
                {
                    param.Add("VDNumberText", SearchKeyword);
                    await NavigationService.NavigateAsync("VotingStationAddressDetailsPage", param);
                }

            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Method", "FindYourVotingStationViewModel.GetGpsLocation()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async void OnLoadLocationSettingsCommand()
        {
            // Hands off to the permissions service to open the device's location settings.
            await _permissionsService.OpenLocationSettingsAsync();
        }

        /// <summary>
        /// Asks for location permission and, if it is granted, tries one more position read. It
        /// returns true only when that read is known and stored in Settings. Denial, an unknown
        /// position or an exception, including a missing entry in the results, gives false.
        /// </summary>
        public async Task<bool> OnLoadPermissionSettingsCommand()
        {
            try
            {
                var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                var status = results[Plugin.Permissions.Abstractions.Permission.Location];

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var locator = await _locationService.GetLocationAsync();
                    if (locator.Status == DalvoVel.Models.LocationStatus.Known)
                    {
                        Settings.Longitude = locator.Longitude;
                        Settings.Latitude = locator.Latitude;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Method", "SYTERIAAppSettingsViewModel.OnLoadPermissionSettingsCommand()" } });
            }
            return false;
        }

        /// <summary>
        /// Keeps the ward information handed in by the previous page so
        /// OnLocationAddressCommandExecuted can pass it on under the same key. Null parameters or a
        /// missing key keep the earlier value.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if ((parameters.ContainsKey("VoterAddressWardInfo")))
                {
                    VoterRollWardDistrict = parameters["VoterAddressWardInfo"]?.ToString();
                }
            }
        }
    }
}
