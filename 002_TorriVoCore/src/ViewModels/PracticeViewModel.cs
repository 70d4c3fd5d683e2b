/*
 * Drives the practice card from the state's practice queue. ShowNextVerb takes the queue's current
 * verb form id, splits it into verb, mood, tense, perfect flag and pronoun, and fills the bound
 * names, colours and hidden answer. The answer is then revealed by a tap or matched against typed
 * text. Rate records health, history and goal progress before fetching the next card. Alerts and
 * yes/no questions reach the view through two interactions. A null _verb marks an empty card,
 * which the reveal, rate, exclude, profile and pronounce paths all ignore.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Color = System.Drawing.Color;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// Practice tab: one verb form a card, taken from the practice queue. The answer is revealed
    /// by a tap or typed, then rated; a rating moves the form's health and the daily goal.
    /// </summary>
    public class PracticeViewModel : TabViewModel
    {
        public static readonly string Id = "tab_practice";

        // MARK: Instance variables

        private readonly State _state;
        private readonly IMvxNavigationService _navigationService;
        private readonly IPronunciationService _pronunciationService;
        private readonly MvxInteraction<OkAlertPayload> _alertInteraction;
        private readonly MvxInteraction<YesNoDialogPayload> _dialogInteraction;

        private Verb _verb;
        private Paradigm _paradigm;
        /// <summary>
        /// Packs verb, mood, tense, perfect flag and pronoun into one id, which
        /// Conjugation.PropertiesFromId unpacks; it is 0 while the card is empty.
        /// </summary>
        private int _verbFormId;
        /// <summary>
        /// The queue's cooldown flag as of the previous card; comparing against it raises the
        /// cooldown alert only when the queue switches over.
        /// </summary>
        private bool _usingCooldownForms;

        private string _verbName = string.Empty;
        private string _verbTranslation = string.Empty;
        private string _tenseName = string.Empty;
        private string _moodName = string.Empty;
        private string _pronoun = string.Empty;
        private string _answer = string.Empty;
        /// <summary>
        /// The current card's correct form; Answer gets the same text only once revealed, so an
        /// empty Answer means the card is unrevealed.
        /// </summary>
        private string _hiddenAnswer = string.Empty;
        private string _tapHint = string.Empty;
        private string _rateHint = string.Empty;
        private string _progressName = string.Empty;
        private string _progressText = string.Empty;
        private float _progressBar;
        /// <summary>
        /// True only after a reveal with rating on; the rate commands read it to choose between
        /// rating and revealing.
        /// </summary>
        private bool _rateIconsAreVisible;
        private Color _tenseBackgroundColor;
        private Color _tenseTextColor;
        private Color _moodBackgroundColor;
        private Color _moodTextColor;

        // MARK: Public properties

        public string VerbName { get => _verbName; private set => SetProperty(ref _verbName, value); }
        public string VerbTranslation { get => _verbTranslation; private set => SetProperty(ref _verbTranslation, value); }
        public string TenseName { get => _tenseName; private set => SetProperty(ref _tenseName, value); }
        public string MoodName { get => _moodName; private set => SetProperty(ref _moodName, value); }
        public string Pronoun { get => _pronoun; private set => SetProperty(ref _pronoun, value); }
        public string Answer { get => _answer; private set => SetProperty(ref _answer, value); }
        public string HiddenAnswer { get => _hiddenAnswer; private set => SetProperty(ref _hiddenAnswer, value); }
        public string TapHint { get => _tapHint; private set => SetProperty(ref _tapHint, value); }
        public string RateHint { get => _rateHint; private set => SetProperty(ref _rateHint, value); }
        public string ProgressName { get => _progressName; private set => SetProperty(ref _progressName, value); }
        public string ProgressText { get => _progressText; private set => SetProperty(ref _progressText, value); }
        public float ProgressBar { get => _progressBar; private set => SetProperty(ref _progressBar, value); }
        public bool RateIconsAreVisible { get => _rateIconsAreVisible; private set => SetProperty(ref _rateIconsAreVisible, value); }
        public Color TenseBackgroundColor { get => _tenseBackgroundColor; private set => SetProperty(ref _tenseBackgroundColor, value); }
        public Color TenseTextColor { get => _tenseTextColor; private set => SetProperty(ref _tenseTextColor, value); }
        public Color MoodBackgroundColor { get => _moodBackgroundColor; private set => SetProperty(ref _moodBackgroundColor, value); }
        public Color MoodTextColor { get => _moodTextColor; private set => SetProperty(ref _moodTextColor, value); }

        /// <summary>
        /// Read straight from State on each access, with no change notification of their own.
        /// </summary>
        public bool UseTypingToAnswer => _state.UseTypingToAnswer;
        public bool RateAnswers => _state.RateAnswers;
        public string AxIncorrectBtn => Tools.GetText(this, "ax.incorrect");
        public string AxCorrectBtn => Tools.GetText(this, "ax.correct");

        public IMvxCommand ShowAnswerCommand { get; }
        public IMvxCommand ExcludeVerbFormCommand { get; }
        public IMvxCommand RateIncorrectCommand { get; }
        public IMvxCommand RateCorrectCommand { get; }
        public IMvxCommand ShowHistoryCommand { get; }
        public IMvxCommand ShowVerbProfileCommand { get; }
        public IMvxCommand PronounceCommand { get; }
        public IMvxCommand UpdateProgressCommand { get; }

        /// <summary>
        /// Views subscribe to these two to show alerts and yes/no dialogs; the view model only
        /// raises them.
        /// </summary>
        public IMvxInteraction<OkAlertPayload> AlertInteraction => _alertInteraction;
        public IMvxInteraction<YesNoDialogPayload> DialogInteraction => _dialogInteraction;

        public PracticeViewModel(State state, Theme theme, IMvxNavigationService navigationService, IPronunciationService pronunciationService) : base(Id, theme)
        {
            _state = state;
            _navigationService = navigationService;
            _pronunciationService = pronunciationService;
            _alertInteraction = new MvxInteraction<OkAlertPayload>();
            _dialogInteraction = new MvxInteraction<YesNoDialogPayload>();

            ShowAnswerCommand = new MvxCommand(ShowAnswerOrNext);
            ExcludeVerbFormCommand = new MvxCommand(AskToExcludeVerbForm);
            // Until the rate icons show, their touch areas act as a tap on the card.
            RateIncorrectCommand = new MvxCommand(() => { if (RateIconsAreVisible) Rate(false); else ShowAnswerOrNext(); });
            RateCorrectCommand = new MvxCommand(() => { if (RateIconsAreVisible) Rate(true); else ShowAnswerOrNext(); });
            ShowHistoryCommand = new MvxCommand(() => _navigationService.Navigate<HistoryViewModel>());
            ShowVerbProfileCommand = new MvxCommand(ShowVerbProfile);
            PronounceCommand = new MvxCommand(Pronounce);
            UpdateProgressCommand = new MvxCommand(UpdateProgress);
        }

        // MARK: Lifecycle

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // CheckDailyGoal runs before UpdateProgress reads GoalProgress, so whatever it changes
            // shows in the bar.
            _state.CheckDailyGoal();
            UpdateProgress();

            // Settings changed on other screens flag a rebuild; the card shown may no longer
            // belong to practice then.
            if (_state.Queues.PracticeNeedsRebuilding || _verb == null)
            {
                // _verb is null on first appearance and after an empty queue, so each appearance
                // tries again.
                _state.Queues.RebuildPractice();
                ShowNextVerb();
            }
            else
            {
                // The same card is kept; only the names are refreshed, since they follow the
                // infinitive and paradigm-name settings.
                UpdateNames();
            }
        }

        // MARK: Public methods

        public void UpdateParadigmColors()
        {
            if (_paradigm == null) return;

            // ImperfectAlt shares the imperfect colours, and any tense not listed takes the
            // imperative colours.
            switch (_paradigm.Tense)
            {
                case TenseType.Present:
                    (TenseBackgroundColor, TenseTextColor) = (Theme.Present, Theme.PresentText);
                    break;
                case TenseType.Preterite:
                    (TenseBackgroundColor, TenseTextColor) = (Theme.Preterite, Theme.PreteriteText);
                    break;
                case TenseType.Imperfect:
                case TenseType.ImperfectAlt:
                    (TenseBackgroundColor, TenseTextColor) = (Theme.Imperfect, Theme.ImperfectText);
                    break;
                case TenseType.Past:
                    (TenseBackgroundColor, TenseTextColor) = (Theme.Past, Theme.PastText);
                    break;
                case TenseType.Conditional:
                    (TenseBackgroundColor, TenseTextColor) = (Theme.Conditional, Theme.ConditionalText);
                    break;
                case TenseType.Future:
                    (TenseBackgroundColor, TenseTextColor) = (Theme.Future, Theme.FutureText);
                    break;
                default:
                    (TenseBackgroundColor, TenseTextColor) = (Theme.Imperative, Theme.ImperativeText);
                    break;
            }

            // Any mood not listed, the indicative among them, gets the plain coloured background
            // with secondary text.
            switch (_paradigm.Mood)
            {
                case MoodType.Subjunctive:
                    (MoodBackgroundColor, MoodTextColor) = (Theme.Subjunctive, Theme.SubjunctiveText);
                    break;
                case MoodType.Imperative:
                    (MoodBackgroundColor, MoodTextColor) = (Theme.Imperative, Theme.ImperativeText);
                    break;
                case MoodType.Progressive:
                    (MoodBackgroundColor, MoodTextColor) = (Theme.Progressive, Theme.ProgressiveText);
                    break;
                default:
                    (MoodBackgroundColor, MoodTextColor) = (Theme.ColoredBackground, Theme.SecondaryText);
                    break;
            }
        }

        public bool TypedAnswerIsCorrect(string typedAnswer)
        {
            // Trims and compares case-insensitively under the current culture, but accents still
            // count: 'Hablo ' matches 'hablo', while 'hable' does not match 'hablé'. An empty
            // hidden answer never matches, so an empty card is never answered correctly.
            return HiddenAnswer.Length > 0 && string.Equals((typedAnswer ?? string.Empty).Trim(), HiddenAnswer, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// One colour a typed character: correct, a letter right but for its accent (Missing), or
        /// wrong. Null while highlighting is off.
        /// </summary>
        public List<TypedAnswerColor> ColorsForTypedAnswer(string typedAnswer)
        {
            // An empty string gives an empty list.
            if (!_state.HighlightTypedAnswers || typedAnswer == null) return null;

            var colors = new List<TypedAnswerColor>();
            // Positions are compared one by one, so a left-out letter shifts every one after it:
            // 'habo' against 'hablo' gives Correct three times, then Incorrect.
            for (var i = 0; i < typedAnswer.Length; i++)
            {
                if (i >= HiddenAnswer.Length)
                {
                    // Letters typed past the answer's end are Incorrect; a shorter typed answer
                    // just gets fewer colours.
                    colors.Add(TypedAnswerColor.Incorrect);
                }
                else if (SameLetter(typedAnswer[i], HiddenAnswer[i]))
                {
                    colors.Add(TypedAnswerColor.Correct);
                }
                else if (SameLetter(WithoutAccent(typedAnswer[i]), WithoutAccent(HiddenAnswer[i])))
                {
                    // Both sides lose their accent first, so 'o' typed for 'ó' and 'ó' typed for
                    // 'o' are both Missing.
                    colors.Add(TypedAnswerColor.Missing);
                }
                else
                {
                    colors.Add(TypedAnswerColor.Incorrect);
                }
            }
            return colors;
        }

        /// <summary>
        /// Keeps the correct start of what was typed and adds the answer's next letter.
        /// </summary>
        public string GetTypingHint(string typedAnswer)
        {
            typedAnswer = typedAnswer ?? string.Empty;
            var correctLength = 0;
            // Counts the matching prefix, case-insensitive but accent-sensitive, and stops at the
            // first difference or at either end.
            while (correctLength < typedAnswer.Length && correctLength < HiddenAnswer.Length && SameLetter(typedAnswer[correctLength], HiddenAnswer[correctLength]))
            {
                correctLength++;
            }
            // The length is capped at the answer's. With answer 'hablamos' and 'habx' typed, 3
            // letters match and it returns 'habl'. With the whole answer typed it returns the
            // whole answer, and an empty hidden answer returns an empty string.
            return HiddenAnswer.Substring(0, Math.Min(correctLength + 1, HiddenAnswer.Length));
        }

        public void UpdateTypedAnswerHint(string typedAnswer)
        {
            // The hint changes as soon as anything is typed and changes back when the field is
            // emptied.
            TapHint = Tools.GetText(this, string.IsNullOrEmpty(typedAnswer) ? "hint.typing.line" : "hint.typing.answer");
        }

        /// <summary>
        /// Null moves on to the next card without a rating.
        /// </summary>
        public void RateTypedAnswer(bool? isCorrect)
        {
            if (isCorrect.HasValue)
            {
                Rate(isCorrect.Value);
            }
            else
            {
                ShowNextVerb();
            }
        }

        // MARK: Private part

        private void ShowNextVerb()
        {
            // False means the queue has nothing to serve: the card is cleared first so nothing
            // stale stays shown, then the reason is told.
            if (!_state.Queues.PrepareNextVerb())
            {
                ClearCard();
                ShowNoVerbsAlert();
                return;
            }

            // Resting forms are served early only when nothing else is left; that is told once.
            if (_state.Queues.UsingCooldownForms && !_usingCooldownForms)
            {
                _alertInteraction.Raise(new OkAlertPayload
                {
                    Title = Tools.GetText(this, "dialog.cooldownForms.title"),
                    Description = Tools.GetText(this, "dialog.cooldownForms.description"),
                    OkBtnTitle = Tools.GetText("shared", "btn.ok"),
                });
            }
            // Stored after the check, so going back to normal forms and then to resting ones again
            // raises the alert once more.
            _usingCooldownForms = _state.Queues.UsingCooldownForms;

            _verbFormId = _state.Queues.CurrentVerbFormId;
            var (verbId, mood, tense, isPerfect, pronoun) = Conjugation.PropertiesFromId(_verbFormId);
            _verb = _state.VerbForId(verbId);
            _paradigm = Paradigm.Get(mood, tense, isPerfect);
            // Conjugations are added to the verb before the hidden answer is looked up from them
            // below.
            _state.AddConjugationsToVerb(_verb);

            UpdateNames();
            Pronoun = VerbProfileCellViewModel.LabelForPerson(pronoun);
            UpdateParadigmColors();
            // A new card starts unrevealed, with rate icons hidden and the tap or typing hint
            // restored.
            RateIconsAreVisible = false;
            RateHint = _state.ShowRateAnswerHint ? Tools.GetText(this, "hint.rate") : string.Empty;
            TapHint = Tools.GetText(this, UseTypingToAnswer ? "hint.typing.line" : "hint.show");

            // The view takes a change of HiddenAnswer for a new card and of Answer for a reset,
            // so both are announced even when the text repeats.
            _hiddenAnswer = _verb.GetConjugation(_paradigm).VerbFormForPronoun(pronoun);
            RaisePropertyChanged(nameof(HiddenAnswer));
            _answer = string.Empty;
            RaisePropertyChanged(nameof(Answer));

            // The infinitive is spoken only when practice shows it in Spanish; without a voice
            // nothing happens and no alert is raised.
            if (_state.AutoPronounceSpanishInfinitives && _state.InfinitivesInPractice != InfinitivesInPractice.EnglishOnly)
            {
                Speak(_verb.Spanish, false);
            }
        }

        private void UpdateNames()
        {
            if (_verb == null) return;

            switch (_state.InfinitivesInPractice)
            {
                case InfinitivesInPractice.EnglishOnly:
                    (VerbName, VerbTranslation) = (_verb.Translation, string.Empty);
                    break;
                case InfinitivesInPractice.SpanishOnly:
                    (VerbName, VerbTranslation) = (_verb.Spanish, string.Empty);
                    break;
                default:
                    (VerbName, VerbTranslation) = (_verb.Spanish, _verb.Translation);
                    break;
            }

            // Either name may come back null and is then shown as empty.
            var names = _paradigm.TenseAndMoodNames(_state.UseSpanishParadigmNames);
            TenseName = names.tensePart ?? string.Empty;
            MoodName = names.moodName ?? string.Empty;
        }

        private void ClearCard()
        {
            _verb = null;
            _paradigm = null;
            _verbFormId = 0;
            // Every property goes through its setter, so bindings hear each change; SetProperty
            // notifies only when a value actually changes.
            VerbName = VerbTranslation = TenseName = MoodName = Pronoun = TapHint = RateHint = string.Empty;
            RateIconsAreVisible = false;
            HiddenAnswer = string.Empty;
            Answer = string.Empty;
        }

        /// <summary>
        /// The description names the first filter found to leave nothing to practise.
        /// </summary>
        private void ShowNoVerbsAlert()
        {
            var verbsInRange = _state.SelectVerbs(!_state.IsProVersion, _state.PracticeRangeStart, _state.PracticeRangeEnd);
            var paradigms = _state.SelectEnabledAndPurchasedParadigms();

            // The checks run in order and the first match picks the text key. The order is
            // endings, then regular verbs off with nothing but indicative imperfect, then an empty
            // range, then every verb in range disabled.
            string reason;
            if (_state.EnabledEndings == EndingType.Error)
            {
                reason = "endings";
            }
            else if (!_state.EnabledRegularity.HasFlag(RegularityType.Regular) && paradigms.All(item => item.Mood == MoodType.Indicative && item.Tense == TenseType.Imperfect))
            {
                // All on an empty list is true, so with regular verbs off and no enabled paradigms
                // this reason is picked too.
                reason = "imperfectAndIrregular";
            }
            else if (verbsInRange.Count == 0)
            {
                reason = "range";
            }
            else if (verbsInRange.All(item => !_state.VerbIsEnabled(item)))
            {
                reason = "verbs";
            }
            else
            {
                reason = "noReasonFound";
            }

            // The callback switches to the settings tab through a presentation hint instead of
            // pushing a screen.
            _alertInteraction.Raise(new OkAlertPayload
            {
                Title = Tools.GetText(this, "dialog.noVerbs.title"),
                Description = Tools.GetText(this, "dialog.noVerbs.description.start") + " " + Tools.GetText(this, "dialog.noVerbs.description." + reason),
                OkBtnTitle = Tools.GetText(this, "dialog.noVerbs.btn.goToSettings"),
                Callback = () => _navigationService.ChangePresentation(new ActivateTabHint(typeof(SettingsViewModel))),
            });
        }

        /// <summary>
        /// The first tap reveals the answer; with rating off the next tap moves on.
        /// </summary>
        private void ShowAnswerOrNext()
        {
            if (_verb == null) return;

            // An empty Answer marks an unrevealed card; revealing copies the hidden answer into
            // it.
            if (Answer.Length == 0)
            {
                Answer = HiddenAnswer;
                // With rating off no icons appear and the hint asks for another tap, which moves
                // on.
                RateIconsAreVisible = RateAnswers;
                TapHint = RateAnswers ? string.Empty : Tools.GetText(this, "hint.continue");
                if (_state.AutoPronounceAnswers)
                {
                    Speak(HiddenAnswer, false);
                }
            }
            else if (!RateAnswers)
            {
                // With rating on, a tap on a revealed card does nothing; only a rating moves on.
                ShowNextVerb();
            }
        }

        /// <summary>
        /// Lower health is better known: a correct answer lowers it, an incorrect one raises it.
        /// </summary>
        private void Rate(bool isCorrect)
        {
            if (_verb == null) return;

            // Health is read before the change so the history record holds both values; the second
            // argument is true for a wrong answer.
            var oldHealth = _state.HealthForVerbForm(_verbFormId);
            var newHealth = _state.ModifyVerbFormHealth(_verbFormId, !isCorrect);
            _state.AddPracticeHistoryRecord(_verbFormId, HiddenAnswer, oldHealth, newHealth);
            // Every rating counts one toward the goal, right or wrong, and the bar is refreshed
            // before the next card appears.
            _state.GoalProgress += 1;
            UpdateProgress();
            ShowNextVerb();
        }

        private void AskToExcludeVerbForm()
        {
            if (_verb == null) return;

            // The title's format text takes the hidden answer as its only argument.
            _dialogInteraction.Raise(new YesNoDialogPayload
            {
                Title = string.Format(Tools.GetText(this, "dialog.excludeVerbForm.title"), HiddenAnswer),
                YesBtnTitle = Tools.GetText(this, "dialog.excludeVerbForm.btn.exclude"),
                NoBtnTitle = Tools.GetText("shared", "btn.cancel"),
                Callback = yes =>
                {
                    if (yes)
                    {
                        // The id is read when the user confirms, not when the dialog opened.
                        // Excluding then moves straight to the next card, while cancel leaves the
                        // card as it is.
                        _state.ExcludeVerbForm(_verbFormId, true);
                        ShowNextVerb();
                    }
                },
            });
        }

        private void ShowVerbProfile()
        {
            if (_verb == null) return;

            // Passes the current verb and this view model's type as the navigation parameter.
            _navigationService.Navigate<VerbProfileViewModel, VerbProfileNavigationParameter>(new VerbProfileNavigationParameter(_verb, GetType()));
        }

        /// <summary>
        /// The answer once revealed, the infinitive before.
        /// </summary>
        private void Pronounce()
        {
            if (_verb == null) return;

            // A manual tap reads the revealed answer if there is one, and alerts when no voice is
            // available, unlike automatic speech.
            Speak(Answer.Length > 0 ? Answer : _verb.Spanish, true);
        }

        private void Speak(string text, bool alertWhenImpossible)
        {
            if (_pronunciationService.CanPronounceSpanish())
            {
                // UseVoseo is passed as the flag that, on Android, picks Spain's locale over the
                // Latin-American one; the task is not awaited.
                _pronunciationService.SpeakAsync(text, _state.UseVoseo);
            }
            else if (alertWhenImpossible)
            {
                _alertInteraction.Raise(new OkAlertPayload
                {
                    Title = Tools.GetText(this, "dialog.noTts.title"),
                    Description = Tools.GetText(this, "dialog.noTts.description.android"),
                    OkBtnTitle = Tools.GetText("shared", "btn.ok"),
                });
            }
        }

        private void UpdateProgress()
        {
            var progress = _state.GoalProgress;
            var goal = _state.DailyGoal;
            ProgressName = Tools.GetText("shared", "dailyGoal");
            ProgressText = progress + "/" + goal;
            // A float division capped at 1: 3 of 10 gives 0.3, and 15 of 10 gives 1 while the text
            // reads 15/10.
            ProgressBar = Math.Min(1f, (float)progress / goal);
        }

        private static bool SameLetter(char a, char b)
        {
            // Case-insensitive under the current culture but accent-sensitive: 'A' equals 'a',
            // while 'a' and 'á' differ.
            return char.ToLower(a, CultureInfo.CurrentCulture) == char.ToLower(b, CultureInfo.CurrentCulture);
        }

        private static char WithoutAccent(char letter)
        {
            // FormD splits an accented letter into its base and a combining mark, and the base
            // comes first: 'é' gives 'e' and 'ñ' gives 'n'; unmarked letters come back unchanged.
            return letter.ToString().Normalize(NormalizationForm.FormD)[0];
        }
    }
}
