/*
 * Shows one party's PR candidates for a municipality in an electoral event. OnNavigatingTo copies
 * the ids and party labels from the navigation parameters, then starts the candidate load without
 * awaiting it. The load fetches all PR candidates for the event and municipality and keeps only
 * those whose PartyID matches, in the order the service returns them.
 */
using DalvoVel.Models;
using DalvoVel.Services.ElectionCandidates;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using DalvoVel.Services.AnalyticsService;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class LGEMunicipalPartyCandidateViewModel : BaseViewModel
    {
        private int _municipalityID;
        private int _electoralEventId;
        private int _partyID;
        private string _partyAbbr;
        private string _partyName;
        private string _partyIconUrl;
        public ObservableCollection<LGEPRCandidate> _partyCandidateList;

        private readonly ILGECandidates _LGECandidatesApiDataService;

        public LGEMunicipalPartyCandidateViewModel(INavigationService navigationService, IAnalyticsService analyticsService, ILGECandidates lGECandidatesApiDataService) : base(navigationService, analyticsService)
        {
            _LGECandidatesApiDataService = lGECandidatesApiDataService;
            Title = "PR candidates";
        }

        public ObservableCollection<LGEPRCandidate> PartyCandidateList
        {
            get => _partyCandidateList;
            set
            {
                _partyCandidateList = value;
                RaisePropertyChanged(nameof(PartyCandidateList));
            }
        }
        public int MunicipalityID { get => _municipalityID; set => SetProperty(ref _municipalityID, value); }


        public int ElectoralEventId { get => _electoralEventId; set => SetProperty(ref _electoralEventId, value); }
        public int PartyID { get => _partyID; set => SetProperty(ref _partyID, value); }
        public string PartyAbbr { get => _partyAbbr; set => SetProperty(ref _partyAbbr, value); }
        public string PartyName { get => _partyName; set => SetProperty(ref _partyName, value); }
        public string PartyIconUrl { get => _partyIconUrl; set => SetProperty(ref _partyIconUrl, value); }

        /// <summary>
        /// Unlike the district view, this one reads the party id from the "ID" parameter. The load
        /// still runs when ElectoralEventID is missing, and then it uses ids of 0.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                MunicipalityID = (int)parameters["MunicipalityID"];
                PartyID = (int)parameters["ID"];
                // Builds the header from abbreviation and name, so "A" and "B" become "A - B";
                // PartyName stays unset.
                PartyAbbr = (string)parameters["PartyAbbr"] + " - " + (string)parameters["PartyName"];
                PartyIconUrl = (string)parameters["PartyIconUrl"];
            }
            OnLoadPartyCandidateList();
        }
        /// <summary>
        /// Adds the matching candidates one by one to the new bound collection, so the view fills
        /// in as they are added. On an exception the error is tracked and IsBusy is still cleared.
        /// </summary>
        public async void OnLoadPartyCandidateList()
        {
            IsBusy = true;
            try
            {
                PartyCandidateList = new ObservableCollection<LGEPRCandidate>();
                List<LGEPRCandidate> _getMunicipalityCandidatePartyList = await _LGECandidatesApiDataService.GetLGEPRCandidatesAsync(ElectoralEventId, MunicipalityID);
                if (_getMunicipalityCandidatePartyList != null)
                {
                    foreach (var m in _getMunicipalityCandidatePartyList)
                    {
                        if (m.PartyID == PartyID)
                        {
                            PartyCandidateList.Add(m);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", $"{nameof(LGEMunicipalPartyCandidateViewModel)}.{nameof(OnLoadPartyCandidateList)}()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
