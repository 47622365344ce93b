/*
 * Code-behind for a XAML page that only loads its compiled markup.
 */
using Xamarin.Forms.Xaml;using Xamarin.Forms;

namespace DalvoVel.Views.FindUs {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MEofficeInfoIdPage : ContentPage {

        public MEofficeInfoIdPage() {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
