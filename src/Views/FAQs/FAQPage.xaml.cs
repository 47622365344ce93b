/*
 * Code-behind with no logic; the constructor only loads the page's XAML.
 */
using Xamarin.Forms;

namespace DalvoVel.Views.FAQs
{
    public partial class FAQPage : ContentPage
    {
        public FAQPage()
        {
            InitializeComponent();
        }
    }
}
