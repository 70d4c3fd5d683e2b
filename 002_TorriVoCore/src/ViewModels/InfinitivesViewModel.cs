/*
 * Builds the infinitives practice settings screen from shared State and rebuilds every section
 * each time the view appears. The first section holds three single-selection cells tied to
 * State.InfinitivesInPractice. The second holds the Spanish auto-pronounce switch. The third holds
 * a submenu row that shows the current translation language and opens LanguageViewModel. Selecting
 * a mode cell raises PropertyChanged, and that calls UpdateInfinitiveSelection to refresh all mode
 * cells and decide whether the switch accepts input.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
    public class InfinitivesViewModel : ThemedViewModel, ITableViewModel
    {
        public string ScreenTitle { get; }
        public MvxCommand<object> OnCellSelectionCommand { get; }

        public List<SectionViewModel> Sections
        {
            get => _sections;
            set => SetProperty(ref _sections, value);
        }

        private List<SectionViewModel> _sections;
        private SectionViewModel _modeSection;
        private SwitchCellViewModel _autoPronounceSpanishInfinitives;

        private readonly IMvxNavigationService _navigationService;
        private readonly State _state;

        public InfinitivesViewModel(IMvxNavigationService navigationService, State state, Theme theme) : base(theme)
        {
            _navigationService = navigationService;
            _state = state;

            // Uses the SettingsViewModel text key that also labels the row opening this screen, so
            // the row and the title read the same.
            ScreenTitle = Tools.GetText(nameof(SettingsViewModel), "practice.infinitives");
            OnCellSelectionCommand = new MvxCommand<object>(OnCellSelection);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            UpdateRows();
        }

        /// <summary>
        /// Called from ViewAppearing, so coming back from LanguageViewModel gives a new submenu row
        /// that shows the newly chosen language. Each call creates new cells, and the fields keep
        /// the latest ones for UpdateInfinitiveSelection.
        /// </summary>
        private void UpdateRows()
        {
            var sections = new List<SectionViewModel>();

            _modeSection = new SectionViewModel(Tools.GetText(this, "title"));
            sections.Add(_modeSection);

            var bothOption = new SingleSelectionCellViewModel(Theme, Tools.GetText(this, "both"),
                () => _state.InfinitivesInPractice == InfinitivesInPractice.Both,
                () => _state.InfinitivesInPractice = InfinitivesInPractice.Both);
            _modeSection.Items.Add(bothOption);

            var englishOption = new SingleSelectionCellViewModel(Theme, Tools.GetText(this, "englishOnly"),
                () => _state.InfinitivesInPractice == InfinitivesInPractice.EnglishOnly,
                () => _state.InfinitivesInPractice = InfinitivesInPractice.EnglishOnly);
            _modeSection.Items.Add(englishOption);

            var spanishOption = new SingleSelectionCellViewModel(Theme, Tools.GetText(this, "spanishOnly"),
                () => _state.InfinitivesInPractice == InfinitivesInPractice.SpanishOnly,
                () => _state.InfinitivesInPractice = InfinitivesInPractice.SpanishOnly);
            _modeSection.Items.Add(spanishOption);

            var spanishSection = new SectionViewModel();
            sections.Add(spanishSection);

            _autoPronounceSpanishInfinitives = new SwitchCellViewModel(Theme, Tools.GetText(this, "autoPronounceSpanish"),
                () => _state.AutoPronounceSpanishInfinitives, (arg) => _state.AutoPronounceSpanishInfinitives = arg);
            spanishSection.Items.Add(_autoPronounceSpanishInfinitives);

            var englishSection = new SectionViewModel();
            sections.Add(englishSection);

            var translationLanguageOption = new SubmenuSelectionCellViewModel(Tools.GetText(this, "translationLanguage"),
                NavigateToLanguage, GetTranslationLanguageSettingName);
            englishSection.Items.Add(translationLanguageOption);

            Sections = sections;
            // Must run after the cells exist, because it attaches the selection handler and sets
            // the switch's first enabled state.
            UpdateInfinitiveSelection();
        }

        private void UpdateInfinitiveSelection()
        {
            foreach (var item in _modeSection.Items)
            {
                if (item is SingleSelectionCellViewModel cell)
                {
                    // Removing the handler before adding it leaves exactly one subscription per
                    // cell, however often this runs. It also keeps the handler detached during
                    // RefreshSelection, so an IsSelected change raised there cannot re-enter this
                    // method.
                    cell.PropertyChanged -= OnInfinitiveSelectionChanged;
                    cell.RefreshSelection();
                    cell.PropertyChanged += OnInfinitiveSelectionChanged;
                }
            }

            // Auto-pronounce only matters when Spanish infinitives are practiced: EnglishOnly
            // gives InputEnabled false, and Both or SpanishOnly give true.
            _autoPronounceSpanishInfinitives.InputEnabled = _state.InfinitivesInPractice != InfinitivesInPractice.EnglishOnly;
        }

        private void OnInfinitiveSelectionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is SingleSelectionCellViewModel && e.PropertyName == nameof(SingleSelectionCellViewModel.IsSelected))
            {
                UpdateInfinitiveSelection();
            }
        }

        /// <summary>
        /// Detail text for the translation language row, using the same fixed names as
        /// LanguageViewModel's cells. De and Ru map to their own names, and every other value shows
        /// English.
        /// </summary>
        private string GetTranslationLanguageSettingName()
        {
            var lang = _state.TranslationLanguage;
            if (lang == Lang.De)
            {
                return "Deutsch";
            }
            else if (lang == Lang.Ru)
            {
                return "Русский";
            }
            else
            {
                return "English";
            }
        }

        /// <summary>
        /// A mode cell is selected by setting IsSelected, an action cell runs its Action, and any
        /// other cell type, such as the switch, is ignored here.
        /// </summary>
        private void OnCellSelection(object cellViewModel)
        {
            if (cellViewModel is SingleSelectionCellViewModel singleSelectionCellViewModel)
            {
                singleSelectionCellViewModel.IsSelected = true;
            }
            else if (cellViewModel is ActionCellViewModel actionCellViewModel)
            {
                actionCellViewModel.Action();
            }
        }

        private void NavigateToLanguage()
        {
            _navigationService.Navigate<LanguageViewModel>();
        }
    }}
