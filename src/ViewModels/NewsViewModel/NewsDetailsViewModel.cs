/*
 * Holds one news article's title, date and description for a details page, filled from navigation
 * parameters when the page is navigated to. The constructor logs an analytics event and sets the
 * page title. The parameters come from NewsViewModel's item selection, which supplies more keys
 * than are read here: Summary and Category are passed but ignored.
 */
namespace DalvoVel.ViewModels.NewsViewModel
{
    using DalvoVel.Models;
    using DalvoVel.Services.AnalyticsService;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using Prism.Commands;
    using Prism.Navigation;
    using System;

    class NewsDetailsViewModel : BaseViewModel
    {
            private string _articleTitle;
            public string ArticleTitle
            {
                get { return _articleTitle; }
                set { SetProperty(ref _articleTitle, value); }
            }

            private DateTime _newsDate;
            public DateTime NewsDate
            {
                get { return _newsDate; }
                set { SetProperty(ref _newsDate, value); }
            }

            private string _description;
            public string Description
            {
                get { return _description; }
                set { SetProperty(ref _description, value); }
            }

            public NewsDetailsViewModel(INavigationService navigationservice,IAnalyticsService analyticsService) : base(navigationservice, analyticsService)
            {
                AnalyticsService.TrackEvent("Module: News Details");
                Title = "Media release";
            }


            public News News
            {
                get => _news;
                set => SetProperty(ref _news, value);
            }

            public override void OnNavigatingTo(INavigationParameters parameters)
            {
                // The ID key only gates the read, and its value is never used. The other keys are
                // indexed directly and NewsDate is cast to DateTime, so any caller passing ID must
                // also pass ArticleTitle, Description and a DateTime NewsDate.
                if (parameters.ContainsKey("ID"))
                {
                    ArticleTitle = parameters["ArticleTitle"].ToString();
                    NewsDate = (DateTime)parameters["NewsDate"];
                    Description = parameters["Description"].ToString();

                }
            }

            private News _news;
        }
    }
