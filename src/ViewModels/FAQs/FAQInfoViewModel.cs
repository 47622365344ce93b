/*
 * Shows a single FAQ entry, whose question and answer arrive as navigation parameters and are
 * copied into bindable properties when the page is navigated to.
 */
using DalvoVel.Services.AnalyticsService;
using Prism.Navigation;

namespace DalvoVel.ViewModels.FAQs
{
    public class FAQInfoViewModel : BaseViewModel
    {
        private string _question;
        private string _answer;

        public FAQInfoViewModel(INavigationService navigationService, IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            Title = "Electoral FAQs";
        }

        public string Question
        {
            get => _question;
            set => SetProperty(ref _question, value);
        }

        public string Answer
        {
            get => _answer;
            set => SetProperty(ref _answer, value);
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            // A null parameter value leaves the property null instead of throwing.
            Question = parameters["Question"]?.ToString();
            Answer = parameters["Answer"]?.ToString();
        }
    }
}
