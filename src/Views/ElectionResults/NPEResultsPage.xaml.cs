using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.ElectionResults
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class NPEResultsPage : ContentPage
	{
		public NPEResultsPage ()
		{
			InitializeComponent ();
		}
	}
}
