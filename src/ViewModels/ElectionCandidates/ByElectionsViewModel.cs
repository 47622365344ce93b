/*
 * Drives a chain of pickers for municipal by-election candidates. Electoral events are fetched at
 * construction. Picking an event fetches its by-elections, a by-election fetches provinces, and a
 * province fetches municipalities. A municipality fetches both its PR ballot details and its
 * wards, and a ward fetches its ward ballot. Each selection setter starts the next load as an
 * async void call, so the setter returns before the data arrives, and the list property is
 * replaced once the awaited service call finishes. Shared visibility flags decide which ballot
 * labels and selection levels the view shows, and the three commands pass the chosen IDs to a
 * candidate page through navigation parameters.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using DalvoVel.Services.ElectoralEvents;
using DalvoVel.Services.Delimitation;
using DalvoVel.Services.ElectionCandidates;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;
using DalvoVel.Models;
using System.Linq;
using DalvoVel.Services.AnalyticsService;
using Xamarin.Forms.Internals;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;

namespace DalvoVel.ViewModels.ElectionCandidates
{
    public class ByElectionsViewModel : BaseViewModel
    {
        /// <summary>
        /// Services injected through the constructor; every lookup and ballot query in this class
        /// goes through one of these three.
        /// </summary>
        IElectoralEvent _electoralEventApiDataService;
        IDelimitation _delimitationApiDataService;
        ILGEBallotResultsApiDataService _lGEBallotResultsApiDataService;


        /// <summary>
        /// Backing fields for the bound lists; each load assigns a new collection through the
        /// property, which raises the change notification, instead of clearing the old one in
        /// place.
        /// </summary>
        public ObservableCollection<DelimProvince> _provinceList;
        public ObservableCollection<ElectoralEvent> _electoralEventList;
        public ObservableCollection<ElectoralEvent> _byElectionselectoralEventList;
        /// <summary>
        /// The event chosen from ElectoralEventList; its ID scopes the by-election lookup.
        /// </summary>
        ElectoralEvent _selectedLocalElectoralEventID;
        public ObservableCollection<DelimMunicipality> _municipalityListResults;
        /// <summary>
        /// The chosen by-election; its ID is read by every delimitation and ballot query and by
        /// each navigation command, so those calls dereference it and expect it to be set.
        /// </summary>
        ElectoralEvent _selectedByElectionElectoralEventID;

        private string _displayDistrict;
        private string _displayWard;
        DelimProvince _selectedProvince = null;
        DelimMunicipality _selectedMunicipality = null;
        DelimWard _selectedWard = null;
        /// <summary>
        /// The "Visible" flags control the ballot labels produced by the ballot loads, while the
        /// "Shown" flags control whether the province, municipality and ward levels of selection
        /// appear.
        /// </summary>
        private bool isbvElectionTypeVisible = false;
        private bool _isDistrictVisible = false;
        private bool isWardVisible = false;
        private bool isMunicipalVisible = false;
        private bool isWardShown = false;
        private bool isMunicipalityShown = false;
        private bool isProvinceShown = false;
        public ObservableCollection<LGEVotingBallots> _prBallotListResults;
        string _electionType;

        private string _displayMunicipality;
        bool _isByElectionEventVisible = false;

        public DelegateCommand GetByElectionsDCBallot { get; }
        public DelegateCommand GetByElectionsPartyBallot { get; }
        public DelegateCommand GetByElectionsWardBallot { get; }

        public ObservableCollection<DelimWard> _wardListResults;

        /// <summary>
        /// Stores the services, wires each command to its navigation handler and starts the first
        /// load, which runs in the background: ElectoralEventList starts as an empty collection and
        /// is replaced with sorted results when the service call returns.
        /// </summary>
        public ByElectionsViewModel(INavigationService navigationService, ILGEBallotResultsApiDataService lGEBallotResultsApiDataService, IAnalyticsService analyticsService, IElectoralEvent electoralEventApiDataService, IDelimitation delimitationApiDataService)
       : base(navigationService, analyticsService)
        {
            Title = "Municipal By-Election Candidates";

            _electoralEventApiDataService = electoralEventApiDataService;
            _delimitationApiDataService = delimitationApiDataService;
            _lGEBallotResultsApiDataService = lGEBallotResultsApiDataService;
            GetByElectionsDCBallot = new DelegateCommand(OnGetByElectionsDCBallot);
            GetByElectionsPartyBallot = new DelegateCommand(OnGetByElectionsPartyBallot);
            GetByElectionsWardBallot = new DelegateCommand(OnGetByElectionsWardBallot);
            OnLoadElectoralEventsForLGE();
        }


        public ObservableCollection<DelimProvince> ProvinceList
        {
            get { return _provinceList; }
            set
            {
                _provinceList = value;
                RaisePropertyChanged("ProvinceList");
            }
        }

        public ObservableCollection<ElectoralEvent> ElectoralEventList
        {
            get { return _electoralEventList; }
            set
            {
                _electoralEventList = value;
                RaisePropertyChanged("ElectoralEventList");
            }
        }

        public ObservableCollection<ElectoralEvent> ByElectionselectoralEventList
        {
            get { return _byElectionselectoralEventList; }
            set
            {
                _byElectionselectoralEventList = value;
                RaisePropertyChanged("ByElectionselectoralEventList");
            }
        }

        public ElectoralEvent SelectedLocalElectoralEventID
        {
            get { return _selectedLocalElectoralEventID; }
            set
            {
                // Only a real change triggers a reload, so assigning the same event again does not
                // refetch.
                if (_selectedLocalElectoralEventID != value)
                {
                    _selectedLocalElectoralEventID = value;

                    // Clearing the event hides the province level; the by-election list is still
                    // rebuilt below, and stays empty because the load skips the query when no
                    // event is selected.
                    if (_selectedLocalElectoralEventID == null)
                    {
                        IsProvinceShown = false;

                    }

                    LoadPByElectionsLookUp();
                }
            }
        }

        public ObservableCollection<DelimMunicipality> MunicipalityList
        {
            get { return _municipalityListResults; }
            set
            {
                _municipalityListResults = value;
                RaisePropertyChanged("MunicipalityList");
            }
        }


        public ElectoralEvent SelectedByElectionElectoralEventID
        {
            get { return _selectedByElectionElectoralEventID; }
            set
            {
                // As with the event above, only a real change reloads.
                if (_selectedByElectionElectoralEventID != value)
                {
                    _selectedByElectionElectoralEventID = value;

                    if (_selectedByElectionElectoralEventID == null)
                    {
                        IsProvinceShown = false;
                    }

                    // LoadProvinces sets IsProvinceShown back to true at its start even when the
                    // by-election was just cleared, and in that case leaves ProvinceList empty.
                    LoadProvinces();
                }
            }
        }

        public string DisplayDistrict
        {
            get => _displayDistrict;
            set
            {
                SetProperty(ref _displayDistrict, value);
            }
        }

        public bool IsbvElectionTypeVisible
        {
            get { return isbvElectionTypeVisible; }
            set { SetProperty(ref isbvElectionTypeVisible, value); }
        }

        public bool IsDistrictVisible
        {
            get { return _isDistrictVisible; }
            set { SetProperty(ref _isDistrictVisible, value); }
        }

        public bool IsWardVisible
        {
            get { return isWardVisible; }
            set { SetProperty(ref isWardVisible, value); }
        }

        public bool IsMunicipalVisible
        {
            get { return isMunicipalVisible; }
            set { SetProperty(ref isMunicipalVisible, value); }
        }

        public string DisplayWard
        {
            get => _displayWard;
            set
            {
                SetProperty(ref _displayWard, value);
            }
        }

        public bool IsWardShown
        {
            get { return isWardShown; }
            set { SetProperty(ref isWardShown, value); }
        }

        public bool IsMunicipalityShown
        {
            get { return isMunicipalityShown; }
            set { SetProperty(ref isMunicipalityShown, value); }
        }

        public bool IsProvinceShown
        {
            get { return isProvinceShown; }
            set { SetProperty(ref isProvinceShown, value); }
        }


        public DelimProvince SelectedProvince
        {
            get
            {
                return _selectedProvince;
            }
            set
            {
                if (_selectedProvince != value)
                {
                    _selectedProvince = value;
                    // On null, the municipality and ward levels are hidden before the reload.
                    if (_selectedProvince == null)
                    {
                        IsMunicipalityShown = false;
                        IsWardShown = false;
                    }
                    RaisePropertyChanged("SelectedProvince");
                    // LoadMunicipality returns at its first await, so the flag on the next line is
                    // set before the municipalities arrive; by then MunicipalityList has already
                    // been replaced with an empty collection.
                    LoadMunicipality();
                    IsMunicipalityShown = _selectedProvince != null;
                }
            }
        }

        public DelimMunicipality SelectedMunicipality
        {
            get
            {
                return _selectedMunicipality;
            }
            set
            {
                if (_selectedMunicipality != value)
                {
                    _selectedMunicipality = value;

                    // Clear every ballot label before the new municipality's ballot is loaded, so
                    // labels from the previous municipality do not stay visible; the PR load below
                    // turns the matching ones back on.
                    IsWardVisible = false;
                    IsMunicipalVisible = false;
                    IsDistrictVisible = false;
                    IsbvElectionTypeVisible = false;

                    // With no municipality the ward level is hidden as well; the other four
                    // assignments repeat the reset just above.
                    if (_selectedMunicipality == null)
                    {
                        IsWardShown = false;
                        IsMunicipalVisible = false;
                        IsWardVisible = false;
                        IsDistrictVisible = false;
                        IsbvElectionTypeVisible = false;
                    }
                    RaisePropertyChanged("SelectedMunicipality");
                    // Both loads start here and run at the same time; each sets IsBusy true on
                    // entry and false when it ends.
                    LoadPRBallotAsync();
                    LoadMWard();
                    IsWardShown = _selectedMunicipality != null;
                }
            }
        }

        public DelimWard SelectedWard
        {
            get
            {
                return _selectedWard;
            }
            set
            {
                if (_selectedWard != value)
                {
                    _selectedWard = value;
                    // The election-type label is shown as soon as a ward is picked;
                    // LoadWardBallotAsync turns it off again if either ward query returns null.
                    IsbvElectionTypeVisible = _selectedWard != null;

                    if (_selectedWard == null)
                    {
                        IsWardVisible = false;
                    }
                    // With a null ward the load does nothing, leaving the flags as set just above.
                    LoadWardBallotAsync();

                    RaisePropertyChanged("SelectedWard");
                }
            }
        }

        public ObservableCollection<LGEVotingBallots> PRBallotListResults
        {
            get { return _prBallotListResults; }
            set
            {
                _prBallotListResults = value;
                RaisePropertyChanged("PRBallotListResults");
            }
        }

        public string ElectionType
        {
            get => _electionType;
            set
            {
                SetProperty(ref _electionType, value);
            }
        }

        public string DisplayMunicipality
        {
            get => _displayMunicipality;
            set
            {
                SetProperty(ref _displayMunicipality, value);
            }
        }

        public bool IsByElectionEventVisible
        {
            get => _isByElectionEventVisible;
            set
            {
                SetProperty(ref _isByElectionEventVisible, value);
            }
        }

        /// <summary>
        /// Checks only the by-election type of the municipality's first ballot entry. Type id 3
        /// fills and shows the DC label, and any other type leaves the flags untouched. With no
        /// municipality selected it hides the DC label, the event label and the election-type label
        /// instead. SelectedByElectionElectoralEventID is dereferenced whenever a municipality is
        /// set.
        /// </summary>
        public async void LoadDCBallotAsync()
        {


            IsBusy = true;

            try
            {

                if (SelectedMunicipality != null)
                {

                    List<ByElectionPRContestants> _getByElectionsBallotPartyList = await _lGEBallotResultsApiDataService.GetByElectionMunicWard(
                    SelectedByElectionElectoralEventID.ID,
                    SelectedMunicipality.MunicipalityID);

                    // For example, a first entry with ByElectionTypeId 3 for a municipality named
                    // X gives DisplayDistrict "DC PR Ballot: X".
                    if (_getByElectionsBallotPartyList != null && _getByElectionsBallotPartyList[0].ByElectionTypeId == 3)
                    {
                        ElectionType = SelectedByElectionElectoralEventID.Description;
                        DisplayDistrict = "DC PR Ballot: " + SelectedMunicipality.Municipality.ToString();
                        IsDistrictVisible = true;
                        IsByElectionEventVisible = true;
                        IsbvElectionTypeVisible = true;
                    }
                }
                else
                {
                    IsDistrictVisible = false;
                    IsByElectionEventVisible = false;
                    IsbvElectionTypeVisible = false;
                }

            }
            catch (Exception e)
            {
                // Failures are reported to analytics and swallowed here; an exception escaping an
                // async void method would not reach any caller.
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                {
                    { "Method", "LGECandidatesViewModel.LoadDCBallot()"},
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Makes two calls per municipality: the first returns the by-election's ballot entries and
        /// supplies the type id from its first entry, and the second fetches the PR contestants.
        /// Type id 3 fills the DC label and 2 fills the MC label. Any other value changes nothing,
        /// leaving the flags as SelectedMunicipality cleared them. A null contestant list hides all
        /// four ballot flags, and a null or empty first result changes nothing.
        /// </summary>
        public async void LoadPRBallotAsync()
        {
            IsBusy = true;

            try
            {
                if (SelectedMunicipality != null)
                {
                    List<ByElectionPRContestants> _getByElectionsBallotAvailable = await _lGEBallotResultsApiDataService.GetByElectionMunicWard(
                    SelectedByElectionElectoralEventID.ID,
                    SelectedMunicipality.MunicipalityID);

                    // The Count check makes the [0] index below refer to an existing entry.
                    if (_getByElectionsBallotAvailable != null && _getByElectionsBallotAvailable.Count > 0)
                    {
                        List<ByElectionPRContestants> _getByElectionsBallotPartyCandidates = await _lGEBallotResultsApiDataService.GetByElectionPRContestants(
                        SelectedByElectionElectoralEventID.ID,
                        SelectedMunicipality.MunicipalityID);

                        if (_getByElectionsBallotPartyCandidates != null)
                        {
                            // The type id comes from the first call's result, not from the
                            // contestant list.
                            if (_getByElectionsBallotAvailable[0].ByElectionTypeId == 3)
                            {
                                ElectionType = SelectedByElectionElectoralEventID.Description;
                                DisplayDistrict = "DC PR Ballot: " + SelectedMunicipality.Municipality.ToString();
                                IsDistrictVisible = true;
                                IsByElectionEventVisible = true;
                                IsbvElectionTypeVisible = true;
                            }
                            else if (_getByElectionsBallotAvailable[0].ByElectionTypeId == 2)
                            {
                                // For example, a municipality named X with type id 2 gives
                                // DisplayMunicipality "MC PR Ballot: X" and shows the municipal
                                // label.
                                ElectionType = SelectedByElectionElectoralEventID.Description;
                                DisplayMunicipality = "MC PR Ballot: " + SelectedMunicipality.Municipality.ToString();
                                IsMunicipalVisible = true;
                                IsByElectionEventVisible = true;
                                IsbvElectionTypeVisible = true;

                            }
                        }
                        else
                        {
                            // Reached only when the availability list is non-empty but the
                            // contestant query returned null.
                            IsMunicipalVisible = false;
                            IsByElectionEventVisible = false;
                            IsbvElectionTypeVisible = false;
                            IsDistrictVisible = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                {
                    { "Method", "ByElectionsViewModel.LoadPRBallot()"},
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Shows the province level and replaces ProvinceList with an empty collection before
        /// querying, so the previous by-election's provinces are dropped at once; with no
        /// by-election selected it stops there.
        /// </summary>
        public async void LoadProvinces()
        {
            IsBusy = true;

            try
            {
                IsProvinceShown = true;
                ProvinceList = new ObservableCollection<DelimProvince>();

                if (SelectedByElectionElectoralEventID != null)
                {
                    List<DelimProvince> _provinceListResults = await _delimitationApiDataService.GetAllProvincesAsync(
                        SelectedByElectionElectoralEventID.ID);

                    if (_provinceListResults != null)
                    {
                        foreach (DelimProvince prov in _provinceListResults)
                        {
                            ProvinceList.Add(prov);
                        }

                        // Items are added to the current collection and then swapped for a new one
                        // sorted by Province, so the bound view gets the ordered list through one
                        // property change. A null result leaves the empty collection in place.
                        ProvinceList = new ObservableCollection<DelimProvince>(ProvinceList.OrderBy(x => x.Province).ToList());
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                {
                    { "Method", "ByElectionsViewModel.LoadProvinces()"},
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reads SelectedByElectionElectoralEventID as well as SelectedProvince; if the event is
        /// null while a province is set, the dereference throws inside the try and is only tracked.
        /// The fixed third argument 4 is passed to the service as it stands.
        /// </summary>
        public async void LoadMunicipality()
        {
            IsBusy = true;

            try
            {
                MunicipalityList = new ObservableCollection<DelimMunicipality>();

                if (SelectedProvince != null)
                {
                    List<DelimMunicipality> _municipalityListResults = await _delimitationApiDataService.GetAllMunicipalitiesAsync(
                        SelectedByElectionElectoralEventID.ID,
                        SelectedProvince.ProvinceID,
                        4);

                    if (_municipalityListResults != null)
                    {
                        foreach (DelimMunicipality m in _municipalityListResults)
                        {
                            MunicipalityList.Add(m);
                        }

                        // Sorted by municipality name, in the same add-then-replace way as the
                        // provinces.
                        MunicipalityList = new ObservableCollection<DelimMunicipality>(MunicipalityList.OrderBy(x => x.Municipality).ToList());
                    }
                }

            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                {
                    { "Method", "ByElectionsViewModel.LoadMunicipality()"},
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ObservableCollection<DelimWard> WardList
        {
            get { return _wardListResults; }
            set
            {
                _wardListResults = value;
                RaisePropertyChanged("WardList");
            }
        }

        /// <summary>
        /// Needs both a municipality and a province, because the ward query takes both IDs along
        /// with the by-election ID; otherwise WardList is left empty.
        /// </summary>
        public async void LoadMWard()
        {
            IsBusy = true;

            WardList = new ObservableCollection<DelimWard>();

            if (SelectedMunicipality != null && SelectedProvince != null)
            {
                List<DelimWard> _wardListResults = await _delimitationApiDataService.GetAllWardsAsync(
                        SelectedByElectionElectoralEventID.ID,
                        SelectedProvince.ProvinceID,
                        SelectedMunicipality.MunicipalityID);

                if (_wardListResults != null)
                {
                    foreach (DelimWard ward in _wardListResults)
                    {
                        WardList.Add(ward);
                    }

                    // Wards are ordered by WardID, not by a name.
                    WardList = new ObservableCollection<DelimWard>(WardList.OrderBy(x => x.WardID).ToList());
                }

                else
                {
                    // A null result hides the ward ballot label and leaves WardList empty.
                    IsWardVisible = false;
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// Called once from the constructor to fill the first level of selection; the fixed
        /// argument 3 is passed to the service as it stands, and the results are sorted by
        /// Description.
        /// </summary>
        public async void OnLoadElectoralEventsForLGE()
        {
            IsBusy = true;

            try
            {
                ElectoralEventList = new ObservableCollection<ElectoralEvent>();

                List<ElectoralEvent> _electoralEventListResults = await _electoralEventApiDataService.GetAllElectoralEventsAsync(3);

                if (_electoralEventListResults != null)
                {
                    foreach (ElectoralEvent elecEvent in _electoralEventListResults)
                    {
                        ElectoralEventList.Add(elecEvent);
                    }

                    ElectoralEventList = new ObservableCollection<ElectoralEvent>(ElectoralEventList.OrderBy(x => x.Description).ToList());
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                {
                    { "Method", "ByElectionsViewModel.OnLoadElectoralEventsForLGE()"},
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Rebuilds the by-election list for the chosen event by passing a fixed 4 and that event's
        /// ID to the service, then sorts by Description; with no event chosen the list is left
        /// empty.
        /// </summary>
        public async void LoadPByElectionsLookUp()
        {
            IsBusy = true;

            try
            {
                ByElectionselectoralEventList = new ObservableCollection<ElectoralEvent>();

                if (SelectedLocalElectoralEventID != null)
                {
                    List<ElectoralEvent> _byElectionsElectoralEventListResults = await _electoralEventApiDataService.GetAllByElectionsElectoralEventsAsync(4, SelectedLocalElectoralEventID.ID);

                    if (_byElectionsElectoralEventListResults != null)
                    {
                        foreach (ElectoralEvent elecEvent in _byElectionsElectoralEventListResults)
                        {
                            ByElectionselectoralEventList.Add(elecEvent);
                        }

                        ByElectionselectoralEventList = new ObservableCollection<ElectoralEvent>(ByElectionselectoralEventList.OrderBy(x => x.Description).ToList());
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                    {
                        { "Method", "ByElectionsViewModel.LoadPByElectionsLookUp()"},
                     });
            }

            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Works like the PR load: it first fetches the ballot entries for the ward, then the ward
        /// contestants. Only when both results are non-null does it fill and show the ward label.
        /// Either null result hides the ward label and the election-type label, and nothing happens
        /// unless both a municipality and a ward are selected.
        /// </summary>
        public async void LoadWardBallotAsync()
        {
            IsBusy = true;
            try
            {
                if (SelectedMunicipality != null && SelectedWard != null)
                {
                    List<ByElectionWardContestants> _loadByElectionWardBallot = await _lGEBallotResultsApiDataService.GetByElectionMunicWard(
                    SelectedByElectionElectoralEventID.ID,
                    SelectedMunicipality.MunicipalityID,
                    SelectedWard.WardID);

                    if (_loadByElectionWardBallot != null)
                    {
                        List<ByElectionWardContestants> _getWardBallotPartyList = await _lGEBallotResultsApiDataService.GetByElectionWardContestants(
                        SelectedByElectionElectoralEventID.ID,
                        SelectedMunicipality.MunicipalityID,
                        SelectedWard.WardID);

                        if (_getWardBallotPartyList != null)
                        {
                            // For a ward whose WardID is 7, DisplayWard becomes "LC Ward Ballot:
                            // Ward 7".
                            DisplayWard = "LC Ward Ballot: Ward " + SelectedWard.WardID.ToString();
                            IsWardVisible = true;
                            IsbvElectionTypeVisible = true;
                        }
                        else
                        {
                            IsWardVisible = false;
                            IsbvElectionTypeVisible = false;
                        }
                    }
                    else
                    {
                        IsWardVisible = false;
                        IsbvElectionTypeVisible = false;
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>
                    {
                        { "Method", "ByElectionsViewModel.LoadWardBallot()"},
                     });
            }

            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Passes the by-election, province and municipality IDs to the DC candidate page. Every
        /// one of these selections must be set: a null one throws when its ID is read, the error is
        /// tracked, and no navigation happens.
        /// </summary>
        async void OnGetByElectionsDCBallot()
        {
            IsBusy = true;
            try
            {
                var param = new NavigationParameters();
                param.Add("ElectoralEventID", SelectedByElectionElectoralEventID.ID);
                param.Add("ProvinceID", SelectedProvince.ProvinceID);
                param.Add("MunicipalityID", SelectedMunicipality.MunicipalityID);


                await NavigationService.NavigateAsync("ByElectionsDCPartyPage", param);
            }

            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>
            {
                { "Method", "ByElectionsViewModel.OnGetByElectionsDCBallot()"},
            });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends the same three IDs as the DC command to the PR party page, with the same
        /// requirement that all three selections are set.
        /// </summary>
        async void OnGetByElectionsPartyBallot()
        {
            IsBusy = true;
            try
            {
                var param = new NavigationParameters();
                param.Add("ElectoralEventID", SelectedByElectionElectoralEventID.ID);
                param.Add("ProvinceID", SelectedProvince.ProvinceID);
                param.Add("MunicipalityID", SelectedMunicipality.MunicipalityID);


                await NavigationService.NavigateAsync("ByElectionsPRPartyPage", param);
            }

            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>
            {
                { "Method", "ByElectionsViewModel.OnGetByElectionsPartyBallot()"},
            });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Adds the ward ID to the same three parameters, so a ward must be selected too before
        /// this command can navigate.
        /// </summary>
        async void OnGetByElectionsWardBallot()
        {
            IsBusy = true;
            try
            {
                var param = new NavigationParameters();
                param.Add("ElectoralEventID", SelectedByElectionElectoralEventID.ID);
                param.Add("ProvinceID", SelectedProvince.ProvinceID);
                param.Add("MunicipalityID", SelectedMunicipality.MunicipalityID);
                param.Add("WardID", SelectedWard.WardID);


                await NavigationService.NavigateAsync("ByElectionsLCWardPartyPage", param);
            }

            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string>
            {
                { "Method", "ByElectionsViewModel.OnGetLGEBallotWard()"},
            });
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
