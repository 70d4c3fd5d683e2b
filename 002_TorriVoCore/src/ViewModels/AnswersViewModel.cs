/*
 * Builds the answer-practice settings table as three sections of cells: general, typing and
 * rating. Each cell reads and writes one State property through a getter and a setter lambda. The
 * table is rebuilt from State every time the view appears, and the highlight switch is then
 * enabled or greyed out according to the typing switch. Tapping an action cell runs its action.
 * The reset action raises a yes/no dialog through DialogInteraction and only resets when the user
 * answers yes.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    public class AnswersViewModel : ThemedViewModel, ITableViewModel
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

        /// <summary>
        /// The view subscribes to this interaction; ResetRatingsAndHistory raises it with a yes/no
        /// payload whose callback receives the user's answer.
        /// </summary>
        private readonly MvxInteraction<YesNoDialogPayload> _dialogInteraction;
        public IMvxInteraction<YesNoDialogPayload> DialogInteraction => _dialogInteraction;

        private readonly State _state;
        private readonly IPronunciationService _pronunciationService;
        /// <summary>
        /// These two cells are kept as fields, unlike the others, because UpdateTypedSwitches links
        /// them after the rows are built; both are null until UpdateRows has run.
        /// </summary>
        private SwitchCellViewModel _useTypingToAnswer;
        private SwitchCellViewModel _highlightTypedAnswers;

        public AnswersViewModel(State state, Theme theme, IPronunciationService pronunciationService) : base(theme)
        {
            _state = state;
            _pronunciationService = pronunciationService;
            // The title is looked up under the SettingsViewModel name rather than this class, so
            // it uses that screen's practice.answers text.
            ScreenTitle = Tools.GetText(nameof(SettingsViewModel), "practice.answers");
            OnCellSelectionCommand = new MvxCommand<object>(OnCellSelection);
            _dialogInteraction = new MvxInteraction<YesNoDialogPayload>();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Rebuilding on every appearance makes each cell start from the current State values,
            // even when they were changed on another screen.
            UpdateRows();
        }

        private void UpdateRows()
        {
            var sections = new List<SectionViewModel>();

            var generalSection = new SectionViewModel(Tools.GetText("shared", "sectionTitles.general"), null);
            sections.Add(generalSection);
            // The auto-pronounce switch is added only when the service reports it can speak
            // Spanish, so the general section may hold just the daily goal cell.
            if (_pronunciationService.CanPronounceSpanish())
            {
                var pronounceCell = new SwitchCellViewModel(Theme, Tools.GetText(this, "autoPronounceAnswers"),
                                                            () => _state.AutoPronounceAnswers,
                                                            (bool arg) => _state.AutoPronounceAnswers = arg);
                generalSection.Items.Add(pronounceCell);
            }
            var dailyGoalCell = new InputCellViewModel(Theme, Tools.GetText("shared", "dailyGoal"),
                                                       () => _state.DailyGoal,
                                                       (int arg) => _state.DailyGoal = arg,
                                                       5, 999);
            generalSection.Items.Add(dailyGoalCell);

            var typingSection = new SectionViewModel(Tools.GetText(this, "typing.title"), null);
            sections.Add(typingSection);
            // Its setter goes through EnableTyping rather than writing State directly, so the
            // highlight switch is re-evaluated right after each toggle.
            _useTypingToAnswer = new SwitchCellViewModel(Theme, Tools.GetText(this, "typing.enable"),
                                                         () => _state.UseTypingToAnswer,
                                                         (bool arg) => EnableTyping(arg));
            typingSection.Items.Add(_useTypingToAnswer);
            _highlightTypedAnswers = new SwitchCellViewModel(Theme, Tools.GetText(this, "typing.highlight"),
                                                             () => _state.HighlightTypedAnswers,
                                                             (bool arg) => _state.HighlightTypedAnswers = arg);
            typingSection.Items.Add(_highlightTypedAnswers);

            var ratingSection = new SectionViewModel(Tools.GetText(this, "rating.title"), null);
            sections.Add(ratingSection);
            var ratingCell = new SwitchCellViewModel(Theme, Tools.GetText(this, "rating.enable"),
                                                     () => _state.RateAnswers,
                                                     (bool arg) => _state.RateAnswers = arg);
            ratingSection.Items.Add(ratingCell);
            var resetCell = new ActionCellViewModel(Tools.GetText(this, "rating.reset"), ResetRatingsAndHistory);
            ratingSection.Items.Add(resetCell);

            // Sections is assigned and both typing cells exist before UpdateTypedSwitches runs,
            // and that method needs both cells.
            Sections = sections;
            UpdateTypedSwitches();
        }

        private void EnableTyping(bool enable)
        {
            _state.UseTypingToAnswer = enable;
            UpdateTypedSwitches();
        }

        private void UpdateTypedSwitches()
        {
            // Example: with typing off, IsOn is false, so the highlight switch stays visible but
            // cannot be changed until typing is turned on again.
            _highlightTypedAnswers.InputEnabled = _useTypingToAnswer.IsOn;
        }

        private void ResetRatingsAndHistory()
        {
            var key = "rating.reset";
            var dialogPayload = new YesNoDialogPayload
            {
                Title = Tools.GetText(this, key + ".dialog.title"),
                Description = Tools.GetText(this, key + ".dialog.description"),
                YesBtnTitle = Tools.GetText(this, key + ".dialog.yesBtn"),
                NoBtnTitle = Tools.GetText("shared", "btn.cancel"),
                Callback = yes =>
                {
                    // Cancel resets nothing; on yes, verb form health is cleared first and then
                    // the practice history.
                    if (yes)
                    {
                        _state.ResetVerbFormsHealth();
                        _state.ResetPracticeHistory();
                    }
                }
            };
            _dialogInteraction.Raise(dialogPayload);
        }

        private void OnCellSelection(object cellViewModel)
        {
            // Switch and input cells are ignored here; only action cells, such as the reset row,
            // respond to a tap.
            if (cellViewModel is ActionCellViewModel action)
            {
                action.Action();
            }
        }
    }
}
