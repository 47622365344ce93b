/*
 * Drives the onboarding screen's two actions: looking up a South African ID number's voter
 * registration, or skipping straight to the home page. Continue validates IDNumber first and
 * fetches the voter record only for a valid number. It then routes by VoterStatusID to the
 * registered or not-registered page, passing the ID and a Boarding flag. Skip stores a
 * persistent-user value of "0" unless IsPersistent is set, then opens the home page. Both handlers
 * hold IsBusy for their whole run and report exceptions to analytics without showing the user an
 * alert.
 */
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.PersistentUser;
using DalvoVel.Services.VoterService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.OnBoarding
{
    public class OnBoardingCarouselViewModel : BaseViewModel
    {
        IValidationService _validationService;
        IPageDialogService _dialogService;
        IPersistentUserService _persistentUserService;
        readonly IVoterApiDataServices _voterApiDataServices;
        #region Constructor
        /// <summary>
        /// The validation parameter is typed as the concrete ValidationService, while the field
        /// keeps it only through IValidationService.
        /// </summary>
        public OnBoardingCarouselViewModel(INavigationService navigationService, IAnalyticsService analyticsService, ValidationService validationService,
        IPageDialogService dialogService, IPersistentUserService persistentUserService, IVoterApiDataServices voterApiDataServices
        ) :
        base(navigationService, analyticsService)
        {
            // Records entry into the onboarding module once per construction of this view model.
            AnalyticsService.TrackEvent("Module: OnBoarding");
            _voterApiDataServices = voterApiDataServices;
            _validationService = validationService;
            _dialogService = dialogService;
            _persistentUserService = persistentUserService;
            // Continue is enabled only while IsBusy is false, as judged when its can-execute is
            // evaluated; Skip has no such guard.
            ContinueCommand = new DelegateCommand(OnContinueCommandExecuted, () => !IsBusy);
            SkipCommand = new DelegateCommand(OnSkipCommandExecuted);
        }
        #endregion

        #region Properties

        public DelegateCommand ContinueCommand { get; }

        public DelegateCommand SkipCommand { get; }

        string _idNumber;
        public string IDNumber
        {
            get { return _idNumber; }
            set { SetProperty(ref _idNumber, value); }
        }

        /// <summary>
        /// When false, Skip saves "0" as the persistent user before leaving; when true, nothing is
        /// saved.
        /// </summary>
        public bool IsPersistent { get; set; }
        #endregion

        #region Command Execution

        /// <summary>
        /// validate id entered and check if registered
        /// </summary>
        private async void OnContinueCommandExecuted()
        {
            IsBusy = true;
            try
            {
                // Format validation comes before any API call, so an invalid number never reaches
                // the voter service.
                bool isValidID = await _validationService.SouthAfricanIDValidAsync(IDNumber);
                if (isValidID == true)
                {
                    Voter IdMatchedEntity = await _voterApiDataServices.GetVoterAsync(IDNumber);

                    var navParameters = new NavigationParameters
                        {
                            { "IDNumber", IDNumber },
                            { "Boarding", true }
                        };

                    // Through the null-conditional, a missing record and a record with no
                    // VoterStatusID both land here; the user stays on the page and can try again.
                    if (IdMatchedEntity?.VoterStatusID == null)
                    {
                        await _dialogService.DisplayAlertAsync("Voter status", "Could not retrieve your voter registration status. Please try again later.", "OK");
                    }
                    //Navigate to Registered page if registered
                    else if (IdMatchedEntity.VoterStatusID == (int)VoterStatus.Registered || IdMatchedEntity.VoterStatusID == (int)VoterStatus.Pending)
                    {
                        await NavigationService.NavigateAsync("AmIRegisteredPage", navParameters);
                    }
                    // if id valid and not registered navigate to not registered page
                    else
                    {
                        // Any other non-null status lands here.
                        await NavigationService.NavigateAsync("AmIRegisteredInvalidPage", navParameters);
                    }
                }
                else
                {
                    // if id is not valid trigger an alert 
                    await _dialogService.DisplayAlertAsync("Invalid ID Number", "The ID number you have entered appears to be invalid. Please re-enter the ID number.", "OK");
                }
            }
            catch (Exception e)
            {
                // Failures in validation, lookup or navigation are logged with the method name
                // only; the user sees no message.
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "OnBoardingCarouselViewModel.OnContinueCommandExecuted()" } });
            }
            finally
            {
                // Runs on every exit path, so Continue is enabled again after an alert, a
                // navigation or an exception.
                IsBusy = false;
            }
        }


        /// <summary>
        /// Navigate to home page without being persistent
        /// </summary>
        private async void OnSkipCommandExecuted()
        {
            IsBusy = true;
            try
            {
                if (!IsPersistent)
                {
                    await _persistentUserService.SavePersistentUserAsync("0");
                }
                // The leading slash makes Prism rebuild the navigation stack from this path, so
                // onboarding is not left behind it.
                await NavigationService.NavigateAsync("/Index/Navigation/HomePage");
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "OnBoardingCarouselViewModel.OnSkipCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
