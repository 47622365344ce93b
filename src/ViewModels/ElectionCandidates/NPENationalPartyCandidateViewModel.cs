/*
 * Shows one party's candidates for a national election as grouped lists. OnNavigatingTo copies the
 * event, party and display values out of the navigation parameters and then starts
 * OnLoadPartyCandidateList. That method fetches the party's national candidates from the
 * INPECandidates service and splits them by ProvinceID into one NPENationalCandidateGroup per
 * non-empty list, appending the groups to NPENationalCandidateList for the page to bind to. Load
 * failures are reported through the analytics service and are not shown to the user.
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
using System.Linq;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class NPENationalPartyCandidateViewModel : BaseViewModel
    {

        private INPECandidates _nPECandidates;
        /// <summary>
        /// The page binds to this collection. OnLoadPartyCandidateList appends groups to it and
        /// this class never reassigns it, so the bound view sees each Add as it happens.
        /// </summary>
        public ObservableCollection<NPENationalCandidateGroup> NPENationalCandidateList { get; set; }  = new ObservableCollection<NPENationalCandidateGroup>();

        public ObservableCollection<NPENationalCandidate> _partyCandidateList;


        public NPENationalPartyCandidateViewModel(INPECandidates nPECandidates, INavigationService navigationService, IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            Title = "National candidates";
            _nPECandidates = nPECandidates;
        }

        public ObservableCollection<NPENationalCandidate> PartyCandidateList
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
        /// When ElectoralEventID is present, PartyID must also be present as an int for its cast to
        /// succeed. When ElectoralEventID is absent, the load still runs with the values already
        /// held, which are 0 on a fresh instance.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {

            if (parameters.ContainsKey("ElectoralEventID"))
            {
                ElectoralEventId = (int)parameters["ElectoralEventID"];
                PartyID = (int)parameters["PartyID"];
                // Abbreviation and name are joined into PartyAbbr, e.g. "ABC" and "Alpha Party"
                // give "ABC - Alpha Party".
                PartyAbbr = (string)parameters["PartyAbbr"] + " - " + (string)parameters["PartyName"];
                PartyIconUrl = (string)parameters["PartyIconUrl"];
            }
            // OnLoadPartyCandidateList is async void, so this returns once the service call starts
            // awaiting. IsBusy marks the load as still running.
            OnLoadPartyCandidateList();


        }
        public async void OnLoadPartyCandidateList()
        {
            IsBusy = true;

            try
            {
                // A null result makes the first Where throw ArgumentNullException, which the catch
                // reports, and no groups are added.
                List<NPENationalCandidate> _getNationalCandidatePartyList = await _nPECandidates.GetNPECandidates_NationalAsync(ElectoralEventId, PartyID);

                // ProvinceID 0 is the national list and 1 to 9 are the regions labelled below, so
                // a candidate with any other ProvinceID falls into no group. Each query is lazy
                // and scans the full list again whenever Count() or a group constructor enumerates
                // it.
                var nationalList = _getNationalCandidatePartyList.Where(candidate => candidate.ProvinceID == 0);
                var ecList= _getNationalCandidatePartyList.Where(candidate => candidate.ProvinceID == 1);
                var fsList = _getNationalCandidatePartyList.Where(candidate => candidate.ProvinceID == 2);
                var gpList = _getNationalCandidatePartyList.Where(candidate => candidate.ProvinceID == 3);
                var kznList = _getNationalCandidatePartyList.Where(candidate => candidate.ProvinceID == 4);
                var mpList = _getNationalCandidatePartyList.Where(candidate => candidate.ProvinceID == 5);
                var ncList = _getNationalCandidatePartyList.Where(candidate => candidate.ProvinceID == 6);
                var limList = _getNationalCandidatePartyList.Where(candidate => candidate.ProvinceID == 7);
                var nwList = _getNationalCandidatePartyList.Where(candidate => candidate.ProvinceID == 8);
                var wcList = _getNationalCandidatePartyList.Where(candidate => candidate.ProvinceID == 9);

                // Groups go in national first, then the regions in ProvinceID order, and empty
                // ones are skipped. A party with only national and Gauteng candidates gets
                // "National List" followed by "Regional List - Gauteng".
                if (nationalList.Count() > 0)
                    NPENationalCandidateList.Add(new NPENationalCandidateGroup("National List", nationalList));
                if (ecList.Count() > 0)
                    NPENationalCandidateList.Add(new NPENationalCandidateGroup("Regional List - Eastern Cape", ecList));
                if (fsList.Count() > 0)
                    NPENationalCandidateList.Add(new NPENationalCandidateGroup("Regional List - Free State", fsList));
                if (gpList.Count() > 0)
                    NPENationalCandidateList.Add(new NPENationalCandidateGroup("Regional List - Gauteng", gpList));
                if (kznList.Count() > 0)
                    NPENationalCandidateList.Add(new NPENationalCandidateGroup("Regional List - KwaZulu-Natal", kznList));
                if (mpList.Count() > 0)
                    NPENationalCandidateList.Add(new NPENationalCandidateGroup("Regional List - Mpumalanga", mpList));
                if (ncList.Count() > 0)
                    NPENationalCandidateList.Add(new NPENationalCandidateGroup("Regional List - Northern Cape", ncList));
                if (limList.Count() > 0)
                    NPENationalCandidateList.Add(new NPENationalCandidateGroup("Regional List - Limpopo", limList));
                if (nwList.Count() > 0)
                    NPENationalCandidateList.Add(new NPENationalCandidateGroup("Regional List - North West", nwList));
                if (wcList.Count() > 0)
                    NPENationalCandidateList.Add(new NPENationalCandidateGroup("Regional List - Western Cape", wcList));
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> {
                    { "Method","NPENationalPartyCandidateViewModel.OnLoadPartyCandidateList()" },

                });
            }
            finally
            {
                // Runs on success, failure and empty results alike, so the busy indicator is
                // cleared in every case.
                IsBusy = false;
            }

        }
    }

    /// <summary>
    /// One titled section of the grouped list. Province holds the header, which
    /// OnLoadPartyCandidateList sets to "National List" or a regional label. The items are copied
    /// from the source when the group is constructed, so later changes to the source query are not
    /// reflected.
    /// </summary>
    public class NPENationalCandidateGroup : ObservableCollection<NPENationalCandidate>
    {
        /// <date>17 August 2020</date>
        /// <summary>
        /// Build a collection for the province
        /// </summary>
        public string Province { get; private set; }


        /// <date>17 August 2020</date>
        /// <param name="province">The province name</param>
        public NPENationalCandidateGroup(string province)
        {
            Province = province;
        }

        /// <date>17 August 2020</date>
        /// <param name="province">The province name</param>
        public NPENationalCandidateGroup(string province, IEnumerable<NPENationalCandidate> source)
            : base(source)
        {
            Province = province;
        }
    }
}
