/*
 * Drives the address search screen. The user either types a query to get autocomplete predictions
 * or switches to the current device location, then proceeds to LocationAddressSearchNonLevelPage.
 * TextChanged queries the GIS service once the keyword has four or more characters, and keeps
 * PredictionList, SearchViewVisibility and EnableProceed consistent with it. The location switch
 * goes through GetGpsLocation, which writes Settings.Latitude and Settings.Longitude; the next
 * view model reads those values when no place id is given. On Android, a denied permission is
 * requested again through OnLoadPermissionSettingsCommand. Voter id and ward info arrive in
 * OnNavigatedTo and are forwarded unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Models.GISMapProvider;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.GISMapService;
using DalvoVel.Services.Location;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace DalvoVel.ViewModels.Address
{
    public class MainAddressSearchViewModel : BaseViewModel
    {
		private readonly IGISMapProviderService _gISMapProviderService;
		private readonly ILocationService _locationService;
		private readonly IPageDialogService _dialogService;
		private readonly IPermissionsService _permissionsService;
		private string _headingText = string.Empty;
		private string _searchKeyword;
		private bool _useCurrentLocation = false;
		private bool _enableProceed = false;
		private bool _searchViewVisibility = false;
		private Prediction _selectedPredictionItem;
		private string _voterRollWardDistrict;
		private string _locationLatLong;
		private string idNumber;
		public MainAddressSearchViewModel(INavigationService navigationService,
			IAnalyticsService analyticsService,
			IGISMapProviderService gISMapProviderService,
			ILocationService locationService,
			IPageDialogService dialogService, 
			IPermissionsService permissionsService) : base(navigationService, analyticsService)
		{
			AnalyticsService.TrackEvent("Module: AddressSearch");
			Title = "Address search";
			TextChangedCommand = new DelegateCommand(TextChanged);
			_gISMapProviderService = gISMapProviderService;
			_locationService = locationService;
			_dialogService = dialogService;
			_permissionsService = permissionsService;
			// Created once and cleared and refilled in place, so bindings keep the same collection
			// instance.
			PredictionList = new ObservableCollection<Prediction>();
			ItemSelectedCommand = new DelegateCommand<Prediction>(OnItemSelected);
			SwitchSelectedCommand = new DelegateCommand<string>(OnSwitchItemSelected);

			LoadLocationAddressCommand = new DelegateCommand(OnLocationAddressCommandExecuted);
			LoadLocationSettingsCommand = new DelegateCommand(OnLoadLocationSettingsCommand);
			LogoutCommand = new DelegateCommand(OnLogoutCommandCommandExecuted);
		}

		public string HeadingText
		{
			get { return _headingText; }
			set { SetProperty(ref _headingText, value); }
		}
		public string SearchKeyword
		{
			get { return _searchKeyword; }
			set { SetProperty(ref _searchKeyword, value); }
		}

		public bool UseCurrentLocation
		{
			get => _useCurrentLocation;
			set
			{
				SetProperty(ref _useCurrentLocation, value);
			}
		}

		public bool EnableProceed
		{
			get => _enableProceed;
			set
			{
				SetProperty(ref _enableProceed, value);
			}
		}

		public bool SearchViewVisibility
		{
			get => _searchViewVisibility;
			set
			{
				SetProperty(ref _searchViewVisibility, value);
			}
		}

		public ObservableCollection<Prediction> PredictionList { get; set; }

		public Prediction SelectedPredictionItem
		{
			get => _selectedPredictionItem;
			set => SetProperty(ref _selectedPredictionItem, value);
		}
		public string VoterRollWardDistrict
		{
			get => _voterRollWardDistrict;
			set
			{
				SetProperty(ref _voterRollWardDistrict, value);
			}
		}

		public string LocationLatLong
		{
			get => _locationLatLong;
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

		public DelegateCommand<Prediction> ItemSelectedCommand { get; private set; }
		public DelegateCommand<string> SwitchSelectedCommand { get; private set; }
		public DelegateCommand LoadLocationAddressCommand { get; }
		public DelegateCommand TextChangedCommand { get; }
		public DelegateCommand LoadLocationSettingsCommand { get; }
		public DelegateCommand LogoutCommand { get; }

		/// <summary>
		/// Under four characters the service is not called, and the previous predictions stay in
		/// the list.
		/// </summary>
		public async void TextChanged()
		{
			try
			{
				if (SearchKeyword?.Length >= 4)
				{
					var results = await _gISMapProviderService.GetAutoCompleteInfo(SearchKeyword, false);

					// Cleared only after the await, so the old list stays visible while the
					// request runs. Null results or null items leave it empty or partial.
					PredictionList.Clear();
					if (results != null && results.Predictions != null)
					{
						foreach (var item in results.Predictions)
						{
							if (item != null) PredictionList.Add(item);
						}
					}

				}
				// When the keyword equals the selected prediction's ShortDescription, as
				// OnItemSelected sets it, visibility is left alone so the list does not reopen
				// over a chosen item.
				if (SelectedPredictionItem?.ShortDescription != SearchKeyword) SearchViewVisibility = PredictionList?.Count() > 0;

				// An empty keyword resets the search state. A null keyword skips this block,
				// because the lifted comparison is false.
				if (SearchKeyword?.Length == 0)
				{
					PredictionList.Clear();
					SearchViewVisibility = false;
					SelectedPredictionItem = null;
				}

				if (PredictionList?.Count() == 0) SelectedPredictionItem = null;
				// Proceeding needs both a non-empty prediction list and a selection. Clearing the
				// list above also clears the selection, which forces this to false.
				EnableProceed = (PredictionList?.Count() > 0 && SelectedPredictionItem != null);
			}
			catch (Exception e) { AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "MainAddressSearchViewModel.TextChanged()" } }); }
		}
		/// <summary>
		/// EnableProceed is set directly here, without the list check TextChanged applies.
		/// </summary>
		private void OnItemSelected(Prediction selectedItem)
		{
			SearchKeyword = selectedItem.ShortDescription;
			SearchViewVisibility = false;
			EnableProceed = true;
		}

		private async void OnSwitchItemSelected(string value)
		{
			// The short-circuit fetches GPS only when no LatLong has been stored yet. Turning the
			// switch off, or a failed fetch, lands in the else branch.
			if (UseCurrentLocation && (!string.IsNullOrWhiteSpace(LocationLatLong) || await GetGpsLocation()))
			{
				// Rebuilt from Settings in the same F6, dot-separated form, for example
				// "-26.204100,28.047300".
				LocationLatLong = Settings.Latitude.ToString("F6").Replace(',', '.') + "," + Settings.Longitude.ToString("F6").Replace(',', '.');
				EnableProceed = true;
			}
			else
			{
				EnableProceed = false;
				// Pushes the switch back off when no location could be obtained.
				UseCurrentLocation = false;
			}
		}

		private async Task<bool> GetGpsLocation()
		{
			try
			{
				IsBusy = true;
				bool isSuccess = false;

				var locator = await _locationService.GetLocationAsync();
				// Only Android gets a permission retry. Other platforms with a denied permission
				// fall through to the alert.
				if (locator.Status == LocationStatus.PermissionNotGranted && Device.RuntimePlatform == Device.Android)
				{

					isSuccess = await OnLoadPermissionSettingsCommand();

				}
				else
				if (locator.Status != LocationStatus.Known)
				{
					// indicate that location services is not available
					await _dialogService.DisplayAlertAsync("Location", locator.StatusDescription, "Ok");
					isSuccess = false;
				}
				else
				{
					// These Settings values are the coordinates used later when
					// LocationAddressSearchViewModel receives no PlaceId.
					Settings.Longitude = locator.Longitude;
					Settings.Latitude = locator.Latitude;
					isSuccess = true;
				}

				return isSuccess;
			}
			catch (Exception e) { AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "MainAddressSearchViewModel.GetGpsLocation()" } }); }
			finally { IsBusy = false; }
			// Reached only when an exception was logged, so any failure reports no location.
			return false;
		}

		public async void OnLocationAddressCommandExecuted()
		{
			try
			{
				IsBusy = true;

				NavigationParameters param = new NavigationParameters
				{
					{ "VoterAddressWardInfo", VoterRollWardDistrict },
					{ "VoterIDNumber", IDNumber }
				};

				// At least one source is required, otherwise the user is prompted and nothing
				// navigates.
				if (UseCurrentLocation == false && SelectedPredictionItem == null)
				{
					await _dialogService.DisplayAlertAsync("Confirm Address", "Please choose current location or search for an address to proceed", "Ok");
				}
				else if (UseCurrentLocation && _locationService.GetLastKnownLocationAsync() != null)
				{
					// The current-location path sends only voter id and ward info. With no
					// PlaceId, the next page resolves the address from GPS.
					await NavigationService.NavigateAsync("LocationAddressSearchNonLevelPage", parameters: param);
				}
				else if (SelectedPredictionItem != null && UseCurrentLocation == false)
				{
					// True if any prediction type is "street_address", false if none is, and null
					// when Types is null; the next page reads null as false.
					bool? levelOneAddress = SelectedPredictionItem.Types?.Any(name => name.Equals("street_address"));

					param.Add("PlaceId", SelectedPredictionItem.PlaceId);
					param.Add("AddressType", levelOneAddress);

					await NavigationService.NavigateAsync("LocationAddressSearchNonLevelPage", parameters: param);
				}

			}
			catch (Exception e) { AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "MainAddressSearchViewModel.OnLocationAddressCommandExecuted()" } }); }
			finally { IsBusy = false; }
		}

		public async void OnLogoutCommandCommandExecuted()
		{
			await NavigationService.NavigateAsync("/Index/Navigation/LoginPage");
		}

		/// <summary>
		/// Asks for the Location permission again. The result is true only when it is granted and a
		/// fresh fix is Known, in which case the coordinates are stored in Settings. A denial, an
		/// unknown fix or an exception gives false.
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
					if (locator.Status == LocationStatus.Known)
					{
						Settings.Longitude = locator.Longitude;
						Settings.Latitude = locator.Latitude;
						return true;
					}
				}
			}
			catch (Exception e) { AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "SYTERIAAppSettingsViewModel.OnLoadPermissionSettingsCommand()" } }); }

			return false;
		}

		/// <summary>
		/// Opens the device's location settings screen through the permissions service.
		/// </summary>
		public async void OnLoadLocationSettingsCommand()
		{
			await _permissionsService.OpenLocationSettingsAsync();
		}
		/// <summary>
		/// Both keys are read only when some parameter was passed, and either one may end up null.
		/// </summary>
		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			if (parameters.Count > 0)
			{
				VoterRollWardDistrict = parameters["VoterAddressWardInfo"]?.ToString();
				IDNumber = parameters["VoterIDNumber"]?.ToString();
			}
		}
    }
}
