/*
 * Code-behind for a Xamarin.Forms page compiled from XAML; the constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.VoterAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmAddressDetailsPage : ContentPage
	{
		public ConfirmAddressDetailsPage ()
		{
			// Builds the controls declared in the XAML, so it must run before they are used.
			InitializeComponent ();
		}
	}
}
