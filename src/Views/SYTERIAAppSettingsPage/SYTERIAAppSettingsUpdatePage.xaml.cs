/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.SYTERIAAppSettingsPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SYTERIAAppSettingsUpdatePage : ContentPage
    {
        public SYTERIAAppSettingsUpdatePage()
        {
            // Builds the XAML-defined controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
