/*
 * Loads the ward ballot for one municipality and ward and exposes its parties in name order, each
 * with an icon URL. OnNavigatingTo copies the event, province, municipality and ward IDs from the
 * navigation parameters and awaits OnLoadWardBallotPartyList. The load reads the WardBallot part
 * of the service reply, whose items are WardBallot objects rather than the Ballot objects used by
 * the other lists. Unlike the other party lists, this view model defines no selection command or
 * navigation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using DalvoVel.Models;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectionCandidates;
using Plugin.Connectivity.Abstractions;
using Prism.Commands;
using Prism.Navigation;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class LGEBallotWardPartyListViewModel : BaseViewModel
    {
        ILGEBallotResultsApiDataService _lGEBallotResultsApiDataService;

        ILGECandidates _lGECandidates;

        /// <summary>
        /// Backing store for WardBallotPartyList; every successful load puts a new collection here.
        /// </summary>
        public ObservableCollection<WardBallot> _wardBallotPartyListResults;

        private int _electoralEventId;

        private int _provinceID;
        private int _municipalityID;
        private int _wardID;

        public LGEBallotWardPartyListViewModel(ILGECandidates lGECandidates, INavigationService navigationService,
            IAnalyticsService analyticsService, ILGEBallotResultsApiDataService lGEBallotResultsApiDataService) : base(navigationService, analyticsService)
        {
            Title = "Ward candidates";

            _lGEBallotResultsApiDataService = lGEBallotResultsApiDataService;

            _lGECandidates = lGECandidates;
        }


        /// <summary>
        /// Raises PropertyChanged on every set, even with the same reference, so reassignment
        /// always refreshes the view.
        /// </summary>
        public ObservableCollection<WardBallot> WardBallotPartyList
        {
            get { return _wardBallotPartyListResults; }
            set
            {
                _wardBallotPartyListResults = value;
                this.RaisePropertyChanged(nameof(WardBallotPartyList));
            }
        }

        public int ElectoralEventId
        {
            get { return _electoralEventId; }
            set { SetProperty(ref _electoralEventId, value); }
        }
        public int ProvinceID
        {
            get { return _provinceID; }
            set { SetProperty(ref _provinceID, value); }
        }
        public int MunicipalityID
        {
            get { return _municipalityID; }
            set { SetProperty(ref _municipalityID, value); }
        }
        public int WardID
        {
            get { return _wardID; }
            set { SetProperty(ref _wardID, value); }
        }

        LGEBallotPartyResult _selectedWardParty;
        public LGEBallotPartyResult SelectedWardBallotParty
        {
            get { return _selectedWardParty; }
            set { _selectedWardParty = value; this.RaisePropertyChanged(nameof(SelectedWardBallotParty));
            }
        }

        public async Task OnLoadWardBallotPartyList()
        {
            IsBusy = true;
            try
            {
                // Both MunicipalityID and WardID go into the request; only the WardBallot part of
                // the returned ballots is used.
                LGEVotingBallots _getWardBallotPartyList = await _lGEBallotResultsApiDataService.GetBallotsForVotingDistrinctAsync(MunicipalityID, WardID, null,
                    ElectoralEventId);

                // A null reply leaves the list unchanged, null on a fresh instance; a null
                // WardBallot or ListParty throws and is handled below.
                if (_getWardBallotPartyList != null)
                {
                    // Binding the empty collection first means a failure inside the loop leaves a
                    // partial, unsorted list showing.
                    WardBallotPartyList = new ObservableCollection<WardBallot>();
                    foreach (WardBallot m in _getWardBallotPartyList.WardBallot.ListParty)
                    {
                        // The icon URL is Constants.PartyIconUrl followed by the party
                        // abbreviation and ".png", e.g. "GHI" gives Constants.PartyIconUrl +
                        // "GHI.png".
                        m.PartyIconUrl = Constants.PartyIconUrl + m.PartyAbbr + ".png";
                        WardBallotPartyList.Add(m);
                    }
                    // The PartyName-ordered copy replaces the collection, so "Kappa", "Gamma" is
                    // shown as Gamma, Kappa.
                    WardBallotPartyList = new ObservableCollection<WardBallot>(WardBallotPartyList.OrderBy(x => x.PartyName));
                }
            }
            catch (Exception e)
            {
                // Exceptions are reported to analytics under this method's name and swallowed; the
                // finally clears IsBusy.
                AnalyticsService.TrackError(e, new Dictionary<string, string>()
                {
                    { "Method", "LGEBallotWardPartyListViewModel.OnLoadWardBallotPartyList()" },
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override async void OnNavigatingTo(INavigationParameters parameters)
        {
            IsBusy = true;

            // Without ElectoralEventID the IDs stay as they are, 0 on a new instance, and the load
            // still runs; each value must be a boxed int, and a failed cast here is outside any
            // try block.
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
    }
}
