/*
 * Code-behind for a Xamarin.Forms page that only loads its XAML.
 */
using Xamarin.Forms;

namespace DalvoVel.Views.SpecialVotes
{
    public partial class StationVisitAvailabilityPage : ContentPage
    {
        public StationVisitAvailabilityPage()
        {
            InitializeComponent();
        }
    }
}
