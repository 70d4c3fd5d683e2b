/*
 * Builds the practice filter table. It has switches for the three verb endings and three
 * regularity kinds, which State stores as flags, two input cells for the rank range, and two
 * action rows that enable or disable every verb. After each flag change, that section's switches
 * are re-evaluated so the last enabled flag cannot be turned off. Each bulk action first counts
 * the verbs it would change. It then raises a yes/no dialog showing that count, or a plain alert
 * when nothing would change, so the view has to handle both AlertInteraction and
 * DialogInteraction.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace TorriVo.Core.ViewModels
{
    public class FiltersViewModel : ThemedViewModel, ITableViewModel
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
        /// Raised only when a bulk action would change no verb; its payload has a title and an OK
        /// label but no callback.
        /// </summary>
        private readonly MvxInteraction<OkAlertPayload> _alertInteraction;
        public IMvxInteraction<OkAlertPayload> AlertInteraction => _alertInteraction;

        /// <summary>
        /// Raised to confirm a bulk action; its callback runs the State change only on yes.
        /// </summary>
        private readonly MvxInteraction<YesNoDialogPayload> _dialogInteraction;
        public IMvxInteraction<YesNoDialogPayload> DialogInteraction => _dialogInteraction;

        private readonly State _state;
        /// <summary>
        /// Kept as fields because the two Update…Switches methods walk their items after UpdateRows
        /// has built them; both are null before the first appearance.
        /// </summary>
        private SectionViewModel _endingsSection;
        private SectionViewModel _regularitySection;

        public FiltersViewModel(State state, Theme theme) : base(theme)
        {
            _state = state;
            ScreenTitle = Tools.GetText(nameof(SettingsViewModel), "practice.filters");
            OnCellSelectionCommand = new MvxCommand<object>(OnCellSelection);
            _alertInteraction = new MvxInteraction<OkAlertPayload>();
            _dialogInteraction = new MvxInteraction<YesNoDialogPayload>();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Rebuilt on each appearance so every cell starts from the current State flags and
            // values.
            UpdateRows();
        }

        private void UpdateRows()
        {
            var sections = new List<SectionViewModel>();

            _endingsSection = new SectionViewModel(Tools.GetText(this, "endings.title"), null);
            sections.Add(_endingsSection);
            // Each switch reads only its own flag with HasFlag, so it shows on whenever that
            // ending is enabled, whatever other flags are set.
            var arCell = new SwitchCellViewModel(Theme, Tools.GetText(this, "endings.ar"),
                                                 () => _state.EnabledEndings.HasFlag(EndingType.Ar),
                                                 (bool arg) => EnableEnding(EndingType.Ar, arg));
            _endingsSection.Items.Add(arCell);
            var erCell = new SwitchCellViewModel(Theme, Tools.GetText(this, "endings.er"),
                                                 () => _state.EnabledEndings.HasFlag(EndingType.Er),
                                                 (bool arg) => EnableEnding(EndingType.Er, arg));
            _endingsSection.Items.Add(erCell);
            var irCell = new SwitchCellViewModel(Theme, Tools.GetText(this, "endings.ir"),
                                                 () => _state.EnabledEndings.HasFlag(EndingType.Ir),
                                                 (bool arg) => EnableEnding(EndingType.Ir, arg));
            _endingsSection.Items.Add(irCell);

            // Unlike the other sections, this one has footer text as well as a title.
            _regularitySection = new SectionViewModel(Tools.GetText(this, "regularity.title"), Tools.GetText(this, "regularity.footer"));
            sections.Add(_regularitySection);
            var regularCell = new SwitchCellViewModel(Theme, Tools.GetText(this, "regularity.regular"),
                                                      () => _state.EnabledRegularity.HasFlag(RegularityType.Regular),
                                                      (bool arg) => EnableRegularity(RegularityType.Regular, arg));
            _regularitySection.Items.Add(regularCell);
            var irregularCell = new SwitchCellViewModel(Theme, Tools.GetText(this, "regularity.irregular"),
                                                        () => _state.EnabledRegularity.HasFlag(RegularityType.Irregular),
                                                        (bool arg) => EnableRegularity(RegularityType.Irregular, arg));
            _regularitySection.Items.Add(irregularCell);
            var orthographyCell = new SwitchCellViewModel(Theme, Tools.GetText(this, "regularity.orthography"),
                                                          () => _state.EnabledRegularity.HasFlag(RegularityType.Orthography),
                                                          (bool arg) => EnableRegularity(RegularityType.Orthography, arg));
            _regularitySection.Items.Add(orthographyCell);

            var rankRangeSection = new SectionViewModel(Tools.GetText(this, "rankRange.title"), null);
            sections.Add(rankRangeSection);
            // The start cell gets 1 and 999 as its last two arguments, and the end cell gets 2 and
            // 1000, one above each of the start cell's values.
            var rankRangeStartCell = new InputCellViewModel(Theme, Tools.GetText(this, "rankRange.start"),
                                                            () => _state.PracticeRangeStart,
                                                            (int arg) => _state.PracticeRangeStart = arg,
                                                            1, 999);
            rankRangeSection.Items.Add(rankRangeStartCell);
            var rankRangeEndCell = new InputCellViewModel(Theme, Tools.GetText(this, "rankRange.end"),
                                                          () => _state.PracticeRangeEnd,
                                                          (int arg) => _state.PracticeRangeEnd = arg,
                                                          2, 1000);
            rankRangeSection.Items.Add(rankRangeEndCell);

            var resetSection = new SectionViewModel(Tools.GetText(this, "reset.title"), null);
            sections.Add(resetSection);
            var resetEnableCell = new ActionCellViewModel(Tools.GetText(this, "reset.enableAll"), EnableAllVerbs);
            resetSection.Items.Add(resetEnableCell);
            var resetDisableCell = new ActionCellViewModel(Tools.GetText(this, "reset.disableAll"), DisableAllVerbs);
            resetSection.Items.Add(resetDisableCell);

            Sections = sections;
            // Both updates run after Sections is set, so the lock on a single remaining flag
            // already applies when the table first shows.
            UpdateEndingSwitches();
            UpdateRegularitySwitches();
        }

        private void UpdateEndingSwitches()
        {
            // True only when exactly one ending is enabled, because equality with a single flag
            // fails for any combination. Example: with only Er set, the Er switch is on and gets
            // InputEnabled false, while Ar and Ir stay usable, so endings can be added but the
            // last one cannot be removed.
            var isSolelyEnded = _state.EnabledEndings == EndingType.Ar ||
                                _state.EnabledEndings == EndingType.Er ||
                                _state.EnabledEndings == EndingType.Ir;
            foreach (var item in _endingsSection.Items)
            {
                if (item is SwitchCellViewModel row)
                {
                    if (isSolelyEnded)
                    {
                        row.InputEnabled = !row.IsOn;
                    }
                    else
                    {
                        // With two or more flags set, or none, every switch can be toggled.
                        row.InputEnabled = true;
                    }
                }
            }
        }

        private void UpdateRegularitySwitches()
        {
            // The same rule as for endings applies: a single enabled regularity locks its own
            // switch, so at least one kind stays selected.
            var isSolelyEnded = _state.EnabledRegularity == RegularityType.Regular ||
                                _state.EnabledRegularity == RegularityType.Orthography ||
                                _state.EnabledRegularity == RegularityType.Irregular;
            foreach (var item in _regularitySection.Items)
            {
                if (item is SwitchCellViewModel row)
                {
                    if (isSolelyEnded)
                    {
                        row.InputEnabled = !row.IsOn;
                    }
                    else
                    {
                        row.InputEnabled = true;
                    }
                }
            }
        }

        private void OnCellSelection(object cellViewModel)
        {
            if (cellViewModel is ActionCellViewModel action)
            {
                action.Action();
            }
        }

        private void EnableEnding(EndingType ending, bool enable)
        {
            // State is written first so that the switch states computed next see the new flags.
            _state.EnableEnding(ending, enable);
            UpdateEndingSwitches();
        }

        private void EnableRegularity(RegularityType regularity, bool enable)
        {
            _state.EnableRegularity(regularity, enable);
            UpdateRegularitySwitches();
        }

        private void EnableAllVerbs()
        {
            var key = "enableAll";
            // Example: with 30 disabled verbs, the dialog offers to enable 30; with none disabled,
            // only the alert is shown because there is nothing to enable.
            var disabledVerbCount = _state.DisabledVerbCount();
            if (disabledVerbCount > 0)
            {
                RequestResetDialog(key, disabledVerbCount, _state.EnableAllVerbs);
            }
            else
            {
                RequestResetAlert(key);
            }
        }

        private void DisableAllVerbs()
        {
            var key = "disableAll";
            var disabledVerbCount = _state.DisabledVerbCount();
            // The size of the list SelectVerbs returns with these arguments is the total that the
            // disabled count is compared against.
            var totalVerbCount = _state.SelectVerbs(false, 0, int.MaxValue).Count;
            if (disabledVerbCount < totalVerbCount)
            {
                // Example: 100 verbs in total with 30 disabled gives 70 in the dialog; once the
                // disabled count equals the total, the alert is shown instead.
                var count = totalVerbCount - disabledVerbCount;
                RequestResetDialog(key, count, _state.DisableAllVerbs);
            }
            else
            {
                RequestResetAlert(key);
            }
        }

        private void RequestResetDialog(string key, int count, Action callback)
        {
            // Text keys are built from the key, e.g. reset.enableAll.dialog.description, and the
            // title and yes button follow the same pattern; the cancel label is shared text.
            var description = Tools.GetText(this, "reset." + key + ".dialog.description");
            if (count > 0)
            {
                // The count goes into the description through string.Format, which fills a {0}
                // placeholder in the text; both callers only reach this point with a count above
                // zero.
                description = string.Format(description, count);
            }
            var dialogPayload = new YesNoDialogPayload
            {
                Title = Tools.GetText(this, "reset." + key + ".dialog.title"),
                Description = description,
                YesBtnTitle  = Tools.GetText(this, "reset." + key + ".dialog.yesBtn"),
                NoBtnTitle = Tools.GetText("shared", "btn.cancel"),
                Callback = yes =>
                {
                    if (yes)
                    {
                        // The State change waits for confirmation; on no, nothing is changed.
                        callback();
                    }
                }
            };
            _dialogInteraction.Raise(dialogPayload);
        }

        private void RequestResetAlert(string key)
        {
            // Only a title, from reset.<key>.alert.title, and the shared OK label are filled in.
            var alertPayload = new OkAlertPayload
            {
                Title = Tools.GetText(this, "reset." + key + ".alert.title"),
                OkBtnTitle = Tools.GetText("shared", "btn.ok")
            };
            _alertInteraction.Raise(alertPayload);
        }
    }
}
