using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism;
using Prism.Ioc;
using DalvoVel.ViewModels;
using DalvoVel.Views;
using DalvoVel.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.DryIoc;
using Xamarin.Essentials;
using DalvoVel.Helpers;

namespace DalvoVel
{
    public partial class App : PrismApplication
    {
        public App() : this(null)
        {
        }

        public App (IPlatformInitializer initializer)
            : base(initializer)
        {
        }

        protected override async void OnInitialized()
        {

            InitializeComponent();

            Settings.EnvironmentAPI = APIEnvironment.Production;
            await NavigationService.NavigateAsync("Navigation/LandingPage");
        }
        protected override async void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("ios={ios-app-secret};android={android-app-secret};",
                  typeof(Analytics), typeof(Crashes));

           await GetGpsLocation();
        }

        protected override void OnSleep()
        {
          
        }
        protected override void OnResume()
        {
           
        }

        async Task GetGpsLocation()
        {
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                var location = await Geolocation.GetLocationAsync(request);

                if (location != null)
                {
                 
                    Settings.Latitude = location.Latitude;
                    Settings.Longitude = location.Longitude;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }
    }
}
