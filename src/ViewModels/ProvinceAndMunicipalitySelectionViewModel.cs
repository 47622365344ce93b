/*
 * Collects a province and municipality choice for a special vote application and forwards it, with
 * the voter details received on arrival, to the home-visit address confirmation page. Construction
 * starts loading the province list for the current event. Choosing a province reloads the
 * municipality list, and choosing a municipality enables Next. Both loads read SelectedEvent.EEID,
 * so the event must be known first. At construction it can come only from the app's stored
 * properties; OnNavigatingTo later replaces it with the event passed in. Next packs all collected
 * state into navigation parameters under fixed keys.
 */
using DalvoVel.Helpers;
using DalvoVel.Models;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.Delimitation;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace DalvoVel.ViewModels
{
    public class ProvinceAndMunicipalitySelectionViewModel : BaseViewModel
    {
        IDelimitation _delimitationApiDataService;
        DelimMunicipality _selectedMunicipality;
        DelimProvince _selectedProvince;
        SpecialVoteApplicationReason _selectedReason;
        /// <summary>
        /// Backing field of MunicipalityList; each province change replaces it with a new
        /// collection rather than clearing it.
        /// </summary>
        public ObservableCollection<DelimMunicipality> _municipalityListResults;
        UpComingSpecialVote _selectedEvent;
        string _voterRollWardDistrict;
        string idNumber;
        public DelegateCommand NextCommand { get; }
        public ObservableCollection<DelimProvince> ProvinceList { get; set; }
        bool _isNextButtonEnabled = false;
        bool _isCapturedOnBehalfOf = false;
        bool _homeVisit = false;
        string _contactNumber = string.Empty;
        string _headingText = string.Empty;
        string _email = string.Empty;

        public ProvinceAndMunicipalitySelectionViewModel(INavigationService navigationService,
            IAnalyticsService analyticsService,
            IDelimitation delimitationApiDataService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: ProvinceAndMunicipalitySelection");
            Title = "Special vote application";

            _delimitationApiDataService = delimitationApiDataService;
            NextCommand = new DelegateCommand(OnOnNextCommandAsync);

            // LoadProvinceList is async void and not awaited, so the constructor returns at its
            // first await. ProvinceList is already assigned by then. Items added later reach the
            // view through the collection's own change events, because the property itself raises
            // no notification.
            LoadProvinceList();
        }

        public DelimMunicipality SelectedMunicipality
        {
            get
            { return _selectedMunicipality; }
            set
            {
                // Any change of value enables Next, even a change to null; no member of this class
                // sets it back to false.
                if (_selectedMunicipality != value)
                {
                    _selectedMunicipality = value;
                    IsNextButtonEnabled = true;
                    RaisePropertyChanged("SelectedMunicipality");
                }
            }
        }

        public DelimProvince SelectedProvince
        {
            get
            { return _selectedProvince; }
            set
            {
                if (_selectedProvince != value)
                {
                    _selectedProvince = value;
                    RaisePropertyChanged("SelectedProvince");

                    // Each new province triggers a fresh municipality load; assigning the same
                    // province again does nothing because of the inequality check.
                    LoadMunicipalityList();
                }
            }
        }

        public SpecialVoteApplicationReason SelectedReason
        {
            get
            { return _selectedReason; }
            set
            {
                // Only stores the reason; unlike the neighbouring setters it raises no change
                // notification.
                if (_selectedReason != value)
                {
                    _selectedReason = value;
                }
            }
        }


        public ObservableCollection<DelimMunicipality> MunicipalityList
        {
            get => _municipalityListResults;
            set
            {
                // Notification is raised on every assignment, so the view rebinds to the new
                // collection even while it is still empty.
                _municipalityListResults = value;
                RaisePropertyChanged("MunicipalityList");
            }
        }

        public UpComingSpecialVote SelectedEvent
        {
            get => _selectedEvent;
            set => SetProperty(ref _selectedEvent, value);
        }

        public bool IsNextButtonEnabled
        {
            get => _isNextButtonEnabled;
            set => SetProperty(ref _isNextButtonEnabled, value);
        }

        public string VoterRollWardDistrict
        {
            get => _voterRollWardDistrict;
            set => SetProperty(ref _voterRollWardDistrict, value);
        }

        public string IDNumber
        {
            get => idNumber;
            set => SetProperty(ref idNumber, value);
        }

        public bool IsCapturedOnBehalfOf
        {
            get => _isCapturedOnBehalfOf;
            set => SetProperty(ref _isCapturedOnBehalfOf, value);
        }

        public bool HomeVisit
        {
            get => _homeVisit;
            set => SetProperty(ref _homeVisit, value);
        }

        public string ContactNumber
        {
            get => _contactNumber;
            set => SetProperty(ref _contactNumber, value);
        }

        public string HeadingText
        {
            get => _headingText;
            set => SetProperty(ref _headingText, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public async void OnOnNextCommandAsync()
        {
            NavigationParameters param = new NavigationParameters();
            // Ward information is sent under the key VoterAddressWardInfo, not under the
            // property's own name, so a receiver reads it by that key.
            param.Add("VoterAddressWardInfo", VoterRollWardDistrict);
            param.Add("VoterIDNumber", IDNumber);
            param.Add("ContactNumber", ContactNumber);
            param.Add("Email", Email);
            param.Add("IsCapturedOnBehalfOf", IsCapturedOnBehalfOf);
            param.Add("SelectedReason", SelectedReason);
            param.Add("HomeVisit", HomeVisit);
            param.Add("SelectedEvent", SelectedEvent);
            param.Add("SelectedProvince", SelectedProvince);
            param.Add("SelectedMunicipality", SelectedMunicipality);

            // Relative navigation, so this page stays on the stack beneath the confirmation page.
            await NavigationService.NavigateAsync("ConfirmHomeVisitAddressPage", param);
        }

        public async void LoadMunicipalityList()
        {
            IsBusy = true;
            try
            {
                // An empty collection replaces the old one first. The previous province's
                // municipalities therefore disappear even when no province is selected or the
                // service call fails.
                MunicipalityList = new ObservableCollection<DelimMunicipality>();

                if (SelectedProvince != null)
                {                                          
                    // Any exception from this call is caught below and logged to analytics,
                    // leaving the list empty; the finally block still clears IsBusy.
                    var municipalities = await _delimitationApiDataService.GetAllMunicipalitiesAsync(SelectedEvent.EEID, SelectedProvince.ProvinceID, 3 );

                    if (municipalities != null)
                    {
                        // Results are added in ascending order of the Municipality text, e.g.
                        // entries B, A, C end up as A, B, C. A null result leaves the list empty.
                        foreach (var m in municipalities.OrderBy(x => x.Municipality))
                        {
                            MunicipalityList.Add(m);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LGECandidatesViewModel.LoadMunicipality()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async void LoadProvinceList()
        {
            IsBusy = true;
            try
            {
                ProvinceList = new ObservableCollection<DelimProvince>();
                // The event is taken from the app's persisted property store when that key exists;
                // otherwise SelectedEvent keeps whatever value it already had.
                if (Application.Current.Properties.ContainsKey("SelectedEvent"))
                {
                    SelectedEvent = Application.Current.Properties["SelectedEvent"] as UpComingSpecialVote;
                }
                var _provinceListResults = await _delimitationApiDataService.GetAllProvincesAsync(SelectedEvent.EEID);

                if (_provinceListResults != null)
                {
                    // Provinces are sorted by name, and the entry whose ProvinceID is 99 is
                    // skipped; every other province is added.
                    foreach (var prov in _provinceListResults.OrderBy(x => x.Province))
                    {
                        if(prov.ProvinceID != 99)
                            ProvinceList.Add(prov);
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LGECandidatesViewModel.OnLoadProvinceListCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            IsBusy = true;
            try
            {
                // State is copied from the parameters only on new or forward navigation, so
                // returning to this page keeps the current selections.
                var mode = parameters.GetNavigationMode();

                if (mode == NavigationMode.New || mode == NavigationMode.Forward)
                {
                    SelectedEvent = parameters["SelectedEvent"] as UpComingSpecialVote;
                    // Null text values become empty strings through the ?. and ?? operators.
                    ContactNumber = parameters["ContactNumber"]?.ToString() ?? "";
                    Email = parameters["Email"]?.ToString() ?? "";
                    IDNumber = parameters["VoterIDNumber"]?.ToString() ?? "";
                    // The as cast yields null if the parameter holds a value of another type.
                    SelectedReason = parameters["SelectedReason"] as SpecialVoteApplicationReason;

                    // Bools travel as objects, so they are round-tripped through text: true
                    // becomes "True", which TryParse reads back as true. A null or unreadable
                    // value leaves the out variable false.
                    bool.TryParse(parameters["IsCapturedOnBehalfOf"]?.ToString(), out bool isCapturedOnBehalfOf);
                    IsCapturedOnBehalfOf = isCapturedOnBehalfOf;

                    bool.TryParse(parameters["HomeVisit"]?.ToString(), out bool homeVisit);
                    HomeVisit = homeVisit;

                    bool.TryParse(parameters["LevelOneAddress"]?.ToString(), out bool levelOneAddress);
                }
            }
            catch (Exception ex)
            {
                AnalyticsService.TrackError(ex, new Dictionary<string, string> { { "Method", "ConfirmHomeVisitAddressPageViewModel.OnNavigatedTo()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
