/*
 * Shows one party's candidate list for a single province in a national election. OnNavigatingTo
 * copies the event, party, province and display values from the navigation parameters.
 * OnLoadPartyCandidateList then asks the INPECandidates service for that combination and fills
 * PartyCandidateList in the order the service returns, sending any failure to the analytics
 * service.
 */
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.ElectionCandidates;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class NPEProvincialPartyCandidateViewModel : BaseViewModel
    {
        private INPECandidates _nPECandidates;
        public ObservableCollection<NPEProvincialCandidate> _partyCandidateList;


        public NPEProvincialPartyCandidateViewModel(INPECandidates nPECandidates, INavigationService navigationService, IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            Title = "Provincial candidates";
            _nPECandidates = nPECandidates;
        }

        public ObservableCollection<NPEProvincialCandidate> PartyCandidateList
        {
            get => _partyCandidateList;
            set
            {
                _partyCandidateList = value;
                RaisePropertyChanged(nameof(PartyCandidateList));
            }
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

        private int _provinceID;
        public int ProvinceID
        {
            get => _provinceID;
            set => SetProperty(ref _provinceID, value);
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

        /// <summary>
        /// When ElectoralEventID is present, PartyID and ProvinceID must also be present as ints
        /// for their casts to succeed. When it is absent, the load runs with the values already
        /// held.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {

            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                PartyID = (int)parameters["PartyID"];
                ProvinceID = (int)parameters["ProvinceID"];
                // Uses the same joined form as the national page, e.g. "ABC - Alpha Party".
                PartyAbbr = (string)parameters["PartyAbbr"] + " - " + (string)parameters["PartyName"];
                PartyIconUrl = (string)parameters["PartyIconUrl"];
            }
            OnLoadPartyCandidateList();


        }
        /// <summary>
        /// Replaces PartyCandidateList with an empty collection before fetching. The page therefore
        /// clears at once, and a repeat load does not append to earlier results. A null service
        /// result leaves the list empty.
        /// </summary>
        public async void OnLoadPartyCandidateList()
        {
            IsBusy = true;

            try
            {
                PartyCandidateList = new ObservableCollection<NPEProvincialCandidate>();
                // Arguments are passed in event, province, party order, whereas the national call
                // takes only event and party.
                List<NPEProvincialCandidate> _getProvincialCandidatePartyList = await _nPECandidates.GetNPECandidates_ProvincialAsync(ElectoralEventId, ProvinceID, PartyID);

                if (_getProvincialCandidatePartyList != null)
                {
                    foreach (NPEProvincialCandidate m in _getProvincialCandidatePartyList)
                    {
                        // Adding items one by one to the already bound collection raises a change
                        // notification for each candidate.
                        PartyCandidateList.Add(m);
                    }
                }
                
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> {
                    { "Method", "NPEProvincialPartyCandidateViewModel.OnLoadPartyCandidateList()" },

                });
            }
            finally
            {
                IsBusy = false;
            }

        }


    }
}
