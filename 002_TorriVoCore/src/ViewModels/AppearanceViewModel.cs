/*
 * Shows a single-selection list of three theme styles, Auto, Light and Dark, and each row checks
 * and sets Theme.StyleSetting. A tap marks a row as selected. When any row reports a change to
 * IsSelected, every row in the section is refreshed so the list follows the setting. The rows are
 * rebuilt each time the view appears.
 */
using System.Collections.Generic;
using System.ComponentModel;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    public class AppearanceViewModel : ThemedViewModel, ITableViewModel
    {
        public string ScreenTitle { get; }
        public MvxCommand<object> OnCellSelectionCommand { get; }

        private List<SectionViewModel> _sections;
        public List<SectionViewModel> Sections
        {
            get { return _sections; }
            set
            {
                SetProperty(ref _sections, value);
            }
        }

        public AppearanceViewModel(Theme theme) : base(theme)
        {
            ScreenTitle = Tools.GetText(nameof(SettingsViewModel), "general.themeStyle");
            OnCellSelectionCommand = new MvxCommand<object>(OnCellSelection);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            UpdateRows();
        }

        /// <summary>
        /// Held as a field so UpdateStyleSection can walk its rows after UpdateRows has built them;
        /// each rebuild replaces it.
        /// </summary>
        private SectionViewModel _styleSection;

        private void UpdateRows()
        {
            var sections = new List<SectionViewModel>();

            // Both title and footer are null, so this section has no header or footer text.
            _styleSection = new SectionViewModel(null, null);
            sections.Add(_styleSection);

            var autoCell = new SingleSelectionCellViewModel(
                Theme,
                Tools.GetText(this, "auto"),
                () => Theme.StyleSetting == ThemeStyleSetting.Auto,
                () => Theme.StyleSetting = ThemeStyleSetting.Auto);
            _styleSection.Items.Add(autoCell);

            var lightCell = new SingleSelectionCellViewModel(
                Theme,
                Tools.GetText(this, "light"),
                () => Theme.StyleSetting == ThemeStyleSetting.Light,
                () => Theme.StyleSetting = ThemeStyleSetting.Light);
            _styleSection.Items.Add(lightCell);

            var darkCell = new SingleSelectionCellViewModel(
                Theme,
                Tools.GetText(this, "dark"),
                () => Theme.StyleSetting == ThemeStyleSetting.Dark,
                () => Theme.StyleSetting = ThemeStyleSetting.Dark);
            _styleSection.Items.Add(darkCell);

            Sections = sections;
            // This first refresh also makes each row's first subscription to
            // OnStyleSelectionChanged.
            UpdateStyleSection();
        }

        private void UpdateStyleSection()
        {
            foreach (var selectedRow in _styleSection.Items)
            {
                if (selectedRow is SingleSelectionCellViewModel row)
                {
                    // Unsubscribing before RefreshSelection stops any PropertyChanged raised
                    // during the refresh from re-entering this method. Removing before adding also
                    // leaves each row subscribed only once, however often this runs.
                    row.PropertyChanged -= OnStyleSelectionChanged;
                    row.RefreshSelection();
                    row.PropertyChanged += OnStyleSelectionChanged;
                }
            }
        }

        private void OnStyleSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to other properties are ignored, so only a selection change triggers the
            // refresh of all rows.
            if (sender is SingleSelectionCellViewModel && e.PropertyName == nameof(SingleSelectionCellViewModel.IsSelected))
            {
                UpdateStyleSection();
            }
        }

        private void OnCellSelection(object cellViewModel)
        {
            // Only single-selection rows react; a tap on any other cell does nothing.
            if (cellViewModel is SingleSelectionCellViewModel action)
            {
                action.IsSelected = true;
            }
        }
    }
}
