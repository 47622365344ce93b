/*
 * Code-behind for a Xamarin.Forms carousel page whose content comes from XAML.
 */
namespace DalvoVel.Views.OnBoarding {
    
    
    public partial class OnBoardingCarouselPage : Xamarin.Forms.CarouselPage {
        
        public OnBoardingCarouselPage() {
            // Loads the XAML-declared content into this page.
            this.InitializeComponent();
        }
    }
}
