/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time and loaded by the
 * constructor.
 */
using DalvoVel.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.UserProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateProfilePage : ContentPage
    {
        public CreateProfilePage ()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
