/*
 * Drives the first step of the home-address check. The user's ID number is checked as a South
 * African ID, and the voter record for it is fetched. Only a voter whose status is Pending or
 * Registered goes on to CheckHomeAddressLocationPage, along with the ID and that record. Every
 * other outcome ends in an alert on this page, and exceptions go to the analytics service rather
 * than to the user.
 */
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.VoterService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using DalvoVel.Helpers;

namespace DalvoVel.ViewModels.CheckHomeAddress
{
    public class CheckHomeAddressAccessViewModel : BaseViewModel
    {
        #region Private Properties

        private readonly IPageDialogService _dialogService;
        private readonly IVoterApiDataServices _voterApiDataService;
        private readonly IValidationService _validationService;

        /// <summary>
        /// Backing field for IDNumber, which the view binds to. The continue handler reads it for
        /// both validation and the voter lookup.
        /// </summary>
        private string _idNumer;

        #endregion

        #region Public Properties
        public DelegateCommand ContinueCommand { get; }
        #endregion

        #region Constructor

        public CheckHomeAddressAccessViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IVoterApiDataServices voterApiDataService,
            ValidationService validationService)
            : base(navigationService, analyticsService)
        {
            Title = "Check home address";
            _dialogService = dialogService;
            _validationService = validationService;
            _voterApiDataService = voterApiDataService;
            ContinueCommand = new DelegateCommand(OnContinueCommandExecuted);
        }
        #endregion

        #region Getters/Setter
        public string IDNumber
        {
            get => _idNumer;
            set { SetProperty(ref _idNumer, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// This runs as async void from ContinueCommand, so the try/catch is what stops a failed
        /// validation, lookup or navigation from escaping. IsBusy stays raised for the whole
        /// sequence and is cleared in finally.
        /// </summary>
        private async void OnContinueCommandExecuted()
        {
            try
            {
                IsBusy = true;
                bool isValid = await _validationService.SouthAfricanIDValidAsync(IDNumber);
                if (isValid)
                {
                    var voterDetails = await _voterApiDataService.GetVoterAsync(IDNumber);
                   // A missing record, a null status or a status of 0 all count as no voter, and
                   // the flow stops here with the invalid-voter message.
                   if (voterDetails?.VoterStatusID == null || voterDetails?.VoterStatusID == 0)
                    {
                        await _dialogService.DisplayAlertAsync("Voter status", Resources.MyProfile_InvalidVoter, "OK");
                    }
                    else if (voterDetails?.VoterStatusID != (int)VoterStatus.Pending &&  voterDetails?.VoterStatusID != (int)VoterStatus.Registered)
                    {
                        // Any other non-zero status that is neither Pending nor Registered is
                        // rejected, and the record's own status text is shown.
                        await _dialogService.DisplayAlertAsync("Invalid Voter", voterDetails?.VoterStatus, "OK");
                    }
                    else
                    {
                        var navigationParameter = new NavigationParameters();

                        // The details view models in this folder read VoterIDNumber and
                        // VoterDetails by these same key names, so renaming a key here breaks
                        // them.
                        navigationParameter.Add("VoterIDNumber", IDNumber);
                        navigationParameter.Add("KnownAuthenticatedUser", true);
                        navigationParameter.Add("VoterDetails", voterDetails);


                        await NavigationService.NavigateAsync("CheckHomeAddressLocationPage", navigationParameter);
                        voterDetails = null;
                        navigationParameter = null;
                    }


                }
                else
                {
                    await _dialogService.DisplayAlertAsync("Invalid ID Number", Resources.Invalid_IDNumber, "OK");
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged: the user sees no alert and stays on this page.
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "CheckHomeAddressAccessViewModel.OnContinueCommandExecuted()" }, });
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

    }
}
