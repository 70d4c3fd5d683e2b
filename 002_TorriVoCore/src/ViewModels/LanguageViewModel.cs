/*
 * Lets the user pick State.TranslationLanguage from three single-selection cells in one unheaded
 * section, rebuilt each time the view appears. Tapping a cell sets its IsSelected. Its change
 * notification reaches OnLanguageSelectionChanged, and UpdateLanguageSection then refreshes every
 * cell so the selection matches the state.
 */
using System.Collections.Generic;
using MvvmCross.Commands;

namespace TorriVo.Core.ViewModels
{
    public class LanguageViewModel : ThemedViewModel, ITableViewModel
    {
        public string ScreenTitle { get; }
        public MvxCommand<object> OnCellSelectionCommand { get; }

        public List<SectionViewModel> Sections
        {
            get => _sections;
            set => SetProperty(ref _sections, value);
        }

        private List<SectionViewModel> _sections;

        private readonly State _state;
        private SectionViewModel _languageSection;

        public LanguageViewModel(State state, Theme theme) : base(theme)
        {
            _state = state;
            // Takes the title from InfinitivesViewModel's text table, matching the label of the
            // row there that navigates here.
            ScreenTitle = Tools.GetText(nameof(InfinitivesViewModel), "translationLanguage");
            OnCellSelectionCommand = new MvxCommand<object>(OnCellSelection);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            UpdateRows();
        }

        private void UpdateRows()
        {
            var sections = new List<SectionViewModel>();

            _languageSection = new SectionViewModel();
            sections.Add(_languageSection);

            // The labels are fixed language names, not localized text, and match the strings
            // InfinitivesViewModel shows for the current choice.
            var enOption = new SingleSelectionCellViewModel(Theme, "English",
              () => _state.TranslationLanguage == Lang.En,
              () => _state.TranslationLanguage = Lang.En);
            _languageSection.Items.Add(enOption);

            var deOption = new SingleSelectionCellViewModel(Theme, "Deutsch",
                () => _state.TranslationLanguage == Lang.De,
                () => _state.TranslationLanguage = Lang.De);
            _languageSection.Items.Add(deOption);

            var ruOption = new SingleSelectionCellViewModel(Theme, "Русский",
                () => _state.TranslationLanguage == Lang.Ru,
                () => _state.TranslationLanguage = Lang.Ru);
            _languageSection.Items.Add(ruOption);

            Sections = sections;
            UpdateLanguageSection();
        }

        /// <summary>
        /// Detaches the handler while refreshing, so a notification raised by RefreshSelection
        /// cannot recurse into this method. The remove-then-add pair leaves exactly one
        /// subscription per cell.
        /// </summary>
        private void UpdateLanguageSection()
        {
            foreach (var item in _languageSection.Items)
            {
                if (item is SingleSelectionCellViewModel cell)
                {
                    cell.PropertyChanged -= OnLanguageSelectionChanged;
                    cell.RefreshSelection();
                    cell.PropertyChanged += OnLanguageSelectionChanged;
                }
            }
        }

        private void OnLanguageSelectionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is SingleSelectionCellViewModel && e.PropertyName == nameof(SingleSelectionCellViewModel.IsSelected))
            {
                UpdateLanguageSection();
            }
        }

        /// <summary>
        /// Only selection cells react here; other cell types are ignored.
        /// </summary>
        private void OnCellSelection(object cellViewModel)
        {
            if (cellViewModel is SingleSelectionCellViewModel singleSelectionCellViewModel)
            {
                singleSelectionCellViewModel.IsSelected = true;
            }
        }
    }
}
