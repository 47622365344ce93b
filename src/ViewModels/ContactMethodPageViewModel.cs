/*
 * Collects optional contact details, a phone number and an email, during a special vote
 * application and routes the flow onward. OnNavigatedTo takes the event, reason, voter ID and two
 * flags from the previous page on forward navigation. The Next command validates the email, asks
 * for confirmation when both contact fields are empty, and forwards everything. A home visit goes
 * first to the home visit address search; otherwise the flow goes straight to the declaration
 * page.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace DalvoVel.ViewModels
{
    public class ContactMethodPageViewModel : BaseViewModel
    {
        public DelegateCommand NextCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        Prism.Services.IPageDialogService _pageDialogService;

        private UpComingSpecialVote _selectedEvent;
        private SpecialVoteApplicationReason _selectedReason;
        private bool _isCapturedOnBehalfOf = false;
        private bool _homeVisit = false;
        private string _IDNumber = string.Empty;
        private string _contactNumber = string.Empty;
        private string _email = string.Empty;
        private bool _isButtonEnabled = false;
        private string _buttonBackgroundColor = string.Empty;

        public UpComingSpecialVote SelectedEvent
        {
            get => _selectedEvent;
            set => SetProperty(ref _selectedEvent, value);
        }

        public SpecialVoteApplicationReason SelectedReason
        {
            get => _selectedReason;
            set
            {
                if (_selectedReason != value)
                {
                    _selectedReason = value;
                }
            }
        }

        public bool IsCapturedOnBehalfOf
        {
            get => _isCapturedOnBehalfOf;
            set => SetProperty(ref _isCapturedOnBehalfOf, value);
        }

        public bool HomeVisit
        {
            get => _homeVisit;
            set => SetProperty(ref _homeVisit, value);
        }

        public string IDNumber
        {
            get => _IDNumber;
            set => SetProperty(ref _IDNumber, value);
        }

        public string ContactNumber
        {
            get => _contactNumber;
            set => SetProperty(ref _contactNumber, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public bool IsButtonEnabled
        {
            get => _isButtonEnabled;
            set => SetProperty(ref _isButtonEnabled, value);
        }

        public string ButtonBackgroundColor
        {
            get => _buttonBackgroundColor;
            set => SetProperty(ref _buttonBackgroundColor, value);
        }

        public ContactMethodPageViewModel(

         INavigationService navigationService,
         IAnalyticsService analyticsService,
         IPageDialogService pageDialogService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: ContactMethod");
            Title = "Special vote application";

            NextCommand = new DelegateCommand(OnNextCommandAsync);
            CancelCommand = new DelegateCommand(OnCancelCommandAsync);

            _pageDialogService = pageDialogService;

            IsButtonEnabled = false;
        }

        private async void OnNextCommandAsync()
        {
            string regex = "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$";
            bool IsValid = Regex.IsMatch(Email.Trim(), regex, RegexOptions.IgnoreCase);
            // An empty email never matches, so the check skips it; only a non-empty invalid email
            // blocks the step.
            if (!string.IsNullOrEmpty(Email) && !IsValid)
            {
                await _pageDialogService.DisplayAlertAsync("Invalid Email Address", Resources.ContactMethodPage_InvalidEmail, "OK");
                return;
            }

            // When neither contact is given, answering Yes keeps the user on this page and No
            // carries on without contact details.
            if (string.IsNullOrEmpty(Email) && string.IsNullOrEmpty(ContactNumber))
            {
                var result = await _pageDialogService.DisplayAlertAsync("Contact details", Resources.ContactMethodPage_ContactDetails, "Yes", "No");
                if (result)
                    return;
            }

            NavigationParameters parameters = new NavigationParameters
            {
                { "SelectedEvent", SelectedEvent },
                { "ContactNumber", ContactNumber },
                { "Email", Email },
                { "VoterIDNumber", IDNumber },
                { "IsCapturedOnBehalfOf", IsCapturedOnBehalfOf },
                { "SelectedReason", SelectedReason },
                { "HomeVisit", HomeVisit }
            };

            // The FromSpecialVotes flag is added only on the home visit route.
            if (HomeVisit)
            {
                parameters.Add("FromSpecialVotes", true);
                await NavigationService.NavigateAsync("HomeVisitAddressSearchPage", parameters);
            }
            else
            {
                await NavigationService.NavigateAsync("DeclarationPage", parameters);
            }
        }

        /// <summary>
        /// Absolute navigation leaves the application flow and returns to the home page.
        /// </summary>
        private async void OnCancelCommandAsync()
        {
            await NavigationService.NavigateAsync("/Index/Navigation/HomePage");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            IsBusy = true;
            try
            {
                var navProperty = parameters.GetNavigationMode();
                // Values load only on forward navigation, so coming back to this page keeps the
                // contact details already typed.
                if (navProperty == NavigationMode.New || navProperty == NavigationMode.Forward)
                {
                    SelectedEvent = parameters["SelectedEvent"] as UpComingSpecialVote;
                    SelectedReason = parameters["SelectedReason"] as SpecialVoteApplicationReason;
                    IDNumber = parameters["VoterIDNumber"].ToString();
                    // A missing or non-boolean flag parses to false.
                    bool.TryParse(Convert.ToString(parameters["HomeVisit"]), out var isHomeVisit);
                    HomeVisit = isHomeVisit;
                    bool.TryParse(Convert.ToString(parameters["IsCapturedOnBehalfOf"]), out var isCaptured);
                    IsCapturedOnBehalfOf = isCaptured;
                }
            }
            catch (Exception exception)
            {
                AnalyticsService.TrackError(exception, new Dictionary<string, string>
                {
                    {"Method", "ContactMethodPageViewModel.OnNavigatedTo()"}
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
