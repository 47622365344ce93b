namespace DalvoVel.Views.OnBoarding {
    
    
    public partial class OnBoardingCarouselPage : global::Xamarin.Forms.CarouselPage {
        
        public OnBoardingCarouselPage() {
            this.InitializeComponent();
        }
    }
}
