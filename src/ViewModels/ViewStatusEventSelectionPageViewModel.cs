/*
 * Shows the special-vote application statuses cached in the application properties dictionary and
 * opens the detail page for the one the user picks. The constructor wires the selection command
 * and fills SpecialVotesStatusList at once, before any navigation parameters arrive.
 * OnNavigatingTo then stores the voting station and the selected event. OnItemSelected later
 * forwards both of them, with the chosen item's fields, to SpecialVotesResultsPage.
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
using System.Runtime.CompilerServices;
using Xamarin.Forms;


namespace DalvoVel.ViewModels
{
    /// <summary>
    /// ViewStatusEventSelectionPage ViewModel
    /// </summary>
    public class ViewStatusEventSelectionPageViewModel : BaseViewModel
    {
        #region Private Members

        private ISpecialVotesApiDataService _specialVotesApiDataService;
        private IPageDialogService _pageDialogService;
        private UpComingSpecialVote _selectedEvent;
        /// <summary>
        /// Cached status list read from Application.Current.Properties; LoadStatusesAsync copies it
        /// item by item into SpecialVotesStatusList for the list view.
        /// </summary>
        private List<SpecialVotesStatusResponse> _specialVotesStatusResponse;
        private VotingStation _votingStation;
        private SpecialVotesStatusResponse _selectedStatusItem;
        #endregion
        #region Public Members

        /// <summary>
        /// Bound to list selection; hands the tapped item to OnItemSelected, which navigates away.
        /// </summary>
        public DelegateCommand<SpecialVotesStatusResponse> ItemSelectedCommand { get; private set; }
        public DelegateCommand ToolbarItemClicked { get; }
        public ObservableCollection<SpecialVotesStatusResponse> SpecialVotesStatusList { get; set; }
        #endregion

        public ViewStatusEventSelectionPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAnalyticsService analyticsService,
            ISpecialVotesApiDataService specialVotesApiDataService)
                        : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: ViewStatusEventSelection");

            Title = "Special votes";
            ItemSelectedCommand = new DelegateCommand<SpecialVotesStatusResponse>(OnItemSelected);
            _specialVotesApiDataService = specialVotesApiDataService;
            _pageDialogService = pageDialogService;
            // Runs synchronously inside the constructor, so the list comes from the cache before
            // the page is shown; the voting station and event are not known yet at this point.
            LoadStatusesAsync();
        }

        #region Public Properties
        public UpComingSpecialVote SelectedEvent
        {
            get { return _selectedEvent; }
            set { SetProperty(ref _selectedEvent, value); }
        }
        public List<SpecialVotesStatusResponse> SpecialVotesStatusResponse
        {
            get { return _specialVotesStatusResponse; }
            set { SetProperty(ref _specialVotesStatusResponse, value); }
        }
        public VotingStation VotingStation
        {
            get { return _votingStation; }
            set { SetProperty(ref _votingStation, value); }
        }
        public SpecialVotesStatusResponse SelectedStatusItem
        {
            get { return _selectedStatusItem; }
            set { SetProperty(ref _selectedStatusItem, value); }
        }

        /// <summary>
        /// Bindable id number entry cell
        /// </summary>
        private string _idNumber = string.Empty;
        public string IDNumber
        {
            get { return _idNumber; }
            set
            {
                SetProperty(ref _idNumber, value);
            }
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Load progress statuses for logged in user, displayed on list view
        /// </summary>
        private void LoadStatusesAsync()
        {
            // Re-entry guard: if IsBusy is already true the load is skipped and the list is left
            // as it is.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // A fresh collection is created on every load, so entries from an earlier load
                // never pile up.
                SpecialVotesStatusList = new ObservableCollection<SpecialVotesStatusResponse>();
                // When the key is absent, SpecialVotesStatusResponse keeps its previous value,
                // which is null on a first load. The foreach below then throws a
                // NullReferenceException that the catch logs, and the list stays empty. The 'as'
                // cast likewise yields null if the stored value is not a
                // List<SpecialVotesStatusResponse>.
                if (Application.Current.Properties.ContainsKey("SpecialVotesStatusResponse"))
                {
                    SpecialVotesStatusResponse = Application.Current.Properties["SpecialVotesStatusResponse"] as List<SpecialVotesStatusResponse>;
                }
                foreach (var status in SpecialVotesStatusResponse)
                {
                    SpecialVotesStatusList.Add(status);
                }
            }
            catch (Exception e)
            {
                // Errors go to analytics only; the user sees no message, and the list keeps any
                // items added before the failure.
                AnalyticsService.TrackError(e, new Dictionary<string, string>{
                { "Method","ViewStatusEventSelectionPageViewModel.LoadStatusesAsync()" }
            });
            }
            finally
            {
                // Reset in finally so a failed load does not leave the page marked busy.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Navigate to progress status page
        /// </summary>
        private async void OnItemSelected(SpecialVotesStatusResponse selectedItem)
        {
            // Each field of the selected status is passed under its own key, together with the
            // voting station and event stored by OnNavigatingTo; if OnNavigatingTo has not stored
            // them, they are passed as null.
            var parameters = new NavigationParameters
            {
                { "SpecialVotesStatus", selectedItem.SpecialVotesStatus },
                { "ApplicationStatus", selectedItem.ApplicationStatus },
                { "ApplicationStatusID", selectedItem.ApplicationStatusID },
                { "EEID", selectedItem.EEID },
                { "EEDescription", selectedItem.EEDescription },
                { "ApplicationTypeID", selectedItem.ApplicationTypeID },
                { "ApplicationTypeDescription", selectedItem.ApplicationTypeDescription },
                { "VotingStation", VotingStation},
                { "SelectedEvent", SelectedEvent },
                { "Title", "Special vote application status" }

            };
            // Relative navigation pushes SpecialVotesResultsPage onto the current stack, so the
            // user can come back to this list.
            await NavigationService.NavigateAsync("SpecialVotesResultsPage", parameters);
        }
        #endregion 

        #region Navigation Method
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            var navigationMode = parameters.GetNavigationMode();
            // Only a new or forward navigation overwrites the station and event; coming back to
            // this page keeps the values it already had.
            if (navigationMode == NavigationMode.New || navigationMode == NavigationMode.Forward)
            {
                // The 'as' casts give null instead of throwing when a stored value has another
                // type.
                VotingStation = parameters["VotingStation"] as VotingStation;
                SelectedEvent = parameters["SelectedEvent"] as UpComingSpecialVote;
            }
        }
        #endregion
    }
}
