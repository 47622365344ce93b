/*
 * Code-behind holding no logic; its constructor only builds the page from build-time compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.VoterRegistration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AmIRegisteredPage : ContentPage
    {
        public AmIRegisteredPage()
        {
            InitializeComponent();
        }
    }
}
