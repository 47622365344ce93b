/*
 * Xamarin.Forms page whose layout comes from XAML compiled at build time; the constructor only
 * loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.ElectionCandidates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElectionCandidatesPage : ContentPage
    {
        public ElectionCandidatesPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
