/*
 * Holds the address step of a home-visit special vote application, then passes the whole
 * application on to the declaration page. OnNavigatedTo fills the bound fields from the previous
 * page's parameters, on forward navigation only. OnConfirmCommandExecuted validates those fields
 * and packs them into a SpecialVotesApplicationAddress and a parameter set. Whether the address is
 * a located point or free text decides two things: which fields are checked, and where the
 * municipality, voting district and province come from. Cancel drops the flow by resetting
 * navigation to the home page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.VoterAddress;
using DalvoVel.Services.VoterService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace DalvoVel.ViewModels
{
    public class ConfirmHomeVisitAddressPageViewModel : BaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IVoterAddressApiDataService _voterAddressApiDataService;
        /// <summary>
        /// Used only on the confirm path, to look up the voter's voting station by ID number.
        /// </summary>
        private IVoterApiDataServices _voterApiDataServices;

        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand ConfirmCommand { get; private set; }

        private bool _homeVisit = false;
        /// <summary>
        /// Starts true, meaning the free-text address path, until OnNavigatedTo sets it from the
        /// LevelOneAddress parameter.
        /// </summary>
        private bool _notSpecificAddress = true;
        private string _contactNumber = string.Empty;
        private string _municipalityID = string.Empty;
        private string _VDNumber = string.Empty;
        private string _email = string.Empty;
        private string _comment;
        private string _flatNumber;
        private string _complexName;
        private string _streetNumber;
        private string _streetName;
        private string _surburb;
        private string _traditionalAuthority;
        private string _province;
        private string _provinceID;
        private string _town;
        private string _voterRollCurrentWardDistrict;
        private string _voterRollPreviousWardDistrict;
        private string idNumber;
        /// <summary>
        /// Expected as "latitude,longitude" text; the confirm step splits it on the comma.
        /// </summary>
        private string _latLong;
        private bool _isCapturedOnBehalfOf = false;
        /// <summary>
        /// These selections are carried over from earlier pages; the province and municipality pair
        /// is read only when NotSpecificAddress is true.
        /// </summary>
        private DelimMunicipality _selectedMunicipality;
        private DelimProvince _selectedProvince;
        private SpecialVoteApplicationReason _selectedReason;
        private UpComingSpecialVote _selectedEvent;

        public bool HomeVisit
        {
            get => _homeVisit;
            set => SetProperty(ref _homeVisit, value);
        }

        public bool NotSpecificAddress
        {
            get => _notSpecificAddress;
            set => SetProperty(ref _notSpecificAddress, value);
        }

        public string ContactNumber
        {
            get => _contactNumber;
            set => SetProperty(ref _contactNumber, value);
        }

        public string MunicipalityID
        {
            get => _municipalityID;
            set => SetProperty(ref _municipalityID, value);
        }

        public string VDNumber
        {
            get => _VDNumber;
            set => SetProperty(ref _VDNumber, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public string FlatNumber
        {
            get => _flatNumber;
            set => SetProperty(ref _flatNumber, value);
        }

        public string ComplexName
        {
            get => _complexName;
            set => SetProperty(ref _complexName, value);
        }

        public string StreetNumber
        {
            get => _streetNumber;
            set => SetProperty(ref _streetNumber, value);
        }

        public string StreetName
        {
            get => _streetName;
            set => SetProperty(ref _streetName, value);
        }

        public string Surburb
        {
            get => _surburb;
            set => SetProperty(ref _surburb, value);
        }

        public string TraditionalAuthority
        {
            get => _traditionalAuthority;
            set => SetProperty(ref _traditionalAuthority, value);
        }

        public string Province
        {
            get => _province;
            set => SetProperty(ref _province, value);
        }

        public string ProvinceID
        {
            get => _provinceID;
            set => SetProperty(ref _provinceID, value);
        }

        public string Town
        {
            get => _town;
            set => SetProperty(ref _town, value);
        }

        public string VoterRollCurrentWardDistrict
        {
            get => _voterRollCurrentWardDistrict;
            set => SetProperty(ref _voterRollCurrentWardDistrict, value);
        }

        public string VoterRollPreviousWardDistrict
        {
            get => _voterRollPreviousWardDistrict;
            set => SetProperty(ref _voterRollPreviousWardDistrict, value);
        }

        public string IDNumber
        {
            get => idNumber;
            set => SetProperty(ref idNumber, value);
        }

        public string LatLong
        {
            get => _latLong;
            set => SetProperty(ref _latLong, value);
        }

        public DelimMunicipality SelectedMunicipality
        {
            get
            {
                return _selectedMunicipality;
            }
            set
            {
                // Raises the change notification only when a different value is assigned, as
                // SetProperty does for the other properties.
                if (_selectedMunicipality != value)
                {
                    _selectedMunicipality = value;
                    RaisePropertyChanged(nameof(SelectedMunicipality));
                }
            }
        }

        public DelimProvince SelectedProvince
        {
            get
            {
                return _selectedProvince;
            }
            set
            {
                if (_selectedProvince != value)
                {
                    _selectedProvince = value;
                    RaisePropertyChanged(nameof(SelectedProvince));
                }
            }
        }

        public SpecialVoteApplicationReason SelectedReason
        {
            get => _selectedReason;
            set 
            {
                // The reason is only carried through to the declaration page parameters, and this
                // setter raises no change notification.
                if (_selectedReason != value)
                {
                    _selectedReason = value;                    
                }
            }
        }

        public UpComingSpecialVote SelectedEvent
        {
            get => _selectedEvent;
            set => SetProperty(ref _selectedEvent, value);
        }

        public bool IsCapturedOnBehalfOf
        {
            get => _isCapturedOnBehalfOf;
            set => SetProperty(ref _isCapturedOnBehalfOf, value);
        }
        public ConfirmHomeVisitAddressPageViewModel(

            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IVoterAddressApiDataService voterAddressApiDataService,
            IVoterApiDataServices voterApiDataServices)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: ConfirmHomeVisitAddress");

            Title = "Special vote application";
            _dialogService = dialogService;
            _analyticsService = analyticsService;
            _voterAddressApiDataService = voterAddressApiDataService;
            _voterApiDataServices = voterApiDataServices;

            CancelCommand = new DelegateCommand(OnCancelCommandExecuted);
            ConfirmCommand = new DelegateCommand(OnConfirmCommandExecuted);
        }
        public async void OnCancelCommandExecuted()
        {
            // The leading slash makes Prism navigate absolutely, replacing the stack with the home
            // page so the application flow is left.
            await NavigationService.NavigateAsync("/Index/Navigation/HomePage");
        }
        public async void OnConfirmCommandExecuted()
        {
            // IsBusy stays true across the awaited lookup and alerts, and the finally clears it on
            // every exit, including the early validation returns.
            IsBusy = true;
            try
            {
                var param = new NavigationParameters();
                // The house number is filled from FlatNumber. The farm and location fields are
                // always sent empty, and the address is marked unverified.
                SpecialVotesApplicationAddress specialVotesAddress = new SpecialVotesApplicationAddress()
                {
                    sTown = Town,
                    sSuburb = Surburb,
                    sHouseNumber = FlatNumber,
                    sTribalAuthority = TraditionalAuthority,
                    sStreetName = StreetName,
                    sStreetNumber = StreetNumber,
                    sFarmName = "",
                    sFarmNumber = "",
                    sLocation = "",
                    bAddressVerified = false,
                    sComment = Comment
                };

                // On the free-text path, suburb and town are both required. The first missing one
                // shows its alert and ends the command without navigating.
                if (NotSpecificAddress)
                {
                    if (string.IsNullOrEmpty(specialVotesAddress.sSuburb))
                    {
                        await _dialogService.DisplayAlertAsync("Suburb information compulsory", Resources.ConfirmHomeVisitAddress_Surburb, "OK");
                        return;
                    }

                    if (string.IsNullOrEmpty(specialVotesAddress.sTown))
                    {
                        await _dialogService.DisplayAlertAsync("Town information compulsory", Resources.ConfirmHomeVisitAddress_Town, "OK");
                        return;
                    }

                    // The source of the area IDs depends on the event type ID. Type 1 uses the
                    // province and municipality carried over from earlier pages, with VDNumber 0.
                    // Types 3 and 4 fetch the voter by ID number and take the IDs from the voting
                    // station's delimitation. Any other type adds none of these three keys.
                    if (SelectedEvent.lEETypeID == 1)
                    {
                        param.Add("MunicipalityID", SelectedMunicipality.MunicipalityID);
                        param.Add("ProvinceID", SelectedProvince.ProvinceID);
                        param.Add("VDNumber", 0);
                    }
                    else if ((SelectedEvent.lEETypeID == 4) || (SelectedEvent.lEETypeID == 3))
                    {
                        // If this remote call throws, the catch below logs the error and shows the
                        // service-data alert instead of navigating.
                        var voter = await _voterApiDataServices.GetVoterAsync(IDNumber);
                        param.Add("MunicipalityID", voter.VotingStation.Delimitation.MunicipalityID);
                        param.Add("VDNumber", voter.VotingStation.Delimitation.VDNumber);
                        param.Add("ProvinceID", voter.VotingStation.Delimitation.ProvinceID);
                    }
                    // A free-text address has no located point, so both coordinates are sent as
                    // zero.
                    specialVotesAddress.fLongitude = 0;
                    specialVotesAddress.fLatitude = 0;
                }
                else
                {
                    // LatLong holds latitude first: for "-25.75,28.19" the latitude becomes -25.75
                    // and the longitude 28.19. Invariant culture keeps the dot as the decimal
                    // separator on devices whose locale uses a comma. Text without a comma, or
                    // with non-numeric parts, throws and is handled by the catch.
                    specialVotesAddress.fLongitude = Convert.ToDouble(LatLong.Split(',')[1], CultureInfo.InvariantCulture);
                    specialVotesAddress.fLatitude = Convert.ToDouble(LatLong.Split(',')[0], CultureInfo.InvariantCulture);

                    // On this path the area IDs are the strings received in navigation, not the
                    // selected province and municipality objects.
                    param.Add("MunicipalityID", MunicipalityID);
                    param.Add("VDNumber", VDNumber);
                    param.Add("ProvinceID", ProvinceID);
                }

                // Every value gathered across the flow is forwarded, so the declaration page
                // receives the complete application.
                param.Add("NotSpecificAddress", NotSpecificAddress);
                param.Add("SpecialVotesAddress", specialVotesAddress);
                param.Add("VoterIDNumber", IDNumber);
                param.Add("ContactNumber", ContactNumber);
                param.Add("Email", Email);
                param.Add("IsCapturedOnBehalfOf", IsCapturedOnBehalfOf);
                param.Add("SelectedReason", SelectedReason);
                param.Add("HomeVisit", HomeVisit);
                param.Add("SelectedEvent", SelectedEvent);
                await NavigationService.NavigateAsync("DeclarationPage", param);
            }
            catch (Exception exception)
            {
                // The error is tagged with this method's name for analytics, then a generic alert
                // is shown and the user stays on this page.
                AnalyticsService.TrackError(exception, new Dictionary<string, string>
                {
                    {"Method", "ConfirmHomeVisitAddressPageViewModel.OnConfirmCommandExecuted()"}
                });
                await _dialogService.DisplayAlertAsync("Special votes", Resources.Landing_ServiceDataError, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            IsBusy = true;
            try
            {
                // Fields are filled only when the page is reached forwards; coming back to it
                // leaves whatever the user has already edited.
                var navProperty = parameters.GetNavigationMode();
                if (navProperty == NavigationMode.New || navProperty == NavigationMode.Forward)
                {
                    // Each value is converted to text with an empty-string fallback, so these
                    // bound fields do not start null. The two ward values below use ?. instead and
                    // can stay null.
                    MunicipalityID = Convert.ToString(parameters["MunicipalityID"]) ?? "";
                    VDNumber = Convert.ToString(parameters["VDNumber"]) ?? "";
                    SelectedEvent = parameters["SelectedEvent"] as UpComingSpecialVote;
                    ContactNumber = Convert.ToString(parameters["ContactNumber"]) ?? "";
                    Email = Convert.ToString(parameters["Email"]) ?? "";
                    StreetNumber = Convert.ToString(parameters["StreetNumber"]) ?? "";
                    StreetName = Convert.ToString(parameters["StreetName"]) ?? "";
                    Surburb = Convert.ToString(parameters["Suburb"]) ?? "";
                    Town = Convert.ToString(parameters["Town"]) ?? "";
                    Province = Convert.ToString(parameters["Province"]) ?? "";
                    ProvinceID = Convert.ToString(parameters["ProvinceID"]) ?? "";
                    LatLong = Convert.ToString(parameters["LatLong"]) ?? "";
                    IDNumber = Convert.ToString(parameters["VoterIDNumber"]) ?? "";
                    VoterRollCurrentWardDistrict = parameters["CurrentAddressWardInfo"]?.ToString();
                    VoterRollPreviousWardDistrict = parameters["PreviousAddressWardInfo"]?.ToString();
                    SelectedReason = parameters["SelectedReason"] as SpecialVoteApplicationReason;
                    // TryParse accepts "True" or "False" in any case, which is what a boxed bool
                    // becomes through Convert.ToString; a missing or other value leaves the flag
                    // false.
                    bool.TryParse(Convert.ToString(parameters["IsCapturedOnBehalfOf"]), out var isCaptured);
                    IsCapturedOnBehalfOf = isCaptured;
                    bool.TryParse(Convert.ToString(parameters["HomeVisit"]), out var isHomeVisit);
                    HomeVisit = isHomeVisit;
                    // A true LevelOneAddress means a located address, so NotSpecificAddress
                    // becomes false. When the parameter is absent or not a boolean,
                    // levelOneAddress is false and the free-text path is assumed.
                    bool.TryParse(Convert.ToString(parameters["LevelOneAddress"]), out var levelOneAddress);
                    NotSpecificAddress = !levelOneAddress;
                    // The province and municipality objects are used only on the free-text confirm
                    // path, for event type 1, so they are read only here.
                    if (NotSpecificAddress)
                    {
                        SelectedProvince = parameters["SelectedProvince"] as DelimProvince;
                        SelectedMunicipality = parameters["SelectedMunicipality"] as DelimMunicipality;
                    }
                }
            }
            catch (Exception exception)
            {
                // After a failure part way through, the fields set so far keep their new values
                // and the rest keep their earlier ones. The error is logged, but no alert is
                // shown.
                AnalyticsService.TrackError(exception, new Dictionary<string, string>
                {
                    {"Method", "ConfirmHomeVisitAddressPageViewModel.OnNavigatedTo()"}
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
