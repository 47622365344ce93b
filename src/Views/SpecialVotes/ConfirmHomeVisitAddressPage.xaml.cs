/*
 * A content page whose layout comes from its compiled XAML, with no logic of its own.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.SpecialVotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmHomeVisitAddressPage : ContentPage
    {

        public ConfirmHomeVisitAddressPage()
        {
            // Builds the controls defined in the XAML; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
