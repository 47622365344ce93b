/*
 * Code-behind for a Xamarin.Forms page whose content is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.ElectionResults
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ElectionResultsPage : ContentPage
	{
		public ElectionResultsPage ()
		{
			// Builds the controls declared in the XAML; without this call the page shows nothing.
			InitializeComponent ();
		}
	}
}
