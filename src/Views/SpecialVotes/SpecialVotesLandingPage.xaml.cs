/*
 * Xamarin.Forms page code-behind whose layout is built from its XAML by InitializeComponent.
 */
using Xamarin.Forms;

namespace DalvoVel.Views.SpecialVotes
{
    public partial class SpecialVotesLandingPage : ContentPage
    {
        public SpecialVotesLandingPage()
        {
            InitializeComponent();
        }
    }
}
