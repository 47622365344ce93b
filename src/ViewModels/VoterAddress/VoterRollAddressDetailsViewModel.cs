/*
 * Loads and shows a voter's roll address and voting-station details for the ID number received by
 * navigation, and starts the follow-up pages. OnNavigatedTo stores the ID and any prefilled voter
 * details, then starts a load. The load first picks an address, either the online record or one
 * built from the registration address, and sets the status message; it then fills the
 * voting-station properties. Some of these are packed into '|'-separated strings that the navigate
 * and finalize commands later split. The finalize command hands the record to the location change
 * notice page, which returns here with the ID to reload.
 */
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.UserProfile;
using DalvoVel.Services.VoterAddress;
using DalvoVel.Services.VoterService;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DalvoVel.ViewModels.VoterAddress
{
    public class VoterRollAddressDetailsViewModel : BaseViewModel
    {
        #region Private Fields 
        private readonly IVoterAddressApiDataService _voterAddressApiDataService;
        private readonly IVoterApiDataServices _voterApiDataServices;
        private readonly IManageProfileApiDataService _manageProfileApiDataService;
        private readonly IPageDialogService _dialogService;

        private string idNumber;
        private string _voterRollMessage = string.Empty;
        private VoterRollAddress voterAddress;
        private Voter voterDetails;
        /// <summary>
        /// True only while the online record's OnlineAddressStatusID is
        /// AddressStatusSection12NotProcessed; set in AssignVoterAddressInformation.
        /// </summary>
        private bool _isSection12NotFinalized = false;
        /// <summary>
        /// Becomes true once AssignVoterAddressInformation has picked an address, whether or not
        /// one was found.
        /// </summary>
        private bool _addressLoaded = false;
        #endregion

        #region Constructor 
        public VoterRollAddressDetailsViewModel(INavigationService navigationService,
                                                IAnalyticsService analyticsService,
                                                IVoterAddressApiDataService voterAddressApiDataService,
                                                IVoterApiDataServices voterApiDataServices,
                                                IManageProfileApiDataService manageProfileApiDataService,
                                                IPageDialogService dialogService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: MySYTERIA");
            Title = "MySYTERIA";
            _voterAddressApiDataService = voterAddressApiDataService;
            _voterApiDataServices = voterApiDataServices;
            _manageProfileApiDataService = manageProfileApiDataService;
            _dialogService = dialogService;
            ConfirmAddressCommand = new Prism.Commands.DelegateCommand(OnConfirmAddressCommandExecuted);
            NavigateCommand = new Prism.Commands.DelegateCommand(OnNavigateCommandExecuted);
            LogoutCommand = new Prism.Commands.DelegateCommand(OnLogoutCommandCommandExecuted);
            EditProfileCommand = new Prism.Commands.DelegateCommand(OnEditProfileCommandExecuted);
            FinalizeAddressCommand = new Prism.Commands.DelegateCommand(OnFinalizeAddressCommandExecuted);
        }
        #endregion

        #region Public Properties
        public string IDNumber
        {
            get { return idNumber; }
            set { SetProperty(ref idNumber, value); }
        }

        public VoterRollAddress VoterAddress
        {
            get { return voterAddress; }
            set { SetProperty(ref voterAddress, value); }
        }
        public Voter VoterDetails
        {
            get { return voterDetails; }
            set { SetProperty(ref voterDetails, value); }
        }

        private string _votingStationName;
        public string VotingStationName
        {
            get { return _votingStationName; }
            set
            {
                SetProperty(ref _votingStationName, value);
            }
        }
        private string _votingStationLocationTown;
        public string VotingStationLocationTown
        {
            get { return _votingStationLocationTown; }
            set
            {
                SetProperty(ref _votingStationLocationTown, value);
            }
        }
        private string _votingStationLocationSuburb;
        public string VotingStationLocationSuburb
        {
            get { return _votingStationLocationSuburb; }
            set
            {
                SetProperty(ref _votingStationLocationSuburb, value);
            }
        }
        private string _votingStationLocationStreet;
        public string VotingStationLocationStreet
        {
            get { return _votingStationLocationStreet; }
            set
            {
                SetProperty(ref _votingStationLocationStreet, value);
            }
        }
        /// <summary>
        /// Voting-station coordinates as 'latitude|longitude', or null when the latitude is missing
        /// or 0; OnNavigateCommandExecuted splits this value on '|'.
        /// </summary>
        private string _locationLatLong;
        public string LocationLatLong
        {
            get { return _locationLatLong; }
            set
            {
                SetProperty(ref _locationLatLong, value);
            }
        }
        private string _votingStationDelimitation;
        public string VotingStationDelimitation
        {
            get { return _votingStationDelimitation; }
            set
            {
                SetProperty(ref _votingStationDelimitation, value);
            }
        }

        /// <summary>
        /// Holds 'WardID|VDNumber'; for example, ward 5 and district 123 give '5|123'.
        /// OnFinalizeAddressCommandExecuted reads index 1 as the district and index 0 as the ward.
        /// </summary>
        private string _voterRollWardDistrict;
        public string VoterRollWardDistrict
        {
            get { return _voterRollWardDistrict; }
            set
            {
                SetProperty(ref _voterRollWardDistrict, value);
            }
        }
        /// <summary>
        /// Address coordinates joined with a comma, unlike the '|' used by LocationLatLong; set
        /// only when the address has a non-blank latitude.
        /// </summary>
        private string _voterRollLatLong;
        public string VoterRollLatLong
        {
            get { return _voterRollLatLong; }
            set
            {
                SetProperty(ref _voterRollLatLong, value);
            }
        }

        public string VoterRollMessage
        {
            get { return _voterRollMessage; }
            set { SetProperty(ref _voterRollMessage, value); }
        }

        private string _wardCouncillorName;
        public string WardCouncillorName
        {
            get { return _wardCouncillorName; }
            set { SetProperty(ref _wardCouncillorName, value); }
        }

        public bool IsSection12NotFinalized
        {
            get { return _isSection12NotFinalized; }
            set { SetProperty(ref _isSection12NotFinalized, value); }
        }
        public bool AddressLoaded
        {
            get { return _addressLoaded; }
            set { SetProperty(ref _addressLoaded, value); }
        }

        #endregion

        #region Private Methods 
        /// <summary>
        /// Declared async void because OnNavigatedTo starts it without awaiting. The IsBusy check
        /// drops a second load while one is still running. The address is assigned before voter
        /// details are loaded, and an exception from either step is tracked and reported with a
        /// single alert.
        /// </summary>
        private async void OnLoadVoterRollAddressInitiated()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                await AssignVoterAddressInformation();

                if (!string.IsNullOrWhiteSpace(VoterAddress?.Latitude))
                {
                    VoterRollLatLong = VoterAddress.Latitude + "," + VoterAddress.Longitude;
                }
                await LoadVoterDetailsAsync();

            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "VoterRollAddressDetailsViewModel.OnLoadVoterRollAddressInitiated()" } });
                await _dialogService.DisplayAlertAsync("My address", Resources.Landing_ServiceDataError, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Calls the voter API only when no Voter came with navigation. Otherwise voterAllDetails
        /// stays a freshly built VoterAllDetails rather than API data, so the councillor name
        /// relies on the navigation value. If the API returns no voter, the station properties are
        /// left unchanged.
        /// </summary>
        private async Task LoadVoterDetailsAsync()
        {
            VoterAllDetails voterAllDetails = new VoterAllDetails();
            if (VoterDetails == null)
            {
                voterAllDetails = await _voterApiDataServices.GetVoterAllDetailAsync(IDNumber);
                VoterDetails = voterAllDetails?.Voter;
            }
            if (VoterDetails == null) return;

            VotingStationName = VoterDetails.VotingStation?.Name?.ToUpperFirstCharacterOnly();
            VotingStationLocationTown = VoterDetails.VotingStation?.Location.Town?.ToUpperFirstCharacterOnly();
            VotingStationLocationSuburb = VoterDetails.VotingStation?.Location.Suburb?.ToUpperFirstCharacterOnly();
            VotingStationLocationStreet = VoterDetails.VotingStation?.Location.Street?.ToUpperFirstCharacterOnly();
            // '?? 0' turns a missing latitude into 0, so a missing or a zero latitude both give
            // null, and the navigate command falls back to a placemark search.
            LocationLatLong = (VoterDetails.VotingStation?.Location?.Latitude ?? 0) == 0 ? null : $"{VoterDetails.VotingStation?.Location.Latitude}|{VoterDetails.VotingStation?.Location.Longitude}";
            // Builds the display text 'ward , municipality , province'; missing parts leave blanks
            // between the commas rather than being dropped.
            VotingStationDelimitation = ($"{VoterDetails.VotingStation?.Delimitation.WardID} , {VoterDetails.VotingStation?.Delimitation.Municipality?.ToUpperFirstCharacterOnly()} , {VoterDetails.VotingStation?.Delimitation.Province?.ToUpperFirstCharacterOnly()}");
            VoterRollWardDistrict = $"{VoterDetails.VotingStation?.Delimitation.WardID}|{VoterDetails.VotingStation?.Delimitation.VDNumber}";
            // A name already set from the WardCouncillor navigation parameter takes priority and
            // is only re-cased; otherwise the fetched councillor's name is used.
            WardCouncillorName = !string.IsNullOrEmpty(WardCouncillorName) ? WardCouncillorName.ToUpperFirstCharacterOnly() : voterAllDetails?.WardCouncilor?.Name?.ToUpperFirstCharacterOnly();

        }

        /// <summary>
        /// The online record is used only when it exists and its ImportAddressStatus is 0; its
        /// OnlineAddressStatusID then drives both IsSection12NotFinalized and the message.
        /// Otherwise the registration address is mapped into a new VoterRollAddress with only the
        /// fields below plus the current IDNumber. The registration message is set even when that
        /// lookup returns null, which leaves VoterAddress as it was.
        /// </summary>
        private async Task AssignVoterAddressInformation()
        {
            var voterAddress = await _voterAddressApiDataService.GetVoterAddressAsync(IDNumber);
            if (voterAddress != null && voterAddress.ImportAddressStatus == 0)
            {
                IsSection12NotFinalized = voterAddress.OnlineAddressStatusID == (int)AddressImportStatus.AddressStatusSection12NotProcessed;
                AssignVoterAddressMessage(false, (AddressImportStatus)voterAddress.OnlineAddressStatusID);

                VoterAddress = voterAddress;
            }
            else
            {
                VoterRegAddress voterReg = await _voterAddressApiDataService.GetVoterRegAddressAsync(IDNumber);
                if (voterReg != null)
                {
                    VoterAddress = new VoterRollAddress
                    {

                        ComplexName = voterReg.PlaceName?.ToUpperFirstCharacterOnly(),
                        StreetName = voterReg.StreetName?.ToUpperFirstCharacterOnly(),
                        StreetNumber = voterReg.StreetNumber,
                        FlatHouseNumber = voterReg.HouseNumber,
                        Suburb = voterReg.Suburb?.ToUpperFirstCharacterOnly(),
                        TribalAuthorityAdminArea = voterReg.Location?.ToUpperFirstCharacterOnly(),
                        Town = voterReg.Town?.ToUpperFirstCharacterOnly(),
                        IDNumber = IDNumber
                    };
                }
                AssignVoterAddressMessage(true);
            }
            AddressLoaded = true;
        }
        #endregion 

        #region Commands 
        public Prism.Commands.DelegateCommand ConfirmAddressCommand { get; }
        public async void OnConfirmAddressCommandExecuted()
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("VoterAddressWardInfo", VoterRollWardDistrict);
            param.Add("VoterIDNumber", IDNumber);
            await NavigationService.NavigateAsync("MainAddressSearchPage", param);
        }

        public Prism.Commands.DelegateCommand FinalizeAddressCommand { get; }
        public async void OnFinalizeAddressCommandExecuted()
        {
            // Reads the voterAddress field directly, so it needs a finished load. The current ward
            // text comes from the record's Map values and the previous one from
            // VoterRollWardDistrict; for example, '5|123' becomes 'Voting District Number 123,
            // Ward 5'.
            var currentAddressWardInfo = $"Voting District Number {voterAddress.MapVDNumber}, Ward {voterAddress.MapWardNumber}";
            var previousAddressWardInfo = $"Voting District Number {VoterRollWardDistrict.Split('|')[1]}, Ward {VoterRollWardDistrict.Split('|')[0]}";
            NavigationParameters param = new NavigationParameters();
            param.Add("VoterAddress", voterAddress);
            param.Add("CurrentAddressWardInfo", currentAddressWardInfo);
            param.Add("PreviousAddressWardInfo", previousAddressWardInfo);
            // Relative navigation pushes the notice page, and the three keys match those read by
            // LocationChangeNoticeViewModel.OnNavigatingTo.
            await NavigationService.NavigateAsync("LocationChangeNoticePage", param);
        }
        public Prism.Commands.DelegateCommand NavigateCommand { get; }
        /// <summary>
        /// With coordinates, opens the map app at that point; otherwise it searches using a
        /// placemark built from the station's suburb, town, street and name. Both branches ask for
        /// driving directions.
        /// </summary>
        public async void OnNavigateCommandExecuted()
        {
            if (!string.IsNullOrWhiteSpace(LocationLatLong))
            {
                double.TryParse(LocationLatLong.Split('|')[0], out double latitude);
                double.TryParse(LocationLatLong.Split('|')[1], out double longtude);
                await Map.OpenAsync(latitude, longtude, new MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Driving });
            }
            else
            {
                var place = new Placemark
                {
                    CountryName = "South Africa",
                    SubLocality = VotingStationLocationSuburb,
                    Locality = VotingStationLocationTown,
                    Thoroughfare = VotingStationLocationStreet,
                    SubThoroughfare = VotingStationName,
                };
                await Map.OpenAsync(place, new MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Driving });
            }
        }

        public Prism.Commands.DelegateCommand LogoutCommand { get; }
        public async void OnLogoutCommandCommandExecuted()
        {
            // The absolute URI rebuilds the navigation stack, so Back cannot return to this page.
            await NavigationService.NavigateAsync("/Index/Navigation/LoginPage");
        }

        public Prism.Commands.DelegateCommand EditProfileCommand { get; }
        public async void OnEditProfileCommandExecuted()
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("IDNumber", IDNumber);
            // Passes the ID under the key 'IDNumber', not the 'VoterIDNumber' key used elsewhere
            // in this class.
            await NavigationService.NavigateAsync("/Index/Navigation/MyProfilePage", param);
        }
        #endregion

        #region Override Methods 
        /// <summary>
        /// Navigation with no parameters leaves the page as it was. VoterDetails and WardCouncillor
        /// are read only together; a prefilled voter lets LoadVoterDetailsAsync skip its API call.
        /// The load is not awaited, so this method returns before the data arrives.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.Count > 0)
            {
                IDNumber = parameters["VoterIDNumber"]?.ToString();

                if (parameters.ContainsKey("VoterDetails"))
                {
                    VoterDetails = parameters["VoterDetails"] as Voter;
                    WardCouncillorName = parameters["WardCouncillor"]?.ToString();
                }
                OnLoadVoterRollAddressInitiated();
            }
        }
        #endregion

        /// <summary>
        /// addressImported true means the registration-address fallback was used, and it selects
        /// the registration message. Otherwise importStatus picks one of four messages; accepted
        /// and VD-same-as-address share one. Any other status leaves VoterRollMessage unchanged,
        /// which is empty on the first load.
        /// </summary>
        private void AssignVoterAddressMessage(bool addressImported, AddressImportStatus? importStatus = null)
        {
            if (addressImported)
            {
                VoterRollMessage = Resources.ConfirmAddress_RegistrationAddress;
            }
            else
            {
                if (importStatus == AddressImportStatus.AddressStatusSection12NotProcessed)
                {
                    VoterRollMessage = Resources.ConfirmAddress_Section12Address;
                }
                else if (importStatus == AddressImportStatus.AddressStatusVoterAcceptedSection12
                    || importStatus == AddressImportStatus.AddressStatusVoterVDSameAsAddress)
                {
                    VoterRollMessage = Resources.ConfirmAddress_HourceProcessAddress;
                }
                else if (importStatus == AddressImportStatus.AddressStatusVoterRejectedSection12)
                {
                    VoterRollMessage = Resources.ConfirmAddress_Section12AddressRejected;
                }
                else if (importStatus == AddressImportStatus.AddressStatusVoterUknown)
                {
                    VoterRollMessage = Resources.ConfirmAddress_UknownAddressStatus;
                }
            }
        }
    }
}
