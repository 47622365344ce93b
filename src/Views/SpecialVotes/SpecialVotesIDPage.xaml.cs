/*
 * Xamarin.Forms page whose constructor only builds the layout defined in its XAML.
 */
using Xamarin.Forms;

namespace DalvoVel.Views.SpecialVotes
{
    public partial class SpecialVotesIDPage : ContentPage
    {
        public SpecialVotesIDPage()
        {
            InitializeComponent();
        }
    }
}
