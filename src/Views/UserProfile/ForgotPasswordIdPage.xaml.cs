/*
 * Code-behind for the forgot-password ID page; it only loads the compiled XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.UserProfile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordIdPage : ContentPage
    {
        public ForgotPasswordIdPage()
        {
            InitializeComponent();
        }
    }
}
