/*
 * Code-behind with no logic of its own: the constructor builds the page from XAML compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.FindUs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VotingStationAddressDetailsPage : ContentPage
    {
        public VotingStationAddressDetailsPage()
        {
            InitializeComponent();
        }
    }
}
