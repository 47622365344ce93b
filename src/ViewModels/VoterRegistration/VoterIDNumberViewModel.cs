/*
 * Validates an entered South African ID number and routes the user to the page that matches the
 * voter's registration status. OnContinueCommandExecuted checks the format through the validation
 * service. If it passes, NativateToAmIRegistered looks the voter up and opens AmIRegisteredPage
 * for registered or pending voters and AmIRegisteredInvalidPage otherwise. OnNavigatingTo records
 * the "AmIRegisteredIDNumber" parameter. CheckForPersistent reads it to decide whether to repeat
 * that routing for the first stored persistent user instead of asking for input.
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
using System.Threading.Tasks;

namespace DalvoVel.ViewModels.VoterRegistration
{
    /// <summary>
    /// Defines the <see cref="VoterIDNumberViewModel" />.
    /// </summary>
    public class VoterIDNumberViewModel : BaseViewModel
    {
        #region Private Members

        private IValidationService _validationService;
        private IPageDialogService _dialogService;

        private IPersistentUserService _persistentUserService;

        private IVoterApiDataServices _voterApiDataServices;
        private string _idNumber;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VoterIDNumberViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The <see cref="INavigationService"/>.</param>
        /// <param name="analyticsService">The <see cref="IAnalyticsService"/>.</param>
        /// <param name="voterApiDataServices">The <see cref="IVoterApiDataServices"/>.</param>
        /// <param name="validationService">The <see cref="ValidationService"/>.</param>
        /// <param name="dialogService">The <see cref="IPageDialogService"/>.</param>
        /// <param name="persistentUserService">The <see cref="IPersistentUserService"/>.</param>
        public VoterIDNumberViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IVoterApiDataServices voterApiDataServices,
            ValidationService validationService,
            IPageDialogService dialogService,
            IPersistentUserService persistentUserService)
            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: Voter Registration:VoterIDNumber");

            Title = "Am I registered?";
            _validationService = validationService;
            _dialogService = dialogService;
            _persistentUserService = persistentUserService;
            _voterApiDataServices = voterApiDataServices;

            ContinueCommand = new DelegateCommand(OnContinueCommandExecuted);
        }
        #endregion

        public DelegateCommand ContinueCommand { get; }


        #region Public Properties

        /// <summary>
        /// Defines the id number
        /// </summary>
        public string IDNumber
        {
            get => _idNumber;
            set => SetProperty(ref _idNumber, value);
        }

        /// <summary>
        /// Set to false before navigating for a persisted user; passed on as "Boarding".
        /// </summary>
        private bool IsOnBoarding { get; set; }

        /// <summary>
        /// "-1" when no parameter arrived, otherwise the passed value; "0" turns off the
        /// persisted-user redirect in CheckForPersistent.
        /// </summary>
        private string AmIRegisteredIDNumber { get; set; }


        #endregion

        /// <summary>
        /// Defines the <see cref="OnContinueCommandExecuted" />.
        /// </summary>
        public async void OnContinueCommandExecuted()
        {
            // Stays true across validation, lookup and navigation, because NativateToAmIRegistered
            // is awaited inside the try.
            IsBusy = true;

            try
            {
                // Format check only; whether the voter is on record is decided afterwards by
                // GetVoterAsync.
                var isValidRSAId = await _validationService.SouthAfricanIDValidAsync(IDNumber);

                if (isValidRSAId)
                {

                    await NativateToAmIRegistered();
                }
                else
                {
                    // The user stays on this page and can correct the ID and try again.
                    await _dialogService.DisplayAlertAsync("Invalid ID Number", "The ID number you have entered appears to be invalid. Please re-enter the ID number.", "OK");
                }
            }
            catch (Exception ex)
            {
                // Also catches failures from the voter lookup and navigation in
                // NativateToAmIRegistered; these are logged without any message to the user.
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Method", "VoterIDNumberViewModel.OnContinueCommandExecuted()"}
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task NativateToAmIRegistered()
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("IDNumber", IDNumber);
            // Always false from this page, so the target page shows Enter ID Number whenever the
            // ID is neither "0" nor empty.
            param.Add("Boarding", false);

            var votingDetails = await _voterApiDataServices.GetVoterAsync(IDNumber);

            // A null result means the lookup returned nothing; the user is asked to retry later
            // and stays here.
            if (votingDetails == default(Voter) || votingDetails == null)
            {
                await _dialogService.DisplayAlertAsync("Voter status", "Could not retrieve your voter registration status. Please try again later.", "OK");
            }
            else
            {
                // Registered and Pending share one page; every other status ID goes to the invalid
                // page.
                if (votingDetails.VoterStatusID == (int)VoterStatus.Registered || votingDetails.VoterStatusID == (int)VoterStatus.Pending)
                {
                    await NavigationService.NavigateAsync("AmIRegisteredPage", param);
                }
                else
                {
                    await NavigationService.NavigateAsync("AmIRegisteredInvalidPage", param);
                }
            }
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            // A missing or null parameter becomes "-1", which CheckForPersistent treats like any
            // value other than "0".
            if (parameters["AmIRegisteredIDNumber"] == null)
                AmIRegisteredIDNumber = "-1";
            else
                AmIRegisteredIDNumber = parameters["AmIRegisteredIDNumber"].ToString();
        }

        /// <summary>
        /// Reads the persisted users. When the first one holds an ID other than "0", it looks that
        /// voter up and routes exactly as NativateToAmIRegistered does, without format validation
        /// or user input.
        /// </summary>
        private async void CheckForPersistent()
        {
            IsBusy = true;

            try
            {
                // Skipped when the previous page sent "0", as the Done command of
                // AmIRegisteredViewModel does.
                if (AmIRegisteredIDNumber != "0")
                {
                    var listPersisentVoter = await _persistentUserService.GetAll();

                    if (listPersisentVoter.Count > 0)
                    {
                        // A stored "0" means there is no ID to reuse, so the page stays and waits
                        // for input.
                        if (listPersisentVoter[0].sIDNumber != "0")
                        {
                            IsOnBoarding = false;

                            IDNumber = listPersisentVoter[0].sIDNumber;

                            // If this returns null, reading VoterStatusID throws and the catch
                            // below logs it; no alert is shown.
                            var voterDetails = await _voterApiDataServices.GetVoterAsync(IDNumber);

                            NavigationParameters param = new NavigationParameters();
                            param.Add("IDNumber", IDNumber);
                            param.Add("Boarding", IsOnBoarding);

                            if (voterDetails.VoterStatusID == (int)VoterStatus.Registered || voterDetails.VoterStatusID == (int)VoterStatus.Pending)
                            {
                                await NavigationService.NavigateAsync("AmIRegisteredPage", param);
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("AmIRegisteredInvalidPage", param);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                {
                    {"Method", "VoterIDNumberViewModel.CheckForPersistent()"}
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
