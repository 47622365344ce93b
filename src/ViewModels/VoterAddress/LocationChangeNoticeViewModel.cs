/*
 * Shows a voter the ward and voting-district change caused by a new address, and records the
 * voter's answer. OnNavigatingTo fills the two ward descriptions and the VoterRollAddress record
 * from the parameters sent by the details page's finalize command. Each of the three commands asks
 * for a Yes/No confirmation, writes a different AddressStatusID and ConfirmSection12Move onto that
 * record, and sends it with UpdateVoterAddressAsync. On success each command returns to the
 * details page with the voter's ID number so that page reloads. A failed update shows an alert and
 * stays here; exceptions go to analytics, and IsBusy is cleared on every path.
 */
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.VoterAddress;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;

namespace DalvoVel.ViewModels.VoterAddress
{
    /// <summary>
    /// Holds no address until OnNavigatingTo supplies one, so every command depends on that record
    /// having been passed in.
    /// </summary>
    public class LocationChangeNoticeViewModel : BaseViewModel
    {
        #region Private Fields 
        private readonly IPageDialogService _dialogService;
        private readonly IVoterAddressApiDataService _voterAddressApiDataService;
        #endregion

        #region Constructor 
        public LocationChangeNoticeViewModel(
            INavigationService navigationService,
            IAnalyticsService analyticsService,
            IPageDialogService dialogService,
            IVoterAddressApiDataService voterAddressApiDataService) : base(navigationService, analyticsService)
        {
            Title = "Section 12 Notice";
            _dialogService = dialogService;
            _voterAddressApiDataService = voterAddressApiDataService;
            AcceptCommand = new Prism.Commands.DelegateCommand(OnAcceptCommandExecuted);
            RejectCommand = new Prism.Commands.DelegateCommand(OnRejectCommandExecuted);
            CancelCommand = new Prism.Commands.DelegateCommand(OnCancelCommandExecuted);

        }
        #endregion

        #region Public Properties
        public string PreviousLocationAddress
        {
            get { return _previousLocationAddress; }
            set { SetProperty(ref _previousLocationAddress, value); }
        }

        public string CurrentLocationAddress
        {
            get { return _currentLocationAddress; }
            set { SetProperty(ref _currentLocationAddress, value); }
        }

        /// <summary>
        /// The record that all three commands change in place and send to UpdateVoterAddressAsync.
        /// </summary>
        public VoterRollAddress VoterAddress
        {
            get { return voterAddress; }
            set { SetProperty(ref voterAddress, value); }
        }

        #endregion

        #region Override Methods 

        private string _previousLocationAddress;
        private string _currentLocationAddress;
        private VoterRollAddress voterAddress;

        /// <summary>
        /// Runs before the page appears, so the bindings are filled before it is shown. Only
        /// CurrentAddressWardInfo is checked; the other two keys are read directly because the
        /// details page's finalize command adds all three together.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("CurrentAddressWardInfo"))
            {
                PreviousLocationAddress = parameters["PreviousAddressWardInfo"]?.ToString();
                CurrentLocationAddress = parameters["CurrentAddressWardInfo"]?.ToString();
                VoterAddress = parameters["VoterAddress"] as VoterRollAddress; 
            }
        }
        #endregion

        #region Commands 
        public Prism.Commands.DelegateCommand AcceptCommand { get; }
        /// <summary>
        /// Accept path: ConfirmSection12Move true, the confirmation time in local time, and status
        /// AddressStatusVoterAcceptedSection12, which the details page maps to its processing-time
        /// message. IsBusy is raised only after the voter answers Yes.
        /// </summary>
        public async void OnAcceptCommandExecuted()
        {
            try
            {
                var confirmResult = await _dialogService.DisplayAlertAsync("Confirm address", Resources.ConfirmAddress_AcceptSection12, "Yes", "No");
                if (confirmResult)
                {
                    IsBusy = true;
                    VoterAddress.ConfirmSection12Move = true;
                    VoterAddress.DateConfirmSection12Move = DateTime.Now;
                    VoterAddress.AddressStatusID = (int)AddressImportStatus.AddressStatusVoterAcceptedSection12;
                    var result = await _voterAddressApiDataService.UpdateVoterAddressAsync(VoterAddress);
                    if (result.Success)
                    {
                        // A second alert tells the voter about processing time; navigation waits
                        // until the alert is dismissed.
                        await _dialogService.DisplayAlertAsync("Confirm address", Resources.ConfirmAddress_AllowHourProcess, "OK");
                        NavigationParameters param = new NavigationParameters();
                        param.Add("VoterIDNumber", VoterAddress?.IDNumber);
                        // The leading '/' makes Prism rebuild the navigation stack, so Back does
                        // not return to this notice. VoterIDNumber is the key that the details
                        // page's OnNavigatedTo reads before it reloads.
                        await NavigationService.NavigateAsync("/Index/Navigation/VoterRollAddressDetailsPage", param);
                    }
                    else
                    {
                        await _dialogService.DisplayAlertAsync("Confirm address", "Failed to update address. Please try again later", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are caught here because an async void method has no Task for a caller
                // to observe; an escaped exception would be raised on the synchronization context
                // and could end the app.
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "LocationChangeNoticeViewModel.OnAcceptCommandExecuted()" } });
            }
            finally
            {
                // Runs after every path, including a No answer, so the busy indicator never stays
                // on.
                IsBusy = false;
            }
        }

        public Prism.Commands.DelegateCommand RejectCommand { get; }
        /// <summary>
        /// Reject path: ConfirmSection12Move false and status AddressStatusVoterRejectedSection12,
        /// which the details page shows as the rejected message. Unlike accept, IsBusy is raised
        /// before the confirmation dialog, and no date is stamped.
        /// </summary>
        public async void OnRejectCommandExecuted()
        {
            try
            {
                IsBusy = true;
                var confirmResult = await _dialogService.DisplayAlertAsync("Confirm address", Resources.ConfirmAddress_RejectSection12, "Yes", "No");
                if (confirmResult)
                {
                    VoterAddress.ConfirmSection12Move = false;
                    VoterAddress.AddressStatusID = (int)AddressImportStatus.AddressStatusVoterRejectedSection12;
                    var result = await _voterAddressApiDataService.UpdateVoterAddressAsync(VoterAddress);
                    if (!result.Success)
                    {
                        await _dialogService.DisplayAlertAsync("Confirm address", "Failed to update address. Please try again later", "OK");
                        // Returning early skips navigation; the finally block still clears IsBusy.
                        return;
                    }
                    NavigationParameters param = new NavigationParameters();
                    param.Add("VoterIDNumber", VoterAddress?.IDNumber);
                    await NavigationService.NavigateAsync("/Index/Navigation/VoterRollAddressDetailsPage", param);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "LocationChangeNoticeViewModel.ORejectCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public Prism.Commands.DelegateCommand CancelCommand { get; }
        /// <summary>
        /// Cancel path: puts the status back to AddressStatusSection12NotProcessed. That is the
        /// value that sets IsSection12NotFinalized on the details page, so the voter can open this
        /// notice again later.
        /// </summary>
        public async void OnCancelCommandExecuted()
        {
            try
            {
                IsBusy = true;
                var confirmResult = await _dialogService.DisplayAlertAsync("Confirm address", Resources.ConfirmAddress_CancelSection12, "Yes", "No");
                if (confirmResult)
                {
                    VoterAddress.ConfirmSection12Move = false;
                    VoterAddress.AddressStatusID = (int)AddressImportStatus.AddressStatusSection12NotProcessed;
                    var result = await _voterAddressApiDataService.UpdateVoterAddressAsync(VoterAddress);
                    if (!result.Success)
                    {
                        await _dialogService.DisplayAlertAsync("Confirm address", "Failed to update address. Please try again later", "OK");
                        return;
                    }
                    NavigationParameters param = new NavigationParameters();
                    param.Add("VoterIDNumber", VoterAddress?.IDNumber);
                    await NavigationService.NavigateAsync("/Index/Navigation/VoterRollAddressDetailsPage", param);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "LocationChangeNoticeViewModel.OnCancelCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion 
    }
}
