/*
 * Code-behind for a Xamarin.Forms page whose controls are built from XAML compiled at build time.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.VoterRegistration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoterIDNumberPage : ContentPage
    {
        public VoterIDNumberPage()
        {
            // Creates the XAML-declared elements; code touching them must come after this call.
            InitializeComponent();
        }
    }
}
