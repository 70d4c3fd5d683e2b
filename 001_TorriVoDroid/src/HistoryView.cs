/*
 * Fragment showing the history table for HistoryViewModel inside RootViewModel's content frame.
 * Each OnStart sets the title and attaches a fresh HistoryRecyclerViewAdapter and, once per
 * created view, adds a centred empty-state label whose text colour is bound to the theme. OnResume
 * shows or hides that label, and OnDestroyView drops it so the next view gets its own.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using TorriVo.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;

namespace TorriVo.Droid
{
    [MvxFragmentPresentation(typeof(RootViewModel), Resource.Id.content_frame, true, IsCacheableFragment = false)]
    public class HistoryView : TableFragment<HistoryViewModel>
    {
        private TextView _emptyLabel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            CanPopBackStack = true;
            HasOptionsMenu = true;

            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();

            ActionBar.Title = ViewModel.ScreenTitle;

            // A new adapter is built on every start, so the list is rebound to the view model each
            // time the fragment comes back.
            Adapter = new HistoryRecyclerViewAdapter(ViewModel);
            RecyclerView.SetAdapter(Adapter);

            // DATA BINDING
            if (_emptyLabel == null)
            {
                _emptyLabel = new TextView(Context);
                _emptyLabel.TextSize = 18;
                _emptyLabel.Text = Core.Tools.GetText(ViewModel, "empty");
                _emptyLabel.Gravity = GravityFlags.Center;
                _emptyLabel.SetTextColor(ViewModel.Theme.Text.ToColorStateList());
                _emptyLabel.LayoutParameters = new ViewGroup.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.MatchParent);

                ((ConstraintLayout)View).AddView(_emptyLabel);

                var set = this.CreateBindingSet<HistoryView, HistoryViewModel>();
                
                var colorValueConverter = new MvxNativeColorValueConverter();
                // The binding keeps the label colour in step with later theme changes; the colour
                // set above covers the first draw.
                set.Bind(_emptyLabel).For(v => v.BindTextColor())
                    .To(vm => vm.Theme.Text)
                    .WithConversion(colorValueConverter);

                set.Apply();
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // Exactly one section is treated as no history and shows the label; zero or two or
            // more sections hide it. The label exists here because OnStart runs before OnResume.
            if (ViewModel.Sections.Count == 1)
            {
                _emptyLabel.Visibility = ViewStates.Visible;
            }
            else
            {
                _emptyLabel.Visibility = ViewStates.Gone;
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // The label went with the old view. OnStart adds a new one to the next view.
            _emptyLabel = null;
        }
    }
}
