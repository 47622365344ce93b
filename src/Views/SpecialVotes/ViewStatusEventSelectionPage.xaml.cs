/*
 * Xamarin.Forms page code-behind whose constructor loads the page layout from XAML.
 */
namespace DalvoVel.Views.SpecialVotes
{
    public partial class ViewStatusEventSelectionPage : Xamarin.Forms.ContentPage
    {
        public ViewStatusEventSelectionPage ()
        {
            InitializeComponent();
        }
    }
}
