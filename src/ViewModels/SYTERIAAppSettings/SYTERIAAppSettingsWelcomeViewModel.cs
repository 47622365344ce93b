/*
 * Entry page for user settings when no user is stored yet. The constructor starts
 * CheckForPersistentUser without awaiting it. If the first stored record holds a real ID number,
 * the check jumps straight to the settings page by an absolute path, which resets the navigation
 * stack. Otherwise the page stays, and NextCommand leads to the update page where an ID number is
 * entered.
 */
namespace DalvoVel.ViewModels.SYTERIAAppSettings
{
    using DalvoVel.Services.AnalyticsService;
    using DalvoVel.Services.PersistentUser;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using Prism.Commands;
    using Prism.Navigation;
    using System;
    using System.Linq;

    public class SYTERIAAppSettingsWelcomeViewModel : BaseViewModel
    {
        public DelegateCommand NextCommand { get; }
        private IPersistentUserService _persistentUserService;
        public SYTERIAAppSettingsWelcomeViewModel(IPersistentUserService persistentUserService,
           INavigationService navigationService, IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            _persistentUserService = persistentUserService;
            Title = "Manage user settings";
            AnalyticsService.TrackEvent("Module: SYTERIAAppSettingsWelcome");
            NextCommand = new DelegateCommand(OnSwitchUserCommandExecuted);
            CheckForPersistentUser();
        }

        private async void CheckForPersistentUser()
        {
            var _persistentUserGet = await _persistentUserService.GetAll();
            var persistentID = _persistentUserGet?.FirstOrDefault()?.sIDNumber;


            // Null, empty and the "0" cleared marker all count as no user, so this page stays
            // shown in those cases.
            if (!string.IsNullOrEmpty(persistentID) && persistentID != "0")
            {
                await NavigationService.NavigateAsync("/Index/Navigation/SYTERIAAppSettingsPage");
            }
        }

        private async void OnSwitchUserCommandExecuted()
        {
            await NavigationService.NavigateAsync("SYTERIAAppSettingsUpdatePage");
        }
    }
}
