/*
 * Code-behind for a Xamarin.Forms page; the constructor only loads its XAML.
 */
using Xamarin.Forms;

namespace DalvoVel.Views.SYTERIAAppSettingsPage
{
    public partial class SYTERIAAppSettingsWelcomePage : ContentPage
    {
        public SYTERIAAppSettingsWelcomePage()
        {
            InitializeComponent();
        }
    }
}
