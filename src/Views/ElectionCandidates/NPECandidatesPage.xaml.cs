/*
 * Code-behind for a compiled-XAML content page that only builds its markup-defined UI when
 * constructed.
 */
using DalvoVel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Mvvm;

namespace DalvoVel.Views.ElectionCandidates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NPECandidatesPage : ContentPage
    {
        public NPECandidatesPage()
        {
            // Creates the controls declared in the XAML; do it before touching any of them.
            InitializeComponent();
        }
    }
}
