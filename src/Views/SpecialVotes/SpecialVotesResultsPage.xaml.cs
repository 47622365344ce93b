/*
 * Xamarin.Forms page whose content comes entirely from its paired XAML markup.
 */
namespace DalvoVel.Views.SpecialVotes {
    public partial class SpecialVotesResultsPage : Xamarin.Forms.ContentPage {
        
        public SpecialVotesResultsPage() {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
