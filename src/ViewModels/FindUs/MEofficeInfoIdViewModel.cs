/*
 * Shows one local office's details, passed in as navigation parameters, and lets the user dial its
 * work number or open the maps app with driving directions to it. OnNavigatingTo fills every
 * property, including the parsed coordinates, but only when a ContactSiteID key is present.
 * OnLocationCommand and OnTelWorkCommand then act on those values.
 */
using DalvoVel.Services;
using DalvoVel.Services.AnalyticsService;
using Prism.Commands;
using Prism.Navigation;
using System.Globalization;
using Xamarin.Essentials;

namespace DalvoVel.ViewModels.FindUs
{
    public class MEofficeInfoIdViewModel : BaseViewModel
    {
        public DelegateCommand TelWorkCommand { get; }
        public DelegateCommand LocationCommand { get; }

        string _contactsitename;
        string _email;
        string _workphysstreet;
        string _workphyssuburb;
        string _telwork;
        string _faxnumber;
        string _locationlatlong;
        double _long;
        double _lat;
        string _localOfficeProvince;

        public MEofficeInfoIdViewModel(INavigationService navigationservice, IAnalyticsService analyticsService) : base(navigationservice, analyticsService)
        {
            Title = "Local SYTERIA office";
            TelWorkCommand = new DelegateCommand(OnTelWorkCommand);
            LocationCommand = new DelegateCommand(OnLocationCommand);
        }

        /// <summary>
        /// Uses Lat and Long as parsed on arrival; a coordinate that failed to parse is 0, and the
        /// map opens at that value.
        /// </summary>
        private async void OnLocationCommand()
        {
            await Map.OpenAsync(Lat, Long, new MapLaunchOptions { NavigationMode = Xamarin.Essentials.NavigationMode.Driving });
        }

        /// <summary>
        /// Passes TelWork unchanged to the dialer; no formatting or check happens here.
        /// </summary>
        public void OnTelWorkCommand()
        {
            PhoneDialer.Open(TelWork);
        }

        public string ContactSiteName
        {
            get { return this._contactsitename; }
            set { SetProperty(ref this._contactsitename, value); }
        }

        public string Email
        {
            get { return this._email; }
            set { SetProperty(ref this._email, value); }
        }

        public string WorkPhysStreet
        {
            get { return this._workphysstreet; }
            set { SetProperty(ref this._workphysstreet, value); }
        }

        public string WorkPhysSuburb
        {
            get { return this._workphyssuburb; }
            set { SetProperty(ref this._workphyssuburb, value); }
        }

        public string TelWork
        {
            get { return this._telwork; }
            set { SetProperty(ref this._telwork, value); }
        }

        public string FaxNumber
        {
            get { return this._faxnumber; }
            set { SetProperty(ref this._faxnumber, value); }
        }

        public string LocationLatLong
        {
            get { return this._locationlatlong; }
            set { SetProperty(ref this._locationlatlong, value); }
        }

        public double Long
        {
            get { return this._long; }
            set { SetProperty(ref this._long, value); }
        }

        public double Lat
        {
            get { return this._lat; }
            set { SetProperty(ref this._lat, value); }
        }
        public string LocalOfficeProvince
        {
            get => this._localOfficeProvince;
            set => SetProperty(ref this._localOfficeProvince, value);
        }  

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            // The ContactSiteID key signals that office data was sent, but its value is not read;
            // without it nothing is set and the page keeps its defaults.
            if (parameters.ContainsKey("ContactSiteID"))
            {
                ContactSiteName = parameters["ContactSiteName"].ToString();
                Email = parameters["Email"]?.ToString();
                WorkPhysStreet = parameters["WorkPhysStreet"]?.ToString();
                WorkPhysSuburb = parameters["WorkPhysSuburb"]?.ToString();
                TelWork = parameters["TelWork"]?.ToString();
                FaxNumber = parameters["FaxNumber"]?.ToString();
                LocalOfficeProvince = parameters["Province"]?.ToString();
                // Parsed with the invariant culture, so a dot is the decimal separator: "-25.7461"
                // gives -25.7461, while a missing or unparsable value leaves the out variable, and
                // so Lat, at 0.
                double.TryParse(parameters["Latitude"]?.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out double latitude);
                Lat = latitude;
                double.TryParse(parameters["Longitude"]?.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out double longitude);
                Long = longitude;

                // Invariant formatting keeps dots as decimal separators so that the single comma
                // only splits the pair, for example "-25.7461,28.1881".
                LocationLatLong = System.FormattableString.Invariant($"{Lat},{Long}");
            }
        }
    }
}
