/*
 * Code-behind for a XAML-defined content page; its constructor only loads the compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.SpecialVotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpecialVotesReasonsPage : ContentPage
    {
        public SpecialVotesReasonsPage()
        {
            // Builds the page's XAML-declared controls; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
