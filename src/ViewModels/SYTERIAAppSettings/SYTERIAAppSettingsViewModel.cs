/*
 * Shows the saved user's masked ID number and offers three actions: switch user, clear user, and
 * open the device location settings. The constructor starts GetPersistentUser without awaiting it;
 * it reads the first stored PersistentVoter and fills DisplayPersistantUserIDNumber. Clearing
 * keeps the record but writes "0" into its ID number. Both this class and
 * SYTERIAAppSettingsWelcomeViewModel treat "0" as meaning no user is set. Switching opens the
 * update page, which writes a new ID number into the same record.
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

    public class SYTERIAAppSettingsViewModel : BaseViewModel
    {

        private IPersistentUserService _persistentUserService;
        private IVoterApiDataServices _voterApiDataServices;
        private readonly IPageDialogService _dialogService;
        private readonly IPermissionsService _permissionsService;
        public DelegateCommand SwitchUserCommand { get; }
        public DelegateCommand RemoveUserCommand { get; }
        public DelegateCommand LoadLocationSettingsCommand { get; }
        private string _displayPersistantUsername;
        private string _displayPersistantUserIDNumber;

        public SYTERIAAppSettingsViewModel(IPageDialogService dialogService, IPermissionsService permissionsService, IVoterApiDataServices voterApiDataServices, IPersistentUserService persistentUserService,
            INavigationService navigationService, IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            _persistentUserService = persistentUserService;
            _voterApiDataServices = voterApiDataServices;
            _permissionsService = permissionsService;
            _dialogService = dialogService;
            Title = "Manage user settings";
            AnalyticsService.TrackEvent("Module: SYTERIAAppSettings");
            SwitchUserCommand = new DelegateCommand(OnSwitchUserCommandExecuted);
            RemoveUserCommand = new DelegateCommand(OnRemoveUserCommandExecuted);
            LoadLocationSettingsCommand = new DelegateCommand(OnLoadLocationSettingsCommand);

            GetPersistentUser();
        }

        public string DisplayPersistantUsername
        {
            get => _displayPersistantUsername;
            set
            {
                SetProperty(ref _displayPersistantUsername, value);
            }
        }

        public string DisplayPersistantUserIDNumber
        {
            get => _displayPersistantUserIDNumber;
            set
            {
                SetProperty(ref _displayPersistantUserIDNumber, value);
            }
        }



        private async void GetPersistentUser()
        {
            // Both a null list and an empty list give a null persistentID through the
            // null-conditionals, so the display value is then left unset.
            var _persistentUserGet = await _persistentUserService.GetAll();
            var persistentID = _persistentUserGet?.FirstOrDefault()?.sIDNumber;


            if (persistentID != null)
            {
                // "0" is the cleared marker written by OnRemoveUserCommandExecuted.
                if (persistentID == "0")
                {
                    DisplayPersistantUserIDNumber = "No user settings have been set.";
                }
                else
                {
                    // Shows only the four characters at indices 9 to 12 of the trimmed ID. For
                    // "1234567890123" the display is "****** *** 0123". An ID shorter than 13
                    // characters makes Substring throw.
                    DisplayPersistantUserIDNumber = "****** *** " + persistentID.Trim().Substring(9, 4);
                }

            }
        }

        public async void OnLoadLocationSettingsCommand()
        {
            await _permissionsService.OpenLocationSettingsAsync();
        }

        private async void OnSwitchUserCommandExecuted()
        {
            IsBusy = true;
            await NavigationService.NavigateAsync("SYTERIAAppSettingsUpdatePage");
            IsBusy = false;
        }

        private async void OnRemoveUserCommandExecuted()
        {
            IsBusy = true;

            try
            {
                // The dialog returns true only for "Yes"; "No" leaves the record untouched.
                bool result = await _dialogService.DisplayAlertAsync("Manage user settings", Resources.SYTERIAAppSettings_clearPersistantUser, "Yes", "No");
                if (result == true)
                {
                    List<PersistentVoter> getPeristant = await _persistentUserService.GetAll();
                    // With no stored record, nothing is cleared and no message is shown.
                    if (getPeristant != null && getPeristant.Count() > 0)
                    {
                        // The new record carries the existing lVoterId with the "0" marker, so the
                        // save targets the same voter entry.
                        var persistentVoter = new PersistentVoter();
                        persistentVoter.lVoterId = getPeristant[0].lVoterId;
                        persistentVoter.sIDNumber = "0";

                        int _savePersistantUser = await _persistentUserService.SavePersistentUserAsync(persistentVoter);
                        // Only a result of 1 is treated as success. Any other result leaves the
                        // user on this page with no message.
                        if (_savePersistantUser == 1)
                        {
                            await _dialogService.DisplayAlertAsync("Manage user settings", Resources.SYTERIAAppSettings_persistantUserClearedSuccessful, "OK");
                            await NavigationService.NavigateAsync("LandingPage");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged with the method name and swallowed, with no alert to the
                // user.
                AnalyticsService.TrackError(e, new Dictionary<string, string>() { { "Method", "SYTERIAAppSettingsViewModel.OnRemoveUserCommandExecuted()" } });
            }
            finally { IsBusy = false; }
        }
    }
}
