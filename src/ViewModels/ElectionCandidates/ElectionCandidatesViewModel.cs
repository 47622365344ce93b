/*
 * Backs the entry page for parties and candidates, where three commands each navigate to a
 * candidate page. Arriving at the page may instead redirect to a ballot view for a stored user.
 * When the navigation parameters carry IsViewElectionCandidatesPage, the flag is copied from them.
 * Otherwise the stored user records are read, and if the first has an ID other than null or "0",
 * the app moves on to ViewBallotsByIDPage with that ID.
 */
using System;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectoralEvents;
using DalvoVel.Services.PersistentUser;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class ElectionCandidatesViewModel : BaseViewModel
    {
        bool _isViewElectionCandidatesPage;

        IPersistentUserService _persistentUserService;

        public DelegateCommand LoadLGECandidatesCommand { get; }
        public DelegateCommand LoadNPECandidatesCommand { get; }

        public DelegateCommand LoadByElectionsCommand { get; }

        public ElectionCandidatesViewModel(INavigationService navigationService, IAnalyticsService analyticsService, IPersistentUserService persistentUserService)
        : base(navigationService, analyticsService)
        {
            Title = "Parties and candidates";

            _persistentUserService = persistentUserService;
            LoadLGECandidatesCommand = new DelegateCommand(OnLGEPageCommandExecuted);
            LoadNPECandidatesCommand = new DelegateCommand(OnNPEPageCommandExecuted);
            LoadByElectionsCommand = new DelegateCommand(OnByElectionPageCommandExecuted);

        }

        /// <summary>
        /// Uses only the first stored record; a null collection, no records or a null ID all yield
        /// null through the ?. chain and skip navigation, as does the value "0".
        /// </summary>
        private async void CheckForPersistent()
        {
            var persistentUserGet = await _persistentUserService.GetAll();
            string persistentID = persistentUserGet?.FirstOrDefault()?.sIDNumber;

            if (persistentID != null && persistentID != "0")
            {
                var param = new NavigationParameters();
                param.Add("IdNumber", persistentID);

                await NavigationService.NavigateAsync("ViewBallotsByIDPage", param);
            }
        }

        public bool IsViewElectionCandidatesPage
        {
            get => _isViewElectionCandidatesPage;
            set
            {
                SetProperty(ref _isViewElectionCandidatesPage, value);
            }
        }

        /// <summary>
        /// The redirect check runs only when the flag is absent, so arriving with the flag shows
        /// this page without redirecting; the value must be a bool, or the cast throws.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("IsViewElectionCandidatesPage"))
            {
                IsViewElectionCandidatesPage = (bool)parameters["IsViewElectionCandidatesPage"];
            }
            else
            {
                CheckForPersistent();
            }
        }

        /// <summary>
        /// IsBusy stays true for the whole awaited navigation; the other two commands follow the
        /// same pattern with their own page names.
        /// </summary>
        async void OnLGEPageCommandExecuted()
        {
            IsBusy = true;
            await NavigationService.NavigateAsync("LGECandidatesPage");
            IsBusy = false;
        }

        async void OnNPEPageCommandExecuted()
        {
            IsBusy = true;
            await NavigationService.NavigateAsync("NPECandidatesPage");
            IsBusy = false;
        }

        async void OnByElectionPageCommandExecuted()
        {
            IsBusy = true;
            await NavigationService.NavigateAsync("ByElectionsPage");
            IsBusy = false;
        }
    }
}
