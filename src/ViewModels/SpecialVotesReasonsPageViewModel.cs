/*
 * Lets the user pick a reason for a special vote application for an event handed over by
 * navigation, then sends them to the next step. Incoming navigation sets IDNumber and
 * SelectedEvent. Setting SelectedEvent starts an unawaited load of reasons from the special votes
 * service, and each loaded reason gets display text chosen by its reason ID. Choosing a reason
 * enables the Next command. That command forwards the reason, event, ID number and on-behalf flag,
 * and the reason ID decides whether it goes to the contact method page or the station visit
 * availability page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Services;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.SpecialVotes;
using Prism.Navigation;

namespace DalvoVel.ViewModels
{
    public class SpecialVotesReasonsPageViewModel : BaseViewModel
    {
        private readonly ISpecialVotesApiDataService _specialVotesApiDataService;
        private readonly IPageDialogService _dialogService;

        #region -------------- Constructors ----------------

        public SpecialVotesReasonsPageViewModel (
            INavigationService navigationService,
            ISpecialVotesApiDataService specialVotesApiDataService,
            IPageDialogService dialogService,
            IAnalyticsService analyticsService) : base (navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: SpecialVotesReasons");

            Title = "Special vote application";

            // No can-execute predicate is given, so whether Next can be pressed is governed only
            // by IsNextButtonEnabled.
            NextCommand = new DelegateCommand(OnOnNextCommandAsync);

            _specialVotesApiDataService = specialVotesApiDataService;
            _dialogService = dialogService;

            // Starts in step with IsCapturedOnBehalfOf, whose default of false maps to "No".
            CapturedOnBehalfOf = "No";
            IsNextButtonEnabled = false;
        }

        #endregion

        #region -------- Public Properties -------------

        public DelegateCommand NextCommand { get; }

        private bool _isCapturedOnBehalfOf = false;

        private bool _isNextButtonEnabled = false;
        private string _capturedOnBehalfOf = string.Empty;
        private string _idNumber = string.Empty;
        private string _reason = string.Empty;
        public ObservableCollection<SpecialVoteApplicationReason> _reasonsList;

        private SpecialVoteApplicationReason _selectedReason;
        private UpComingSpecialVote _selectedEvent;

        public ObservableCollection<SpecialVoteApplicationReason> ReasonsList
        {
            get => _reasonsList;
            set
            {
                _reasonsList = value;
                RaisePropertyChanged(nameof(ReasonsList));
            }
        }

        public SpecialVoteApplicationReason SelectedReason
        {
            get => _selectedReason;
            set
            {
                // Any assignment, null included, switches the Next button on. The constructor
                // keeps it off until a reason is picked, and OnOnNextCommandAsync relies on
                // SelectedReason being set by then.
                SetProperty(ref _selectedReason, value);
                IsNextButtonEnabled = true;
                RaisePropertyChanged(nameof(SelectedReason));
            }
        }

        public UpComingSpecialVote SelectedEvent
        {
            get => _selectedEvent;
            set
            {
                SetProperty(ref _selectedEvent, value);
                // Each new event reloads the reasons. The call is not awaited, so the setter
                // returns before the list fills. If a load is already running, this one returns at
                // once through the IsBusy check.
                LoadReasonsAsync();
            }
        }

        public bool IsCapturedOnBehalfOf
        {
            get => _isCapturedOnBehalfOf;
            set
            {
                SetProperty(ref _isCapturedOnBehalfOf, value);

                // Keeps the "Yes"/"No" text in step with the flag so both forms stay consistent.
                if (_isCapturedOnBehalfOf)
                {
                    CapturedOnBehalfOf = "Yes";
                }
                else
                {
                    CapturedOnBehalfOf = "No";
                }
            }
        }

        public bool IsNextButtonEnabled
        {
            get => _isNextButtonEnabled;
            set => SetProperty(ref _isNextButtonEnabled, value);
        }

        public string CapturedOnBehalfOf
        {
            get => _capturedOnBehalfOf;
            set => SetProperty(ref _capturedOnBehalfOf, value);
        }

        public string IDNumber
        {
            get => _idNumber;
            set => SetProperty(ref _idNumber, value);
        }

        public string Reason
        {
            get => _reason;
            set => SetProperty(ref _reason, value);
        }

        #endregion

        #region -------- Execution methods -------------

        private async void LoadReasonsAsync ()
        {
            // Prevents overlapping loads: a reload requested while busy is dropped, not queued.
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                // The list is replaced before the request so the previous event's reasons
                // disappear at once. It stays empty if the request fails.
                ReasonsList = new ObservableCollection<SpecialVoteApplicationReason>();

                // Needs SelectedEvent to be set; its lEETypeID selects which reasons the service
                // returns.
                var reasons = await _specialVotesApiDataService.GetSpecialVotesApplicationReasonAsync(SelectedEvent.lEETypeID);

                foreach (var reasonItem in reasons)
                {
                    // Overrides the note text for IDs 9 to 13. Any other ID keeps whatever note
                    // the service supplied, and every reason is added whether or not its note was
                    // replaced.
                    switch (reasonItem.lApplicationReasonID)
                    {
                        case 9:
                            reasonItem.sNote = "Physical infirmity, disability or pregnancy";
                            break;
                        case 10:
                            reasonItem.sNote = "Election officer or security services officer";
                            break;
                        case 11:
                            reasonItem.sNote = "Absence from voting station in which I am registered to vote";
                            break;
                        case 12:
                            reasonItem.sNote = "Physical infirmity or disability";
                            break;
                        case 13:
                            reasonItem.sNote = "Unable to vote on voting day";
                            break;
                        default:
                            break;
                    }

                    ReasonsList.Add(reasonItem);
                }
                
            } catch (Exception e)
            {
                // Any failure, including a null SelectedEvent, is logged with the method name and
                // shown as a generic alert. Items added before the failure stay in the list.
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                {
                    { "Method", nameof(SpecialVotesReasonsPageViewModel) + "." + nameof(LoadReasonsAsync) + "()" },
                });
                await _dialogService.DisplayAlertAsync("Special votes", Resources.Landing_ServiceDataError, "OK");
            }
            finally
            {
                // Cleared on every path so the next SelectedEvent change can load again.
                IsBusy = false;
            }
        }

	    public async void OnOnNextCommandAsync ()
	    {
            #region -------- Navigation to Contact method -------------

            var parameters = new NavigationParameters
            {
                { "SelectedReason", SelectedReason },
                { "SelectedEvent",  SelectedEvent },
                { "VoterIDNumber", IDNumber },
                { "IsCapturedOnBehalfOf", IsCapturedOnBehalfOf }
            };

            // IDs 9 and 12, the two whose notes mention infirmity or disability, go straight to
            // the contact method step with HomeVisit true. Every other ID goes to the station
            // visit availability check with HomeVisit false, and that page reads the flag back
            // from these parameters.
            if (SelectedReason.lApplicationReasonID == 9 || SelectedReason.lApplicationReasonID == 12)
            {
                parameters.Add("HomeVisit", true);

                await NavigationService.NavigateAsync("ContactMethodPage", parameters);
            }
            else
            {
                parameters.Add("HomeVisit", false);

                await NavigationService.NavigateAsync("StationVisitAvailabilityPage", parameters);
            }
            

            #endregion
        }

	    public override void OnNavigatedTo (INavigationParameters parameters)
        {
            NavigationMode mode = parameters.GetNavigationMode();

            // && binds tighter than ||. On a new navigation the keys are read without checking. A
            // back navigation only reloads when VoterIDNumber came along. Setting SelectedEvent
            // here starts the reason load.
            if (mode == NavigationMode.New || mode == NavigationMode.Back && parameters.ContainsKey("VoterIDNumber"))
            {
                IDNumber = parameters["VoterIDNumber"].ToString();
                SelectedEvent = parameters["SelectedEvent"] as UpComingSpecialVote;
            }
        }

	    #endregion
    }
}
