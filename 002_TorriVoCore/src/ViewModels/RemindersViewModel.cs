/*
 * Shows the reminder settings: a switch bound to State.UseReminders and a time input bound to
 * State.ReminderTime. Both sit in one unheaded section rebuilt each time the view appears, and
 * each reads and writes State through the getter and setter given at construction.
 */
using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
    public class RemindersViewModel : ThemedViewModel, ITableViewModel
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

        public RemindersViewModel(State state, Theme theme) : base(theme)
        {
            _state = state;

            // Uses SettingsViewModel's "general.reminders" key, the same one that labels the row
            // opening this screen.
            ScreenTitle = Tools.GetText(nameof(SettingsViewModel), "general.reminders");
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

            var generalSection = new SectionViewModel();
            sections.Add(generalSection);

            var useNotificationsOption = new SwitchCellViewModel(Theme, Tools.GetText(this, "useReminders"),
                () => _state.UseReminders, (arg) => _state.UseReminders = arg);
            generalSection.Items.Add(useNotificationsOption);

            var notificationTimeOption = new TimeInputCellViewModel(Theme, Tools.GetText(this, "time"),
                () => _state.ReminderTime, (arg) => _state.ReminderTime = arg);
            generalSection.Items.Add(notificationTimeOption);

            Sections = sections;
        }

        /// <summary>
        /// Bound to OnCellSelectionCommand but takes no action for any cell.
        /// </summary>
        private void OnCellSelection(object cellViewModel)
        {
        }
    }
}
