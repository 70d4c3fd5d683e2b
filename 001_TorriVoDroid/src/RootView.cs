using System;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.BottomNavigation;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Messenger;
using Plugin.LocalNotification;
using TorriVo.Core;
using TorriVo.Core.ViewModels;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace TorriVo.Droid
{
    /// <summary>
    /// The main activity: a toolbar as the support action bar, the tab frame under the sub-screen
    /// frame, and one bottom navigation item a tab. Each item carries its tab id as its condensed
    /// title, which the selection binding hands to the view model. It also tells the theme the
    /// system's night mode. Tabs go into the inner tab frame, Pro and every sub-screen into the frame
    /// around it, over the tabs; both are added to the back stack.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.UiMode | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class RootView : MvxActivity<RootViewModel>, IThemeDelegate
    {
        private const int kNotificationsPermissionRequest = 1;

        private BottomNavigationView _bottomNavigation;
        private MvxSubscriptionToken _notificationsEnabledToken;
        private bool _exactAlarmsWereAsked;

        public event Action<ThemeStyle> SystemStyleChanged;

        public ThemeStyle SystemStyle =>
            (Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes ? ThemeStyle.Dark : ThemeStyle.Light;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The core's preferences, app info, mail and store review use Xamarin.Essentials;
            // billing finds the current activity through .NET MAUI Essentials.
            Xamarin.Essentials.Platform.Init(this, bundle);
            Microsoft.Maui.ApplicationModel.Platform.Init(this, bundle);
            // Android 8 and later show a notification only on a channel.
            LocalNotificationCenter.CreateNotificationChannel();
            _notificationsEnabledToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<State.NotificationsEnabledMessage>(OnNotificationsEnabled);
            SetContentView(Resource.Layout.activity_root);
            SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.toolbar));

            _bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottom_navigation);
            for (var i = 0; i < ViewModel.Tabs.Count; i++)
            {
                _bottomNavigation.Menu.Add(0, i, i, ViewModel.Tabs[i].TabName).SetTitleCondensed(ViewModel.Tabs[i].TabId);
            }
            // Subscribed before the selection binding, so what lies over the tabs is closed before
            // the chosen tab is shown.
            _bottomNavigation.ItemSelected += (sender, e) => CloseScreensOverTabs();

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
            // Back from the exact alarm settings: once they are allowed, the refused reminder is
            // scheduled again. The mark is cleared either way, so a refusal is not asked again here.
            if (_exactAlarmsWereAsked)
            {
                _exactAlarmsWereAsked = false;
                if (((AlarmManager)GetSystemService(AlarmService)).CanScheduleExactAlarms())
                {
                    ViewModel.State.UseReminders = true;
                }
            }
        }

        /// <summary>
        /// Back closes the top screen over the tabs; with none, it leaves the app instead of
        /// taking the tabs off their frame.
        /// </summary>
        [Obsolete]
        public override void OnBackPressed()
        {
            if (SupportFragmentManager.FindFragmentById(Resource.Id.content_frame) != null)
            {
                SupportFragmentManager.PopBackStack();
            }
            else
            {
                Finish();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // The reminder asked for before the permission was given is scheduled again.
            if (requestCode == kNotificationsPermissionRequest && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                ViewModel.State.UseReminders = true;
            }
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

        /// <summary>
        /// Pro and the sub-screens lie in content_frame, each on the back stack above the tabs.
        /// </summary>
        private void CloseScreensOverTabs()
        {
            while (SupportFragmentManager.FindFragmentById(Resource.Id.content_frame) != null && SupportFragmentManager.PopBackStackImmediate())
            {
            }
        }

        /// <summary>
        /// Android 13 and later show notifications only once the user allows them. Once they are
        /// allowed, Android 12 and later set a reminder's exact alarm only when the user allows exact
        /// alarms for the app in the settings.
        /// </summary>
        private void OnNotificationsEnabled(State.NotificationsEnabledMessage message)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu
                && ContextCompat.CheckSelfPermission(this, Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.PostNotifications }, kNotificationsPermissionRequest);
            }
            else if (Build.VERSION.SdkInt >= BuildVersionCodes.S && !((AlarmManager)GetSystemService(AlarmService)).CanScheduleExactAlarms())
            {
                _exactAlarmsWereAsked = true;
                StartActivity(new Intent(Android.Provider.Settings.ActionRequestScheduleExactAlarm, Android.Net.Uri.Parse("package:" + PackageName)));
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
