/*
 * Code-behind for a Xamarin.Forms page whose content comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.VoterAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainAddressSearchPage : ContentPage
    {

		public MainAddressSearchPage()
		{
            // Builds the controls declared in XAML.
            InitializeComponent();
		}

	}
}
