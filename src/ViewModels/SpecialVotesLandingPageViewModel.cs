/*
 * Shows the upcoming special vote events and routes the user to the next step for the chosen
 * option. Construction starts loading the events. OnNavigatedTo sets the option, heading and
 * dropdown visibility. Selecting an event then decides, for the Apply option, whether applications
 * are open by comparing the current time with the event's capture window. Next forwards the option
 * and event to the ID page, or opens ApplyOrCheckStatusPage for any other option. When the service
 * returns null, the user is sent to a page with a no-event message.
 */
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.SpecialVotes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace DalvoVel.ViewModels
{
    public class SpecialVotesLandingPageViewModel : BaseViewModel
    {
        ISpecialVotesApiDataService _specialVotesApiDataService;
        IPageDialogService _dialogService;
        UpComingSpecialVote _selectedEvent;

        public DelegateCommand ExitCommand { get; }
        public DelegateCommand NextCommand { get; }
        public ObservableCollection<UpComingSpecialVote> EventsList { get; set; }

        string _dateNote = string.Empty;
        bool _isDateNoteVisible = false;
        bool _isNextButtonVisible = false;
        bool _isExitButtonVisible = false;
        bool _isNextButtonEnabled = false;
        string _selectedOption = string.Empty;
        string _heading = string.Empty;
        bool _isHeadingVisible = false;
        bool _isEventDropdownVisible = false;

        public SpecialVotesLandingPageViewModel(INavigationService navigationService,
            ISpecialVotesApiDataService specialVotesApiDataService,
            IPageDialogService dialogService,
            IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: SpecialVotesLanding");
            Title = "Special votes";
            NextCommand = new DelegateCommand(OnNextCommandAsync);
            ExitCommand = new DelegateCommand(OnExitCommandAsync);

            _specialVotesApiDataService = specialVotesApiDataService;
            _dialogService = dialogService;
            // Loading is async void and not awaited, so the flags below are set before the events
            // arrive. EventsList is assigned before the first await and then filled through its
            // own change events.
            LoadUpComingSpecialVotes();
            
            IsHeadingVisible = true;

            // Next starts enabled and visible. OnNavigatedTo disables it when the event dropdown
            // is shown, and choosing an event can enable it again.
            IsNextButtonEnabled = true;
            IsNextButtonVisible = true;
        }

        public string DateNote
        {
            get => _dateNote;
            set => SetProperty(ref _dateNote, value);
        }

        public bool IsDateNoteVisible
        {
            get => _isDateNoteVisible;
            set => SetProperty(ref _isDateNoteVisible, value);
        }

        public bool IsNextButtonVisible
        {
            get => _isNextButtonVisible;
            set => SetProperty(ref _isNextButtonVisible, value);
        }
        
        public bool IsExitButtonVisible
        {
            get => _isExitButtonVisible;
            set => SetProperty(ref _isExitButtonVisible, value);
        }
        
        public UpComingSpecialVote SelectedEvent
        {
            get => _selectedEvent;
            set
            {
                // SetProperty stores the value and notifies only when it differs; the checks below
                // run on every assignment, even a repeat.
                SetProperty(ref _selectedEvent, value);
                if (_selectedEvent != null)
                {
                    // The date window matters only for Apply. SelectedOption must already be set
                    // when an event is picked for this check to run, and OnNavigatedTo sets it on
                    // arrival.
                    if (SelectedOption == "Apply")
                    {
                        // Both bounds are inclusive and use local time: a current time equal to
                        // PWCaptureEndDate still counts as open, which enables and shows Next and
                        // hides Exit.
                        if (DateTime.Now >= _selectedEvent.PWCaptureStartDate &&
                       DateTime.Now <= _selectedEvent.PWCaptureEndDate)
                        {
                            DateNote = "Applications open";
                            IsDateNoteVisible = true;
                            IsExitButtonVisible = false;
                            IsNextButtonEnabled = true;
                            IsNextButtonVisible = true;
                        }
                        else if (DateTime.Now < _selectedEvent.PWCaptureStartDate)
                        {
                            // Before the window opens, the note shows both bounds as two-digit day
                            // and month and a four-digit year, dash-separated and
                            // culture-independent. Next is hidden and Exit shown, while
                            // IsNextButtonEnabled is left unchanged.
                            DateNote = "Applications open " + _selectedEvent.PWCaptureStartDate.ToString("dd-MM-yyyy", DateTimeFormatInfo.InvariantInfo) +
                                " and close " + _selectedEvent.PWCaptureEndDate.ToString("dd-MM-yyyy", DateTimeFormatInfo.InvariantInfo);
                            IsDateNoteVisible = true;
                            IsExitButtonVisible = true;
                            IsNextButtonVisible = false;
                        }
                        else if (DateTime.Now > _selectedEvent.PWCaptureEndDate)
                        {
                            // After the window closes, only Exit is offered.
                            DateNote = "Applications closed";
                            IsDateNoteVisible = true;
                            IsExitButtonVisible = true;
                            IsNextButtonVisible = false;
                        }
                    }
                    else
                    {
                        // For ViewStatus or any other option, choosing an event is enough to
                        // enable Next, whatever its dates.
                        IsNextButtonEnabled = true;
                    }

                }
                // Raised again so listeners are notified even when SetProperty skipped
                // notification for an unchanged value.
                RaisePropertyChanged(nameof(SelectedEvent));
            }
        }

        public bool IsNextButtonEnabled
        {
            get => _isNextButtonEnabled;
            set => SetProperty(ref _isNextButtonEnabled, value);
        }

        public string SelectedOption
        {
            get => _selectedOption;
            set => SetProperty(ref _selectedOption, value);
        }

        public string Heading
        {
            get => _heading;
            set => SetProperty(ref _heading, value);
        }

        public bool IsHeadingVisible
        {
            get => _isHeadingVisible;
            set => SetProperty(ref _isHeadingVisible, value);
        }

        public bool IsEventDropdownVisible
        {
            get => _isEventDropdownVisible;
            set => SetProperty(ref _isEventDropdownVisible, value);
        }

        async void LoadUpComingSpecialVotes()
        {
            // Guards against overlapping loads; the finally block clears IsBusy on every path,
            // including the early return.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                EventsList = new ObservableCollection<UpComingSpecialVote>();
                var activeElectoralEvents = await _specialVotesApiDataService.GetUpComingSpecialVotesAsync();
               
                // A null result, unlike an empty list, replaces the navigation stack with the
                // no-event page and passes the resource text as the Message query value. An empty
                // list just leaves the dropdown empty.
                if (activeElectoralEvents == null)
                {
                    string message = Resources.SpecialVoteLanding_NoUpcomingEvent;
                    await NavigationService.NavigateAsync("/Index/Navigation/NoEventOrCaptureAvailablePage?Message=" + message);
                    return;
                }
                else
                {
                    // Events are added in the order the service returns them, without sorting.
                    foreach (var activeElectoralEventsItem in activeElectoralEvents)
                        EventsList.Add(activeElectoralEventsItem);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and shown as a generic service error; the list keeps any
                // events added before the failure.
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "SpecialVotesLandingPageViewModel.LoadactiveElectoralEvents()" } });
                await _dialogService.DisplayAlertAsync("Special votes", Resources.Landing_ServiceDataError, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async void OnNextCommandAsync()
        {
            // Apply and ViewStatus go to the same ID page and differ only in the title, which is
            // sent in the query string while the option and event travel as parameters.
            if (SelectedOption == "Apply" || SelectedOption == "ViewStatus")
            {
                NavigationParameters param = new NavigationParameters();
                param.Add("SelectedOption", SelectedOption);
                param.Add("SelectedEvent", SelectedEvent);

                if (SelectedOption == "Apply")
                {
                    var title = "Special vote application";
                    await NavigationService.NavigateAsync("SpecialVotesIDPage?Title=" + title, param);
                }
                else
                {
                    var title = "Special vote application status";
                    await NavigationService.NavigateAsync("SpecialVotesIDPage?Title=" + title, param);
                }
            }
            else // Check capturer status
            {
                // Any other option, including the empty default, opens ApplyOrCheckStatusPage
                // without parameters.
                await NavigationService.NavigateAsync("ApplyOrCheckStatusPage");
            }
        }

        public async void OnExitCommandAsync()
        {
            // An absolute path, so the navigation stack is replaced with the home page.
            await NavigationService.NavigateAsync("/Index/Navigation/HomePage");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var mode = parameters.GetNavigationMode();

            if (mode == NavigationMode.New || mode == NavigationMode.Forward)
            {
                // SelectedOption is read only when it was sent. Without it the empty default
                // stays, and Next leads to ApplyOrCheckStatusPage.
                if (parameters.ContainsKey("SelectedOption"))
                {
                    SelectedOption = parameters["SelectedOption"].ToString();
                }
                Heading = parameters["Heading"].ToString();
                // Convert.ToBoolean accepts a boxed bool or its text, and a null value yields
                // false.
                IsEventDropdownVisible = Convert.ToBoolean(parameters["IsEventDropdownVisible"]);
                // With the dropdown shown, Next stays disabled until an event is chosen.
                if (IsEventDropdownVisible)
                {
                    IsNextButtonEnabled = false;
                }
            }
        }
    }
}
