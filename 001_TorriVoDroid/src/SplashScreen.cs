using Android.App;
using Android.Content.PM;
using MvvmCross.Platforms.Android.Views;
using TorriVo.Core;

namespace TorriVo.Droid
{
    /// <summary>
    /// The launcher: runs Setup and App, whose start opens RootView.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, NoHistory = true, Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen : MvxSplashScreenActivity<Setup, App>
    {
    }
}
