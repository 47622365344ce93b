/*
 * Collects a special vote application that earlier pages passed in as navigation parameters, then
 * builds a request from it and submits it. OnNavigatedTo copies the parameters into bound
 * properties and picks the first and last dates of the chosen event for the application type: 1
 * for a home visit, 2 otherwise. OnSubmitCommandAsync fetches the voter, supplies an empty address
 * if none arrived, sends the request, and on a positive result reads the application status and
 * navigates to the results page with it. When the result is not positive, or when anything throws,
 * it shows an error alert instead. CancelCommand resets navigation to the home page.
 */
using Acr.UserDialogs;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.SpecialVotes;
using DalvoVel.Services.VoterService;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DalvoVel.ViewModels
{
    /// <summary>
    /// Properties are filled from navigation parameters in OnNavigatedTo and read back when the
    /// request is built in OnSubmitCommandAsync.
    /// </summary>
    public class DeclarationPageViewModel : BaseViewModel
    {
        private ISpecialVotesApiDataService _specialVotesApiDataService;
        private IVoterApiDataServices _voterApiDataServices;
        private IPageDialogService _pageDialogService;
        private string _contactNumber = string.Empty;
        private string _email = string.Empty;
        private UpComingSpecialVote _selectedEvent;
        private SpecialVoteApplicationReason _selectedReason;
        private SpecialVotesApplicationAddress _specialVotesAddress;
        private string _idNumber;
        private string _electionEvent = string.Empty;
        private string _message = string.Empty;
        private string _status = string.Empty;
        private bool _isCapturedOnBehalfOf = false;
        private bool _notSpecificAddress = false;
        private bool _homeVisit = false;
        private string _date2 = string.Empty;
        private string _date1 = string.Empty;
        /// <summary>
        /// These three IDs are held as text; OnSubmitCommandAsync parses each to int and sends 0
        /// when parsing fails, e.g. "" gives 0 and "42" gives 42.
        /// </summary>
        private string _municipalityID = string.Empty;
        private string _provinceID;
        private string _VDNumber = string.Empty;

        /// <summary>
        /// Each construction records a module analytics event and wires both commands; the services
        /// are kept for the submit flow.
        /// </summary>
        public DeclarationPageViewModel(INavigationService navigationService,
            ISpecialVotesApiDataService specialVotesApiDataService,
            IVoterApiDataServices voterApiDataServices,
            IPageDialogService pageDialogService,
            IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: Declaration");
            Title = "Special vote application";
            SubmitCommand = new Prism.Commands.DelegateCommand(OnSubmitCommandAsync);
            CancelCommand = new Prism.Commands.DelegateCommand(OnCancelCommandAsync);
            _specialVotesApiDataService = specialVotesApiDataService;
            _voterApiDataServices = voterApiDataServices;
            _pageDialogService = pageDialogService;
        }

        public Prism.Commands.DelegateCommand CancelCommand { get; }

        public Prism.Commands.DelegateCommand SubmitCommand { get; }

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

        /// <summary>
        /// Null when the previous page passed no address, in which case OnSubmitCommandAsync
        /// replaces it with an all-empty address before building the request.
        /// </summary>
        public SpecialVotesApplicationAddress SpecialVotesAddress
        {
            get
            {
                return _specialVotesAddress;
            }
            set
            {
                SetProperty(ref _specialVotesAddress, value);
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

        public string IDNumber
        {
            get
            {
                return _idNumber;
            }
            set
            {
                SetProperty(ref _idNumber, value);
            }
        }

        public string ElectionEvent
        {
            get
            {
                return _electionEvent;
            }
            set
            {
                SetProperty(ref _electionEvent, value);
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                SetProperty(ref _message, value);
            }
        }

        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                SetProperty(ref _status, value);
            }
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

        public bool NotSpecificAddress
        {
            get
            {
                return _notSpecificAddress;
            }
            set
            {
                SetProperty(ref _notSpecificAddress, value);
            }
        }

        /// <summary>
        /// Chooses the application type: true maps to ID 1 and false to ID 2, both for
        /// ApplicationTypeID in the request and for which event dates are picked.
        /// </summary>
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

        /// <summary>
        /// The last event date whose application type matches HomeVisit, set in OnNavigatedTo.
        /// </summary>
        public string Date2
        {
            get
            {
                return _date2;
            }
            set
            {
                SetProperty(ref _date2, value);
            }
        }

        /// <summary>
        /// The first event date whose application type matches HomeVisit, set in OnNavigatedTo.
        /// </summary>
        public string Date1
        {
            get
            {
                return _date1;
            }
            set
            {
                SetProperty(ref _date1, value);
            }
        }

        public string MunicipalityID
        {
            get
            {
                return _municipalityID;
            }
            set
            {
                SetProperty(ref _municipalityID, value);
            }
        }

        public string VDNumber
        {
            get
            {
                return _VDNumber;
            }
            set
            {
                SetProperty(ref _VDNumber, value);
            }
        }

        public string ProvinceID
        {
            get
            {
                return _provinceID;
            }
            set
            {
                SetProperty(ref _provinceID, value);
            }
        }

        /// <summary>
        /// The leading '/' makes this an absolute navigation, which replaces the navigation stack
        /// with Index/Navigation/HomePage instead of pushing onto it.
        /// </summary>
        private async void OnCancelCommandAsync()
        {
            await NavigationService.NavigateAsync($"/Index/Navigation/HomePage");
        }

        /// <summary>
        /// IsBusy is set before any call and cleared in finally, so the busy state ends whether the
        /// submit succeeds, fails or throws.
        /// </summary>
        private async void OnSubmitCommandAsync()
        {
            IsBusy = true;
            try
            {
                // Only the voter's VotingStation is used, and only to pass it on to the results
                // page.
                Voter voter = await _voterApiDataServices.GetVoterAsync(IDNumber);

                if (SpecialVotesAddress == null)
                {
                    // Every address string is set to empty and both coordinates to 0, so the
                    // request always carries an address object.
                    SpecialVotesAddress = new()
                    {
                        sTown = string.Empty,
                        sSuburb = string.Empty,
                        sHouseNumber = string.Empty,
                        sTribalAuthority = string.Empty,
                        sStreetName = string.Empty,
                        sStreetNumber = string.Empty,
                        sFarmName = string.Empty,
                        sFarmNumber = string.Empty,
                        sLocation = string.Empty,
                        bAddressVerified = false,
                        sComment = string.Empty,
                        fLongitude = 0,
                        fLatitude = 0
                    };
                }

                // With HomeVisit true, ApplicationTypeID is 1 and SpecialVotesDateID comes from
                // the first event date whose ApplicationTypeID is 1; with HomeVisit false, both
                // use 2.
                SpecialVotesApplyRequest specialVotesApplyRequest = new()
                {
                    ApplicationTypeID = HomeVisit ? 1 : 2,
                    SpecialVotesDateID = HomeVisit ?
                        SelectedEvent.SpecialVoteDates.Where(i => i.ApplicationTypeID is 1).FirstOrDefault().SpecialVotesDateID :
                        SelectedEvent.SpecialVoteDates.Where(i => i.ApplicationTypeID is 2).FirstOrDefault().SpecialVotesDateID,
                    EEID = SelectedEvent.EEID,
                    EETypeID = SelectedEvent.lEETypeID,
                    ApplicationReasonID = SelectedReason.lApplicationReasonID,
                    sIDNumber = IDNumber,
                    sEmail = Email,
                    sMobileNumber = ContactNumber,
                    VDNumber = int.TryParse(VDNumber, out var intVDNumber) ? intVDNumber : 0,
                    MunicipalityID = int.TryParse(MunicipalityID, out var intMunicipalityID) ? intMunicipalityID : 0,
                    ProvinceID = int.TryParse(ProvinceID, out var intProvinceID) ? intProvinceID : 0,
                    bAddressCaptureManual = NotSpecificAddress,
                    bCapturedOnBehalf = IsCapturedOnBehalfOf,
                    SpecialVotesApplicationAddress = SpecialVotesAddress
                };

                // A result above 0 counts as success; 0 or a negative value leads to the error
                // alert.
                var result = await _specialVotesApiDataService.ApplyForSpecialVotesAsync(specialVotesApplyRequest);
                if (result > 0)
                {
                    // The status is read back for this ID number and event, and only the first
                    // entry of the returned list feeds the navigation parameters.
                    var specialVotesStatusResponse = await _specialVotesApiDataService.GetSpecialVotesStatusAsync(IDNumber, SelectedEvent.EEID);
                    // The results page receives the status fields together with the selected
                    // event, both dates, the voting station and a fixed title.
                    NavigationParameters parameters = new()
                    {
                        {"SpecialVotesStatus", specialVotesStatusResponse[0].SpecialVotesStatus},
                        {"ApplicationStatus", specialVotesStatusResponse[0].ApplicationStatus},
                        {"ApplicationStatusID", specialVotesStatusResponse[0].ApplicationStatusID},
                        {"EEID", specialVotesStatusResponse[0].EEID},
                        {"EEDescription", specialVotesStatusResponse[0].EEDescription},
                        {"ApplicationTypeID", specialVotesStatusResponse[0].ApplicationTypeID},
                        {"ApplicationTypeDescription", specialVotesStatusResponse[0].ApplicationTypeDescription},
                        {"VotingStation", voter.VotingStation},
                        {"SelectedEvent", SelectedEvent},
                        {"Date1", Date1 },
                        {"Date2", Date2 },
                        {"Title", "Special vote application"}
                    };

                    // Absolute navigation replaces the stack, so the results page is not stacked
                    // on top of this one.
                    await NavigationService.NavigateAsync($"/Index/Navigation/SpecialVotesResultsPage", parameters);
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync("An error occurred", Resources.DeclarationPage_ErrorOccured, "OK");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the fetches, the request building or navigation is logged
                // with the method name and answered with the same alert as a failed submit.
                AnalyticsService.TrackError(ex,
                    new Dictionary<string, string>
                    {
                        { "Method", "DeclarationPageViewModel.OnSubmitCommandAsync()" }
                    });
                await _pageDialogService.DisplayAlertAsync("An error occurred", Resources.DeclarationPage_ErrorOccured, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// State is reloaded only when the page is newly navigated to or returned to by Back; other
        /// navigation modes leave the current values in place.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() is Prism.Navigation.NavigationMode.New or Prism.Navigation.NavigationMode.Back)
            {
                // If a parameter resolves to null, ?. skips ToString and ?? turns the result into
                // an empty string.
                MunicipalityID = parameters["MunicipalityID"]?.ToString() ?? string.Empty;
                ProvinceID = parameters["ProvinceID"]?.ToString() ?? string.Empty;
                VDNumber = parameters["VDNumber"]?.ToString() ?? string.Empty;
                // Cast with as, so a value of another type becomes null.
                SelectedEvent = parameters["SelectedEvent"] as UpComingSpecialVote;
                IDNumber = parameters["VoterIDNumber"]?.ToString() ?? string.Empty;

                SpecialVotesAddress = parameters["SpecialVotesAddress"] as SpecialVotesApplicationAddress;
                ContactNumber = parameters["ContactNumber"]?.ToString() ?? string.Empty;
                Email = parameters["Email"]?.ToString() ?? string.Empty;
                SelectedReason = parameters["SelectedReason"] as SpecialVoteApplicationReason;
                // The flags are read through their text form; a missing or unparsable value leaves
                // the out variable false.
                _ = bool.TryParse(parameters["IsCapturedOnBehalfOf"]?.ToString(), out var isCapturedOnBehalfOf);
                IsCapturedOnBehalfOf = isCapturedOnBehalfOf;
                _ = bool.TryParse(parameters["HomeVisit"]?.ToString(), out var homeVisit);
                HomeVisit = homeVisit;
                // This must run after HomeVisit is set, because the type filter depends on it. For
                // example, with HomeVisit false and two type-2 dates A then B, Date1 is A and
                // Date2 is B; with a single matching date, both are the same.
                Date1 = SelectedEvent.SpecialVoteDates.Where(i => i.ApplicationTypeID == (HomeVisit ? 1 : 2)).FirstOrDefault().dtSpecialVotesDate;
                Date2 = SelectedEvent.SpecialVoteDates.Where(i => i.ApplicationTypeID == (HomeVisit ? 1 : 2)).LastOrDefault().dtSpecialVotesDate;
                _ = bool.TryParse(parameters["NotSpecificAddress"]?.ToString(), out var notSpecificAddress);
                NotSpecificAddress = notSpecificAddress;
            }
        }
    }
}
