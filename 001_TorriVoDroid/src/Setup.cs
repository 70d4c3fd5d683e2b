/*
 * Configures MvvmCross startup on Android for App. It adds a custom binding for bottom navigation
 * selection, loads plugins explicitly, supplies a tab-aware view presenter, registers the Android
 * pronunciation service and provides the logger factories. MvvmCross calls these overrides during
 * its setup sequence. Where an override extends the base behaviour, it calls the base first so the
 * defaults stay in place.
 */
using Android.Content;
using TorriVo.Core;
using Google.Android.Material.BottomNavigation;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using TorriVo.Core.Utils;
using MvvmCross.IoC;
using MvvmCross.Plugin;

namespace TorriVo.Droid
{
    public class Setup : MvxAndroidSetup<App>
    {
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // The base registrations run first, so the default target factories stay available
            // alongside the custom one.
            base.FillTargetFactories(registry);
            // A binding that names BottomNavigationSelectedBindingKey on a BottomNavigationView
            // gets an MvxBottomNavigationItemChangedBinding created for that view.
            registry.RegisterCustomBindingFactory<BottomNavigationView>(
                        "BottomNavigationSelectedBindingKey",
                        (view) => new Bindings.MvxBottomNavigationItemChangedBinding(view)
                    );
        }

        public override void LoadPlugins(IMvxPluginManager pluginManager)
        {
            base.LoadPlugins(pluginManager);
            // Assemblies load lazily on Android, so the scan misses these plugins: the colour and
            // visibility converters and the web browser task are registered here.
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Color.Platforms.Android.Plugin>();
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Visibility.Platforms.Android.Plugin>();
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.WebBrowser.Platforms.Android.Plugin>();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new TabDroidViewPresenter(AndroidViewAssemblies);
        }

        protected override void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
            base.InitializeLastChance(iocProvider);
            // This runs after base initialization, and the single AndroidPronunciationService
            // instance is returned to everything that resolves IPronunciationService.
            Mvx.IoCProvider.RegisterSingleton<IPronunciationService>(new AndroidPronunciationService());
        }

        protected override ILoggerProvider CreateLogProvider() => new MvxLoggerProvider();

        protected override ILoggerFactory CreateLogFactory() => new MvxLoggerFactory();
    }
}
