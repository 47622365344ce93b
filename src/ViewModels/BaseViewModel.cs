/*
 * Shared base for the app's Prism view models. It holds the injected navigation and analytics
 * services, a bindable Title, and an IsBusy flag that shows or hides a global loading overlay
 * through Acr.UserDialogs. Subclasses set IsBusy around their async loads. They override the empty
 * navigation hooks to read parameters when a page is shown.
 */
using System;
using Acr.UserDialogs;
using DalvoVel.Helpers;
using DalvoVel.Services.AnalyticsService;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace DalvoVel.ViewModels
{
    public class BaseViewModel : BindableBase, INavigationAware, IDestructible
    {
        public BaseViewModel(INavigationService navigationService, IAnalyticsService analyticsService)
        {
            NavigationService = navigationService;
            AnalyticsService = analyticsService;
            // HomeCommand is assigned only in this constructor, so view models built through
            // either of the other constructors have no home command.
            HomeCommand = new DelegateCommand(HomeNavigateAsync);
        }

        public BaseViewModel(INavigationService navigationservice)
        {
            NavigationService = navigationservice;
        }
        // analytics service constructor
        public BaseViewModel(IAnalyticsService analyticsService)
        {
            AnalyticsService = analyticsService;
        }

        protected INavigationService NavigationService { get; private set; }
        protected IAnalyticsService AnalyticsService { get; private set; }

        private string _title;
        public DelegateCommand HomeCommand { get; private set; }
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // The callback runs only when the stored value actually changes, so bindings to
                // IsNotBusy refresh in step with IsBusy.
                SetProperty(ref _isBusy, value, () => RaisePropertyChanged(nameof(IsNotBusy)));
                // This runs on every assignment, even when the value is unchanged, so each set to
                // true calls ShowLoading again and each set to false calls HideLoading again.
                OnIsBusyChanged();
            }
        }

        public bool IsNotBusy => !IsBusy;

        protected void OnIsBusyChanged()
        {
            if (IsBusy)
                UserDialogs.Instance.ShowLoading("Loading...", MaskType.Clear);
            else
                UserDialogs.Instance.HideLoading();
        }

        protected async void HomeNavigateAsync()
        {
            // Track Session End  
            SessionManager.Instance.EndTrackSession();
            // The session end is recorded before the await, so it happens even if navigation
            // fails. A URI starting with a slash is absolute in Prism, so the stack is replaced by
            // this path instead of pushing a page.
            await this.NavigationService.NavigateAsync("/Index/Navigation/HomePage");
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {


        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        public virtual void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        public virtual void Destroy()
        {


        }
    }
}
