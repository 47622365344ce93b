/*
 * Code-behind for a compiled XAML page that adds no logic of its own.
 */
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.SpecialVotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeVisitDeclinedPage
    {
        public HomeVisitDeclinedPage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();  
        }
    }
}
