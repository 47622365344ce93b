/*
 * Code-behind for a compiled XAML page; its constructor only loads the markup's layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.CheckHomeAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckHomeAddressDetailsPage : ContentPage
    {
        public CheckHomeAddressDetailsPage()
        {
            // Builds the controls declared in the paired XAML, so named elements exist only after
            // this call.
            InitializeComponent();
        }
    }
}
