/*
 * Code-behind for a page built from compiled XAML, adding no behavior beyond loading that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
using Prism.Mvvm;
using Acr.UserDialogs;

namespace DalvoVel.Views.VoterAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationChangeNoticePage : ContentPage
    {
        public LocationChangeNoticePage()
        {

            // Builds the XAML-defined controls; any code touching them must run after this call.
            InitializeComponent();

        }
    }
}
