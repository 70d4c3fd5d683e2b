/*
 * Shows a set of rhyme pairs as a card of up to eight stacked rows, each with a rhyme label, an
 * answer label that appears as answers are given, and a divider line. OnCreateView inflates the
 * layout, sizes the card's vertical band by device shape, binds the next button and background
 * colour, and subscribes to view-model and theme events. OnResume rebuilds every row through
 * SetupRhymes and then reveals the answered ones through UpdateAnswers. Later changes to Pairs or
 * AnswersLeft repeat those same two steps. Theme changes restyle the gradient, divider lines and
 * card background, and OnDestroyView removes the handlers that OnCreateView added.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Xamarin.Essentials;
using Color = Android.Graphics.Color;
using LinearLayout = Android.Widget.LinearLayout;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(ActivityHostViewModelType = typeof(RootViewModel), FragmentContentId = Resource.Id.inner_content_frame, AddToBackStack = true, IsCacheableFragment = true)]
    public class RhymesView : MvxFragment<RhymesViewModel>
    {
        private View _gradientBackground;
        private LinearLayout _stackView;
        /// <summary>
        /// The eight row views made by CreateRows, in stack order. It is null until the first
        /// CreateRows and again after Dispose, which UpdateStyle checks for.
        /// </summary>
        List<View> _rows;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.view_rhymes, null);

            // background
            _gradientBackground = view.FindViewById<View>(Resource.Id.background)!;
            // Software layer for the gradient drawable that UpdateStyle assigns to this view.
            _gradientBackground.SetLayerType(LayerType.Software, null);

            // layout components
            _stackView = view.FindViewById<LinearLayout>(Resource.Id.rhymeStackView)!;
            _stackView.Elevation = 2f;

            var topGuideLine = view.FindViewById<AndroidX.ConstraintLayout.Widget.Guideline>(Resource.Id.guideline_top)!;
            var bottomGuideLine = view.FindViewById<AndroidX.ConstraintLayout.Widget.Guideline>(Resource.Id.guideline_bottom)!;

            // The guidelines bound the card's vertical band. The long-aspect test runs first, so a
            // long tablet gets 10–90%. Other tablets get 20–80%, and all remaining devices get
            // 12.5–87.5%.
            if (DeviceDisplay.MainDisplayInfo.Aspect() == AspectType.Long)
            {
                topGuideLine!.SetGuidelinePercent(.1f);
                bottomGuideLine!.SetGuidelinePercent(.9f);
            }
            else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                topGuideLine!.SetGuidelinePercent(.2f);
                bottomGuideLine!.SetGuidelinePercent(.8f);
            }
            else
            {
                topGuideLine!.SetGuidelinePercent(.125f);
                bottomGuideLine!.SetGuidelinePercent(.875f);
            }

            var nextButton = view.FindViewById<Button>(Resource.Id.nextButton)!;

            var set = this.CreateBindingSet<RhymesView, RhymesViewModel>();
            set.Bind(nextButton).To(vm => vm.ShowAnswerOrNextCommand);
            var converter = new MvxNativeColorValueConverter();
            set.Bind(view).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Background).WithConversion(converter);
            set.Apply();

            // Added once per created view and removed in OnDestroyView. The theme handler can fire
            // before OnResume has created any rows.
            ViewModel.PropertyChanged += OnPropertyChanged;
            ViewModel.Theme.StyleChanged += OnThemeStyleChanged;

            nextButton.ContentDescription = TorriVo.Core.Tools.GetText(ViewModel!, "ax.showNext");

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            ((AppCompatActivity)(RootView)Activity!).SupportActionBar.Hide();
            // SetupRhymes marks every answer invisible, so UpdateAnswers must run after it to
            // reveal the answers already given.
            SetupRhymes();
            UpdateAnswers();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Pairs rebuilds all rows and hides every answer, while AnswersLeft only changes which
            // answers show. Other property names are ignored.
            if (e.PropertyName == "Pairs")
            {
                SetupRhymes();
            }
            else if (e.PropertyName == "AnswersLeft")
            {
                UpdateAnswers();
            }
        }

        private void UpdateAnswers()
        {
            // Answers given so far are Pairs.Count minus AnswersLeft, so the last revealed index
            // is one less. With 6 pairs and 4 left this gives 1, showing rows 0 and 1. With all 6
            // left it gives -1, and every answer stays hidden.
            var maxAnswerIndex = ViewModel!.Pairs.Count - ViewModel.AnswersLeft - 1;
            // Runs over every created row, not only the used ones, so rows beyond Pairs.Count also
            // get their answer visibility set.
            for (var i = 0; i < _rows!.Count; i++)
            {
                var answerLabel = _rows[i].FindViewById<TextView>(Resource.Id.rhymeAnswerLabel)!;
                answerLabel.Visibility = i > maxAnswerIndex ? ViewStates.Invisible : ViewStates.Visible;
            }
        }

        private void SetupRhymes()
        {
            // Rebuilds all eight rows from scratch on each call, dropping the earlier rows and
            // their fitted text sizes.
            CreateRows();

            var count = ViewModel!.Pairs.Count;
            // Matches the number of visible rows to the pair count. With 5 pairs and 8 visible
            // rows, diff is -3, and the second loop hides indexes 7, 6 and 5, working back from
            // the end. With more pairs than visible rows, the rows right after the visible ones
            // are shown.
            var visibleRows = _rows!.Count(item => item.Visibility == ViewStates.Visible);
            var diff = count - visibleRows;
            if (diff > 0)
            {
                for (var i = 0; i < diff; i++)
                {
                    var index = visibleRows + i;
                    _rows[index].Visibility = ViewStates.Visible;
                }
            }
            else if (diff < 0)
            {
                for (var i = 0; i < -diff; i++)
                {
                    var index = visibleRows - i - 1;
                    _rows[index].Visibility = ViewStates.Gone;
                }
            }

            for (var i = 0; i < count; i++)
            {
                // The text is set before FitText, which measures it at the size CreateRows gave
                // the label.
                var rhymeLabel = _rows[i].FindViewById<TextView>(Resource.Id.rhymeLabel)!;
                rhymeLabel.Text = ViewModel.Pairs[i].Key;
                FitText(text: ViewModel.Pairs[i].Key!, textView: rhymeLabel);

                var answerLabel = _rows[i].FindViewById<TextView>(Resource.Id.rhymeAnswerLabel)!;
                answerLabel.Text = ViewModel.Pairs[i].Value;
                answerLabel.Visibility = ViewStates.Invisible;
                FitText(text: ViewModel.Pairs[i].Value!, textView: answerLabel);

                var line = _rows[i].FindViewById<View>(Resource.Id.line)!;
                // The last used row gets no divider, so the card ends without a line.
                if (i == (count - 1))
                {
                    line.Visibility = ViewStates.Invisible;
                }
                else
                {
                    line.Visibility = ViewStates.Visible;
                }
            }

            UpdateStackBackground();
        }

        private void CreateRows()
        {
            // Old rows are removed before the new ones are added, so the stack holds only the
            // eight made below.
            _stackView.RemoveAllViews();

            _rows = new List<View>();

            var set = this.CreateBindingSet<RhymesView, RhymesViewModel>();
            var converter = new MvxNativeColorValueConverter();

            // Row sizes come from the display height in pixels: three quarters of it, split over
            // eight rows. A 2400-pixel display gives rows of 225 px, rhyme text of 78 px and
            // answer text of 58 px after the int casts.
            double totalRowHeight = DeviceDisplay.MainDisplayInfo.Height;

            var rowHeight = (int)(totalRowHeight * 0.75 / 8);
            var rowFontSize1 = (int)(rowHeight * 0.35);
            var rowFontSize2 = (int)(rowFontSize1 * 0.75);

            for (var i = 0; i < 8; i++)
            {
                var rhymeView = View.Inflate(Activity, Resource.Layout.view_rhyme_stack_item, null)!;
                _stackView.AddView(rhymeView);
                _rows.Add(rhymeView);

                // This is read after AddView because the row was inflated with no parent. It
                // receives its layout parameters from the stack when it is added.
                rhymeView.LayoutParameters!.Height = rowHeight;

                var rhymeLabel = rhymeView.FindViewById<TextView>(Resource.Id.rhymeLabel)!;
                rhymeLabel.Typeface = FontCache.Bold;

                // Pixel units, so the computed sizes are used as they are.
                rhymeLabel.SetTextSize(Android.Util.ComplexUnitType.Px, rowFontSize1);
                // The colour bindings for all rows collect in one set and take effect at the
                // single Apply after the loop.
                set.Bind(rhymeLabel).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);

                var answerLabel = rhymeView.FindViewById<TextView>(Resource.Id.rhymeAnswerLabel)!;
                answerLabel.Typeface = FontCache.Regular;
                answerLabel.SetTextSize(Android.Util.ComplexUnitType.Px, rowFontSize2);
                set.Bind(answerLabel).For(v => v.BindTextColor()).To(vm => vm.Theme.Translation).WithConversion(converter);
            }

            set.Apply();

            UpdateStyle();
        }

        private void FitText(string text, TextView textView)
        {
            // Skips empty text and a stack that has not been measured yet (width 0). In those
            // cases the size from CreateRows stays.
            if (string.IsNullOrEmpty(text) || _stackView.MeasuredWidth == 0)
            {
                return;
            }

            var p = new Paint
            {
                AntiAlias = true,
                TextSize = textView.TextSize
            };

            var textWidth = p.MeasureText(text);

            // Only text at least 84% of the stack width shrinks. For a 1000 px stack and 1200 px
            // of text, the scale is 1000/1200 × 0.9 = 0.75, so 78 px becomes 58.5 px. Text of 900
            // px gives 1.11 × 0.9 = 1.0 and keeps its size.
            if (textWidth >= (_stackView.MeasuredWidth * .84f))
            {
                var increment = _stackView.MeasuredWidth / textWidth;
                var slightlyWider = increment * 0.9f;
                textView.SetTextSize(Android.Util.ComplexUnitType.Px, p.TextSize * slightlyWider);
            }
        }

        private void UpdateStyle()
        {
            var gradient = new SquircleGradient(new int[] { (int)ViewModel.Theme.ColoredBackground.ToNativeColor(), (int)ViewModel.Theme.Background.ToNativeColor() });
            _gradientBackground.Background = gradient;

            // _rows is null before the first CreateRows and after Dispose, and the theme event can
            // arrive in either state.
            if (_rows != null)
            {
                foreach (var row in _rows)
                {
                    var line = row.FindViewById<View>(Resource.Id.line)!;
                    // Alpha 85 of 255 draws the Disabled colour at about one third opacity.
                    Color nativeColorAlpha = System.Drawing.Color.FromArgb(85, ViewModel.Theme.Disabled).ToNativeColor();
                    line.SetBackgroundColor(nativeColorAlpha);
                }
            }

            UpdateStackBackground();
        }

        private void UpdateStackBackground()
        {
            // A new squircle drawable is built on each call, using the current Background and
            // Shadow colours.
            var drawable = new SquircleShape(SquircleType.RhymeCard, ViewModel.Theme.Background.ToNativeColor(), ViewModel.Theme.Shadow.ToNativeColor());
            _stackView.Background = drawable;
        }

        private void OnThemeStyleChanged(ThemeStyle style)
        {
            UpdateStyle();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ViewModel.PropertyChanged -= OnPropertyChanged;
            ViewModel.Theme.StyleChanged -= OnThemeStyleChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing _rows makes any later UpdateStyle skip the row loop.
                _gradientBackground?.Dispose();
                _stackView?.Dispose();
                _rows = null;
            }
            base.Dispose(disposing);
        }
    }
}
