/*
 * Code-behind for a content page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.UserProfile {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PersonalInfromationPage : ContentPage {
		public PersonalInfromationPage() {
			// Builds the XAML-declared controls, so named elements are usable only after this
			// call.
			InitializeComponent();
		}
	}
}
