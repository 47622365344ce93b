/*
 * Lets the user pick a province and then a local office within it. The constructor starts loading
 * provinces. Setting SelectedProvince loads that province's offices into MEofficeList, keeps a
 * copy in _loadedMEoffices and shows the search bar. TextChanged filters that copy, first by
 * office name and then by street, and OnItemSelected sends the chosen office's details to the
 * office info page, whose view model reads the same parameter keys.
 */
using DalvoVel.Models;
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using DalvoVel.Services.Delimitation;
using DalvoVel.Services.MEoffices;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalvoVel.ViewModels.FindUsViewModel
{
    public class LocalIECofficeVIewModel : BaseViewModel
    {
        private readonly IMEofficeApiDataService _meofficeApiDataService;
        private readonly IDelimitation _delimitationApiDataService;

        bool _isSearchBarVisisble = false;
        string _searchKeyword;

        public ObservableCollection<DelimProvince> _provinceListResults;
        public ObservableCollection<MEoffice> _meofficeListResults;
        // the offices of the province as loaded, that each search filters
        List<MEoffice> _loadedMEoffices = new List<MEoffice>();
        private DelimProvince _selectedProvince;
        private string _localOfficeProvince;

        public DelegateCommand BackCommand { get; }
        public DelegateCommand<MEoffice> ItemSelectedCommand { get; }
        public DelegateCommand TextChangedCommand { get; }

        public LocalIECofficeVIewModel(INavigationService navigationservice, IAnalyticsService analyticsService, IMEofficeApiDataService meofficeApiDataService, IDelimitation delimitationApiDataService) : base(navigationservice, analyticsService)
        {
            Title = "Find local SYTERIA office";
            _meofficeApiDataService = meofficeApiDataService;
            _delimitationApiDataService = delimitationApiDataService;
            // Started from the constructor without awaiting: it runs up to its first await, the
            // constructor then continues, and the provinces arrive later.
            OnLoadProvinceListCommandExecuted();

            BackCommand = new DelegateCommand(OnBackCommandExecutedAsync);
            ItemSelectedCommand = new DelegateCommand<MEoffice>(OnItemSelected);
            TextChangedCommand = new DelegateCommand(TextChanged);
        }

        public bool IsSearchBarVisisble
        {
            get { return this._isSearchBarVisisble; }
            set { SetProperty(ref this._isSearchBarVisisble, value); }
        }

        public string SearchKeyword
        {
            get { return this._searchKeyword; }
            set { SetProperty(ref this._searchKeyword, value); }
        }

        /// <summary>
        /// The setter replaces the whole collection and raises the change itself, so a bound list
        /// rebinds whenever a new collection is assigned.
        /// </summary>
        public ObservableCollection<DelimProvince> ProvinceList
        {
            get => this._provinceListResults;
            set
            {
                this._provinceListResults = value;
                RaisePropertyChanged(nameof(ProvinceList));
            }
        }

        /// <summary>
        /// TextChanged and OnLoadMEoffice assign new collections rather than editing this one, so
        /// the raised change is what makes the bound list show them.
        /// </summary>
        public ObservableCollection<MEoffice> MEofficeList
        {
            get => this._meofficeListResults;
            set
            {
                this._meofficeListResults = value;
                RaisePropertyChanged(nameof(MEofficeList));
            }
        }

        public DelimProvince SelectedProvince
        {
            get => this._selectedProvince;
            set
            {
                // Runs only when the province actually changes, so choosing the same one again
                // does not reload its offices.
                if (this._selectedProvince != value)
                {
                    this.IsMEoffice = false;
                    this._selectedProvince = value;
                    RaisePropertyChanged(nameof(SelectedProvince));
                    // The load is not awaited, so the search bar appears straight away while
                    // offices are still loading.
                    OnLoadMEoffice();
                    IsSearchBarVisisble = true;
                }
            }
        }

        public string LocalOfficeProvince
        {
            get => this._localOfficeProvince;
            set => SetProperty(ref this._localOfficeProvince, value);
        }

        public bool IsMEoffice { get; private set; }

        /// <summary>
        /// Every office field is passed under the keys MEofficeInfoIdViewModel reads, and the
        /// ContactSiteID key is what makes that page fill itself. SelectedProvince must be set, or
        /// the province entry throws and the catch logs it without navigating.
        /// </summary>
        public async void OnItemSelected(MEoffice SelectedItem)
        {
            IsBusy = true;
            try
            {
                var param = new NavigationParameters
                    {
                        { "ContactSiteID", SelectedItem.ContactSiteID },
                        { "ContactSiteName", SelectedItem.ContactSiteName},
                        { "Email", SelectedItem.Email },
                        { "WorkPhysStreet", SelectedItem.WorkPhysStreet },
                        { "WorkPhysSuburb", SelectedItem.WorkPhysSuburb },
                        { "TelWork", SelectedItem.TelWork },
                        { "FaxNumber", SelectedItem.FaxNumber },
                        { "Longitude", SelectedItem.Longitude},
                        { "Latitude", SelectedItem.Latitude },
                        { "Province", SelectedProvince.Province + " - local SYTERIA office" }
                    };
                await NavigationService.NavigateAsync("MEofficeInfoIdPage", param);
            }
            catch (System.Exception e)
            {
                AnalyticsService.TrackError(e, new System.Collections.Generic.Dictionary<string, string> { { "Method", "LocalIECofficeVIewModel.OnItemSelected()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async void OnBackCommandExecutedAsync()
        {
            IsBusy = true;
            try
            {
                await NavigationService.NavigateAsync("FindUsInfoPage");
            }
            catch (System.Exception e)
            {
                AnalyticsService.TrackError(e, new System.Collections.Generic.Dictionary<string, string> { { "Method", "LocalIECofficeVIewModel.OnBackCommandExecutedAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async void OnLoadProvinceListCommandExecuted()
        {
            try
            {
                IsBusy = true;

                // A fresh, empty collection is assigned first, so the list is empty while loading
                // and stays empty if the service returns null.
                ProvinceList = new ObservableCollection<DelimProvince>();

                var provinces = await _delimitationApiDataService.GetProvincesAsync();

                if (provinces != null)
                {
                    foreach (var prov in provinces)
                    {
                        ProvinceList.Add(prov);
                    }
                }
            }
            catch (System.Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocalIECofficeVIewModel.OnLoadProvinceListCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async void OnLoadMEoffice()
        {
            IsBusy = true;
            try
            {
                // The new collection is both assigned to MEofficeList and kept in a local, so
                // offices added below appear in the bound list as they are added.
                var meofficeList = MEofficeList = new ObservableCollection<Models.MEoffice>();

                if (SelectedProvince != null)
                {
                    var offices = await _meofficeApiDataService.GetMEOfficesAsync(0, 0, SelectedProvince.ProvinceID);

                    if (offices != null)
                    {
                        foreach (var m in offices)
                        {
                            meofficeList.Add(m);
                        }
                        // The search cache is replaced only when offices came back; a null result
                        // leaves _loadedMEoffices as it was.
                        _loadedMEoffices = meofficeList.ToList();
                    }
                    // The page title becomes the province name once the request returns without an
                    // exception, whether or not any offices were found.
                    Title = SelectedProvince.Province;
                }
            }
            catch (System.Exception e)
            {
                AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "LocalIECofficeVIewModel.OnLoadMEoffice()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Matching ignores case and looks for the keyword anywhere: "park" finds "Parkview" by
        /// name, and only when no name matches are street addresses tried, sorted by street.
        /// Emptied text starts an unawaited reload, and the filter with "" first lists every cached
        /// office by name until the reload replaces the list. A null keyword, name or street
        /// throws, and the catch logs it.
        /// </summary>
        public void TextChanged()
        {
            try
            {
                if (SearchKeyword?.Length == 0)
                {
                    OnLoadMEoffice();
                }

                MEofficeList = new ObservableCollection<MEoffice>(_loadedMEoffices.Where(w => w.ContactSiteName.ToLower().Contains(SearchKeyword.ToLower())).OrderBy(o => o.ContactSiteName));

                if (MEofficeList.Count == 0)
                    MEofficeList = new ObservableCollection<MEoffice>(_loadedMEoffices.Where(w => w.WorkPhysStreet.ToLower().Contains(SearchKeyword.ToLower())).OrderBy(o => o.WorkPhysStreet));
            }
            catch (System.Exception e)
            {
                AnalyticsService.TrackError(e, new System.Collections.Generic.Dictionary<string, string> { { "Method", "LocalIECofficeVIewModel.TextChanged()" } });
            }
        }
    }
}
