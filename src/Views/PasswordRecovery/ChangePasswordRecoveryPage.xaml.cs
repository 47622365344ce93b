/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.PasswordRecovery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordRecoveryPage : ContentPage
    {
        public ChangePasswordRecoveryPage()
        {
            // Builds the controls declared in the paired XAML; without it the page stays empty.
            InitializeComponent();
        }
    }
}
