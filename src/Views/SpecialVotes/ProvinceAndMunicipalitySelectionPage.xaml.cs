/*
 * Xamarin.Forms page code-behind whose content comes entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace DalvoVel.Views.SpecialVotes
{
	public partial class ProvinceAndMunicipalitySelectionPage : ContentPage
	{
		public ProvinceAndMunicipalitySelectionPage ()
		{
			// Builds the XAML-declared controls; named elements are unset until this runs.
			InitializeComponent ();
		}
	}
}
