/*
 * Android helpers for colors, screen aspect classes, dp and pixel conversion and ConstraintLayout
 * parameters, plus a presenter that sends tab activation hints to the root activity. Each layout
 * helper reads the view's LayoutParameters as ConstraintLayout.LayoutParams, changes one field and
 * assigns the object back. The presenter registers its hint handler in its constructor, so every
 * instance handles ActivateTabHint.
 */
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using AndroidX.Fragment.App;
using MvvmCross.Plugin.Color.Platforms.Android;
using Xamarin.Essentials;

using View = Android.Views.View;
using Color = Android.Graphics.Color;
using System;
using System.Collections.Generic;
using MvvmCross.Binding.BindingContext;
using Plugin.StoreReview;
using Android.Gms.Location;
using TorriVo.Core.ViewModels;
using System.Threading.Tasks;
using System.Reflection;

namespace TorriVo.Droid
{
    public static class ExtensionsDroid
    {
        public static ColorStateList ToColorStateList(this System.Drawing.Color color) =>
            ColorStateList.ValueOf(color.ToNativeColor());

        /// <summary>
        /// Divides the longer side by the shorter so portrait and landscape match: 1920x1080 gives
        /// about 1.78 (Short), 2160x1080 gives 2.0 (Medium), 2400x1080 about 2.22 (Long).
        /// </summary>
        public static AspectType Aspect(this DisplayInfo displayInfo)
        {
            var min = System.Math.Min(displayInfo.Height, displayInfo.Width);
            var max = System.Math.Max(displayInfo.Height, displayInfo.Width);

            var aspectMetrics = max / min;

            if (aspectMetrics < 1.9) return AspectType.Short;
            if (aspectMetrics < 2.1) return AspectType.Medium;
            return AspectType.Long;
        }

		/// <summary>
		/// Scales by system display density and truncates toward zero: at density 2.75, 10dp is
		/// 27.5 and returns 27.
		/// </summary>
		public static int DpToPx(this float dp) => (int)(dp * Android.Content.Res.Resources.System.DisplayMetrics.Density);
		public static int PxToDp(this float px) => (int)(px / Android.Content.Res.Resources.System.DisplayMetrics.Density);

        public static void SetVerticalBias(this View view, float bias)
        {
            // The view must sit in a ConstraintLayout, otherwise the cast yields null and the
            // assignment below throws.
            var layout = view.LayoutParameters as ConstraintLayout.LayoutParams;

            // A Guideline has no bias, so its position as a fraction of the parent is set instead.
            if(view is Guideline)
	            layout.GuidePercent = bias;
            else
				layout.VerticalBias = bias;

            // Assigning the parameters back makes the view request a new layout.
            view.LayoutParameters = layout;
        }
        
        public static void SetHeightPercent(this View view, float percent)
        {
            var layout = view.LayoutParameters as ConstraintLayout.LayoutParams;
            
            layout.MatchConstraintPercentHeight = percent;
            view.LayoutParameters = layout;
        }

        public static void SetMargins(this View view, int left, int top, int right, int bottom)
        {
            var layout = view.LayoutParameters as ConstraintLayout.LayoutParams;

			layout.SetMargins(left, top, right, bottom);
			view.LayoutParameters = layout;
		}

		/// <summary>
		/// Android picks the first state set that matches, so put specific states before an empty
		/// array used as default.
		/// </summary>
		public static ColorStateList ConvertToColorStateList(this List<(int[], System.Drawing.Color)> pairs)
        {
            var states = pairs.Select(item => item.Item1).ToArray();
            var colors = pairs.Select(item => (int)item.Item2.ToNativeColor()).ToArray();

            return new ColorStateList(states, colors);
        }
    }

	public class TabDroidViewPresenter : MvxAndroidViewPresenter
	{
		public TabDroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies) =>
			AddPresentationHintHandler<ActivateTabHint>(HandleTabHint);

		/// <summary>
		/// The current activity must be a RootView; true reports the hint as handled.
		/// </summary>
		private Task<bool> HandleTabHint(ActivateTabHint hint)
		{
			var mainView = CurrentActivity as RootView;
			mainView.ShowViewModel(hint.ViewModelType);

			return Task.FromResult(true);
		}

		protected override void OnBeforeFragmentChanging(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request) =>
			base.OnBeforeFragmentChanging(ft, fragment, attribute, request);
	}
}
