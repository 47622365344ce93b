/*
 * Code-behind for a compiled XAML page; its constructor only builds the markup-defined visual
 * tree.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;

namespace DalvoVel.Views.UserProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateProfileOTPPage : ContentPage
    {
        public CreateProfileOTPPage()
        {
            // Loads the compiled XAML; without it the page shows nothing and named elements stay
            // null.
            InitializeComponent();
        }
    }
}
