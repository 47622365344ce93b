/*
 * Xamarin.Forms page whose code-behind only builds the layout from its XAML.
 */
using Xamarin.Forms;

namespace DalvoVel.Views.SpecialVotes
{
    public partial class ContactMethodPage : ContentPage
    {
        public ContactMethodPage()
        {
            // Without this call the page's XAML-declared controls are never created.
            InitializeComponent();
        }
    }
}
