/*
 * Code-behind with no logic of its own: the constructor builds the page from XAML compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.ElectionCandidates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ByElectionsDCPartyCandidatesPage : ContentPage
    {
        public ByElectionsDCPartyCandidatesPage()
        {
            InitializeComponent();
        }
    }
}
