/*
 * Code-behind for a Xamarin.Forms content page whose XAML is compiled and only loaded here.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.CheckHomeAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckHomeAddressDetailsINonPage : ContentPage
    {
        public CheckHomeAddressDetailsINonPage()
        {
            // Builds the controls declared in the paired XAML; they don't exist before this call.
            InitializeComponent();
        }
    }
}
