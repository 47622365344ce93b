/*
 * A Xamarin.Forms page whose code-behind only loads its compiled XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using DalvoVel.Controls;
using Newtonsoft.Json;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;


namespace DalvoVel.Views.VoterAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationAddressSearchNonLevelPage : ContentPage
	{

        public LocationAddressSearchNonLevelPage ()
		{
			// Builds the controls declared in the paired XAML; fields for named elements stay null
			// until this runs.
			InitializeComponent ();
		}
	}
}
