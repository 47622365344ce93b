/*
 * Code-behind for a XAML-defined page; the constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.SpecialVotes
{
	public partial class HomeVisitAddressSearchPage : ContentPage
	{
		public HomeVisitAddressSearchPage()
        {
			InitializeComponent();
		}
	}
}
