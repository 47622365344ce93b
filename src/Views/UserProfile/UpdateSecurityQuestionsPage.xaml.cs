/*
 * Content page whose XAML is compiled at build time; the constructor only builds the controls
 * declared there.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
using DalvoVel.ViewModels;

namespace DalvoVel.Views.UserProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateSecurityQuestionsPage : ContentPage
    {
        public UpdateSecurityQuestionsPage()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
