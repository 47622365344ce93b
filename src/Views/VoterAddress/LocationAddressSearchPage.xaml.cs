/*
 * Xamarin.Forms page whose layout comes from compiled XAML; the code adds no behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.VoterAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationAddressSearchPage : ContentPage
    {
        public LocationAddressSearchPage()
        {
            // Builds the XAML-defined controls, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
