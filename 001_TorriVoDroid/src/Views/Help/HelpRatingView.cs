/*
 * Shows the rating help screen: a themed description, followed by eight rows that each pair four
 * icons with a line of day text from the view model's Intervals. The icons show one to eight
 * filled halves. All rows share one binding set, so icon tints and text colors follow the theme
 * once Apply runs. The fragment also titles the support action bar on start and pops the back
 * stack when Home is tapped.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using TorriVo.Core.ViewModels;
using TorriVo.Droid.Bindings;
using MvvmCross.Plugin.Color;
using System.Collections.Generic;

namespace TorriVo.Droid.Views.Help
{
    [MvxFragmentPresentation(ActivityHostViewModelType = typeof(RootViewModel), FragmentContentId = Resource.Id.content_frame, AddToBackStack = true, IsCacheableFragment = false)]
    public class HelpRatingView : MvxFragment<HelpRatingViewModel>
    {
        /// <summary>
        /// Assumes the host activity is RootView; any other host makes the cast throw.
        /// </summary>
        protected ActionBar ActionBar => ((RootView)Activity).SupportActionBar!;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.view_help_rating, null);
            // Needed for OnOptionsItemSelected to receive the Home item.
            HasOptionsMenu = true;

            var intervalImagesContainer = view.FindViewById<LinearLayout>(Resource.Id.interval_images_container);
            var descriptionLabel = view.FindViewById<TextView>(Resource.Id.description_label);

            var bindingSet = this.CreateBindingSet();

            var converter = new MvxNativeColorValueConverter();
            bindingSet.Bind(descriptionLabel).To(vm => vm.Text);
            bindingSet.Bind(view).For(v => v.BindBackgroundColor()).To(vm => vm.Theme.Background).WithConversion(converter);
            bindingSet.Bind(descriptionLabel).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);

            var secondaryTextColorConverter = new ColorStateListValueConverter();
            // Eight rows, i from 0 to 7; ViewModel.Intervals must hold at least eight entries, or
            // indexing it at the end of a row throws.
            for (int i = 0; i <= 7; i++)
            {
                // Inflated against the container for its layout params but not attached, then
                // added explicitly.
                View aView = LayoutInflater.From(Context).Inflate(Resource.Layout.view_interval_images, intervalImagesContainer, false);
                intervalImagesContainer.AddView(aView);

                var intervalImageViews = new List<ImageView>
                {
                    aView.FindViewById<ImageView>(Resource.Id.first_image),
                    aView.FindViewById<ImageView>(Resource.Id.second_image),
                    aView.FindViewById<ImageView>(Resource.Id.third_image),
                    aView.FindViewById<ImageView>(Resource.Id.forth_image),
                };

                for (int j = 0; j < intervalImageViews.Count; j++)
                {
                    var intervalImageView = intervalImageViews[j];
                    var totalCount = i + 1;

                    // Each icon stands for two halves: icon j is empty once 2j reaches the count,
                    // half when 2j+1 equals it, and full otherwise. For a count of 5, icons 0 and
                    // 1 are full, 2 is half and 3 is empty.
                    if (j * 2 >= totalCount)
                    {
                        intervalImageView.SetImageResource(Resource.Drawable.item_outline);
                    }
                    else if (j * 2 + 1 == totalCount)
                    {
                        intervalImageView.SetImageResource(Resource.Drawable.item_outline_half);
                    }
                    else
                    {
                        intervalImageView.SetImageResource(Resource.Drawable.item_filled);
                    }

                    // Goes through ColorStateListValueConverter because ImageTintList takes a
                    // ColorStateList, not a single color.
                    bindingSet.Bind(intervalImageView).For(v => v.ImageTintList).To(vm => vm.Theme.SecondaryText).WithConversion(secondaryTextColorConverter);
                }

                var intervalDays = aView.FindViewById<TextView>(Resource.Id.interval_days);
                intervalDays.Text = " — " + ViewModel.Intervals[i];
                bindingSet.Bind(intervalDays).For(v => v.BindTextColor()).To(vm => vm.Theme.Text).WithConversion(converter);
            }


            bindingSet.Apply();
            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // OnStart runs each time the fragment becomes visible again, so returning to this
            // screen restores its title.
            ActionBar.Title = ViewModel.ScreenTitle;
        }

        [Obsolete]
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home pops this fragment off the back stack; all other items go to the base handler.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Activity.SupportFragmentManager.PopBackStack();
                return true;
            }
            else
                return base.OnOptionsItemSelected(item);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
