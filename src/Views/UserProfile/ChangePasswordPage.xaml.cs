/*
 * Code-behind for a page whose layout comes entirely from its compiled XAML markup.
 */
namespace DalvoVel.Views.UserProfile
{
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        public ChangePasswordPage()
        {
            // Builds the XAML-declared elements; named controls stay unset until this call runs.
            this.InitializeComponent();
        }
    }
}
