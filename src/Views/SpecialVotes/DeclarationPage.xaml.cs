/*
 * Code-behind for a Xamarin.Forms page whose layout lives in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.SpecialVotes{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeclarationPage : ContentPage
    {
        public DeclarationPage()
        {
            // Builds the XAML controls; named elements are null before this.
            InitializeComponent();
        }
    }
}
