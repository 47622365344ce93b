/*
 * Asks whether the voter can get to a voting station on the special-vote dates, and carries the
 * application details forward. OnNavigatedTo copies the ID number, event, reason, home-visit and
 * on-behalf values from the incoming parameters and works out the date range for application type
 * 2. Yes forwards all of these to the contact method page; No opens the home-visit declined page
 * without parameters.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using Prism.Navigation;

namespace DalvoVel.ViewModels
{
    public class StationVisitAvailabilityPageViewModel : BaseViewModel
    {
        public StationVisitAvailabilityPageViewModel (
            INavigationService navigationService,
            IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: StationVisitAvailability");

            Title = "Special vote application";

            YesCommand = new DelegateCommand(OnYesCommandAsync);
            NoCommand = new DelegateCommand(OnNoCommandAsync);

            // Stays hidden unless OnNavigatedTo finds two different dates.
            IsTextVisible = false;
        }

        #region -------- Public Properties -------------

        public DelegateCommand YesCommand { get; }

        public DelegateCommand NoCommand { get; }

        private bool _isCapturedOnBehalfOf = false;
        private bool _isTextVisible = false;
        private string _date2 = string.Empty;
        private string _date1 = string.Empty;
        private string _IDNumber = string.Empty;
        private bool _homeVisit = false;
        private SpecialVoteApplicationReason _selectedReason;
        private UpComingSpecialVote _selectedEvent;

        public SpecialVoteApplicationReason SelectedReason
        {
            get => _selectedReason;
            set
            {
                // The reason is only held so YesCommand can pass it on, and setting it raises no
                // property change.
                if (_selectedReason != value)
                {
                    _selectedReason = value;
                }
            }
        }

        public UpComingSpecialVote SelectedEvent
        {
            get => _selectedEvent;

            set
            {
                SetProperty(ref _selectedEvent, value);
            }
        }

        public ObservableCollection<SpecialVoteDate> DatesList { get; set; }

        public bool IsCapturedOnBehalfOf
        {
            get => _isCapturedOnBehalfOf;
            set => SetProperty(ref _isCapturedOnBehalfOf, value);
        }

        public bool IsTextVisible
        {
            get => _isTextVisible;
            set => SetProperty(ref _isTextVisible, value);
        }

        public string Date2
        {
            get => _date2;
            set => SetProperty(ref _date2, value);
        }

        public string Date1
        {
            get => _date1;
            set => SetProperty(ref _date1, value);
        }

        public string IDNumber
        {
            get => _IDNumber;
            set => SetProperty(ref _IDNumber, value);
        }

        public bool HomeVisit
        {
            get => _homeVisit;
            set => SetProperty(ref _homeVisit, value);
        }

        #endregion

        #region -------- Execution methods -------------

        async void OnNoCommandAsync ()
        {
            // No parameters are passed, so the declined page receives none of the application
            // details.
            await NavigationService.NavigateAsync("HomeVisitDeclinedPage");
        }

        async void OnYesCommandAsync ()
        {
            #region -------- Navigation to Contact method -------------

            // Uses the same keys this page reads in OnNavigatedTo, so the values reach the contact
            // method step unchanged. HomeVisit is whatever the previous page sent; the reasons
            // page sends false for this route.
            var parameters = new NavigationParameters
            {
                { "HomeVisit", HomeVisit },
                { "SelectedEvent",  SelectedEvent },
                { "SelectedReason", SelectedReason },
                { "VoterIDNumber", IDNumber },
                { "IsCapturedOnBehalfOf", IsCapturedOnBehalfOf }
            };

            await NavigationService.NavigateAsync("ContactMethodPage", parameters);

            #endregion
        }

	    public override void OnNavigatedTo (INavigationParameters parameters)
        {
            NavigationMode mode = parameters.GetNavigationMode();

            // && binds tighter than ||. A new navigation reads every key without checking, while a
            // back navigation only reloads when VoterIDNumber is present.
            if (mode == NavigationMode.New || mode == NavigationMode.Back && parameters.ContainsKey("VoterIDNumber"))
            {
                IDNumber = parameters["VoterIDNumber"].ToString();
                SelectedEvent = parameters["SelectedEvent"] as UpComingSpecialVote;
                // Requires at least one special-vote date with ApplicationTypeID 2. The first and
                // last such entries bound the range, and a null from FirstOrDefault would throw
                // here, where nothing catches it.
                Date1 = SelectedEvent.SpecialVoteDates.Where(i => i.ApplicationTypeID == 2).FirstOrDefault().dtSpecialVotesDate;
                Date2 = SelectedEvent.SpecialVoteDates.Where(i => i.ApplicationTypeID == 2).LastOrDefault().dtSpecialVotesDate;

                // Equal dates mean a single day, so Date2 is blanked and the extra text stays
                // hidden. Two distinct dates show it.
                if (Date1.Equals(Date2))
                {
                    Date2 = "";
                }
                else
                {
                    IsTextVisible = true;
                }

                // bool.ToString gives "True" or "False", which TryParse reads back. A missing or
                // unparsable value leaves the out variable false. The local shares the property's
                // name, which is why this. is needed.
                bool.TryParse(parameters["HomeVisit"]?.ToString(), out bool HomeVisit);

                this.HomeVisit = HomeVisit;

                SelectedReason = parameters["SelectedReason"] as SpecialVoteApplicationReason;

                bool.TryParse(parameters["IsCapturedOnBehalfOf"]?.ToString(), out bool IsCapturedOnBehalfOf);
                this.IsCapturedOnBehalfOf = IsCapturedOnBehalfOf;
            }
        }

	    #endregion
    }
}
