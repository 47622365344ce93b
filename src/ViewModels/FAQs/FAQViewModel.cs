/*
 * Loads electoral FAQ categories and FAQ lists from a data service and opens a detail page when an
 * FAQ is picked. The constructor starts the category load and the load for category 0 without
 * awaiting either, so it returns before any data arrives. Both loads share IsBusy, and whichever
 * finishes first clears it while the other may still be running. Picking a category reloads
 * FAQList for that category's Id. Load errors are sent to the analytics service instead of being
 * rethrown.
 */
using Acr.UserDialogs;
using DalvoVel.Services.FAQs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using DalvoVel.Models;
using Prism.Events;
using DalvoVel.Services;
using DalvoVel.ViewModels;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Plugin.Connectivity;
using DalvoVel.Services.AnalyticsService;

namespace DalvoVel.ViewModels.FAQs
{
    public class FAQViewModel : BaseViewModel
    {
        private readonly IFAQApiDataService _faqApiDataService;
        protected readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// These public fields can be assigned directly, but doing so skips RaisePropertyChanged,
        /// so bound views would not see the new collection.
        /// </summary>
        public ObservableCollection<FAQ> _faqList;
        public ObservableCollection<FAQCategory> _faqCategoryList;
        private FAQCategory _selectedCategory;

        public FAQViewModel(INavigationService navigationService, 
                            IFAQApiDataService faqApiDataService, 
                            IEventAggregator eventAggregator,
                            IAnalyticsService analyticsService) 
                            : base(navigationService, analyticsService)
        {
            AnalyticsService.TrackEvent("Module: FAQs");
            _faqApiDataService = faqApiDataService;
            _eventAggregator = eventAggregator;
            
            Title = "Electoral FAQs";

            // The order matters: the category load returns early if IsBusy is set, and the FAQ
            // load sets IsBusy before its first await, so swapping these two calls would skip
            // loading categories.
            OnLoadFAQCategoryCommandExecuted();
            OnLoadFAQsCommandExecuted(0);
            ItemSelectedCommand = new DelegateCommand<FAQ>(OnItemSelected);
        }

        public ObservableCollection<FAQ> FAQList
        {
            get { return _faqList; }
            set
            {
                _faqList = value;
                RaisePropertyChanged(nameof(FAQList));
            }
        }

        public ObservableCollection<FAQCategory> FAQCategoryList
        {
            get { return _faqCategoryList; }
            set
            {
                _faqCategoryList = value;
                RaisePropertyChanged(nameof(FAQCategoryList));
            }
        }

        public FAQCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                // This is a reference comparison, so only a different object triggers a reload;
                // picking the General entry, for example, calls GetFAQByIdAsync(0).
                if (_selectedCategory != value)
                {
                    _selectedCategory = value;
                    RaisePropertyChanged(nameof(SelectedCategory));
                    OnLoadFAQsCommandExecuted(_selectedCategory.Id);
                }
            }
        }

        /// <summary>
        /// A new empty list is shown before the await and stays empty if the service returns null
        /// or throws. A synthetic General entry with Id 0 is put first only when data arrives, so
        /// three service categories give a list of four.
        /// </summary>
        public async void OnLoadFAQCategoryCommandExecuted()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                FAQCategoryList = new ObservableCollection<FAQCategory>();
                //Add data into observable List, by querying FAQCategories from the data service
                var faqCategories = await _faqApiDataService.GetFAQCategoryAsync();


                if (faqCategories != null)
                {
                    FAQCategoryList.Add(new FAQCategory { Id = 0, Description = "General" });
                    //Ok, we go thru the FAQCategories with a loop formula and add the data to the List
                    foreach (FAQCategory categories in faqCategories)
                    {
                        FAQCategoryList.Add(categories);
                    }
                }
            }
            catch (Exception e)
            {
                this.AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "FAQViewModel.OnLoadFAQCategoryCommandExecuted()" } });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Unlike the category load, this method has no IsBusy guard, so each category change
        /// always starts a new request even while another load is running.
        /// </summary>
        private async void OnLoadFAQsCommandExecuted(int SelectedCategoryId)
        {
            IsBusy = true;
            try
            {
                // The local keeps the instance just bound, so each Add updates the view live. If
                // loads overlap, each one fills its own collection and only the last one assigned
                // is displayed.
                var faqList = FAQList = new ObservableCollection<FAQ>();

                //Add data into observable List, by querying FAQs from the data service
                var faqs = await _faqApiDataService.GetFAQByIdAsync(SelectedCategoryId);

                //Ok, we go thru the FAQs with a loop formula and add the data to the List
                foreach (var faq in faqs)
                {
                    faqList.Add(faq);
                }
            }
            catch (Exception e)
            {
                this.AnalyticsService.TrackError(e, new Dictionary<string, string> { { "Method", "FAQViewModel.OnLoadFAQsCommandExecuted()" } });
            }
            finally
            {
                // This clears the flag even if the category load started in the constructor is
                // still awaiting.
                IsBusy = false;
            }
        }

        #region navigation
        private FAQ _selectedFAQItem;
        public FAQ SelectedFAQItem
        {
            get => _selectedFAQItem;
            set => SetProperty(ref _selectedFAQItem, value);
        }

        public DelegateCommand<FAQ> ItemSelectedCommand { get; private set; }

        /// <summary>
        /// The values are passed as named parameters, so the key strings Id, Question and Answer
        /// are what whatever handles FAQInfoPage must read.
        /// </summary>
        private async void OnItemSelected(FAQ selectedItem)
        {

            var param = new NavigationParameters();
            param.Add("Id", selectedItem.Id);
            param.Add("Question", selectedItem.Question);
            param.Add("Answer", selectedItem.Answer);

            await NavigationService.NavigateAsync("FAQInfoPage", param);

        }

        #endregion

    }


}
