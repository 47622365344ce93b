/*
 * Takes an ID number typed by the user, checks it, and stores it in the app's saved user record.
 * OnSaveCommandExecuted, bound through SaveCommand, runs three steps in order: South African ID
 * validation, a voter lookup by that ID, and a save that reuses the first stored PersistentVoter's
 * lVoterId with the new ID number. Most failures show an alert and clear IDNumber to empty the
 * entry field. A successful save returns to the settings page. IsBusy covers the whole sequence
 * and is reset in finally.
 */
namespace DalvoVel.ViewModels.SYTERIAAppSettings
{
    using DalvoVel.Helpers;
    using DalvoVel.Models;
    using DalvoVel.Services.AnalyticsService;
    using DalvoVel.Services.Location;
    using DalvoVel.Services.PersistentUser;
    using DalvoVel.Services.VoterService;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using Prism.Commands;
    using Prism.Navigation;
    using Prism.Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class SYTERIAAppSettingsUpdateViewModel : BaseViewModel
    {

        private readonly IPersistentUserService _persistentUserService;
        private readonly IVoterApiDataServices _voterApiDataServices;
        private readonly IPageDialogService _dialogService;
        private readonly IValidationService _validationService;
        public DelegateCommand SaveCommand { get; }

        private string _idNumber;
        public string IDNumber
        {
            get { return _idNumber; }
            set { SetProperty(ref _idNumber, value); }
        }

        public SYTERIAAppSettingsUpdateViewModel(IPageDialogService dialogService, IVoterApiDataServices voterApiDataServices, IPersistentUserService persistentUserService,
INavigationService navigationService, IAnalyticsService analyticsService, ValidationService validationService) : base(navigationService, analyticsService)
        {
            _persistentUserService = persistentUserService;
            _voterApiDataServices = voterApiDataServices;
            _validationService = validationService;
            _dialogService = dialogService;
            AnalyticsService.TrackEvent("Module: SYTERIAAppSettingsUpdate");
            Title = "Manage user settings";
            SaveCommand = new DelegateCommand(OnSaveCommandExecuted);

        }

        private async void OnSaveCommandExecuted()
        {
            IsBusy = true;
            try
            {
                // Validation comes first, so an invalid number stops before any voter lookup is
                // made.
                bool idValid = await _validationService.SouthAfricanIDValidAsync(IDNumber);
                if (!idValid)
                {
                    await _dialogService.DisplayAlertAsync("Invalid ID Number", Resources.SYTERIAAppSettingsUpdate_IncorrectIDNumber, "OK");
                    IDNumber = null;
                    return;
                }

                // The lookup can return null. The null-conditional checks below then compare null
                // with both statuses, so a missing voter falls to the not-linked alert in the else
                // branch.
                Voter _checkLinkedToVD = await _voterApiDataServices.GetVoterAsync(IDNumber);

                // Only voters whose status is Registered or Pending can be saved as the app user.
                if (_checkLinkedToVD?.VoterStatusID == (int)VoterStatus.Registered || _checkLinkedToVD?.VoterStatusID == (int)VoterStatus.Pending)
                {
                    List<PersistentVoter> persistentUser = await _persistentUserService.GetAll();

                    // The save only rewrites an existing record. With no stored record, nothing is
                    // saved and the user is sent to the welcome page instead.
                    if (persistentUser != null && persistentUser.Count() > 0)
                    {
                        var user = new PersistentVoter();
                        user.lVoterId = persistentUser[0].lVoterId;
                        user.sIDNumber = IDNumber;

                        // A result of 1 counts as success and 0 as failure. Any other value shows
                        // no alert, does not navigate, and leaves IDNumber as typed.
                        int _persistAdded = await _persistentUserService.SavePersistentUserAsync(user);
                        if (_persistAdded == 1)
                        {
                            await _dialogService.DisplayAlertAsync("Manage user settings", Resources.SYTERIAAppSettingsUpdate_UserSettingsUpdated, "OK");
                            // The leading slash makes this an absolute Prism path, which resets
                            // the navigation stack to Index, Navigation and then the settings
                            // page.
                            await NavigationService.NavigateAsync("/Index/Navigation/SYTERIAAppSettingsPage");
                        }
                        else if (_persistAdded == 0)
                        {
                            await _dialogService.DisplayAlertAsync("Persistance failed", Resources.SYTERIAAppSettingsUpdate_PersistantUserNotConfirmed, "OK");
                            IDNumber = null;
                        }
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("SYTERIAAppSettingsWelcomePage");
                    }
                }
                else
                {
                    await _dialogService.DisplayAlertAsync("Persistance failed", Resources.SYTERIAAppSettingsUpdate_IDNumberNotLinkedWithVD, "OK");
                    IDNumber = null;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and shown with the persistence-failed alert. Unlike the
                // other failure paths, IDNumber is not cleared here.
                AnalyticsService.TrackError(e,new Dictionary<string, string>() { { "Method", "SYTERIAAppSettingsUpdateViewModel.OnSaveCommandExecuted()" } });
                await _dialogService.DisplayAlertAsync("Persistance failed", Resources.SYTERIAAppSettingsUpdate_PersistantUserNotConfirmed, "OK");
            }
            finally { IsBusy = false; }
        }
    }
}
