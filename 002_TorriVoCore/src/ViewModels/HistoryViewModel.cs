/*
 * Builds a grouped table of practice history records each time the screen appears, with a help row
 * first that opens the rating help screen when selected. Records come from State and are grouped
 * into sections titled by their local day, with a localized label for today.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Humanizer;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
    public class HistoryViewModel : ThemedViewModel, ITableViewModel
    {
        private List<SectionViewModel> _sections;
        private readonly IMvxNavigationService _navigationService;
        private readonly State _state;
        public string ScreenTitle { get; }
        public List<SectionViewModel> Sections
        {
            get => _sections;
            set => SetProperty(ref _sections, value);
        }
        public MvxCommand<object> OnCellSelectionCommand { get; }
        
        public HistoryViewModel(IMvxNavigationService navigationService, State state, Theme theme) : base(theme)
        {
            _navigationService = navigationService;
            _state = state;
            ScreenTitle = Tools.GetText("HistoryViewModel", "title");
            OnCellSelectionCommand = new MvxCommand<object>(OnCellSelection);
        }
        
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            UpdateHistoryRecordList();
        }
        
        private void UpdateHistoryRecordList()
        {
            var records = _state.SelectPracticeHistory();
            // GroupBy keeps groups and items in the order records are first met, so section order
            // follows the record order after this step.
            records.Reverse();
            
            var ratingCell = new ActionCellViewModel(Tools.GetText("HelpRatingViewModel", "title"), NavigateToHelp);
            SectionViewModel header = new SectionViewModel();
            header.Items.Add(ratingCell);
            
            List<SectionViewModel> sections = new List<SectionViewModel>();
            
            foreach (var records_group in records.GroupBy(record =>
            {
                // Timestamp is read as Unix seconds and turned into a local calendar date, so a
                // record at 23:30 local time belongs to that local day, not the UTC one.
                var date = DateTimeOffset.FromUnixTimeSeconds(record.Timestamp).LocalDateTime.Date;
                if (date == DateTime.Now.Date)
                {
                    return Tools.GetText(this, "today");
                }
                else
                {
                    // Only German and Russian UI cultures get Humanizer phrasing in their own
                    // language; every other culture uses the invariant culture.
                    if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Lang.De
                        || CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Lang.Ru)
                    {
                        return Tools.FirstToUpper(date.Humanize(false, culture: CultureInfo.CurrentUICulture));
                    }
                    
                    return Tools.FirstToUpper(date.Humanize(false, culture: CultureInfo.InvariantCulture));
                }
                
            }))
            {
                SectionViewModel sectionViewModel = new SectionViewModel(records_group.Key);
                sectionViewModel.Items.AddRange(records_group);
                sections.Add(sectionViewModel);
            }
            
            // The help section is inserted at index 0 after grouping, so it stays above every
            // dated section.
            sections.Insert(0, header);

            // Assigning through the setter raises a change notification, so a bound view
            // refreshes.
            Sections = sections;
        }
        
        private void OnCellSelection(object cellViewModel)
        {
            // Only action cells react; selecting any other cell does nothing.
            if (cellViewModel is ActionCellViewModel action)
            {
                action.Action();
            }
        }
        
        private void NavigateToHelp()
        {
            _navigationService.Navigate<HelpRatingViewModel>();
        }
    }
}
