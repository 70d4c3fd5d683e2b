/*
 * Builds the screen where the user chooses which conjugation paradigms to practice. The general
 * section holds two switches whose callbacks write State and then rebuild every section, because
 * both change the section list. One turns section and row names into Spanish, and the other adds
 * or removes the progressive section. Each later section lists the valid paradigms for one mood
 * and perfect flag: purchased ones as switches bound to State.ParadigmIsEnabled, the rest as Pro
 * cells that open the Pro tab. UpdateSwitches runs after every rebuild and every paradigm toggle,
 * and it stops the last enabled paradigm from being switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace TorriVo.Core.ViewModels
{
    public class ParadigmsViewModel : ThemedViewModel, ITableViewModel
    {
        public string ScreenTitle { get; }
        public MvxCommand<object> OnCellSelectionCommand { get; }

        public List<SectionViewModel> Sections
        {
            get => _sections;
            set => SetProperty(ref _sections, value);
        }

        private List<SectionViewModel> _sections;

        private readonly IMvxNavigationService _navigationService;
        private readonly State _state;
        private SectionViewModel _generalSection;
        private SwitchCellViewModel _useProgressiveParadigms;

        public ParadigmsViewModel(IMvxNavigationService navigationService, State state, Theme theme) : base(theme)
        {
            _navigationService = navigationService;
            _state = state;

            ScreenTitle = Tools.GetText(nameof(SettingsViewModel), "practice.paradigms");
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

            _generalSection = new SectionViewModel(Tools.GetText("shared", "sectionTitles.general"), footer: Tools.GetText(this, "general.footer"));
            sections.Add(_generalSection);

            var useSpanishParadigmNamesOption = new SwitchCellViewModel(Theme, Tools.GetText(this, "general.useSpanishParadigmNames"),
                () => _state.UseSpanishParadigmNames, (arg) =>
                {
                    _state.UseSpanishParadigmNames = arg;
                    UpdateRows();
                });
            _generalSection.Items.Add(useSpanishParadigmNamesOption);

            _useProgressiveParadigms = new SwitchCellViewModel(Theme, Tools.GetText(this, "general.useProgressiveParadigms"),
                () => _state.UseProgressiveParadigms, (arg) =>
                {
                    _state.UseProgressiveParadigms = arg;
                    UpdateRows();
                });
            _generalSection.Items.Add(_useProgressiveParadigms);

            // Section order is indicative, then progressive only when it is turned on, then
            // subjunctive, imperative, perfect indicative and perfect subjunctive.
            CreateParadigmSection(MoodType.Indicative, false, sections);
            if (_state.UseProgressiveParadigms)
            {
                CreateParadigmSection(MoodType.Progressive, false, sections);
            }
            CreateParadigmSection(MoodType.Subjunctive, false, sections);
            CreateParadigmSection(MoodType.Imperative, false, sections);

            CreateParadigmSection(MoodType.Indicative, true, sections);
            CreateParadigmSection(MoodType.Subjunctive, true, sections);

            Sections = sections;
            // Must come after the Sections assignment, because UpdateSwitches walks Sections.
            UpdateSwitches();
        }

        private void UpdateSwitches()
        {
            var enabledParadigms = _state.SelectEnabledAndPurchasedParadigms();

            // Locks the progressive toggle when hiding progressive could leave nothing to
            // practice. With three enabled paradigms it stays usable, and with one indicative
            // paradigm it stays usable. With only a progressive one enabled, or none, it is
            // locked.
            _useProgressiveParadigms.InputEnabled = enabledParadigms.Count > 1 || (enabledParadigms.Count > 0 && enabledParadigms[0].Mood != MoodType.Progressive);

            foreach (var section in Sections)
            {
                // Skips the general section, so this rule does not touch its switches; the type
                // test below also skips Pro cells.
                if (section != _generalSection)
                {
                    foreach (var item in section.Items)
                    {
                        if (item is SwitchCellViewModel switchCell)
                        {
                            // With exactly one enabled paradigm, the switch that is on is locked
                            // and every other switch stays usable. With zero or several enabled,
                            // every switch is usable.
                            switchCell.InputEnabled = enabledParadigms.Count == 1 ? !switchCell.IsOn : true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one section titled by NameForParadigmSection. It fills the section from
        /// Paradigm.ValidParadigms filtered to this mood and perfect flag, keeping the order that
        /// method returns.
        /// </summary>
        private void CreateParadigmSection(MoodType mood, bool isPerfect, List<SectionViewModel> allSections)
        {
            var section = new SectionViewModel(NameForParadigmSection(mood, isPerfect));
            allSections.Add(section);

            var useSpanishParadigmNames = _state.UseSpanishParadigmNames;

            foreach (var paradigm in Paradigm.ValidParadigms().Where(p => p.Mood == mood && p.IsPerfect == isPerfect).ToList())
            {
                // Tablets get full names and other devices get shortened ones; both follow the
                // Spanish-names setting.
                var name = DeviceInfo.Idiom == DeviceIdiom.Tablet ? paradigm.FullName(useSpanishParadigmNames) : paradigm.ShortenedName(useSpanishParadigmNames);

                if (_state.ParadigmIsPurchased(paradigm))
                {
                    // A toggle here only refreshes the switch locks instead of rebuilding, since
                    // the section layout does not depend on which paradigms are enabled.
                    var cell = new SwitchCellViewModel(Theme, name, () => _state.ParadigmIsEnabled(paradigm),
                        (arg) =>
                        {
                            _state.EnableParadigm(paradigm, arg);
                            UpdateSwitches();
                        });
                    section.Items.Add(cell);
                }
                else
                {
                    var proCell = new ProCellViewModel(Theme, name);
                    section.Items.Add(proCell);
                }
            }
        }

        /// <summary>
        /// With Spanish names, the title is the mood name from ResolveTenseAndMoodNames, with "
        /// Perfecto" added for perfect sections. Present tense is passed only to obtain that name,
        /// and only the second item of the result is used. Otherwise localized titles are chosen by
        /// mood, and by the perfect flag for indicative and subjunctive; imperative and progressive
        /// ignore the flag.
        /// </summary>
        private string NameForParadigmSection(MoodType mood, bool isPerfect)
        {
            if (_state.UseSpanishParadigmNames)
            {
                var names = Paradigm.ResolveTenseAndMoodNames(_state.UseSpanishParadigmNames, mood, tense: TenseType.Present, false);
                var moodName = names.Item2;
                if (isPerfect)
                {
                    moodName += " Perfecto";
                }
                return moodName;
            }
            else
            {
                if (mood == MoodType.Imperative)
                {
                    return Tools.GetText("paradigms", "imperative.title");
                }
                else if (mood == MoodType.Indicative)
                {
                    if (isPerfect)
                    {
                        return Tools.GetText("paradigms", "indicative.perfect.title");
                    }
                    else
                    {
                        return Tools.GetText("paradigms", "indicative.title");
                    }
                }
                else if (mood == MoodType.Subjunctive)
                {
                    if (isPerfect)
                    {
                        return Tools.GetText("paradigms", "subjunctive.perfect.title");
                    }
                    else
                    {
                        return Tools.GetText("paradigms", "subjunctive.title");
                    }
                }
                else if (mood == MoodType.Progressive)
                {
                    return Tools.GetText("paradigms", "progressive.title");
                }
            }

            // Reached only with English names and a mood outside the four handled above;
            // UpdateRows passes only those four.
            throw new Exception("Can't find section name for: " + mood.ToString() + ", perfect: " + isPerfect.ToString());
        }

        /// <summary>
        /// Switch cells act through their own callbacks, so only Pro cells are handled here, by
        /// asking the presenter to activate the Pro tab.
        /// </summary>
        private void OnCellSelection(object cellViewModel)
        {
            if (cellViewModel is ProCellViewModel cell)
            {
                var hint = new ActivateTabHint(typeof(ProViewModel));
                _navigationService.ChangePresentation(hint);
            }
        }
    }
}
