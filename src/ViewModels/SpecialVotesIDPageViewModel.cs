/*
 * Takes a voter's ID number and, once it passes validation, sends the user into either the
 * application flow or the status pages, depending on the option chosen on the landing page. The
 * title, option and event arrive in OnNavigatedTo. Next validates the ID, looks up the voter and,
 * for status checks, fetches the applications for the selected event. A single application goes
 * straight to the results page. Other counts are stored in the app's persisted properties and
 * picked from on an event selection page. Cancel returns to the home page.
 */
using Microsoft.AppCenter.Analytics;
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.SpecialVotes;
using DalvoVel.Services.VoterService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DalvoVel.ViewModels
{
    public class SpecialVotesIDPageViewModel : BaseViewModel
    {
        ISpecialVotesApiDataService _specialVotesApiDataService;
        IValidationService _validationService;
        IPageDialogService _pageDialogService;
        IVoterApiDataServices _voterApiDataServices;
        UpComingSpecialVote _selectedEvent;

        public DelegateCommand NextCommand { get; }
        public DelegateCommand CancelCommand { get; }

        string _selectedOption = string.Empty;
        bool _isButtonEnabled = false;
        bool _isCancelButtonVisible = false;

        string _idNumber = string.Empty;

        public SpecialVotesIDPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISpecialVotesApiDataService specialVotesApiDataService,
            ValidationService validationService,
            IVoterApiDataServices voterApiDataServices, 
            IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: SpecialVotesID");

            CancelCommand = new DelegateCommand(OnCancelCommandAsync);
            NextCommand = new DelegateCommand(OnOnNextCommandAsync);

            _specialVotesApiDataService = specialVotesApiDataService;
            _validationService = validationService;
            _voterApiDataServices = voterApiDataServices;
            _pageDialogService = pageDialogService;

            IsButtonEnabled = false;
            IsCancelButtonVisible = false;
        }

        public UpComingSpecialVote SelectedEvent {
            get => _selectedEvent;
            set => SetProperty(ref _selectedEvent, value);
        }
        public string SelectedOption
        {
            get => _selectedOption;
            set => SetProperty(ref _selectedOption, value);
        }

        public bool IsButtonEnabled
        {
            get => _isButtonEnabled;
            set => SetProperty(ref _isButtonEnabled, value);
        }

        public bool IsCancelButtonVisible
        {
            get => _isCancelButtonVisible;
            set => SetProperty(ref _isCancelButtonVisible, value);
        }

        public string IDNumber
        {
            get => _idNumber;
            set => SetProperty(ref _idNumber, value);
        }

        public async void OnOnNextCommandAsync()
        {
            // Ignores taps while a previous run is still awaiting, so a double tap cannot start
            // two lookups or navigations. The finally block clears the flag on every exit path,
            // including the early return.
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                // Validate the ID
                var isValidID = await _validationService.SouthAfricanIDValidAsync(IDNumber);

                if (isValidID)
                {
                    //Go to next step
                    var voter = await _voterApiDataServices.GetVoterAsync(IDNumber);

                    // Only the exact text ViewStatus selects the status path; any other option,
                    // including Apply, goes to the reasons page.
                    if (SelectedOption == "ViewStatus")
                    {
                        
                        var specialVotesStatusResponse = await _specialVotesApiDataService.GetSpecialVotesStatusAsync(IDNumber, SelectedEvent.EEID);

                        // A null response means there is nothing to show. The user is alerted and
                        // the method returns, and the finally block resets IsBusy.
                        if (specialVotesStatusResponse == null)
                        {
                            await _pageDialogService.DisplayAlertAsync("No special vote application", Resources.SpecialVoteIDPage_NoApplicationForID, "OK");
                            return;
                        }

                        // With exactly one application its fields are sent directly. An empty list
                        // falls through to the branch below, as two or more applications do.
                        if(specialVotesStatusResponse.Count == 1)
                        {

                            NavigationParameters parameters = new NavigationParameters();
                            parameters.Add("SpecialVotesStatus", specialVotesStatusResponse[0].SpecialVotesStatus);
                            parameters.Add("ApplicationStatus", specialVotesStatusResponse[0].ApplicationStatus);
                            parameters.Add("ApplicationStatusID", specialVotesStatusResponse[0].ApplicationStatusID);
                            parameters.Add("EEID", specialVotesStatusResponse[0].EEID);
                            parameters.Add("EEDescription", specialVotesStatusResponse[0].EEDescription);
                            parameters.Add("ApplicationTypeID", specialVotesStatusResponse[0].ApplicationTypeID);
                            parameters.Add("ApplicationTypeDescription", specialVotesStatusResponse[0].ApplicationTypeDescription);
                            parameters.Add("VotingStation", voter.VotingStation);
                            parameters.Add("SelectedEvent", SelectedEvent);
                            parameters.Add("Title", "Special vote application status");

                            await NavigationService.NavigateAsync("SpecialVotesResultsPage", parameters);
                        }
                        else
                        {
                            // The existing entry is removed first, because Add on the properties
                            // dictionary throws when the key is already present, e.g. after an
                            // earlier status check.
                            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("SpecialVotesStatusResponse"))
                            {
                                Xamarin.Forms.Application.Current.Properties.Remove("SpecialVotesStatusResponse");
                            }
                            Application.Current.Properties.Add("SpecialVotesStatusResponse", specialVotesStatusResponse);
                            // SavePropertiesAsync persists the store; the list is handed over by
                            // key rather than as a navigation parameter.
                            await Application.Current.SavePropertiesAsync();

                            NavigationParameters param = new NavigationParameters();
                            param.Add("SelectedEvent", SelectedEvent);
                            param.Add("VotingStation", voter.VotingStation);

                            await NavigationService.NavigateAsync("ViewStatusEventSelectionPage", param);
                        }
                    }
                    else
                    {

                        NavigationParameters parameters = new NavigationParameters();
                        parameters.Add("SelectedEvent", SelectedEvent);
                        // The apply path forwards only the event and the ID number.
                        parameters.Add("VoterIDNumber", IDNumber);

                        await NavigationService.NavigateAsync("SpecialVotesReasonsPage", parameters);

                    }
                }
                else
                {
                    // Hidden until an ID fails validation; after that it stays shown for the life
                    // of this view model.
                    IsCancelButtonVisible = true;
                    await _pageDialogService.DisplayAlertAsync("Invalid ID Number", Resources.SpecialVoteIDPage_InvalidID, "OK");
                }
            }
            catch (Exception e)
            {
                // Any failure in validation, lookup or navigation is logged and shown as a generic
                // service error; the ID is not reported as invalid in this case.
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "SpecialVotesIDPageViewModel.OnOnNextCommandAsync()" } });
                await _pageDialogService.DisplayAlertAsync("Special votes", Resources.Landing_ServiceDataError, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        async void OnCancelCommandAsync()
        {
            // The leading slash makes the navigation absolute, replacing the whole stack with the
            // home page.
            await NavigationService.NavigateAsync("/Index/Navigation/HomePage");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var mode = parameters.GetNavigationMode();

            // Values are read only on new or forward navigation, so going back to this page keeps
            // the entered ID and the current option.
            if (mode == NavigationMode.New || mode == NavigationMode.Forward)
            {
                // Title comes from the query string the landing page appends; Prism merges query
                // values into these parameters.
                Title = parameters["Title"].ToString();
                SelectedOption = parameters["SelectedOption"].ToString();
                SelectedEvent = parameters["SelectedEvent"] as UpComingSpecialVote;
            }
        }
    }
}
