/*
 * Resolves one address onto a single map pin, either from a place id passed in by navigation or
 * from device coordinates, and passes the resolved address fields on to a confirmation page.
 * OnNavigatedTo stores the voter id and the previous "ward|VD" string, then starts either
 * AssignByPlace or GetGpsLocation. Both paths fill AddressInfo and end in AssignGISInformation,
 * which sets the bound properties. A MessagingCenter subscription re-runs the lookup whenever a
 * "latitude|longitude" string arrives, and Destroy removes it. On submit, the new VD number is
 * compared with the previous one so the confirmation page can show both when they differ.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Models.GISMapProvider;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.GISMapService;
using DalvoVel.Services.Location;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DalvoVel.ViewModels.Address
{
    public class LocationAddressSearchViewModel : BaseViewModel
    {
		private readonly IPageDialogService _dialogService;
		private readonly IGISMapProviderService _gISMapProviderService;
		private readonly ILocationService _locationService;
		private Location _currentLocation;
		private List<Location> _pins = new List<Location>();
		/// <summary>
		/// _voterRollWardDistrict holds "ward|VD number"; index 0 of the '|' split is read as the
		/// ward and index 1 as the VD number.
		/// </summary>
		private string _Ward, _formattedGISAddress, _latLong, _voterRollWardDistrict;
		private string idNumber;
		private bool levelOneAddress;
		private bool gISFollowUp;
		public LocationAddressSearchViewModel(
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

		public DelegateCommand CancelCommand { get; }
		public DelegateCommand SubmitCommand { get; }
		public Location CurrentLocation
		{
			get { return _currentLocation; }
			set => SetProperty(ref _currentLocation, value);
		}

		public List<Location> Pins
		{
			get { return _pins; }
			set => SetProperty(ref _pins, value);
		}

		public string Ward
        {
			get { return _Ward; }
			set => SetProperty(ref _Ward, value);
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
			get => gISFollowUp;
			set => SetProperty(ref gISFollowUp, value);
		}

		/// <summary>
		/// Set by AssignByCurrentLocation or AssignByPlace; submit does nothing while it is still
		/// null.
		/// </summary>
		public RootAddressInformation AddressInfo { get; set; }
		/// <summary>
		/// The leading slash makes Prism rebuild the navigation stack from the root, so this screen
		/// is not left on the back stack; only the voter id is carried back.
		/// </summary>
		public async void OnCancelCommandExecuted()
		{
			NavigationParameters param = new NavigationParameters
			{
				{ "VoterIDNumber", IDNumber }
			};
			await NavigationService.NavigateAsync("/Index/Navigation/VoterRollAddressDetailsPage", parameters: param);
		}

		/// <summary>
		/// The keys below, including LatLong from AssignGISInformation, are what the confirmation
		/// page receives.
		/// </summary>
		public async void OnSubmitCommandExecuted()
		{
			try
			{
				if (AddressInfo != null)
				{
					NavigationParameters param = new NavigationParameters
					{
						{ "StreetNumber", AddressInfo.StreetNr },
						{ "StreetName", AddressInfo.StreetName },
						{ "Suburb", AddressInfo.Suburb },
						{ "Town", AddressInfo.Town },
						{ "VoterIDNumber", IDNumber },
						{ "MapVDNumber", AddressInfo.VDNumber },
						{ "MapWardNumber", AddressInfo.Ward },
						{ "Province", AddressInfo.Province },
						{ "LatLong", LatLong }
					};

					// Only a changed VD number adds the before/after descriptions; the ward alone
					// does not trigger them.
					if (HasAddressLocationChanged())
					{
						var currentAddressWardInfo = $"Voting District Number {AddressInfo.VDNumber}, Ward {AddressInfo.Ward}";
						// For "12|34567" this yields "Voting District Number 34567, Ward 12". A
						// value without '|' throws IndexOutOfRangeException, which the catch below
						// logs, and no navigation happens.
						var previousAddressWardInfo = $"Voting District Number {VoterRollWardDistrict.Split('|')[1]}, Ward {VoterRollWardDistrict.Split('|')[0]}";

						param.Add("CurrentAddressWardInfo", currentAddressWardInfo);
						param.Add("PreviousAddressWardInfo", previousAddressWardInfo);
					}


					await NavigationService.NavigateAsync("ConfirmAddressDetailsPage", parameters: param);
				}

			}
			catch (Exception e) { AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.OnSubmitCommandExecuted()" } }); }
		}
		/// <summary>
		/// Nothing is read or subscribed when no parameters were passed.
		/// </summary>
		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			if (parameters.Count > 0) //GPS location or manually selectedLocation
			{
				try
				{
					IDNumber = parameters["VoterIDNumber"]?.ToString();
					if (parameters != null && parameters.ContainsKey("VoterAddressWardInfo"))
						VoterRollWardDistrict = parameters["VoterAddressWardInfo"]?.ToString();

					if (parameters != null && parameters.ContainsKey("PlaceId"))
					{
						// A missing or unparsable AddressType leaves levelOne false.
						bool.TryParse(parameters["AddressType"]?.ToString(), out bool levelOne);
						LevelOneAddress = levelOne;

						// AssignByPlace and GetGpsLocation are async void, so they are not
						// awaited; the subscription below is registered before either lookup
						// finishes.
						AssignByPlace(parameters["PlaceId"]?.ToString());
					}
					else
					{
						GetGpsLocation();
					}

					SubscribeToReceiveNewLocationInfo();
				}
				catch (Exception e) { AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.OnNavigatedTo()" } }); }
			}

		}

		/// <summary>
		/// The device location is only probed here to decide whether to warn the user. The lookup
		/// itself uses the coordinates stored in Settings.
		/// </summary>
		private async void GetGpsLocation()
		{
			try
			{
				IsBusy = true;

				// A cached fix is enough to continue. Without one, a fresh request must report
				// Known, or the status text is shown and no lookup happens.
				if (await _locationService.GetLastKnownLocationAsync() == null)
				{
					var locator = await _locationService.GetLocationAsync();
					if (locator.Status != LocationStatus.Known)
					{
						// indicate that location services is not available
						await _dialogService.DisplayAlertAsync("Location", locator.StatusDescription, "Ok");
						return;
					}
				}

				// No arguments are passed, so the coordinates come from Settings.Latitude and
				// Settings.Longitude.
				await AssignByCurrentLocation();
			}
			catch (Exception e) { AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.GetGpsLocation()" } }); }
			finally { IsBusy = false; }
		}

		/// <summary>
		/// Each null argument is replaced separately by its Settings value. For example, latitude
		/// -26.2 with a null longitude uses -26.2 together with Settings.Longitude.
		/// </summary>
		private async Task AssignByCurrentLocation( double? latitude =null, double? longitude = null)
		{
			try
			{
				IsBusy = true;

				AddressInfo = await _gISMapProviderService.GetAddressInfo(new
					Location((latitude!=null)? latitude.GetValueOrDefault() : Settings.Latitude,(longitude!=null)? longitude.GetValueOrDefault() : Settings.Longitude));

				// The same nullable pair is passed on so the pin uses exactly the coordinates that
				// were looked up.
				AssignGISInformation(latitude, longitude);

			}
			catch (Exception e) { AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.AssignByCurrentLocation()" } }); }
			finally { IsBusy = false; }
		}

		private async void AssignByPlace(string placeID)
		{
			try
			{
				IsBusy = true;

				// The pin is placed at the coordinates the GIS service returns for the place. A
				// null result throws on the next line, and that exception is logged.
				AddressInfo = await _gISMapProviderService.GetAddressInfo(placeID);

				AssignGISInformation(AddressInfo.Latitude, AddressInfo.Longitude);

			}
			catch (Exception e) { AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocationAddressSearchViewModel.AssignByPlace()" } }); }
			finally { IsBusy = false; }
		}

		/// <summary>
		/// Everything here depends on AddressInfo already being set. Ward becomes, for example,
		/// "12, Municipality, Province".
		/// </summary>
		private void AssignGISInformation(double? latitude = null, double? longitude = null)
        {
			Ward = $"{AddressInfo.Ward}, {AddressInfo.Municipality}, {AddressInfo.Province}";
			CurrentLocation = new Location()
			{
				Latitude = (latitude != null) ? latitude.GetValueOrDefault() : Settings.Latitude,
				Longitude = (longitude != null) ? longitude.GetValueOrDefault() : Settings.Longitude,
				Address = AddressInfo.StreetNr + " " + AddressInfo.StreetName
			};
			// A new list is assigned rather than the existing one mutated, so SetProperty raises a
			// change notification for Pins.
			Pins = new List<Location>() { CurrentLocation };
			// F6 keeps six decimals. Swapping ',' for '.' keeps the dot even in cultures with a
			// comma decimal separator, so -26.2041 and 28.0473 give "-26.204100,28.047300".
			LatLong = CurrentLocation.Latitude.ToString("F6").Replace(',', '.') + "," +
							  CurrentLocation.Longitude.ToString("F6").Replace(',', '.');

			FormattedGISAddress = AddressInfo.Formatted_Address;
		}

		private bool HasAddressLocationChanged()
		{
			// With no previous ward/VD string there is nothing to compare, so the address counts
			// as unchanged.
			if(!string.IsNullOrWhiteSpace(VoterRollWardDistrict) )
            {
				var previousVDNumber = VoterRollWardDistrict.Split('|')[1];
				if(previousVDNumber != AddressInfo.VDNumber ) return true;
				 
			}

			return false;
		}

		private void SubscribeToReceiveNewLocationInfo()
		{
			// The sender type is string and arg is expected as "latitude|longitude", for example
			// "-26.2041|28.0473". double.Parse uses the current culture, and a bad value is logged
			// by the catch.
			MessagingCenter.Subscribe<string, string>(this, "NewLocationInfo", async (sender, arg) =>
			{
				try
				{
					IsBusy = true;
					double latitude = double.Parse(arg.Split('|')[0]);
					double longitude = double.Parse(arg.Split('|')[1]);

					await AssignByCurrentLocation(latitude, longitude);

					// Set only after the new coordinates resolved without throwing.
					GISFollowUp = true;

				}
				catch (Exception e) { AnalyticsService.TrackError(e, new Dictionary<string, string> { { "MessagingCenterSubscription", "LocationAddressSearchViewModel.SubscribeToReceiveNewLocationInfo()" } }); }
				finally { IsBusy = false; }
			});
		}
		public override void Destroy()
		{
			// Must match the subscribe key and type arguments, otherwise the handler keeps firing
			// after the page is gone.
			MessagingCenter.Unsubscribe<string, string>(this, "NewLocationInfo");
			base.Destroy();
		}
	}
}
