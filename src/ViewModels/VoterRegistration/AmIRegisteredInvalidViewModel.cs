/*
 * Shows the lookup result for an ID number whose registration was not accepted, and lets the user
 * return to the home page. OnNavigatingTo reads the ID number and onboarding flag and sets button
 * visibility synchronously through UIDisplayAsync. It then starts LoadVoterDetailsAsync without
 * awaiting it. That method fetches the voter's details, shows the decline image and status text,
 * and saves "0" as the persisted user when none is stored yet. Both commands navigate to the home
 * page by an absolute path, which replaces the navigation stack.
 */
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.PersistentUser;
using DalvoVel.Services.VoterService;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;

namespace DalvoVel.ViewModels.VoterRegistration
{
    /// <summary>
    /// Defines the <see cref="AmIRegisteredInvalidViewModel" />.
    /// </summary>
    public class AmIRegisteredInvalidViewModel : BaseViewModel
    {
        #region Private Members

        private IVoterApiDataServices _voterApiDataServices;

        private IPersistentUserService _persistentUserService;

        private string _idNumber;

        private string _voterStatus;
        private string _voterRegStatusImage;

        /// <summary>
        /// Image for the third carousel step; set only when this page creates the first
        /// persisted-user record.
        /// </summary>
        private string _step3CarouselImage;

        /// <summary>
        /// Copy of the ID number the page was opened with; UIDisplayAsync uses it to pick which
        /// button to show.
        /// </summary>
        private string _persistentUser;

        private bool _isNextButtonVisible;

        private bool _isEnterIDNumberButtonVisible;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AmIRegisteredInvalidViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The <see cref="INavigationService"/>.</param>
        /// <param name="analyticsService">The <see cref="IAnalyticsService"/>.</param>
        /// <param name="voterApiDataServices">The <see cref="IVoterApiDataServices"/>.</param>
        /// <param name="persistentUserService">The <see cref="IPersistentUserService"/>.</param>
        public AmIRegisteredInvalidViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IVoterApiDataServices voterApiDataServices,
            IPersistentUserService persistentUserService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: Voter Registration: AmIRegisteredInvalid");

            Title = "Am I registered?";

            _voterApiDataServices = voterApiDataServices;
            _persistentUserService = persistentUserService; 

            ContinueCommand = new DelegateCommand(OnContinueCommandExecuted);
            DoneCommand = new DelegateCommand(DoneCommandExecuted);
        }
        #endregion

        #region Public Properties

        public string IDNumber
        {
            get => _idNumber;
            set => SetProperty(ref _idNumber, value);
        }

        public string VoterStatus
        {
            get => _voterStatus;
            set => SetProperty(ref _voterStatus, value);
        }

        public string VoterRegStatusImage
        {
            get => _voterRegStatusImage;
            set => SetProperty(ref _voterRegStatusImage, value);
        }

        public string Step3CarouselImage
        {
            get => _step3CarouselImage;
            set => SetProperty(ref _step3CarouselImage, value);
        }

        public string PersistentUser
        {
            get => _persistentUser;
            set => SetProperty(ref _persistentUser, value);
        }

        public bool IsNextButtonVisible
        {
            get => _isNextButtonVisible;
            set => SetProperty(ref _isNextButtonVisible, value);
        }

        public bool IsEnterIDNumberButtonVisible
        {
            get => _isEnterIDNumberButtonVisible;
            set => SetProperty(ref _isEnterIDNumberButtonVisible, value);
        }

        /// <summary>
        /// Value of the "Boarding" navigation parameter; true selects the Next button layout.
        /// </summary>
        private bool IsOnBoarding { get; set; }

        public DelegateCommand ContinueCommand { get; }

        public DelegateCommand DoneCommand { get; }



        #endregion

        /// <summary>
        /// Defines the <see cref="OnNavigatingTo(INavigationParameters)" />.
        /// </summary>
        /// <param name="parameters">The parameters<see cref="INavigationParameters"/>.</param>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            // Throws when "IDNumber" is absent, and nothing in this method catches it.
            IDNumber = parameters["IDNumber"].ToString();
            // Convert.ToBoolean returns false for a null object, so a missing "Boarding" parameter
            // counts as not onboarding.
            IsOnBoarding = Convert.ToBoolean(parameters["Boarding"]);

            PersistentUser = IDNumber;

            // Runs to completion before the lookup starts, so the buttons are set even if the
            // lookup later fails.
            UIDisplayAsync();

            // async void: this call returns at the method's first await, and its exceptions are
            // handled inside the method, not by OnNavigatingTo.
            LoadVoterDetailsAsync();
        }

        private async void LoadVoterDetailsAsync()
        {
            IsBusy = true;

            try
            {
                // The detail lookup runs before the persisted-user check, so if it throws, nothing
                // is saved.
                var voterDetail = await _voterApiDataServices.GetVoterAllDetailAsync(IDNumber);

                var listPersisentVoter = await _persistentUserService.GetAll();

                // For status ID 5 and for any other status the outcome is the same: the decline
                // image and the status text returned by the service.
                if (voterDetail.Voter.VoterStatusID == 5)
                {
                    if (listPersisentVoter.Count == 0)
                    {
                        // Creates a record only when the persisted-user list is empty; an existing
                        // record is left as it is. "0" is saved here, not the ID number.
                        await _persistentUserService.SavePersistentUserAsync("0");
                        Step3CarouselImage = "step3of4.png";
                    }
                    VoterRegStatusImage = "hero_circleDecline.png";
                    VoterStatus = voterDetail.Voter.VoterStatus;
                }
                else
                {
                    if (listPersisentVoter.Count == 0)
                    {
                        await _persistentUserService.SavePersistentUserAsync("0");
                        Step3CarouselImage = "step3of4.png";
                    }
                    VoterRegStatusImage = "hero_circleDecline.png";
                    VoterStatus = voterDetail.Voter.VoterStatus;
                }
            }
            catch (Exception ex)
            {
                // The error is only logged; the status fields keep whatever values were set before
                // the failure.
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Method", "AmIRegisteredViewModel.LoadVoterDetails()"}
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Defines the <see cref="OnContinueCommandExecuted" />.
        /// </summary>
        private async void OnContinueCommandExecuted()
        {
            IsBusy = true;

            try
            {
                // The leading slash makes this an absolute navigation, which resets the stack so
                // Back cannot return to this page.
                await NavigationService.NavigateAsync("/Index/Navigation/HomePage");
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Method", "AmIRegisteredViewModel.OnContinueCommandExecuted()"}
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same navigation as ContinueCommand; unlike the Done command in AmIRegisteredViewModel,
        /// it sends no "AmIRegisteredIDNumber" parameter.
        /// </summary>
        private async void DoneCommandExecuted()
        {
            IsBusy = true;

            try
            {

                await NavigationService.NavigateAsync("/Index/Navigation/HomePage");
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Method", "AmIRegisteredViewModel.OnContinueCommandExecuted()"}
                });
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Runs synchronously despite its name; in each branch it sets exactly one of
        /// IsNextButtonVisible and IsEnterIDNumberButtonVisible to true.
        /// </summary>
        private void UIDisplayAsync()
        {
            IsBusy = true;

            try
            {
                // Example: IDNumber "123" with Boarding false shows Enter ID Number and hides
                // Next. The same ID with Boarding true, or an ID of "0" or empty, shows Next
                // instead.
                if ((PersistentUser != "0" && PersistentUser != string.Empty) && !IsOnBoarding)
                {
                    IsNextButtonVisible = false;
                    IsEnterIDNumberButtonVisible = true;
                }
                else
                {
                    IsNextButtonVisible = true;
                    IsEnterIDNumberButtonVisible = false;
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Method", "AmIRegisteredViewModel.UIDisplayAsync()"}
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
