/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.SYTERIAAppSettingsPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SYTERIAAppSettingsPage : ContentPage
    {
        public SYTERIAAppSettingsPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
