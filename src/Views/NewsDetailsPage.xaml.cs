/*
 * Code-behind with no logic; the constructor only loads the page's XAML.
 */
using Xamarin.Forms;

namespace DalvoVel.Views
{
    public partial class NewsDetailsPage : ContentPage
    {
        public NewsDetailsPage()
        {
            InitializeComponent();
        }
    }
}
