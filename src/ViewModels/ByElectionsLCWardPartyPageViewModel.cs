/*
 * Shows the parties contesting one ward in a by-election. OnNavigatingTo copies the election,
 * province, municipality and ward identifiers from the navigation parameters and awaits
 * OnLoadWardBallotPartyList. That method fetches the ward's contestants, gives each an icon URL
 * and publishes them sorted by party name while the loading overlay is shown. Unlike the PR and DC
 * party pages, it keeps every returned entry and has no command for opening a party.
 */
using DalvoVel.Models;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectionCandidates;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalvoVel.ViewModels
{
    public class ByElectionsLCWardPartyPageViewModel : BaseViewModel
    {
        private ILGEBallotResultsApiDataService _lGEBallotResultsApiDataService;
        public ByElectionsLCWardPartyPageViewModel(INavigationService navigationService, IAnalyticsService analyticsService, ILGEBallotResultsApiDataService lGEBallotResultsApiDataService)
            : base(navigationService, analyticsService)
        {
            // The title is fixed here because nothing in the navigation parameters changes it.
            Title = "By-Elections Ward Candidates";
            this._lGEBallotResultsApiDataService = lGEBallotResultsApiDataService;
        }

        #region Properties
        public ObservableCollection<ByElectionWardContestants> _wardBallotPartyListResults;
        public ObservableCollection<ByElectionWardContestants> WardBallotPartyList
        {
            get { return _wardBallotPartyListResults; }
            set { _wardBallotPartyListResults = value; RaisePropertyChanged("WardBallotPartyList"); }
        }

        private int _electoralEventId;
        public int ElectoralEventId
        {
            get => _electoralEventId;
            set => SetProperty(ref _electoralEventId, value);
        }

        private int _provinceID;
        public int ProvinceID
        {
            get => _provinceID;
            set => SetProperty(ref _provinceID, value);
        }

        private int _municipalityID;
        public int MunicipalityID
        {
            get => _municipalityID;
            set => SetProperty(ref _municipalityID, value);
        }

        private int _wardID;
        public int WardID
        {
            get => _wardID;
            set => SetProperty(ref _wardID, value);
        }

        private ByElectionWardContestants _selectedWardParty;
        public ByElectionWardContestants SelectedWardBallotParty
        {
            get { return _selectedWardParty; }
            set
            {
                _selectedWardParty = value;
                RaisePropertyChanged("SelectedWardBallotParty");
            }
        }
        #endregion

        #region Methods

        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            IsBusy = true;
            // The other keys are read only when ElectoralEventID is present, and each cast throws
            // InvalidCastException if the stored value is not an int. Without the key, the fetch
            // uses the IDs already held, which are zero on a first visit.
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                ProvinceID = (int)parameters["ProvinceID"];
                MunicipalityID = (int)parameters["MunicipalityID"];
                WardID = (int)parameters["WardID"];
            }

            await OnLoadWardBallotPartyList();
            IsBusy = false;
        }

        /// <summary>
        /// It returns a Task so OnNavigatingTo can await it. It sets and clears IsBusy itself, so
        /// it can also be called on its own.
        /// </summary>
        public async Task OnLoadWardBallotPartyList()
        {
            IsBusy = true;
            try
            {
                // WardID narrows the fetch to a single ward within the election and municipality.
                List<ByElectionWardContestants> _getWardBallotPartyList = await _lGEBallotResultsApiDataService.GetByElectionWardContestants(ElectoralEventId, MunicipalityID, WardID);
                // A null result leaves WardBallotPartyList as it was, which is null on a first
                // load.
                if (_getWardBallotPartyList != null)
                {
                    WardBallotPartyList = new ObservableCollection<ByElectionWardContestants>();
                    foreach (var m in _getWardBallotPartyList)
                    {
                        // No type filter applies here. Every entry gets an icon URL built from its
                        // abbreviation, so "ABC" becomes Constants.PartyIconUrl followed by
                        // "ABC.png".
                        m.PartyIconUrl = Constants.PartyIconUrl + m.PartyAbbr + ".png";
                        WardBallotPartyList.Add(m);
                    }
                    // The list is replaced by a sorted copy, raising one property change. For
                    // example, "Gamma", "Alpha", "Beta" become Alpha, Beta, Gamma, and equal names
                    // keep their fetched order.
                    WardBallotPartyList = new ObservableCollection<ByElectionWardContestants>(WardBallotPartyList.OrderBy(x => x.PartyName));
                }
            }
            catch (Exception e)
            {
                // Failures are logged to analytics and not rethrown, so a failed fetch leaves the
                // earlier list bound. IsBusy is still cleared in finally.
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                {
                    {"Method", "LGEBallotWardPartyListViewModel.OnLoadWardBallotPartyList()"},
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
