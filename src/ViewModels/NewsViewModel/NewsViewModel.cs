/*
 * Fetches the news list from the news data service when the view model is built, and turns a
 * tapped article into navigation to the details page. The constructor starts LoadNewsAsync without
 * awaiting it, so NewsList fills in after construction, with IsBusy blocking overlapping loads.
 * OnItemSelected, bound through ItemSelectedCommand, copies the article's fields into navigation
 * parameters that NewsDetailsViewModel.OnNavigatingTo reads back by key.
 */
namespace DalvoVel.ViewModels.NewsViewModel
{
    using DalvoVel.Models;
    using DalvoVel.Services.AnalyticsService;
    using DalvoVel.Services.NewsService;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using Prism.Commands;
    using Prism.Navigation;
    using Prism.Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Web;

    public class NewsViewModel : BaseViewModel
    {
        private readonly INewsApiDataService _newsApiDataService;

        public DelegateCommand<News> ItemSelectedCommand { get; private set; }
        public DelegateCommand ToolbarItemClicked { get; }
        public ObservableCollection<News> NewsList { get; set; }

        public NewsViewModel(
            INavigationService navigationService,
            INewsApiDataService newsApiDataService,
            IAnalyticsService analyticsService) : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: News");
            Title = "Media release";
            ItemSelectedCommand = new DelegateCommand<News>(OnItemSelected);
            _newsApiDataService = newsApiDataService;
            // Runs as async void, so the constructor returns before the data arrives. Errors are
            // handled inside the method.
            LoadNewsAsync();
        }

        private News _selectedNewsItem;
        public News SelectedNewsItem
        {
            get => _selectedNewsItem;
            set => SetProperty(ref _selectedNewsItem, value);
        }

        private async void LoadNewsAsync()
        {
            // A load already in progress makes this call return at once without fetching.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // NewsList is an auto-property, so replacing it raises no change notice. Items
                // added afterwards are announced through the ObservableCollection's own events.
                NewsList = new ObservableCollection<News>();
                var news = await _newsApiDataService.GetNewsAsync();
                foreach (var newsItem in news)
                {
                    // Titles arrive HTML-encoded and are decoded before display, so "&amp;"
                    // becomes "&".
                    newsItem.Title = HttpUtility.HtmlDecode(newsItem.Title);
                    NewsList.Add(newsItem);
                }

            }
            catch (Exception e)
            {
                // Any failure in the fetch or the loop is logged with the method name and
                // swallowed. Items added before the failure stay in the list.
                AnalyticsService.TrackError(e,
                    new Dictionary<string, string>() { { "Method", "NewsViewModel.LoadNewsAsync()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnItemSelected(News selectedItem)
        {
            // These key names must match what NewsDetailsViewModel reads: ID as the presence
            // check, plus ArticleTitle, NewsDate and Description.
            var parameters = new NavigationParameters {
                {"ID",selectedItem.ID },
                {"ArticleTitle",selectedItem.Title },
                {"Summary",selectedItem.Summary },
                {"NewsDate",selectedItem.NewsDate },
                {"Category",selectedItem.Category },
                {"Description",selectedItem.Description },
            };

            await NavigationService.NavigateAsync("NewsDetailsPage", parameters);



        }
    }
}
