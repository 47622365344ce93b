/*
 * Shows one party's district council PR candidates for a municipality and event. OnNavigatingTo
 * copies the event, municipality and party details from the navigation parameters into bound
 * properties and then starts the load. The load fetches every PR candidate for that event and
 * municipality, keeps those whose PartyID matches, and binds them sorted by surname.
 */
using DalvoVel.Models;
using DalvoVel.Services.ElectionCandidates;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using DalvoVel.Services.AnalyticsService;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class LGEDistrictPartyCandidateViewModel : BaseViewModel
    {
        private readonly ILGECandidates _LGECandidatesApiDataService;
        public ObservableCollection<LGEPRCandidate> _partyCandidateList;
        private int _municipalityID;
        private int _electoralEventId;
        private int _partyID;
        private string _partyAbbr;
        private string _partyName;
        private string _partyIconUrl;

        public LGEDistrictPartyCandidateViewModel(INavigationService navigationService, IAnalyticsService analyticsService, ILGECandidates lGECandidatesApiDataService) : base(navigationService, analyticsService)
        {
            _LGECandidatesApiDataService = lGECandidatesApiDataService;
            Title = "DC PR candidates";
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
        /// The party fields are read only when ElectoralEventID is present, but the load runs in
        /// every case; without that key it queries with ids of 0, and a PartyID of 0 keeps only
        /// candidates whose PartyID is 0.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                MunicipalityID = (int)parameters["MunicipalityID"];
                PartyID = (int)parameters["PartyID"];
                // PartyAbbr holds the combined header text, so abbreviation "A" and name "B"
                // display as "A - B"; PartyName itself is not set here.
                PartyAbbr = (string)parameters["PartyAbbr"] + " - " + (string)parameters["PartyName"];
                PartyIconUrl = (string)parameters["PartyIconUrl"];
            }

            OnLoadPartyCandidateList();
        }
        /// <summary>
        /// The list is emptied first, so a failed or null fetch leaves no candidates shown, and any
        /// exception is tracked in analytics.
        /// </summary>
        public async void OnLoadPartyCandidateList()
        {
            IsBusy = true;
            try
            {
                PartyCandidateList = new ObservableCollection<LGEPRCandidate>();

                List<LGEPRCandidate> _getDistrictCandidatePartyList = await _LGECandidatesApiDataService.GetLGEPRCandidatesAsync(ElectoralEventId, MunicipalityID);
                if (_getDistrictCandidatePartyList != null)
                {
                    foreach (var m in _getDistrictCandidatePartyList)
                    {
                        if (m.PartyID == PartyID)
                        {
                            PartyCandidateList.Add(m);
                        }
                    }

                    // The filtered list is swapped for a copy sorted by Surname, and that swap
                    // raises PropertyChanged for the view.
                    PartyCandidateList = new ObservableCollection<LGEPRCandidate>(PartyCandidateList.OrderBy(x => x.Surname).ToList());
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", $"{nameof(LGEDistrictPartyCandidateViewModel)}.{nameof(OnLoadPartyCandidateList)}()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
