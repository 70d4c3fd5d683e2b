/*
 * Drives the settings tab and defines the cell and section types that the settings-style screens
 * share. SettingsViewModel rebuilds its sections on every appearance: general options, practice
 * rows that open sub-screens, rhyme options, and a feedback section whose footer shows the app's
 * version and build. Taps are routed by type tests. Action rows run their Action, and Pro rows ask
 * the presenter to switch to the Pro tab through ActivateTabHint. Switch rows write State through
 * the callbacks they were built with, and submenu rows take a function for their detail text plus
 * a navigation action. SectionViewModel holds a mixed list of these cells, and InputCellViewModel
 * clamps numeric input to a range before storing it.
 */
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace TorriVo.Core.ViewModels
{
    public class SettingsViewModel : TabViewModel, ITableViewModel
    {
        /// <summary>
        /// Passed to TabViewModel to identify this tab.
        /// </summary>
        public static readonly string Id = "tab_settings";
        public MvxCommand<object> OnCellSelectionCommand { get; }

        public List<SectionViewModel> Sections
        {
            get => _sections;
            set => SetProperty(ref _sections, value);
        }

        private List<SectionViewModel> _sections;
        private readonly MvxInteraction<OkAlertPayload> _alertInteraction;
        public IMvxInteraction<OkAlertPayload> AlertInteraction => _alertInteraction;

        private readonly IMvxNavigationService _navigationService;
        private readonly State _state;
        private readonly IPronunciationService _pronunciationService;

        public SettingsViewModel(IMvxNavigationService navigationService, State state, Theme theme, IPronunciationService pronunciationService) : base(Id, theme)
        {
            _navigationService = navigationService;
            _state = state;
            _pronunciationService = pronunciationService;

            _alertInteraction = new MvxInteraction<OkAlertPayload>();
            OnCellSelectionCommand = new MvxCommand<object>(OnCellSelection);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Rebuilding on appear keeps submenu details, such as theme style and reminder time,
            // in step with changes made on the screens they open.
            UpdateRows();
        }

        private void UpdateRows()
        {
            var sections = new List<SectionViewModel>();

            var generalSection = new SectionViewModel(header: Tools.GetText("shared", "sectionTitles.general"));
            sections.Add(generalSection);

            var useVoseoOption = new SwitchCellViewModel(Theme, Tools.GetText(this, "general.useVoseo"), () => _state.UseVoseo, (arg) => _state.UseVoseo = arg);
            generalSection.Items.Add(useVoseoOption);

            var themeStyleOption = new SubmenuSelectionCellViewModel(Tools.GetText(this, "general.themeStyle"),
                NavigateToAppearance, GetThemeStyleSettingName);
            generalSection.Items.Add(themeStyleOption);

            var notificationsOption = new SubmenuSelectionCellViewModel(Tools.GetText(this, "general.reminders"), NavigateToReminders, GetReminderTime);
            generalSection.Items.Add(notificationsOption);

            var practiceSection = new SectionViewModel(header: Tools.GetText(this, "practice.title"));
            sections.Add(practiceSection);

            var paradigmsOption = new ActionCellViewModel(Tools.GetText(this, "practice.paradigms"), NavigateToParadigms);
            practiceSection.Items.Add(paradigmsOption);

            var filtersOption = new ActionCellViewModel(Tools.GetText(this, "practice.filters"), NavigateToFilters);
            practiceSection.Items.Add(filtersOption);

            var infinitivesOption = new ActionCellViewModel(Tools.GetText(this, "practice.infinitives"), NavigateToInfinitives);
            practiceSection.Items.Add(infinitivesOption);

            var answersOption = new ActionCellViewModel(Tools.GetText(this, "practice.answers"), NavigateToAnswers);
            practiceSection.Items.Add(answersOption);

            var rhymesSection = new SectionViewModel(header: Tools.GetText("RhymesViewModel", "tab.name"));
            sections.Add(rhymesSection);

            var useEnglishToSpanishInRhymes = new SwitchCellViewModel(Theme, Tools.GetText(this, "rhymes.useEnglishToSpanish"),
                () => _state.UseEnglishToSpanishInRhymes, (arg) => _state.UseEnglishToSpanishInRhymes = arg);
            rhymesSection.Items.Add(useEnglishToSpanishInRhymes);

            // Auto-pronounce appears only when the pronunciation service reports it can speak
            // Spanish; otherwise the row is left out, not disabled.
            if (_pronunciationService.CanPronounceSpanish())
            {
                var autoPronounceOption = new SwitchCellViewModel(Theme, Tools.GetText(this, "rhymes.autoPronounceRhymes"),
                    () => _state.AutoPronounceRhymes, (arg) => _state.AutoPronounceRhymes = arg);
                rhymesSection.Items.Add(autoPronounceOption);
            }

            var shuffleOption = new SwitchCellViewModel(Theme, Tools.GetText(this, "rhymes.shuffle"), () => _state.ShuffleRhymes, (arg) => _state.ShuffleRhymes = arg);
            rhymesSection.Items.Add(shuffleOption);

            var shortRhymesOption = new SwitchCellViewModel(Theme, Tools.GetText(this, "rhymes.useShortRhymes"), () => _state.UseShortRhymes, (arg) => _state.UseShortRhymes = arg);
            rhymesSection.Items.Add(shortRhymesOption);

            // Medium and long rhyme lengths are switches only when IsProVersion is set. Otherwise
            // the same labels appear as Pro cells that lead to the Pro tab.
            if (_state.IsProVersion)
            {
                var mediumRhymesOption = new SwitchCellViewModel(Theme, Tools.GetText(this, "rhymes.useMediumRhymes"), () => _state.UseMediumRhymes, (arg) => _state.UseMediumRhymes = arg);
                rhymesSection.Items.Add(mediumRhymesOption);

                var longRhymesOption = new SwitchCellViewModel(Theme, Tools.GetText(this, "rhymes.useLongRhymes"), () => _state.UseLongRhymes, (arg) => _state.UseLongRhymes = arg);
                rhymesSection.Items.Add(longRhymesOption);
            }
            else
            {
                var mediumProCell = new ProCellViewModel(Theme, Tools.GetText(this, "rhymes.useMediumRhymes"));
                rhymesSection.Items.Add(mediumProCell);

                var longProCell = new ProCellViewModel(Theme, Tools.GetText(this, "rhymes.useLongRhymes"));
                rhymesSection.Items.Add(longProCell);
            }

            // For example, version "2.3" with build "41" gives "v2.3 (41)". It becomes the
            // feedback section's footer, the second constructor argument.
            var versionNumier = "v" + AppInfo.VersionString + " (" + AppInfo.BuildString + ")";
            var feedbackSection = new SectionViewModel(Tools.GetText(this, "feedback.title"), versionNumier);
            sections.Add(feedbackSection);

            var feedbackOption = new ActionCellViewModel(Tools.GetText(this, "feedback.contact"), TryContact);
            feedbackSection.Items.Add(feedbackOption);

            // The review row is added only when IsProVersion is set, and it runs
            // State.OpenStoreReviewPage directly as its action.
            if (_state.IsProVersion)
            {
                var reviewOption = new ActionCellViewModel(Tools.GetText(this, "feedback.review"), _state.OpenStoreReviewPage);
                feedbackSection.Items.Add(reviewOption);
            }

            Sections = sections;
        }

        /// <summary>
        /// Pro cells are tested first, action cells run their stored delegate, and all other cells
        /// are ignored here.
        /// </summary>
        private void OnCellSelection(object cellViewModel)
        {
            if (cellViewModel is ProCellViewModel cell)
            {
                var hint = new ActivateTabHint(typeof(ProViewModel));
                _navigationService.ChangePresentation(hint);
            }
            else if (cellViewModel is ActionCellViewModel actionCellViewModel)
            {
                actionCellViewModel.Action();
            }
        }

        /// <summary>
        /// Detail text for the theme row. Light and Dark get their own labels from
        /// AppearanceViewModel's text table, and any other setting shows the auto label.
        /// </summary>
        private string GetThemeStyleSettingName()
        {
            if (Theme.StyleSetting == ThemeStyleSetting.Light)
            {
                return Tools.GetText("AppearanceViewModel", "light");
            }
            else if (Theme.StyleSetting == ThemeStyleSetting.Dark)
            {
                return Tools.GetText("AppearanceViewModel", "dark");
            }
            else
            {
                return Tools.GetText("AppearanceViewModel", "auto");
            }
        }

        /// <summary>
        /// Shows no detail while reminders are off; otherwise shows the stored time in the current
        /// culture's short time format.
        /// </summary>
        private string GetReminderTime()
        {
            if (_state.UseReminders)
            {
                return _state.ReminderTime.ToShortTimeString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Declared async void, so nothing awaits it. FeatureNotSupportedException, raised where
        /// the device cannot compose email, and any other exception from composing both fall back
        /// to the web contact form carrying the same text.
        /// </summary>
        private async void TryContact()
        {
            // Booleans become 1 or 0. For example, IsProVersion true, typing off and a range of 1
            // to 50 give "1/0, <regularity>, <endings>, 1-50".
            var userSettings = System.Convert.ToInt32(_state.IsProVersion).ToString() + "/" + System.Convert.ToInt32(_state.UseTypingToAnswer).ToString() + ", " + _state.EnabledRegularity.ToString() + ", " +
                _state.EnabledEndings.ToString() + ", " + _state.PracticeRangeStart.ToString() + "-" + _state.PracticeRangeEnd.ToString();

            var display = DeviceDisplay.MainDisplayInfo;
            // Added to the message body, so support requests carry the device model, OS version,
            // screen size in pixels and the settings summary.
            var formText = "\n\n########\nPlease keep this information for support requests\n" +
            "Device: " + DeviceInfo.Manufacturer + " " + DeviceInfo.Model + "\n" +
            "Operating system: " + DeviceInfo.Platform.ToString() + " " + DeviceInfo.VersionString + "\n" +
            "Screen: " + display.Width.ToString() + "x" + display.Height.ToString() + "px\n" +
            "App settings: " + userSettings;

            try
            {
                await Email.ComposeAsync(new EmailMessage
                {
                    To = new List<string> { "contact@valrovik.com" },
                    Body = formText
                });
            }
            catch (FeatureNotSupportedException)
            {
                OpenContactForm(formText);
            }
            catch (System.Exception)
            {
                OpenContactForm(formText);
            }
        }

        /// <summary>
        /// URL-encodes the text into a query parameter so that line breaks and symbols survive. The
        /// browser task is resolved from the IoC container at call time, not injected.
        /// </summary>
        private void OpenContactForm(string text)
        {
            var url = "https://valrovik.com/contact/?debugInfo=" + System.Web.HttpUtility.UrlEncode(text);
            var task = Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>();
            task.ShowWebPage(url);
        }

        private void NavigateToAppearance()
        {
            _navigationService.Navigate<AppearanceViewModel>();
        }

        private void NavigateToReminders()
        {
            _navigationService.Navigate<RemindersViewModel>();
        }

        private void NavigateToParadigms()
        {
            _navigationService.Navigate<ParadigmsViewModel>();
        }

        private void NavigateToFilters()
        {
            _navigationService.Navigate<FiltersViewModel>();
        }

        private void NavigateToInfinitives()
        {
            _navigationService.Navigate<InfinitivesViewModel>();
        }

        private void NavigateToAnswers()
        {
            _navigationService.Navigate<AnswersViewModel>();
        }
    }

    /// <summary>
    /// Numeric input row: reads go straight through the getter, and writes are clamped to the range
    /// given at construction.
    /// </summary>
    public class InputCellViewModel
    {
        public Theme Theme { get; }
        public string Label { get; }

        public int Value
        {
            get { return _getter(); }
            set
            {
                // With min 1 and max 50, setting 0 stores 1 and setting 80 stores 50; in-range
                // values pass through unchanged.
                if (value < _min)
                {
                    value = _min;
                }
                else if (value > _max)
                {
                    value = _max;
                }

                _setter(value);
            }
        }

        private readonly System.Func<int> _getter;
        private readonly System.Func<int, int> _setter;
        private readonly int _min;
        private readonly int _max;

        public InputCellViewModel(Theme theme, string label, System.Func<int> getter, System.Func<int, int> setter, int min, int max)
        {
            Theme = theme;
            Label = label;
            _getter = getter;
            _setter = setter;
            _min = min;
            _max = max;
        }
    }

    /// <summary>
    /// Row for a feature outside the free tier. It carries only a label, and the OnCellSelection
    /// handlers here and in ParadigmsViewModel turn a tap on it into a switch to the Pro tab.
    /// </summary>
    public class ProCellViewModel
    {
        public Theme Theme { get; }
        public string Label { get; }

        public ProCellViewModel(Theme theme, string label)
        {
            Theme = theme;
            Label = label;
        }
    }

    /// <summary>
    /// Tappable row whose Action is invoked by the OnCellSelection handlers here and in
    /// InfinitivesViewModel.
    /// </summary>
    public class ActionCellViewModel
    {
        public string Label { get; }
        public System.Action Action { get; }

        public ActionCellViewModel(string label, System.Action action)
        {
            Label = label;
            Action = action;
        }
    }

    /// <summary>
    /// Header and footer stay null when omitted. Items is a list of object, so one section can mix
    /// switch, selection, submenu, action and Pro cells, and the handlers dispatch by type.
    /// </summary>
    public class SectionViewModel
    {
        public string Header { get; }
        public string Footer { get; }

        public List<object> Items { get; }

        public SectionViewModel(string header = null, string footer = null)
        {
            Header = header;
            Footer = footer;

            Items = new List<object>();
        }
    }

    /// <summary>
    /// Presentation hint that names the view model type whose tab should become active; it is
    /// passed to ChangePresentation and carries no bundle.
    /// </summary>
    public class ActivateTabHint : MvxPresentationHint
    {
        public System.Type ViewModelType { get; private set; }

        public ActivateTabHint(System.Type viewModelType) : base((MvxBundle)null)
        {
            ViewModelType = viewModelType;
        }
    }
}
