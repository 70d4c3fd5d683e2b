using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Google.Android.Material.BottomNavigation;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace TorriVo.Droid
{
    /// <summary>
    /// The main activity: a toolbar as the support action bar, the tab frame under the sub-screen
    /// frame, and one bottom navigation item a tab. Each item carries its tab id as its condensed
    /// title, which the selection binding hands to the view model. It also tells the theme the
    /// system's night mode.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.UiMode | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class RootView : MvxActivity<RootViewModel>, IThemeDelegate
    {
        private BottomNavigationView _bottomNavigation;

        public event Action<ThemeStyle> SystemStyleChanged;

        public ThemeStyle SystemStyle =>
            (Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes ? ThemeStyle.Dark : ThemeStyle.Light;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_root);
            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));

            _bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_navigation);
            for (var i = 0; i < ViewModel.Tabs.Count; i++)
            {
                _bottomNavigation.Menu.Add(0, i, i, ViewModel.Tabs[i].TabName).SetTitleCondensed(ViewModel.Tabs[i].TabId);
            }

            var set = this.CreateBindingSet<RootView, RootViewModel>();
            set.Bind(_bottomNavigation).For("BottomNavigationSelectedBindingKey").To(vm => vm.BottomNavigationItemSelectedCommand);
            set.Apply();

            ViewModel.Theme.SetDelegate(this);

            // The first tab is shown at start; selecting an item shows the others.
            if (bundle == null)
            {
                ViewModel.BottomNavigationItemSelectedCommand.Execute(ViewModel.Tabs[0].TabId);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            RemoveProItemIfNeeded();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            SystemStyleChanged?.Invoke(SystemStyle);
        }

        /// <summary>
        /// Selects the tab of the view model; the selection navigates to it.
        /// </summary>
        public void ShowViewModel(Type viewModelType)
        {
            RemoveProItemIfNeeded();
            var index = ViewModel.TabIndexForViewModel(viewModelType);
            if (index < ViewModel.Tabs.Count)
            {
                _bottomNavigation.SelectedItemId = ItemForTab(ViewModel.Tabs[index].TabId).ItemId;
            }
        }

        private void RemoveProItemIfNeeded()
        {
            var proItem = ItemForTab(ProViewModel.Id);
            if (proItem != null && ViewModel.ProTabWasRemoved)
            {
                _bottomNavigation.Menu.RemoveItem(proItem.ItemId);
            }
        }

        private Android.Views.IMenuItem ItemForTab(string tabId)
        {
            return Enumerable.Range(0, _bottomNavigation.Menu.Size())
                .Select(i => _bottomNavigation.Menu.GetItem(i))
                .FirstOrDefault(item => item.TitleCondensedFormatted?.ToString() == tabId);
        }
    }
}
