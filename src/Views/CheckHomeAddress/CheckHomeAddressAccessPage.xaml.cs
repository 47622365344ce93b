/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.CheckHomeAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckHomeAddressAccessPage : ContentPage
    {
        public CheckHomeAddressAccessPage()
        {
            // Loads the controls declared in the page's XAML; without this call the page has no
            // content.
            InitializeComponent();
        }
    }
}
