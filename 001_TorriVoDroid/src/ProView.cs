/*
 * Builds the upgrade screen: it inflates the layout with bindings, sizes and tints the header area
 * by display aspect and theme, sets fonts, and binds labels, commands, visibility and colors to
 * the view model. After the first layout pass, a one-shot global-layout callback replaces the
 * header's flat color with a tiled bitmap scaled to the header's measured height. Between resume
 * and pause the fragment hides the action bar and listens for failed restore events, answering
 * each with an alert; the subscription is added in OnResume and removed in OnPause.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin.Visibility;
using Xamarin.Essentials;
using Android.Content;
using TorriVo.Core;
using TorriVo.Core.ViewModels;

namespace TorriVo.Droid
{
    /// <summary>
    /// Shown inside content_frame of the RootViewModel's view, pushed onto the back stack and never
    /// reused from a fragment cache.
    /// </summary>
    [MvxFragmentPresentation(typeof(RootViewModel), Resource.Id.content_frame, AddToBackStack = true, IsCacheableFragment = false)]
    public class ProView : MvxFragment<ProViewModel>, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Root view, kept so OnGlobalLayout can reach its tree observer after OnCreateView
        /// returns.
        /// </summary>
        View _view;
        /// <summary>
        /// Header area; colored here, then measured and given a tiled bitmap in OnGlobalLayout.
        /// </summary>
        View _coloredBackground;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // A binding inflate is needed so the binding set below can attach to these views; no
            // parent is passed, so the view is returned detached.
            _view = this.BindingInflate(Resource.Layout.fragment_pro, null);

            _coloredBackground = _view.FindViewById<ConstraintLayout>(Resource.Id.colored_background);
            // Flat accent color that stays only if the bitmap cannot be loaded or the measured
            // size is zero in OnGlobalLayout.
            _coloredBackground.SetBackgroundColor(ViewModel.Theme.Active.ToNativeColor());

            if (ViewModel.Theme.Style == ThemeStyle.Dark)
            {
                _coloredBackground.Alpha = 0.95f;
            }

            var picture = _view.FindViewById<ImageView>(Resource.Id.picture);
            var pictureGuideline = _view.FindViewById<Guideline>(Resource.Id.picture_guideline);
            // The display aspect picks the header's share of the screen: Short gives 33% and a
            // picture guideline at 8%, Medium 37% and 8%, and any other value 40% with the picture
            // at 90% height and the guideline at 11%.
            switch (ExtensionsDroid.Aspect(DeviceDisplay.MainDisplayInfo))
            {
                case AspectType.Short:
                    _coloredBackground.SetHeightPercent(0.33f);
                    picture.SetHeightPercent(1f);
                    pictureGuideline.SetGuidelinePercent(0.08f / 1f);
                    break;
                case AspectType.Medium:
                    _coloredBackground.SetHeightPercent(0.37f);
                    picture.SetHeightPercent(1f);
                    pictureGuideline.SetGuidelinePercent(0.08f / 1f);
                    break;
                default:
                    _coloredBackground.SetHeightPercent(0.4f);
                    picture.SetHeightPercent(0.9f);
                    pictureGuideline.SetGuidelinePercent(0.11f);
                    break;
            }

            var label = _view.FindViewById<TextView>(Resource.Id.label);
            label.SetTypeface(FontCache.Heavy, TypefaceStyle.Normal);

            var text = _view.FindViewById<TextView>(Resource.Id.text);
            text.SetTypeface(FontCache.Regular, TypefaceStyle.Normal);

            var buyButton = _view.FindViewById<Button>(Resource.Id.button);
            buyButton.SetTypeface(FontCache.Heavy, TypefaceStyle.Normal);

            if (ViewModel.Theme.Style == ThemeStyle.Dark)
            {
                buyButton.Alpha = 0.95f;
            }

            var theme = _view.FindViewById<TextView>(Resource.Id.price);
            theme.SetTypeface(FontCache.Regular, TypefaceStyle.Normal);

            var restoreButton = _view.FindViewById<Button>(Resource.Id.restore_button);
            restoreButton.SetTypeface(FontCache.Bold, TypefaceStyle.Normal);

            var restoreDescription = _view.FindViewById<TextView>(Resource.Id.restore_description);

            // TextSize returns pixels, so setting it back in Px scales each view exactly, e.g.
            // 40px becomes 30px on a tablet.
            if (Xamarin.Essentials.DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                label.SetTextSize(Android.Util.ComplexUnitType.Px, label.TextSize * 0.75f);
                text.SetTextSize(Android.Util.ComplexUnitType.Px, text.TextSize * 0.75f);
                buyButton.SetTextSize(Android.Util.ComplexUnitType.Px, buyButton.TextSize * 0.75f);
                theme.SetTextSize(Android.Util.ComplexUnitType.Px, theme.TextSize * 0.75f);
                restoreButton.SetTextSize(Android.Util.ComplexUnitType.Px, restoreButton.TextSize * 0.75f);
                restoreDescription.SetTextSize(Android.Util.ComplexUnitType.Px, restoreDescription.TextSize * 0.75f);
            }

            var set = this.CreateBindingSet<ProView, ProViewModel>();
            set.Bind(label).To(vm => vm.Title);
            set.Bind(text).To(vm => vm.Features);

            set.Bind(buyButton).For(v => v.Text).To(vm => vm.BuyBtnLabel);
            set.Bind(restoreButton).For(v => v.Text).To(vm => vm.RestoreBtnLabel);
            set.Bind(theme).To(vm => vm.PriceHint);
            // Property name the binding engine resolves on each target view for the visibility
            // bindings below.
            var visibilityPropertyName = "Visibility";
            var textWhenProVisibilityConverter = new MvxVisibilityValueConverter();
            var inverseProVisibilityConverter = new MvxInvertedVisibilityValueConverter();
            // The inverted converter hides the description, buy button, restore button and price
            // once IsProVersion is true, while restoreDescription uses the plain converter, so the
            // two groups are never shown together.
            set.Bind(text).For(visibilityPropertyName).To(vm => vm.IsProVersion).WithConversion(inverseProVisibilityConverter);
            set.Bind(buyButton).To(vm => vm.BuyProCommand);
            set.Bind(buyButton).For(visibilityPropertyName).To(vm => vm.IsProVersion).WithConversion(inverseProVisibilityConverter);
            set.Bind(restoreButton).To(vm => vm.RestorePurchaseCommand);
            set.Bind(restoreButton).For(visibilityPropertyName).To(vm => vm.IsProVersion).WithConversion(inverseProVisibilityConverter);
            set.Bind(theme).For(visibilityPropertyName).To(vm => vm.IsProVersion).WithConversion(inverseProVisibilityConverter);
            set.Bind(restoreDescription).For(visibilityPropertyName).To(vm => vm.IsProVersion).WithConversion(textWhenProVisibilityConverter);

            var colorNativeValueConverter = new MvxNativeColorValueConverter();
            // These color bindings follow later theme changes; the header's color was set once
            // above and is not bound.
            set.Bind(_view).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Background).WithConversion(colorNativeValueConverter);
            set.Bind(label).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(colorNativeValueConverter);
            set.Bind(text).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(colorNativeValueConverter);
            set.Bind(buyButton).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Active).WithConversion(colorNativeValueConverter);
            set.Bind(buyButton).For(v => v.BindTextColor()).To(vm => vm.Theme.TextOnActiveBackground).WithConversion(colorNativeValueConverter);
            set.Bind(theme).For(v => v.BindTextColor()).To(vm => vm.Theme.Hint).WithConversion(colorNativeValueConverter);
            set.Bind(restoreButton).For(v => v.BindTextColor()).To(vm => vm.Theme.Active).WithConversion(colorNativeValueConverter);

            // Nothing declared on the set takes effect until Apply is called.
            set.Apply();

            // The header has no measured height yet, so the tiling waits for the first layout
            // pass.
            _view.ViewTreeObserver.AddOnGlobalLayoutListener(this);

            return _view;
        }

        public void OnGlobalLayout()
        {
            // Removed first so the tiling runs only once per created view even though layout
            // passes repeat.
            _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);

            if (Context.GetDrawable(Resource.Drawable.dog04_header4) is BitmapDrawable dogBitmap && dogBitmap.Bitmap != null)
            {
                // The measured pixel height is divided by density and enlarged by 5%, e.g. 600px
                // at density 3 gives 210, and width is 210 * 1.09 = 228 after truncation; the tile
                // is repeated to fill the header.
                int height = (int)((_coloredBackground.MeasuredHeight / DeviceDisplay.MainDisplayInfo.Density) * 1.05);
                int width = (int)(height * 1.09f);
                // A zero size would make CreateScaledBitmap throw, so the flat color is kept
                // instead.
                if (width == 0 || height == 0)
                    return;

                var dogBitmapScaled = Bitmap.CreateScaledBitmap(dogBitmap.Bitmap, width, height, true);
                var tiledDog = new BitmapDrawable(Resources, dogBitmapScaled);
                tiledDog.SetTileModeXY(Shader.TileMode.Repeat, Shader.TileMode.Repeat);

                // Replaces the color set in OnCreateView; the header's alpha set for dark themes
                // still applies.
                _coloredBackground.Background = tiledDog;
            }
        }

        /// <summary>
        /// Hides the action bar on each resume and subscribes to restore failures; OnPause removes
        /// the handler, so only one is attached while the fragment is visible.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            ((AppCompatActivity)Activity).SupportActionBar.Hide();
            ViewModel.RestorePurchaseFailed += OnCantRestorePurchase;
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel.RestorePurchaseFailed -= OnCantRestorePurchase;
        }
        /// <summary>
        /// Cancelable alert with fixed English text and a single neutral OK button.
        /// </summary>
        private void OnCantRestorePurchase(object sender, EventArgs e)
        {
            new AlertDialog.Builder(Activity)
            .SetTitle("Sorry, can't restore the purchase")
            .SetMessage("Please check if you are logged into your Google Play account")
            .SetCancelable(true)
            .SetNeutralButton(Android.Resource.String.Ok, OnOkBtn)
            .Show();
        }
        /// <summary>
        /// Left empty because pressing a dialog button already dismisses the dialog.
        /// </summary>
        private void OnOkBtn(object sender, DialogClickEventArgs e)
        {
        }
    }
}
