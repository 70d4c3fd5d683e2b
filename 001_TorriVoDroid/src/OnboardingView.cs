/*
 * Shows the onboarding screen. It inflates a bound layout, sizes a colored header band and a
 * pirate image by screen aspect, and binds the labels and continue button to view-model text and
 * theme colors. After the first layout pass, it tiles a background pattern scaled to the band's
 * measured height. OnCreateView must run first, because it stores the views and registers the
 * listener that OnGlobalLayout later removes. SemicircleShape is a separate drawable that fills
 * half an ellipse with a drop shadow.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Plugin.CurrentActivity;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using TorriVo.Core.ViewModels;
using Microsoft.Extensions.Logging;
using Xamarin.Essentials;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using Android.Views.Animations;
using Android.Content;
using MvvmCross.Plugin.Color;
using TorriVo.Droid.Bindings;
using MvvmCross.Commands;
using Android.Runtime;
using TorriVo.Core;
using static TorriVo.Droid.ExtensionsDroid;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(
        ActivityHostViewModelType = typeof(RootViewModel),
        FragmentContentId = Resource.Id.content_frame,
        AddToBackStack = true,
        IsCacheableFragment = false)]
    public class OnboardingView : MvxFragment<OnboardingViewModel>, ViewTreeObserver.IOnGlobalLayoutListener
    {
        View _view;
        View _coloredBackground;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            _view = this.BindingInflate(Resource.Layout.view_onboarding, null);

            _coloredBackground = _view.FindViewById<View>(Resource.Id.colored_background);
            // Set once from the current theme rather than bound; OnGlobalLayout later replaces
            // this solid color with the tiled pattern drawable.
            _coloredBackground.SetBackgroundColor(ViewModel.Theme.Active.ToNativeColor());
            if (ViewModel.Theme.Style == ThemeStyle.Dark)
                _coloredBackground.Alpha = 0.95f;

            var pirateImageView = _view.FindViewById<ImageView>(Resource.Id.pirate);
            // Picks the SetHeightPercent values by aspect category; Short and Medium keep the
            // pirate image at 1 and differ only in band height.
            switch (DeviceDisplay.MainDisplayInfo.Aspect())
            {
                case AspectType.Short:
                    _coloredBackground.SetHeightPercent(0.25f);
                    pirateImageView.SetHeightPercent(1f);
                    break;
                case AspectType.Medium:
                    _coloredBackground.SetHeightPercent(0.32f);
                    pirateImageView.SetHeightPercent(1f);
                    break;
                // Long and any other category land here: the tallest band, 0.38, with the image
                // reduced to 0.9.
                default:
                    _coloredBackground.SetHeightPercent(0.38f);
                    pirateImageView.SetHeightPercent(0.9f);
                    break;
            }

            var titleLabel = _view.FindViewById<TextView>(Resource.Id.title_label);
            titleLabel.SetTypeface(FontCache.Heavy, TypefaceStyle.Normal);

            var descriptionLabel = _view.FindViewById<TextView>(Resource.Id.text_label);
            descriptionLabel.SetTypeface(FontCache.Regular, TypefaceStyle.Normal);

            var button = _view.FindViewById<Button>(Resource.Id.continue_button);
            button.SetTypeface(FontCache.Heavy, TypefaceStyle.Normal);
            if (ViewModel.Theme.Style == ThemeStyle.Dark)
                button.Alpha = 0.95f;

            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                // TextSize reads back in pixels, so setting it with the Px unit shrinks each label
                // to exactly three quarters, e.g. 40 px becomes 30 px.
                titleLabel.SetTextSize(ComplexUnitType.Px, titleLabel.TextSize * 0.75f);
                descriptionLabel.SetTextSize(ComplexUnitType.Px, descriptionLabel.TextSize * 0.75f);
                button.SetTextSize(ComplexUnitType.Px, button.TextSize * 0.75f);
            }

            var bindingSet = this.CreateBindingSet<OnboardingView, OnboardingViewModel>();

            bindingSet.Bind(titleLabel).To(vm => vm.Title);
            bindingSet.Bind(descriptionLabel).To(vm => vm.Description);

            bindingSet.Bind(button).To(vm => vm.CloseCommand);
            bindingSet.Bind(button)
                      .For(v => v.Text)
                      .To(vm => vm.ContinueBtnLabel);

            var converter = new MvxNativeColorValueConverter();
            // One MvxNativeColorValueConverter instance turns theme colors into native colors for
            // every color binding in the set.
            bindingSet.Bind(_view).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Background).WithConversion(converter);
            bindingSet.Bind(titleLabel).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);
            bindingSet.Bind(descriptionLabel).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);
            bindingSet.Bind(button).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Active).WithConversion(converter);
            bindingSet.Bind(button).For(v => v.BindTextColor()).To(vm => vm.Theme.TextOnActiveBackground).WithConversion(converter);

            bindingSet.Apply();
            // Deferred until layout because the band's MeasuredHeight is still zero at this point.
            _view.ViewTreeObserver.AddOnGlobalLayoutListener(this);

            return _view;
        }

        public void OnGlobalLayout()
        {
            // Removed first so the pattern is built once, not on every later layout pass.
            _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);

            var bitmapDrawable = (BitmapDrawable)Context.GetDrawable(Resource.Drawable.background_pattern);
            if (bitmapDrawable?.Bitmap != null)
            {
				// Converts the band's pixel height to density-independent units plus 5%: a 400 px
				// band at density 2 gives 200 × 1.05 = 210 high, and width becomes (int)(210 ×
				// 1.09) = 228.
				var scale = (int)((_coloredBackground.MeasuredHeight / DeviceDisplay.MainDisplayInfo.Density) * 1.05);

                // Define the patter's image aspect
                var aspect = 1.09f;
				var height = scale; var width = (int)(scale * aspect);
				// An unmeasured band yields zero, and a zero-sized scaled bitmap cannot be
				// created, so the pattern is skipped.
				if (width == 0 || height == 0)
				{
					return;
				}

				var scaled = Bitmap.CreateScaledBitmap(bitmapDrawable.Bitmap, width, height, true);
                var repeatingDrawable = new BitmapDrawable(Resources, scaled);
                // Repeat on both axes tiles the scaled bitmap across the whole band instead of
                // stretching one copy.
                repeatingDrawable.SetTileModeXY(Shader.TileMode.Repeat, Shader.TileMode.Repeat);

                // Apply the repeating pattern as background
                _coloredBackground.Background = repeatingDrawable;
            }
        }
    }

    /// <summary>
    /// Drawable that fills half an ellipse spanning its bounds, bulging right when isRightPart is
    /// true and left otherwise.
    /// </summary>
    public class SemicircleShape : ShapeDrawable
    {
        readonly bool _isRightPart;
        readonly Path _path;
        readonly Paint _paint;
        readonly Android.Graphics.Color _shadowColor;

        public SemicircleShape(bool isRightPart, Android.Graphics.Color backgroundColor, Android.Graphics.Color shadowColor)
        {
            _isRightPart = isRightPart;
            _path = new Path();
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.Color = backgroundColor;
            _shadowColor = shadowColor;
        }

        public override void Draw(Canvas canvas)
        {
            canvas.DrawPath(_path, _paint);
        }

        protected override void OnBoundsChange(Android.Graphics.Rect bounds)
        {
            base.OnBoundsChange(bounds);

            int width = Bounds.Width();
            int height = Bounds.Height();

            // Zero width or height skips the rebuild, so the path stays as it was.
            if (width != 0 && height != 0)
            {
                UpdateSemicircle(width, height);
            }
        }

        protected virtual void UpdateSemicircle(int width, int height)
        {
            // Shadow offset straight down by half its radius, using the shadow color's RGB with
            // alpha from SquircleShape.ShadowTransparency.
            _paint.SetShadowLayer(SquircleShape.ShadowRadius, 0, SquircleShape.ShadowRadius * 0.5f,
                                  new Android.Graphics.Color(_shadowColor.R, _shadowColor.G, _shadowColor.B, SquircleShape.ShadowTransparency));

            // X of the flat edge: 0 for the right part, width for the left.
            int halfWidth = _isRightPart ? 0 : width;

            _path.Reset();
            _path.MoveTo(halfWidth, 0);

            // The oval is twice the width and centered on the flat edge, so half of it exactly
            // fills the bounds; for example, width 50 on the right part spans -50 to 50.
            var oval = _isRightPart ? new Android.Graphics.RectF(-width, 0, width, height) : new Android.Graphics.RectF(0, 0, width * 2, height);
            var val = _isRightPart ? 180 : -180;
            // From 270 degrees (top center), +180 sweeps clockwise through the rightmost point to
            // the bottom, and -180 sweeps through the leftmost point; LineTo and Close then seal
            // the flat edge.
            _path.ArcTo(oval, 270, val);
            _path.LineTo(halfWidth, 0);
            _path.Close();
        }
    }
}
