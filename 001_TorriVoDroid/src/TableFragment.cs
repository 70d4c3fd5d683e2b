/*
 * Base fragment for screens that show a vertical RecyclerView list. It inflates a shared layout
 * through MvvmCross binding, binds the root background to the view model's
 * Theme.FooterHeaderBackground, and leaves list wiring to subclasses through Setup. The layout
 * manager is attached in OnStart. The adapter is refreshed in OnResume, which also shows the
 * action bar with an Up button when CanPopBackStack is set. OnPause hides the soft keyboard, and
 * the Up item pops the fragment back stack.
 */
using System;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using JetBrains.Annotations;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Color;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace TorriVo.Droid
{
    public abstract class TableFragment<TViewModel> : MvxFragment<TViewModel> where TViewModel : class, IMvxViewModel, IThemedViewModel
    {
        /// <summary>
        /// Assigned by subclasses and may be null, so the members here reach it with ?.
        /// </summary>
        protected RecyclerView.Adapter Adapter { [CanBeNull] get; set; }
        protected RecyclerView RecyclerView { [CanBeNull] get; set; }
        protected LinearLayoutManager LinearLayoutManager { [CanBeNull] get; set; }
        protected bool CanPopBackStack { get; set; }
        protected ActionBar ActionBar => ((AppCompatActivity) Activity).SupportActionBar;
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = this.BindingInflate(Resource.Layout.fragment_table, null);

            RecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            var bindingSet = this.CreateBindingSet<TableFragment<TViewModel>, TViewModel>();
            bindingSet.Bind(view)
                .For(v => v.BindBackgroundColor())
                .To(vm => vm.Theme.FooterHeaderBackground)
                .WithConversion(new MvxNativeColorValueConverter());
            // The set's bindings take effect only once Apply is called.
            bindingSet.Apply();

            // Runs after RecyclerView has been found, so an override can attach an adapter or
            // decorations. The layout manager is not set yet; it arrives in OnStart.
            Setup();

            return view;
        }

        protected virtual void Setup()
        {
            
        }

        public override void OnStart()
        {
            base.OnStart();

            // A new manager is created on every start and replaces the one from the previous
            // start.
            LinearLayoutManager = new LinearLayoutManager(Activity) { Orientation = RecyclerView.Vertical };
            RecyclerView?.SetLayoutManager(LinearLayoutManager);
        }
            
        public override void OnResume()
        {
            base.OnResume();
            
            ActionBar?.SetDisplayHomeAsUpEnabled(CanPopBackStack);
            ActionBar?.SetShowHideAnimationEnabled(false);
            ActionBar?.Show();

            // Redraws every row, which picks up changes made while the fragment was not resumed.
            Adapter?.NotifyDataSetChanged();
        }

        public override void OnPause()
        {
            base.OnPause();

            // Hides any keyboard that an input row opened, so it does not stay up after the
            // fragment is paused.
            var imm = (Android.Views.InputMethods.InputMethodManager) Context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(View.WindowToken, 0);
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            return base.OnContextItemSelected(item);
        }

        [Obsolete]
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the id of the action bar's Up button; it is handled here only when
            // CanPopBackStack enabled it.
            if (CanPopBackStack && item.ItemId == Android.Resource.Id.Home)
            {
                Activity.SupportFragmentManager.PopBackStack();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RecyclerView?.Dispose();
                Adapter?.Dispose();
                LinearLayoutManager?.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
