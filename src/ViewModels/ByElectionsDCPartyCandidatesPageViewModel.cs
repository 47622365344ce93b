/*
 * Shows the candidate list of one party in a by-election and is reached from the DC party list
 * page. OnNavigatingTo copies the election, municipality and party identifiers from the navigation
 * parameters and picks the title from the by-election type. It then starts
 * OnLoadPartyCandidateList, which fetches the candidates through the ILGECandidates service. That
 * method gives each candidate an icon URL and adds it to PartyCandidateList while IsBusy keeps the
 * loading overlay up.
 */
using DalvoVel.Models;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectionCandidates;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DalvoVel.ViewModels
{
    public class ByElectionsDCPartyCandidatesPageViewModel : BaseViewModel
    {
        private ILGECandidates _LGECandidatesApiDataService;
        public ByElectionsDCPartyCandidatesPageViewModel(INavigationService navigationService, IAnalyticsService analyticsService, ILGECandidates lGECandidatesApiDataService)
                    : base(navigationService, analyticsService)
        {
            this._LGECandidatesApiDataService = lGECandidatesApiDataService;
        }

        public ObservableCollection<ByElectionPRListCandidates> _partyCandidateList;
        public ObservableCollection<ByElectionPRListCandidates> PartyCandidateList
        {
            get { return _partyCandidateList; }
            set { _partyCandidateList = value; RaisePropertyChanged("PartyCandidateList"); }
        }

        private int _municipalityID;
        public int MunicipalityID
        {
            get => _municipalityID;
            set => SetProperty(ref _municipalityID, value);
        }

        private int _electoralEventId;
        public int ElectoralEventId
        {
            get => _electoralEventId;
            set => SetProperty(ref _electoralEventId, value);
        }

        private int _partyID;
        public int PartyID
        {
            get => _partyID;
            set => SetProperty(ref _partyID, value);
        }

        private string _partyAbbr;
        public string PartyAbbr
        {
            get => _partyAbbr;
            set => SetProperty(ref _partyAbbr, value);
        }

        private string _partyName;
        public string PartyName
        {
            get => _partyName;
            set => SetProperty(ref _partyName, value);
        }

        private string _partyIconUrl;
        public string PartyIconUrl
        {
            get => _partyIconUrl;
            set => SetProperty(ref _partyIconUrl, value);
        }

        private int _byElectionTypeId;
        public int ByElectionTypeId
        {
            get => _byElectionTypeId;
            set => SetProperty(ref _byElectionTypeId, value);
        }


        #region Methods

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            // The other keys are read only when ElectoralEventID is present. Without it the load
            // still runs with the IDs the properties already hold, which are zero on a first
            // visit. Each cast unboxes, so a value stored under a different type throws
            // InvalidCastException.
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                MunicipalityID = (int)parameters["MunicipalityID"];
                PartyID = (int)parameters["PartyID"];
                PartyName = (string)parameters["PartyName"];
                // This is the combined header text. For example, abbreviation "ABC" and name
                // "Alpha Party" give "ABC - Alpha Party".
                PartyAbbr = (string)parameters["PartyAbbr"] + " - " + (string)parameters["PartyName"];
                PartyIconUrl = (string)parameters["PartyIconUrl"];
                ByElectionTypeId = (int)parameters["ByElectionTypeId"];
                // Type 3 is what the DC party page passes for every item in its list. Any other
                // value, such as the 2 sent by the PR party page, falls to the PR title.
                switch (ByElectionTypeId)
                {
                    case 3:
                        Title = "By-Elections DC Candidates";
                        break;
                    default:
                        Title = "By-Elections PR Candidates";
                        break;
                }
            }
            // This runs after the parameters are copied so the fetch uses them. The method is
            // async void, so OnNavigatingTo returns before the data arrives.
            OnLoadPartyCandidateList();
        }

        public async void OnLoadPartyCandidateList()
        {
            IsBusy = true;
            try
            {
                // The collection is replaced before the await, so the view clears at once. If the
                // fetch returns null or throws, the list is left empty.
                PartyCandidateList = new ObservableCollection<ByElectionPRListCandidates>();
                List<ByElectionPRListCandidates> _getByElectionsCandidatePartyList = await _LGECandidatesApiDataService.GetByElectionPRListCandidates(ElectoralEventId, MunicipalityID, PartyID);

                if (_getByElectionsCandidatePartyList != null)
                {
                    foreach (var m in _getByElectionsCandidatePartyList)
                    {
                        // The icon URL is built from the abbreviation, so "ABC" becomes
                        // Constants.PartyIconUrl followed by "ABC.png". Each Add raises a
                        // collection change that the bound list picks up one item at a time.
                        m.PartyIconUrl = Constants.PartyIconUrl + m.PartyAbbr + ".png";
                        PartyCandidateList.Add(m);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged to analytics with a method tag and are not rethrown. An
                // exception leaving this async void method would not reach the caller.
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                {
                    {"Method", "ByElectionsPRPartyCandidatesPageViewModel.OnLoadPartyCandidateList()"},
                });
            }
            finally
            {
                // This is cleared in finally, so the overlay hides after success, a null result,
                // or a failure.
                IsBusy = false;
            }
        }
        #endregion
    }
}
