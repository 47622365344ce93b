/*
 * Code-behind for a XAML page compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace DalvoVel.Views.SpecialVotes
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ApplyOrCheckStatusPage
  {
    public ApplyOrCheckStatusPage()
    {
      // Builds the page's controls from its XAML markup.
      InitializeComponent();
    }
  }
}
