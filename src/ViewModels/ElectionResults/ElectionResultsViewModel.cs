/*
 * Provides a results menu whose two commands navigate to the local and the national results pages,
 * plus one view model for each of those pages. Each page view model copies its address constant
 * into ReportHtml during construction, so a bound view has the value as soon as it binds. No other
 * code here changes that value. The menu commands set IsBusy around the awaited navigation, so the
 * busy flag covers the whole page transition.
 */
using Microsoft.AppCenter.Analytics;
using Prism.Commands;
using Prism.Navigation;
using System;
using Xamarin.Essentials;

using DalvoVel.Services;
using Plugin.Connectivity;
using DalvoVel.Models;

using Acr.UserDialogs;
using DalvoVel.Services.AnalyticsService;

namespace DalvoVel.ViewModels.ElectionResults
{
    public class ElectionResultsViewModel : BaseViewModel
    {
        public DelegateCommand LoadLGEResultsCommand { get; }
        public DelegateCommand LoadNPEResultsCommand { get; }

        public ElectionResultsViewModel(INavigationService navigationService, IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {

            Title = "Election Results";

            LoadLGEResultsCommand = new DelegateCommand(OnLGEResultsPageCommandExecuted);
            LoadNPEResultsCommand = new DelegateCommand(OnNPEResultsPageCommandExecuted);

        }

        #region navigation
        /// <summary>
        /// IsBusy is cleared only after NavigateAsync completes, so a bound busy indicator stays on
        /// until the new page is reached; the handler is async void because DelegateCommand takes a
        /// plain Action.
        /// </summary>
        private async void OnLGEResultsPageCommandExecuted()
        {
            IsBusy = true;

            await NavigationService.NavigateAsync("LGEResultsPage");

            IsBusy = false;
        }
       
        private async void OnNPEResultsPageCommandExecuted()
        {
            IsBusy = true;

            await NavigationService.NavigateAsync("NPEResultsPage");

            IsBusy = false;
        }
        #endregion
    }

    public class LGEResultsViewModel : BaseViewModel
    {

        string _reportHtml;

        /// <summary>
        /// Field initialisers run before the constructor body, so this value is already set when
        /// BuildReportHtml runs from the constructor.
        /// </summary>
        private readonly string lgeResultsURL = Constants.LGEResultsURL;

        public LGEResultsViewModel(INavigationService navigationService, IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            Title = "Local Government Elections";

            
            BuildReportHtml();
           
        }

        #region Property Change

        public string ReportHtml
        {
            get => _reportHtml;
            set => SetProperty(ref _reportHtml, value);
        }
        #endregion

        /// <summary>
        /// ReportHtml receives the URL constant unchanged; no markup is built here, so the bound
        /// view gets an address rather than HTML text.
        /// </summary>
        private void BuildReportHtml()
        {
            ReportHtml = lgeResultsURL;
        }
    }



    public class NPEResultsViewModel : BaseViewModel
    {
        string _reportHtml;

        private readonly string npeResultsURL = Constants.NPEResultsURL;

        public NPEResultsViewModel(INavigationService navigationService, IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            Title = "National and Provincial Elections";

          
            BuildReportHtml();
        }

        #region Property Change

        public string ReportHtml
        {
            get => _reportHtml;
            set => SetProperty(ref _reportHtml, value);
        }
        #endregion

        /// <summary>
        /// Same pattern as the local elections page, using the national and provincial URL constant
        /// instead.
        /// </summary>
        private void BuildReportHtml()
        {
            ReportHtml = npeResultsURL;
        }
    }
}
