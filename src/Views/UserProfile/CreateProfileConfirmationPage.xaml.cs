/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.UserProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateProfileConfirmationPage : ContentPage
    {
        public CreateProfileConfirmationPage()
        {
            // Builds the controls declared in XAML, so named elements are null until this runs.
            InitializeComponent();
        }
    }
}
