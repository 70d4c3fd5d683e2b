/*
 * Drives the verb practice screen: it shows a card with the verb, pronoun and answer, and lets the
 * user rate the answer by tapping or by typing it. MvvmCross bindings carry text, colors and
 * commands from PracticeViewModel. Proportions, touch areas and shape backgrounds are computed in
 * code in UpdateLayout, which runs on resume, on every global layout pass and on a theme style
 * change. When the on-screen keyboard shrinks the visible frame, the root container is given that
 * smaller height and the elements move to a compact arrangement. OnCreateView must find the views
 * before anything else touches them, and every subscription it makes to the view model or to the
 * answer field is removed in OnDestroyView.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Plugin.Visibility;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using AndroidX.Core.Content;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using TorriVo.Droid.Bindings;
using Xamarin.Essentials;

namespace TorriVo.Droid
{
    /// <summary>
    /// Shown inside the inner content frame of the RootViewModel screen, pushed onto the back
    /// stack, and kept cached, so OnCreateView can run again on the same instance.
    /// </summary>
    [MvxFragmentPresentation(typeof(RootViewModel), Resource.Id.inner_content_frame, AddToBackStack = true, IsCacheableFragment = true)]
    public class PracticeView : MvxFragment<PracticeViewModel>, ViewTreeObserver.IOnGlobalLayoutListener
    {
        #region Attributes
        // Design
        private const float kSideMargin = 0.05f;
        /// <summary>
        /// Static, so it is shared by every instance: it holds the first non-zero measured width
        /// and height of the root container. UpdateLayout uses it while the container still
        /// measures zero, and it is only written while one of its parts is zero.
        /// </summary>
        private static (int, int) _fallbackSize;
        /// <summary>
        /// Full root container height with no keyboard, taken from the first UpdateLayout call that
        /// gets past its early return. Any later height below it, seen while the keyboard is
        /// hidden, is raised back to this value.
        /// </summary>
        private int _originalLayoutHeight;
        /// <summary>
        /// Height that UpdateLayout last applied to the root container. An equal height on the next
        /// call ends the update early unless it is forced. OnResume sets it to 0 so the next call
        /// always resizes.
        /// </summary>
        private int _lastLayoutHeight;
        /// <summary>
        /// Touch delegates that widen the tap area of each button. UpdateLayout rebuilds them from
        /// the current card and trio sizes, and UpdateButtons attaches each one to its container
        /// only while that container is shown.
        /// </summary>
        private TouchDelegate _incorrectBtnTouchDelegate;
        private TouchDelegate _correctBtnTouchDelegate;
        private TouchDelegate _hintTypingBtnTouchDelegate;
        private TouchDelegate _incorrectTypingBtnTouchDelegate;
        private TouchDelegate _correctTypingBtnTouchDelegate;
        private TouchDelegate _nextTypingBtnTouchDelegate;

        // Controls
        View _view;
        Guideline _gradientBackgroundTopGuideline;
        View _gradientBackground;
        ConstraintLayout _rootContainer;
        Guideline _leftMarginGuideline;
        Guideline _rightMarginGuideline;
        Guideline _progressTopGuideline;
        Guideline _progressBottomGuideline;
        ProgressBar _progressBar;
        TextView _progressLabelLeft;
        TextView _progressLabelRight;
        Guideline _translationGuideline;
        Guideline _verbGuideline;
        TextView _translation;
        TextView _verb;
        TextView _tense;
        TextView _mood;
        Guideline _cardTopGuideline;
        Guideline _cardBottomGuideline;
        ConstraintLayout _card;
        TextView _pronoun;
        View _emptyLine;
        TextView _answer;
        EditText _typedAnswer;
        /// <summary>
        /// Paint used only to measure text in FitText. Its TextSize is the base size that both the
        /// verb and the answer are scaled from.
        /// </summary>
        Paint _verbAndAnswerPaint;
        Guideline _rateHintGuideline;
        TextView _rateHint;
        TextView _tapHint;
        ConstraintLayout _incorrectBtnContainer;
        Guideline _incorrectBtnTopGuideline;
        ImageButton _incorrectBtn;
        ConstraintLayout _correctBtnContainer;
        Guideline _correctBtnTopGuideline;
        ImageButton _correctBtn;
        ConstraintLayout _trioContainer;
        Guideline _trioTopGuideline;
        Guideline _trioBottomGuideline;
        Guideline _trioLeftGuideline;
        Guideline _trioRightGuideline;
        ImageButton _historyBtn;
        ImageButton _verbProfileBtn;
        ImageButton _pronunciationBtn;
        ConstraintLayout _hintTypingBtnContainer;
        ImageButton _hintTypingBtn;
        ConstraintLayout _incorrectTypingBtnContainer;
        ImageButton _incorrectTypingBtn;
        ConstraintLayout _correctTypingBtnContainer;
        ImageButton _correctTypingBtn;
        ConstraintLayout _nextTypingBtnContainer;
        ImageButton _nextTypingBtn;
        #endregion

        #region Lifecycle Methods
        public override View OnCreateView(
            LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view returned by the base call is ignored; the fragment uses the view inflated
            // by BindingInflate instead.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated with no parent; the view is handed back to the fragment system, which
            // attaches it. BindingInflate also links bindings declared in the layout to this
            // fragment's binding context.
            _view = this.BindingInflate(Resource.Layout.PracticeView, null);

            // Every field used below is null until this lookup runs.
            FindElements();

            // Side guidelines at 5% and 95% of the width, which leaves a margin of kSideMargin on
            // each side.
            _leftMarginGuideline.SetGuidelinePercent(kSideMargin);
            _rightMarginGuideline.SetGuidelinePercent(1f - kSideMargin);
            _progressLabelLeft.SetTypeface(FontCache.Hint, TypefaceStyle.Normal);
            _progressLabelRight.SetTypeface(FontCache.Hint, TypefaceStyle.Normal);
            _translation.SetTypeface(FontCache.Regular, TypefaceStyle.Normal);
            _verb.SetTypeface(FontCache.Bold, TypefaceStyle.Normal);
            // Makes the gradient background view draw through a software layer rather than the
            // hardware renderer.
            _gradientBackground.SetLayerType(LayerType.Software, null);
            _pronoun.SetTypeface(FontCache.Bold, TypefaceStyle.Normal);
            _answer.SetTypeface(FontCache.Bold, TypefaceStyle.Normal);
            // The size is copied from _answer before FitText has changed it, so it records the
            // layout's original answer size.
            _verbAndAnswerPaint = new Paint() { AntiAlias = true, TextSize = _answer.TextSize }; 
            _typedAnswer.ImportantForAutofill = ImportantForAutofill.No;
            // These flags ask for a multi-line field with no suggestion strip and the
            // visible-password variation. Together with the autofill setting above, the keyboard
            // and autofill do not change the text while the user types an answer.
            _typedAnswer.InputType = InputTypes.TextFlagMultiLine | InputTypes.TextFlagImeMultiLine | InputTypes.TextFlagNoSuggestions | InputTypes.TextVariationVisiblePassword;
            _typedAnswer.SetTypeface(FontCache.Bold, TypefaceStyle.Normal);
            _tense.SetTypeface(FontCache.Heavy, TypefaceStyle.Normal);
            _mood.SetTypeface(FontCache.Heavy, TypefaceStyle.Normal);
            _tapHint.SetTypeface(FontCache.Hint, TypefaceStyle.Normal);
            _rateHint.SetTypeface(FontCache.Hint, TypefaceStyle.Normal);


            // Bindings are collected in this set and take effect only when Apply is called further
            // down.
            var set = this.CreateBindingSet<PracticeView, PracticeViewModel>();

            MvxVisibilityValueConverter visibilityValueConverter = new MvxVisibilityValueConverter();

            set.Bind(_verb)
                .To(vm => vm.VerbName);
            set.Bind(_translation)
                .To(vm => vm.VerbTranslation);
            set.Bind(_tense)
                .To(vm => vm.TenseName);
            set.Bind(_mood)
                .To(vm => vm.MoodName);
            set.Bind(_pronoun)
                .To(vm => vm.Pronoun);
            set.Bind(_answer)
                .To(vm => vm.Answer);
            set.Bind(_tapHint)
                .To(vm => vm.TapHint);
            set.Bind(_rateHint)
                .To(vm => vm.RateHint);
            set.Bind(_progressLabelLeft)
                .To(vm => vm.ProgressName);
            set.Bind(_progressLabelRight)
                .To(vm => vm.ProgressText);
#pragma warning disable CS0618
            set.Bind(_incorrectBtn)
                .For(v => v.BindClick())
                .To(vm => vm.RateIncorrectCommand);
            set.Bind(_correctBtn)
                .For(v => v.BindClick())
                .To(vm => vm.RateCorrectCommand);
            set.Bind(_historyBtn)
                .For(v => v.BindClick())
                .To(vm => vm.ShowHistoryCommand);
            set.Bind(_verbProfileBtn)
                .For(v => v.BindClick())
                .To(vm => vm.ShowVerbProfileCommand);
            set.Bind(_pronunciationBtn)
                .For(v => v.BindClick())
                .To(vm => vm.PronounceCommand);

            // One-way bindings pass the view model's interaction objects to the setters of
            // AlertInteraction and DialogInteraction. Those setters subscribe to the Requested
            // events, so the view model can open dialogs without holding a reference to the view.
            set.Bind(this)
                .For(view => view.AlertInteraction)
                .To(viewModel => viewModel.AlertInteraction)
                .OneWay();
            set.Bind(this)
                .For(view => view.DialogInteraction)
                .To(viewModel => viewModel.DialogInteraction)
                .OneWay();

            // The native color converter feeds background and text colors. The ColorStateList
            // converter feeds tint properties, which take a state list instead of a single color.
            MvxNativeColorValueConverter colorValueConverter = new MvxNativeColorValueConverter();
            ColorStateListValueConverter stateListValueConverter = new ColorStateListValueConverter();

            // Only plain colors and tints are bound here. The shaped backgrounds of the card,
            // buttons, badges and gradient are drawables built in UpdateBackgroundColors and
            // UpdateParadigm, so a theme change needs the forced layout update in
            // OnThemeStyleChanged.
            set.Bind(_view)
                .For(v => v.BindBackgroundColor())
                .To(vm => vm.Theme.Background)
                .WithConversion(colorValueConverter);
            set.Bind(_progressBar)
                .For(v => v.ProgressTintList)
                .To(vm => vm.Theme.Active)
                .WithConversion(stateListValueConverter);
            set.Bind(_progressBar)
                .For(v => v.ProgressBackgroundTintList)
                .To(vm => vm.Theme.ProgressBackground)
                .WithConversion(stateListValueConverter);
            set.Bind(_progressLabelLeft)
                .For(v => v.BindTextColor())
                .To(vm => vm.Theme.ProgressText)
                .WithConversion(colorValueConverter);
            set.Bind(_progressLabelRight)
                .For(v => v.BindTextColor())
                .To(vm => vm.Theme.ProgressText)
                .WithConversion(colorValueConverter);
            set.Bind(_translation)
                .For(v => v.BindTextColor())
                .To(vm => vm.Theme.Translation)
                .WithConversion(colorValueConverter);
            set.Bind(_verb)
                .For(v => v.BindTextColor())
                .To(vm => vm.Theme.Text)
                .WithConversion(colorValueConverter);
            set.Bind(_pronoun)
                .For(v => v.BindTextColor())
                .To(vm => vm.Theme.Text)
                .WithConversion(colorValueConverter);
            set.Bind(_answer)
                .For(v => v.BindTextColor())
                .To(vm => vm.Theme.Text)
                .WithConversion(colorValueConverter);
            set.Bind(_typedAnswer)
                .For(v => v.BindTextColor())
                .To(vm => vm.Theme.Text)
                .WithConversion(colorValueConverter);
            set.Bind(_emptyLine)
                .For(v => v.BindBackgroundColor())
                .To(vm => vm.Theme.Line)
                .WithConversion(colorValueConverter);
            set.Bind(_tapHint)
                .For(v => v.BindTextColor())
                .To(vm => vm.Theme.Hint)
                .WithConversion(colorValueConverter);
            set.Bind(_rateHint)
                .For(v => v.BindTextColor())
                .To(vm => vm.Theme.Hint)
                .WithConversion(colorValueConverter);
            set.Bind(_incorrectBtn)
                .For(v => v.ImageTintList)
                .To(vm => vm.Theme.NegativeBtnForeground)
                .WithConversion(stateListValueConverter);
            // The two rate buttons get their accessibility text through bindings. The trio
            // buttons, the typing buttons and the answer field get fixed text below, looked up
            // once through Tools.GetText.
            set.Bind(_incorrectBtn)
                .For(v => v.ContentDescription)
                .To(vm => vm.AxIncorrectBtn);
            set.Bind(_correctBtn)
                .For(v => v.ImageTintList)
                .To(vm => vm.Theme.PositiveBtnForeground)
                .WithConversion(stateListValueConverter);
            set.Bind(_correctBtn)
                .For(v => v.ContentDescription)
                .To(vm => vm.AxCorrectBtn);
            set.Bind(_historyBtn)
                .For(v => v.ImageTintList)
                .To(vm => vm.Theme.Inactive)
                .WithConversion(stateListValueConverter);
            set.Bind(_verbProfileBtn)
                .For(v => v.ImageTintList)
                .To(vm => vm.Theme.Inactive)
                .WithConversion(stateListValueConverter);
            set.Bind(_pronunciationBtn)
                .For(v => v.ImageTintList)
                .To(vm => vm.Theme.Inactive)
                .WithConversion(stateListValueConverter);
            set.Bind(_hintTypingBtn)
                .For(v => v.ImageTintList)
                .To(vm => vm.Theme.Inactive)
                .WithConversion(stateListValueConverter);
            set.Bind(_incorrectTypingBtn)
                .For(v => v.ImageTintList)
                .To(vm => vm.Theme.NegativeBtnForeground)
                .WithConversion(stateListValueConverter);
            set.Bind(_correctTypingBtn)
                .For(v => v.ImageTintList)
                .To(vm => vm.Theme.PositiveBtnForeground)
                .WithConversion(stateListValueConverter);
            set.Bind(_nextTypingBtn)
                .For(v => v.ImageTintList)
                .To(vm => vm.Theme.PositiveBtnForeground)
                .WithConversion(stateListValueConverter);
            // From here on, view model changes flow into the views.
            set.Apply();

            // Property changes drive refitting and the hint and button state. Theme style changes
            // force a layout refresh. Both subscriptions are removed in OnDestroyView.
            ViewModel.PropertyChanged += OnPropertyChanged;
            ViewModel.Theme.StyleChanged += OnThemeStyleChanged;

            // Starts with the Next action. UpdateButtons later switches between Next (the typed
            // answer is correct) and Done (not yet correct).
            _typedAnswer.ImeOptions = ImeAction.Next;
            _typedAnswer.FocusChange += OnTypedAnswerFocusChanged;
            _typedAnswer.AfterTextChanged += OnAfterTypedAnswerTextChanged;
            _typedAnswer.EditorAction += OnEditorAction;
            _typedAnswer.ContentDescription = Tools.GetText(ViewModel, "ax.typingAnswerField");
            _historyBtn.ContentDescription = Tools.GetText(ViewModel, "ax.history");
            _verbProfileBtn.ContentDescription = Tools.GetText(ViewModel, "ax.verbProfile");
            _pronunciationBtn.ContentDescription = Tools.GetText(ViewModel, "ax.pronunciation");
            // The typing buttons use Click handlers instead of command bindings because each one
            // must refresh hints, buttons and letter colors after it calls the view model.
            _hintTypingBtn.Click += OnHintTypingBtn;
            _incorrectTypingBtn.Click += OnIncorrectTypingBtn;
            _correctTypingBtn.Click += OnCorrectTypingBtn;
            _nextTypingBtn.Click += OnNextTypingBtn;
            _hintTypingBtn.ContentDescription = Tools.GetText(ViewModel, "ax.showHint");
            _incorrectTypingBtn.ContentDescription = Tools.GetText(ViewModel, "ax.incorrect");
            _correctTypingBtn.ContentDescription = Tools.GetText(ViewModel, "ax.correct");
            _nextTypingBtn.ContentDescription = Tools.GetText(ViewModel, "ax.nextVerb");

            return _view;
        }

        public override void OnPause()
        {
            // The global layout listener comes off before the fragment pauses, so no layout pass
            // reaches UpdateLayout while the screen is in the background. OnResume adds it back.
            _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);

            base.OnPause();

            // Only typing mode uses the keyboard, so only then is it hidden from this view's
            // window when the screen pauses.
            if (this.ViewModel.UseTypingToAnswer)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(this.View.WindowToken, 0);
            }
        }

        public override void OnResume()
        {
            // Hides the action bar of the host activity; the cast assumes the host is a RootView.
            base.OnResume();

            ((RootView)Activity).SupportActionBar.Hide();

            ViewModel.UpdateProgressCommand.Execute();
            // With 0 stored as the last height, UpdateLayout sees a new height and runs its full
            // resize path.
            _lastLayoutHeight = 0;

            // Removing before adding keeps a single registration of this listener when OnResume
            // runs more than once.
            _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            UpdateLayout();
            _view.ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        /// <summary>
        /// UpdateLayout changes layout parameters and guidelines, and that starts another layout
        /// pass. The listener is off while it runs and comes back afterwards. On the following pass
        /// the height equals _lastLayoutHeight, so UpdateLayout returns early and the cycle stops.
        /// </summary>
        public void OnGlobalLayout()
        {
            _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            UpdateLayout();
            _view.ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        /// <summary>
        /// Passes obligatoryUpdate so the proportions and shaped backgrounds are rebuilt with the
        /// new theme colors even when the height has not changed. The style argument itself is not
        /// read.
        /// </summary>
        private void OnThemeStyleChanged(ThemeStyle style)
        {
            _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            UpdateLayout(true);
            _view.ViewTreeObserver.AddOnGlobalLayoutListener(this); ;
        }

        /// <summary>
        /// A change of HiddenAnswer means a new verb is shown. In typing mode the field is cleared,
        /// and that fires AfterTextChanged and its updates. The verb is refitted, the tense and
        /// mood badges are redrawn and the progress bar moves. A change of Answer refits the answer
        /// and refreshes the line, hints and buttons.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HiddenAnswer")
            {
                if (ViewModel.UseTypingToAnswer)
                {
                    _typedAnswer.Text = string.Empty;
                }
            }
            if (e.PropertyName == "HiddenAnswer")
            {
                FitText(ViewModel.VerbName, _verb, this.View);
                UpdateParadigm();
                // The bar receives the view model fraction times 100, cut to an int: 0.429 gives
                // 42.
                _progressBar.Progress = (int)(ViewModel.ProgressBar * 100);
            }
            if (e.PropertyName == "Answer")
            {
                // The answer view is sized from HiddenAnswer, not from the Answer value that just
                // changed, and measured against the card width.
                FitText(ViewModel.HiddenAnswer, _answer, _card);
                UpdateEmptyLine();
                UpdateHints();
                UpdateButtons();
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // The null-conditional guards a view tree observer that is already gone after the base
            // teardown.
            _view.ViewTreeObserver?.RemoveOnGlobalLayoutListener(this);
            // Interaction handlers are detached here, because the setters only detach the previous
            // object when a new one is assigned.
            if (_alertInteraction != null)
            {
                _alertInteraction.Requested -= OnAlertInteractionRequested;
            }
            if (_dialogInteraction != null)
            {
                _dialogInteraction.Requested -= OnDialogInteractionRequested;
            }

            ViewModel.PropertyChanged -= OnPropertyChanged;
            ViewModel.Theme.StyleChanged -= OnThemeStyleChanged;

            _typedAnswer.FocusChange -= OnTypedAnswerFocusChanged;
            _typedAnswer.AfterTextChanged -= OnAfterTypedAnswerTextChanged;
            _typedAnswer.EditorAction -= OnEditorAction;
        }

        /// <summary>
        /// When disposing is true, releases the managed wrappers of every view found in
        /// FindElements and of the measuring paint, then lets the base class finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _view?.Dispose();
                _gradientBackgroundTopGuideline?.Dispose();
                _gradientBackground?.Dispose();
                _rootContainer?.Dispose();
                _leftMarginGuideline?.Dispose();
                _rightMarginGuideline?.Dispose();
                _progressTopGuideline?.Dispose();
                _progressBottomGuideline?.Dispose();
                _progressBar?.Dispose();
                _progressLabelLeft?.Dispose();
                _progressLabelRight?.Dispose();
                _translationGuideline?.Dispose();
                _verbGuideline?.Dispose();
                _translation?.Dispose();
                _verb?.Dispose();
                _tense?.Dispose();
                _mood?.Dispose();
                _cardTopGuideline?.Dispose();
                _cardBottomGuideline?.Dispose();
                _card?.Dispose();
                _pronoun?.Dispose();
                _emptyLine?.Dispose();
                _answer?.Dispose();
                _typedAnswer?.Dispose();
                _verbAndAnswerPaint?.Dispose();
                _rateHintGuideline?.Dispose();
                _rateHint?.Dispose();
                _tapHint?.Dispose();
                _incorrectBtnContainer?.Dispose();
                _incorrectBtnTopGuideline?.Dispose();
                _incorrectBtn?.Dispose();
                _correctBtnContainer?.Dispose();
                _correctBtnTopGuideline?.Dispose();
                _correctBtn?.Dispose();
                _trioContainer?.Dispose();
                _trioTopGuideline?.Dispose();
                _trioBottomGuideline?.Dispose();
                _trioLeftGuideline?.Dispose();
                _trioRightGuideline?.Dispose();
                _historyBtn?.Dispose();
                _verbProfileBtn?.Dispose();
                _pronunciationBtn?.Dispose();
                _hintTypingBtnContainer?.Dispose();
                _hintTypingBtn?.Dispose();
                _incorrectTypingBtnContainer?.Dispose();
                _incorrectTypingBtn?.Dispose();
                _correctTypingBtnContainer?.Dispose();
                _correctTypingBtn?.Dispose();
                _nextTypingBtnContainer?.Dispose();
                _nextTypingBtn?.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Colors the typed answer one character at a time. If the view model returns null, the
        /// text keeps its current spans. A list longer than the text is logged and stops at the
        /// last character. With a shorter list, the remaining characters get no span. For example,
        /// the text "abc" with [Correct, Incorrect] colors "a" with TypingCorrect, "b" with
        /// TypingIncorrect and leaves "c" unspanned.
        /// </summary>
        private void UpdateTypedAnswerColors()
        {
            List<TypedAnswerColor> colors = ViewModel.ColorsForTypedAnswer(_typedAnswer.Text);
            if (colors == null)
            {
                return;
            }
            SpannableString answerSpanable = new SpannableString(_typedAnswer.Text);
            for (int i = 0; i < colors.Count; i++) 
            {
                if (i >= answerSpanable.Length())
                {
                    Dlog.Error("Color list is longer than string!");
                    break;
                }
                Android.Graphics.Color color;
                switch (colors[i])
                {
                    case TypedAnswerColor.Incorrect:
                        color = ViewModel.Theme.TypingIncorrect.ToNativeColor();
                        break;
                    case TypedAnswerColor.Missing:
                        color = ViewModel.Theme.TypingAccent.ToNativeColor();
                        break;
                    case TypedAnswerColor.Correct:
                        color = ViewModel.Theme.TypingCorrect.ToNativeColor();
                        break;
                    default:
                        color = ViewModel.Theme.Text.ToNativeColor();
                        break;
                }
                ForegroundColorSpan span = new ForegroundColorSpan(color);
                // ExclusiveExclusive over the range i to i+1 covers exactly character i and does
                // not grow over text inserted next to it.
                answerSpanable.SetSpan(span, i,i + 1, SpanTypes.ExclusiveExclusive);
            }

            // Assigning TextFormatted resets the cursor, so the selection is saved first and
            // restored afterwards.
            int selectionStart = _typedAnswer.SelectionStart;
            int selectionEnd = _typedAnswer.SelectionEnd;
            // The handler is detached while the colored text is set; otherwise the assignment
            // would fire AfterTextChanged, which calls this method again without end.
            _typedAnswer.AfterTextChanged -= OnAfterTypedAnswerTextChanged;
            _typedAnswer.TextFormatted = answerSpanable;
            _typedAnswer.AfterTextChanged += OnAfterTypedAnswerTextChanged;
            _typedAnswer.SetSelection(selectionStart, selectionEnd);
        }

        /// <summary>
        /// Focus decides which of the line, hints and buttons are shown in typing mode, so all
        /// three are refreshed on every focus change.
        /// </summary>
        private void OnTypedAnswerFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            UpdateEmptyLine();
            UpdateHints();
            UpdateButtons();
        }

        /// <summary>
        /// Runs after each edit. The coloring comes last because it replaces the text with the
        /// text-change handler detached.
        /// </summary>
        private void OnAfterTypedAnswerTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            UpdateHints();
            UpdateButtons();
            UpdateTypedAnswerColors();
        }

        private void OnHintTypingBtn(object sender, EventArgs e)
        {
            // The view model builds the hint from the current text, and the cursor is moved to the
            // end. Setting Text also fires AfterTextChanged, so the three updates run both through
            // that handler and through the explicit calls below.
            _typedAnswer.Text = ViewModel.GetTypingHint(_typedAnswer.Text);
            _typedAnswer.SetSelection(_typedAnswer.Text.Length, _typedAnswer.Text.Length);
            UpdateHints();
            UpdateButtons();
            UpdateTypedAnswerColors();
        }

        /// <summary>
        /// The default parameters let OnEditorAction call this method with no arguments. Passing
        /// null instead of true or false moves on without a correct or incorrect rating.
        /// </summary>
        private void OnNextTypingBtn(object sender = null, EventArgs e = null)
        {
            ViewModel.RateTypedAnswer(null);
            UpdateHints();
            UpdateButtons();
            UpdateTypedAnswerColors();
        }

        private void OnIncorrectTypingBtn(object sender, EventArgs e)
        {
            ViewModel.RateTypedAnswer(false);
            UpdateHints();
            UpdateButtons();
            UpdateTypedAnswerColors();
        }

        private void OnCorrectTypingBtn(object sender, EventArgs e)
        {
            ViewModel.RateTypedAnswer(true);
            UpdateHints();
            UpdateButtons();
            UpdateTypedAnswerColors();
        }

        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // The Next action does what the next button does. UpdateButtons sets Next only when
            // the typed answer is correct.
            if (e.ActionId == ImeAction.Next)
            {
                OnNextTypingBtn();
            }
            if (e.ActionId == ImeAction.Done)
            {
                // The handler is detached while the field runs its own Done action, so that call
                // does not come back here. Clearing focus then fires the focus change, and that
                // hides the typing buttons.
                _typedAnswer.EditorAction -= OnEditorAction;
                _typedAnswer.OnEditorAction(ImeAction.Done);
                _typedAnswer.EditorAction += OnEditorAction;
                _typedAnswer.ClearFocus();
            }
        }

        /// <summary>
        /// Reports no keyboard until the root container has been measured. Otherwise the keyboard
        /// counts as shown when the visible frame is under 75% of the root view height. With a root
        /// view of 2000 px, a visible frame of 1200 gives 0.6 (shown) and 1900 gives 0.95 (hidden).
        /// </summary>
        private bool KeyboardIsVisible()
        {
            if (_rootContainer.MeasuredHeight == 0) 
            {
                return false;
            }
            return ((float)(CompactLayoutHeight()) / (float)(_rootContainer.RootView.Height)) < 0.75f;
        }

        /// <summary>
        /// Height of the window area that stays visible, which shrinks when the keyboard covers
        /// part of the window.
        /// </summary>
        private int CompactLayoutHeight()
        {
            var r = new Rect();
            _rootContainer.GetWindowVisibleDisplayFrame(r);
            return r.Bottom - r.Top;
        }

        /// <summary>
        /// Sets the root container height from the keyboard state and then places every guideline,
        /// padding and touch area as a fraction of the layout or card size. When the height matches
        /// the last applied height and obligatoryUpdate is false it returns early; this keeps the
        /// global layout listener from resizing again and again.
        /// </summary>
        private void UpdateLayout(bool obligatoryUpdate = false)
        {
            // With no measurement yet and no stored fallback there is no size to work from, so
            // nothing is laid out.
            if (_rootContainer.MeasuredWidth == 0 || _rootContainer.MeasuredHeight == 0) 
            {
                if (_fallbackSize.Item1 == 0 || _fallbackSize.Item2 == 0)
                {
                    return;
                }
            }
            
            // The first full measurement becomes the fallback for later calls that run before the
            // container is measured, including calls from other instances.
            if (_fallbackSize.Item1 == 0 || _fallbackSize.Item2 == 0) 
            {
                _fallbackSize = (_rootContainer.MeasuredWidth, _rootContainer.MeasuredHeight);
            }
            if (_originalLayoutHeight == 0)
            {
                _originalLayoutHeight = _rootContainer.MeasuredHeight;
            }

            var keyboardVisible = KeyboardIsVisible();

            var layoutWidth = _rootContainer.MeasuredWidth > 0 ? _rootContainer.MeasuredWidth : _fallbackSize.Item1;
            var layoutHeight = _rootContainer.MeasuredHeight > 0 ? _rootContainer.MeasuredHeight : _fallbackSize.Item2;

            // With the keyboard shown, the visible frame height is used. Without it, a smaller
            // height is raised to the original: an original of 1800 with a measured 1500 while the
            // keyboard closes gives 1800.
            if (keyboardVisible) 
            {
                layoutHeight = CompactLayoutHeight();
            } 
            else if (layoutHeight < _originalLayoutHeight)
            {
                layoutHeight = _originalLayoutHeight;
            }
            Dlog.Info("W: " + layoutWidth + " H: "+ layoutHeight);

            // Changing the layout parameters starts another layout pass. Storing the height first
            // lets that pass find an equal height and return early.
            if (layoutHeight != _lastLayoutHeight) 
            {
                _lastLayoutHeight = layoutHeight;

                if (layoutHeight == _originalLayoutHeight)
                {
                    Dlog.Info("Resizing layout to ORIGINAL height");
                }
                else
                {
                    Dlog.Info("Resizing layout to NEW height");
                }

                var rootLayoutParams = _rootContainer.LayoutParameters;
                // Sets a fixed pixel height on the root container, so it keeps this height until
                // the next resize.
                rootLayoutParams.Height = layoutHeight;
                _rootContainer.LayoutParameters = rootLayoutParams;

                // NOTE: Hide keyboard after card is visible again
                if (_typedAnswer.IsFocused && layoutHeight == _originalLayoutHeight) 
                {
                    _typedAnswer.ClearFocus();
                }
            } 
            else if (obligatoryUpdate)
            {
                Dlog.Info("OBLIGATORY update without resizing");
            } 
            else
            {
                Dlog.Info("Same height, NOT resizing");
                return;
            }

            // Guideline positions are fractions of the layout height. The card takes 90% of the
            // width and a share of the height that depends on the aspect type and, for the Long
            // type, on the keyboard. With a layout of 1080 by 2000: the card is 972 wide and 750
            // high by default, 800 for Medium, and 840 for Long, or 700 for Long with the keyboard
            // shown.
            var progressTop = 0.025f;
            var progressBottom = 0.07f;
            var translationCenter = 0.30f;
            var verbCenter = 0.42f;
            var cardTop = 0.43f;
            var cardWidth = layoutWidth - layoutWidth * 0.1f;
            var cardHeight = MathF.Round(layoutHeight * 0.375f);
            if (DeviceDisplay.MainDisplayInfo.Aspect() == AspectType.Medium)
            {
                cardHeight = MathF.Round(layoutHeight * 0.4f);
            }
            else if (DeviceDisplay.MainDisplayInfo.Aspect() == AspectType.Long)
            {
                translationCenter = 0.24f;
                verbCenter = 0.4f;
                cardTop = 0.39f;
                if (keyboardVisible)
                {
                    cardHeight = MathF.Round(layoutHeight * 0.35f);
                }
                else
                {
                    cardHeight = MathF.Round(layoutHeight * 0.42f);
                }
            }
            // The card is never taller than it is wide.
            if (cardHeight > cardWidth)
            {
                cardHeight = cardWidth;
            }
            // The card bottom is the card top plus the card height as a fraction rounded to three
            // places: 0.43 + 750/2000 gives 0.805.
            var cardBottom = cardTop + MathF.Round(cardHeight / layoutHeight, 3);
            var pronounCenter = 0.255f;
            var paradigmCenter = 0.55f;
            var answerCenter = 0.49f;
            var rateHintPosition = ViewModel.UseTypingToAnswer ? 0.88f : 0.73f;
            // The rate button strip is a share of the card height, and its padding is a quarter of
            // that strip: 750 × 0.24 gives 180, with 45 of padding.
            var rateContainerHeight = MathF.Round(cardHeight * 0.24f);
            if (DeviceDisplay.MainDisplayInfo.Aspect() == AspectType.Medium)
            {
                rateHintPosition = ViewModel.UseTypingToAnswer ? 0.90f : 0.72f;
                rateContainerHeight = MathF.Round(cardHeight * 0.25f);
            }
            else if (DeviceDisplay.MainDisplayInfo.Aspect() == AspectType.Long)
            {
                pronounCenter = 0.18f;
                paradigmCenter = 0.53f;
                answerCenter = 0.46f;
                rateHintPosition = ViewModel.UseTypingToAnswer ? 0.965f : 0.70f;
                rateContainerHeight = MathF.Round(cardHeight * 0.275f);
            }
            var rateContainerPadding = MathF.Round(rateContainerHeight * 0.25f);
            // With the keyboard shown the layout is shorter, so the progress fractions are
            // rescaled to keep the same pixel position. An original height of 2000 and a compact
            // height of 1200 turn 0.025 into about 0.0417, which is still 50 px. The text and
            // answer positions move up, and the button strip takes a larger share of the card.
            if (keyboardVisible)
            {
                progressTop = _originalLayoutHeight * progressTop / layoutHeight;
                progressBottom = _originalLayoutHeight * progressBottom / layoutHeight;
                translationCenter = 0.18f;
                verbCenter = 0.36f;
                answerCenter = 0.65f;
                rateContainerHeight = MathF.Round(cardHeight * 0.3f);
                rateContainerPadding *= 0.75f;
                if (DeviceDisplay.MainDisplayInfo.Aspect() == AspectType.Long)
                {
                    translationCenter = 0.0f;
                    verbCenter = 0.2f;
                    answerCenter = 0.75f;
                    rateContainerHeight = MathF.Round(cardHeight * 0.5f);
                }
            }

            Dlog.Info("Card W: " + cardWidth + " H: " + cardHeight);

            _progressBar.Progress = (int)(ViewModel.ProgressBar * 100);

            _progressTopGuideline.SetGuidelinePercent(progressTop);
            _progressBottomGuideline.SetGuidelinePercent(progressBottom);
            
            _translationGuideline.SetGuidelinePercent(translationCenter);
            _verbGuideline.SetGuidelinePercent(verbCenter);

            _cardTopGuideline.SetGuidelinePercent(cardTop);
            _cardBottomGuideline.SetGuidelinePercent(cardBottom);

            _pronoun.SetVerticalBias(pronounCenter);
            _emptyLine.SetVerticalBias(paradigmCenter);

            // Typing mode shows the editable field in place of the static answer, and both use the
            // same vertical position.
            _answer.Visibility = ViewModel.UseTypingToAnswer ? ViewStates.Gone : ViewStates.Visible;
            _answer.SetVerticalBias(answerCenter);
            _typedAnswer.Visibility = ViewModel.UseTypingToAnswer ? ViewStates.Visible : ViewStates.Gone;
            _typedAnswer.SetVerticalBias(answerCenter);

            _rateHintGuideline.SetGuidelinePercent(rateHintPosition);

            // A typed text that is exactly "###" is cleared here.
            if (_typedAnswer.Text == "###")
            {
                _typedAnswer.Text = String.Empty;
            }

            // The rate buttons fill the bottom strip of the card: 1 − 180/750 puts their top
            // guideline at 0.76, and a quarter of the strip height goes above and below each icon.
            var correctBtnTopPosition = 1.0f - rateContainerHeight / cardHeight;
            var buttonPadding = (int)(rateContainerHeight * 0.25f);
            _incorrectBtnTopGuideline.SetGuidelinePercent(correctBtnTopPosition);
            _incorrectBtn.SetPadding(0, buttonPadding, 0, buttonPadding);
            // Touch delegates are rebuilt on every layout update so their rectangles follow the
            // current card size.
            _incorrectBtnTouchDelegate = AnswerButtonTouchDelegate(_incorrectBtn, cardWidth, cardHeight);
            _correctBtnTopGuideline.SetGuidelinePercent(correctBtnTopPosition);
            _correctBtn.SetPadding(0, buttonPadding, 0, buttonPadding);
            _correctBtnTouchDelegate = AnswerButtonTouchDelegate(_correctBtn, cardWidth, cardHeight);

            var trioContainerWidth = cardWidth;
            // The area under the card holds the history, verb profile and pronunciation trio. With
            // a height of 2000 and a card bottom of 0.805 it is 390 px. Three buttons of 180 plus
            // two gaps of 45 over a width of 972 give 0.648, so the side guidelines sit at 0.176
            // and 0.824. Vertically the trio takes 180/390 ≈ 0.462 and is centered at 0.269 to
            // 0.731.
            var trioContainerHeight = (int)(layoutHeight * (1.0f - cardBottom));
            var trioLeftRight = MathF.Round((rateContainerHeight * 3 + rateContainerPadding * 2) / trioContainerWidth, 3);
            _trioLeftGuideline.SetGuidelinePercent(0.5f - trioLeftRight / 2);
            _trioRightGuideline.SetGuidelinePercent(0.5f + trioLeftRight / 2);
            var trioTopBottom = MathF.Round(rateContainerHeight / trioContainerHeight, 3);
            var trioTop = 0.5f - trioTopBottom / 2;
            var trioBottom = 0.5f + trioTopBottom / 2;
            // When the area under the card is more than 2.5 button heights and the keyboard is
            // hidden, the trio sits one padding below the card instead of in the middle.
            if (trioContainerHeight > (rateContainerHeight * 2.5f) && !keyboardVisible)
            {
                trioTop = MathF.Round(rateContainerPadding / trioContainerHeight, 3);
                trioBottom = trioTop + trioTopBottom;
            }
            _trioTopGuideline.SetGuidelinePercent(trioTop);
            _trioBottomGuideline.SetGuidelinePercent(trioBottom);

            // Trio icon padding is about a quarter of the button height: 180 × 0.255 rounds to 46.
            // The history icon is moved 2 px toward the left.
            var btnPadding = (int)MathF.Round(rateContainerHeight * 0.255f);
            _historyBtn.SetPadding(btnPadding - 2, btnPadding, btnPadding + 2, btnPadding);
            _verbProfileBtn.SetPadding(btnPadding, btnPadding, btnPadding, btnPadding);
            _pronunciationBtn.SetPadding(btnPadding, btnPadding, btnPadding, btnPadding);

            // Typing button paddings are fractions of the area under the card. The incorrect
            // typing button reuses kSideMargin (0.05) as one of its factors.
            _hintTypingBtn.SetPadding(
                (int)MathF.Round(trioContainerHeight * 0.16f),
                (int)MathF.Round(trioContainerHeight * 0.03f),
                (int)MathF.Round(trioContainerHeight * 0.07f),
                0
            );
            _incorrectTypingBtn.SetPadding(
                (int)MathF.Round(trioContainerHeight * kSideMargin),
                (int)MathF.Round(trioContainerHeight * 0.12f),
                (int)MathF.Round(trioContainerHeight * 0.10f),
                0
            );
            _correctTypingBtn.SetPadding(
                (int)MathF.Round(trioContainerHeight * 0.10f), 
                0, 
                (int)MathF.Round(trioContainerHeight * kSideMargin), 
                (int)MathF.Round(trioContainerHeight * 0.02f)
            );
            _nextTypingBtn.SetPadding(
                (int)MathF.Round(trioContainerHeight * 0.22f),
                0,
                (int)MathF.Round(trioContainerHeight * 0.08f),
                0
            );
            // Each typing button's touch area is as tall as the area under the card and 17% of the
            // full layout width wide.
            _hintTypingBtnTouchDelegate = AnswerTypingButtonTouchDelegate(_hintTypingBtn, layoutWidth, trioContainerHeight);
            _incorrectTypingBtnTouchDelegate = AnswerTypingButtonTouchDelegate(_incorrectTypingBtn, layoutWidth, trioContainerHeight);
            _correctTypingBtnTouchDelegate = AnswerTypingButtonTouchDelegate(_correctTypingBtn, layoutWidth, trioContainerHeight);
            _nextTypingBtnTouchDelegate = AnswerTypingButtonTouchDelegate(_nextTypingBtn, layoutWidth, trioContainerHeight);

            // With the geometry in place, the text is refitted and the badges, line, hints,
            // buttons and shaped backgrounds are redrawn to match it.
            ViewModel.UpdateParadigmColors();
            FitText(ViewModel.VerbName, _verb, this.View);
            FitText(ViewModel.HiddenAnswer, _answer, _card);
            UpdateParadigm();
            UpdateEmptyLine();
            UpdateHints();
            UpdateButtons();
            UpdateBackgroundColors();
        }

        /// <summary>
        /// Builds new background drawables from the theme colors current at the time of the call.
        /// The card shape also receives the two rate buttons. The rate buttons round only their
        /// bottom-left and bottom-right corners, and the gradient runs from ColoredBackground to
        /// Background.
        /// </summary>
        private void UpdateBackgroundColors()
        {
            _incorrectBtn.Background = new RateButtonShape(ViewModel.Theme.NegativeBtnBackground.ToNativeColor(), Squircle.Corners.BottomLeft);
            _correctBtn.Background = new RateButtonShape(ViewModel.Theme.PositiveBtnBackground.ToNativeColor(), Squircle.Corners.BottomRight);
            _card.Background = new CardShape(
                ViewModel.Theme.Background.ToNativeColor(),
                ViewModel.Theme.Shadow.ToNativeColor(),
                _incorrectBtn,
                _correctBtn
            );
            _emptyLine.Background = new SquircleShape(
                SquircleType.Line,
                ViewModel.Theme.Line.ToNativeColor()
            );
            _historyBtn.Background = new SquircleShape(
                SquircleType.SquareButton,
                ViewModel.Theme.Background.ToNativeColor(),
                shadowColor: ViewModel.Theme.Shadow.ToNativeColor()
            );
            _verbProfileBtn.Background = new SquircleShape(
                SquircleType.SquareButton,
                ViewModel.Theme.Background.ToNativeColor(),
                shadowColor: ViewModel.Theme.Shadow.ToNativeColor()
            );
            _pronunciationBtn.Background = new SquircleShape(
                SquircleType.SquareButton,
                ViewModel.Theme.Background.ToNativeColor(),
                shadowColor: ViewModel.Theme.Shadow.ToNativeColor()
            );
            _hintTypingBtn.Background = new SemicircleShape(false, ViewModel.Theme.Background.ToNativeColor(), ViewModel.Theme.Shadow.ToNativeColor());
            _incorrectTypingBtn.Background = new SemicircleShape(true, ViewModel.Theme.NegativeBtnBackground.ToNativeColor(), ViewModel.Theme.Shadow.ToNativeColor());
            _correctTypingBtn.Background = new SemicircleShape(false, ViewModel.Theme.PositiveBtnBackground.ToNativeColor(), ViewModel.Theme.Shadow.ToNativeColor());
            _nextTypingBtn.Background = new SemicircleShape(false, ViewModel.Theme.PositiveBtnBackground.ToNativeColor(), ViewModel.Theme.Shadow.ToNativeColor());

            int[] colors =
            {
                ViewModel.Theme.ColoredBackground.ToNativeColor(),
                ViewModel.Theme.Background.ToNativeColor()
            };
            _gradientBackground.Background = new SquircleGradient(colors);
        }

        /// <summary>
        /// Redraws the tense and mood badges from the view model colors and shows whichever of the
        /// two has a name. When both names are empty, the visibilities are left as they were. A
        /// null name counts as non-empty here, because the checks compare with String.Empty.
        /// </summary>
        private void UpdateParadigm()
        {
            _tense.Background = new SquircleShape(
                SquircleType.Badge, 
                ViewModel.TenseBackgroundColor.ToNativeColor(),
                shadowColor: ViewModel.Theme.Background.ToNativeColor()
            );
            _tense.SetTextColor(ViewModel.TenseTextColor.ToNativeColor());
            _mood.Background = new SquircleShape(
                SquircleType.Badge,
                ViewModel.MoodBackgroundColor.ToNativeColor(),
                shadowColor: ViewModel.Theme.Background.ToNativeColor()
            );
            _mood.SetTextColor(ViewModel.MoodTextColor.ToNativeColor());

            if (ViewModel.TenseName != String.Empty && ViewModel.MoodName == String.Empty)
            {
                _tense.Visibility = ViewStates.Visible;
                _mood.Visibility = ViewStates.Gone;
            }
            else if (ViewModel.TenseName == String.Empty && ViewModel.MoodName != String.Empty)
            {
                _tense.Visibility = ViewStates.Gone;
                _mood.Visibility = ViewStates.Visible;
            } 
            else if (ViewModel.TenseName != String.Empty && ViewModel.MoodName != String.Empty)
            {
                _tense.Visibility = ViewStates.Visible;
                _mood.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// The line is a placeholder for an answer that has not been given yet. In typing mode it
        /// is hidden while the field has focus or holds text. In tap mode it is hidden once Answer
        /// is not empty.
        /// </summary>
        private void UpdateEmptyLine()
        {
            if (ViewModel.UseTypingToAnswer)
            {
                if (_typedAnswer.IsFocused)
                {
                    _emptyLine.Visibility = ViewStates.Gone;
                    return;
                }
                _emptyLine.Visibility = _typedAnswer.Length() > 0 ? ViewStates.Gone : ViewStates.Visible;
            }
            else
            {
                _emptyLine.Visibility = ViewModel.Answer.Length > 0 ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Scales text that would fill 92% or more of the parent's measured width. It does nothing
        /// for empty text or an unmeasured parent. A text 1150 px wide at a base size of 60 in a
        /// parent 1000 px wide gives 1000/1150 × 0.92 = 0.8, so the size becomes 48 and the width
        /// about 920. Narrower text gets the base size back.
        /// </summary>
        private void FitText(string text, TextView textView, View parent)
        {
            if (String.IsNullOrEmpty(text) || parent.MeasuredWidth == 0)
            {
                return;
            }
            var maxWidthToFill = 0.92f;
            var textWidth = _verbAndAnswerPaint.MeasureText(text);
            if (textWidth >= parent.MeasuredWidth * maxWidthToFill)
            {
                var fittingRatio = (float)(parent.MeasuredWidth) / textWidth;
                var textViewRatio = fittingRatio * maxWidthToFill;
                textView.SetTextSize(ComplexUnitType.Px, _verbAndAnswerPaint.TextSize * textViewRatio);
            }
            else
            {
                textView.SetTextSize(ComplexUnitType.Px, _verbAndAnswerPaint.TextSize);
            }
        }

        private void UpdateHints()
        {
            // In typing mode with focus, the tap hint is hidden, and the rate hint shows only when
            // rating is enabled and the typed answer is correct. Without focus, the tap hint shows
            // and the view model updates it from the typed text. In tap mode, the rate hint
            // follows RateIconsAreVisible.
            if (ViewModel.UseTypingToAnswer)
            {
                if (_typedAnswer.IsFocused)
                {
                    _tapHint.Visibility = ViewStates.Gone;
                    if (ViewModel.RateAnswers && ViewModel.TypedAnswerIsCorrect(_typedAnswer.Text))
                    {
                        _rateHint.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        _rateHint.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    _tapHint.Visibility = ViewStates.Visible;
                    ViewModel.UpdateTypedAnswerHint(_typedAnswer.Text);
                    _rateHint.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                if (ViewModel.RateIconsAreVisible)
                {
                    _rateHint.Visibility = ViewStates.Visible;
                }
                else
                {
                    _rateHint.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// In typing mode with focus, the set of buttons follows the answer. A wrong answer shows
        /// the hint button and the Done action. A correct answer shows the two rate buttons when
        /// rating is enabled, or the next button otherwise, with the Next action. Without focus, no
        /// typing button shows. Tap mode always shows the two rate containers and only hides their
        /// icons.
        /// </summary>
        private void UpdateButtons()
        {
            if (ViewModel.UseTypingToAnswer)
            {
                RemoveAnswerButtons();
                if (_typedAnswer.IsFocused)
                {
                    if (ViewModel.TypedAnswerIsCorrect(_typedAnswer.Text))
                    {
                        _typedAnswer.ImeOptions = ImeAction.Next;
                        _hintTypingBtnContainer.Visibility = ViewStates.Gone;
                        _hintTypingBtnContainer.TouchDelegate = null;
                        if (ViewModel.RateAnswers)
                        {
                            _incorrectTypingBtnContainer.Visibility = ViewStates.Visible;
                            _incorrectTypingBtnContainer.TouchDelegate = _incorrectTypingBtnTouchDelegate;
                            _correctTypingBtnContainer.Visibility = ViewStates.Visible;
                            _correctTypingBtnContainer.TouchDelegate = _correctTypingBtnTouchDelegate;
                            _nextTypingBtnContainer.Visibility = ViewStates.Gone;
                            _nextTypingBtnContainer.TouchDelegate = null;
                        } 
                        else
                        {
                            _incorrectTypingBtnContainer.Visibility = ViewStates.Gone;
                            _incorrectTypingBtnContainer.TouchDelegate = null;
                            _correctTypingBtnContainer.Visibility = ViewStates.Gone;
                            _correctTypingBtnContainer.TouchDelegate = null;
                            _nextTypingBtnContainer.Visibility = ViewStates.Visible;
                            _nextTypingBtnContainer.TouchDelegate = _nextTypingBtnTouchDelegate;
                        }
                    }
                    else
                    {
                        _typedAnswer.ImeOptions = ImeAction.Done;
                        _hintTypingBtnContainer.Visibility = ViewStates.Visible;
                        _hintTypingBtnContainer.TouchDelegate = _hintTypingBtnTouchDelegate;
                        _incorrectTypingBtnContainer.Visibility = ViewStates.Gone;
                        _incorrectTypingBtnContainer.TouchDelegate = null;
                        _correctTypingBtnContainer.Visibility = ViewStates.Gone;
                        _correctTypingBtnContainer.TouchDelegate = null;
                        _nextTypingBtnContainer.Visibility = ViewStates.Gone;
                        _nextTypingBtnContainer.TouchDelegate = null;
                    }
                }
                else
                {
                    RemoveTypingButtons();
                }
            } 
            else
            {
                RemoveTypingButtons();
                _incorrectBtnContainer.Visibility = ViewStates.Visible;
                _incorrectBtnContainer.TouchDelegate = _incorrectBtnTouchDelegate;
                _correctBtnContainer.Visibility = ViewStates.Visible;
                _correctBtnContainer.TouchDelegate = _correctBtnTouchDelegate;

                if (ViewModel.RateIconsAreVisible)
                {
                    _incorrectBtn.Visibility = ViewStates.Visible;
                    _correctBtn.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Invisible keeps the icons' space, so the card layout does not shift when
                    // they appear.
                    _incorrectBtn.Visibility = ViewStates.Invisible;
                    _correctBtn.Visibility = ViewStates.Invisible;
                }
            }
        }

        /// <summary>
        /// Hides the tap-mode rate containers and takes their touch delegates off.
        /// </summary>
        private void RemoveAnswerButtons()
        {
            _incorrectBtnContainer.Visibility = ViewStates.Gone;
            _incorrectBtnContainer.TouchDelegate = null;
            _correctBtnContainer.Visibility = ViewStates.Gone;
            _correctBtnContainer.TouchDelegate = null;
        }

        /// <summary>
        /// Hides every typing button container and clears each delegate, so a hidden button cannot
        /// be reached through a widened touch area.
        /// </summary>
        private void RemoveTypingButtons()
        {
            _hintTypingBtnContainer.Visibility = ViewStates.Gone;
            _hintTypingBtnContainer.TouchDelegate = null;
            _incorrectTypingBtnContainer.Visibility = ViewStates.Gone;
            _incorrectTypingBtnContainer.TouchDelegate = null;
            _correctTypingBtnContainer.Visibility = ViewStates.Gone;
            _correctTypingBtnContainer.TouchDelegate = null;
            _nextTypingBtnContainer.Visibility = ViewStates.Gone;
            _nextTypingBtnContainer.TouchDelegate = null;
        }

        /// <summary>
        /// The touch rectangle is in the coordinates of the container it is set on: the left half
        /// of the card width, from 20% of the card height down to its bottom. A card of 972 by 750
        /// gives (0, 150, 486, 750).
        /// </summary>
        private TouchDelegate AnswerButtonTouchDelegate(ImageButton button, float cardWidth, float cardHeight)
        {
            var rect = new Rect(0, (int)(cardHeight * 0.2f), (int)(cardWidth * 0.5f), (int)(cardHeight));
            return new TouchDelegate(rect, button);
        }

        /// <summary>
        /// Full height of the area under the card and 17% of the given width from the left edge:
        /// 1080 and 390 give (0, 0, 183, 390).
        /// </summary>
        private TouchDelegate AnswerTypingButtonTouchDelegate(ImageButton button, float width, float trioContainerHeight)
        {
            var rect = new Rect(0, 0, (int)(width * 0.17f), (int)trioContainerHeight);
            return new TouchDelegate(rect, button);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Looks up every control by resource id in the inflated view. An id that is not in the
        /// layout leaves its field null.
        /// </summary>
        private void FindElements()
        {
            _gradientBackgroundTopGuideline = _view.FindViewById<Guideline>(Resource.Id.gradientBackgroundTopGuideline);
            _gradientBackground = _view.FindViewById<View>(Resource.Id.gradientBackground);
            _rootContainer = _view.FindViewById<ConstraintLayout>(Resource.Id.rootContainer);
            _leftMarginGuideline = _view.FindViewById<Guideline>(Resource.Id.leftMarginGuideline);
            _rightMarginGuideline = _view.FindViewById<Guideline>(Resource.Id.rightMarginGuideline);
            _progressTopGuideline = _view.FindViewById<Guideline>(Resource.Id.progressTopGuideline);
            _progressBottomGuideline = _view.FindViewById<Guideline>(Resource.Id.progressBottomGuideline);
            _progressBar = _view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            _progressLabelLeft = _view.FindViewById<TextView>(Resource.Id.progressLabelLeft);
            _progressLabelRight = _view.FindViewById<TextView>(Resource.Id.progressLabelRight);
            _translationGuideline = _view.FindViewById<Guideline>(Resource.Id.translationGuideline);
            _verbGuideline = _view.FindViewById<Guideline>(Resource.Id.verbGuideline);
            _translation = _view.FindViewById<TextView>(Resource.Id.translation);
            _verb = _view.FindViewById<TextView>(Resource.Id.verb);
            _tense = _view.FindViewById<TextView>(Resource.Id.tense);
            _mood = _view.FindViewById<TextView>(Resource.Id.mood);
            _cardTopGuideline = _view.FindViewById<Guideline>(Resource.Id.cardTopGuideline);
            _cardBottomGuideline = _view.FindViewById<Guideline>(Resource.Id.cardBottomGuideline);
            _card = _view.FindViewById<ConstraintLayout>(Resource.Id.card);
            _pronoun = _view.FindViewById<TextView>(Resource.Id.pronoun);
            _emptyLine = _view.FindViewById<View>(Resource.Id.emptyLine);
            _answer = _view.FindViewById<TextView>(Resource.Id.answer);
            _typedAnswer = _view.FindViewById<EditText>(Resource.Id.typedAnswer);
            _rateHintGuideline = _view.FindViewById<Guideline>(Resource.Id.rateHintGuideline);
            _rateHint = _view.FindViewById<TextView>(Resource.Id.rateHint);
            _tapHint = _view.FindViewById<TextView>(Resource.Id.tapHint);
            _incorrectBtnContainer = _view.FindViewById<ConstraintLayout>(Resource.Id.incorrectBtnContainer);
            _incorrectBtnTopGuideline = _view.FindViewById<Guideline>(Resource.Id.incorrectBtnTopGuideline);
            _incorrectBtn = _view.FindViewById<ImageButton>(Resource.Id.incorrectBtn);
            _correctBtnContainer = _view.FindViewById<ConstraintLayout>(Resource.Id.correctBtnContainer);
            _correctBtnTopGuideline = _view.FindViewById<Guideline>(Resource.Id.correctBtnTopGuideline);
            _correctBtn = _view.FindViewById<ImageButton>(Resource.Id.correctBtn);
            _trioContainer = _view.FindViewById<ConstraintLayout>(Resource.Id.trioContainer);
            _trioTopGuideline = _view.FindViewById<Guideline>(Resource.Id.trioTopGuideline);
            _trioBottomGuideline = _view.FindViewById<Guideline>(Resource.Id.trioBottomGuideline);
            _trioLeftGuideline = _view.FindViewById<Guideline>(Resource.Id.trioLeftGuideline);
            _trioRightGuideline = _view.FindViewById<Guideline>(Resource.Id.trioRightGuideline);
            _historyBtn = _view.FindViewById<ImageButton>(Resource.Id.historyBtn);
            _verbProfileBtn = _view.FindViewById<ImageButton>(Resource.Id.verbProfileBtn);
            _pronunciationBtn = _view.FindViewById<ImageButton>(Resource.Id.pronunciationBtn);
            _hintTypingBtnContainer = _view.FindViewById<ConstraintLayout>(Resource.Id.hintTypingBtnContainer);
            _hintTypingBtn = _view.FindViewById<ImageButton>(Resource.Id.hintTypingBtn);
            _incorrectTypingBtnContainer = _view.FindViewById<ConstraintLayout>(Resource.Id.incorrectTypingBtnContainer);
            _incorrectTypingBtn = _view.FindViewById<ImageButton>(Resource.Id.incorrectTypingBtn);
            _correctTypingBtnContainer = _view.FindViewById<ConstraintLayout>(Resource.Id.correctTypingBtnContainer);
            _correctTypingBtn = _view.FindViewById<ImageButton>(Resource.Id.correctTypingBtn);
            _nextTypingBtnContainer = _view.FindViewById<ConstraintLayout>(Resource.Id.nextTypingBtnContainer);
            _nextTypingBtn = _view.FindViewById<ImageButton>(Resource.Id.nextTypingBtn);
        }
        #endregion

        #region Interactions
        private IMvxInteraction<OkAlertPayload> _alertInteraction;
        /// <summary>
        /// When the binding assigns a new interaction, the handler is moved from the old object to
        /// the new one, so only one Requested subscription stays active.
        /// </summary>
        public IMvxInteraction<OkAlertPayload> AlertInteraction
        {
            get => _alertInteraction;
            set
            {
                if (_alertInteraction != null)
                {
                    _alertInteraction.Requested -= OnAlertInteractionRequested;
                }

                _alertInteraction = value;
                _alertInteraction.Requested += OnAlertInteractionRequested;
            }
        }

        private IMvxInteraction<YesNoDialogPayload> _dialogInteraction;
        public IMvxInteraction<YesNoDialogPayload> DialogInteraction
        {
            get => _dialogInteraction;
            set
            {
                if (_dialogInteraction != null)
                {
                    _dialogInteraction.Requested -= OnDialogInteractionRequested;
                }

                _dialogInteraction = value;
                _dialogInteraction.Requested += OnDialogInteractionRequested;
            }
        }

        /// <summary>
        /// Shows a dialog with only an OK button. It cannot be cancelled by the back key or an
        /// outside tap, so the callback, when there is one, runs as the only way to dismiss it.
        /// </summary>
        private void OnAlertInteractionRequested(object sender, MvxValueEventArgs<OkAlertPayload> eventArgs)
        {
            OkAlertPayload payload = eventArgs.Value;
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
            builder.SetTitle(payload.Title);
            builder.SetMessage(payload.Description);
            builder.SetPositiveButton(payload.OkBtnTitle, (a, args) =>
            {
                payload.Callback?.Invoke();
            });

            var dialog = builder.Create();
            dialog.SetCancelable(false);
            dialog.SetCanceledOnTouchOutside(false);
            dialog.Show();
        }
        
        /// <summary>
        /// Yes calls the callback with true and No calls it with false. The dialog keeps the
        /// builder's default of being cancellable, so dismissing it with the back key or an outside
        /// tap calls neither.
        /// </summary>
        private void OnDialogInteractionRequested(object sender, MvxValueEventArgs<YesNoDialogPayload> eventArgs)
        {
            YesNoDialogPayload payload = eventArgs.Value;
            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
            builder.SetTitle(payload.Title);
            builder.SetMessage(payload.Description);
            builder.SetPositiveButton(payload.YesBtnTitle, (a, args) =>
            {
                payload.Callback?.Invoke(true);
            });
            builder.SetNegativeButton(payload.NoBtnTitle, (a, args) =>
            {
                payload.Callback?.Invoke(false);
            });
            builder.Show();
        }
        #endregion
    }
}
