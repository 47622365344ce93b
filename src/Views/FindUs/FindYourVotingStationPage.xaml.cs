/*
 * Code-behind for a Xamarin.Forms page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.FindUs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindYourVotingStationPage : ContentPage
    {
        public FindYourVotingStationPage()
        {
            // Builds the controls declared in the XAML; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
