/*
 * Code-behind for a Xamarin.Forms content page whose layout comes from compiled XAML and adds no
 * behaviour of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalvoVel.Helpers;
using Prism.Behaviors;
using DalvoVel.Models;
using DalvoVel.ViewModels;
using DalvoVel.ViewModels.CheckHomeAddress;

namespace DalvoVel.Views.CheckHomeAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckHomeAddressLocationPage : ContentPage
    {
        public CheckHomeAddressLocationPage()
        {
            // Builds the XAML-declared controls; they are null until this runs.
            InitializeComponent();            
        }
    }
}
