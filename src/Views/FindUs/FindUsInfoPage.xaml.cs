/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.FindUs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindUsInfoPage
    {
        public FindUsInfoPage()
        {
            // Builds the page's controls from XAML; needed before any named element is used.
            InitializeComponent();
        }
    }
}
