/*
 * Wires up the MvvmCross app: Initialize registers services, the shared State, the localized text
 * provider and the Theme, and sets RootViewModel as the start screen. LoadPlugins adds the
 * Messenger plugin. Startup then initializes pronunciation if a service for it is registered.
 */
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Plugin;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.Views;
using TorriVo.Core.Resources;
using TorriVo.Core.ViewModels;
using MvvmCross.ViewModels;
using Plugin.StoreReview;

namespace TorriVo.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // Each creatable type whose name ends in "Service" is registered under its interfaces
            // as a lazy singleton, built on first Resolve.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            // Placed after the convention registration so this Resolve can find a service
            // registered there. Resolving here builds that singleton at once.
            Mvx.IoCProvider.RegisterSingleton(
                new State(Mvx.IoCProvider.Resolve<IDatabaseService>(), CrossStoreReview.Current));

            Mvx.IoCProvider.RegisterSingleton(
                new MvxResxTextProvider(Strings.ResourceManager));

            Mvx.IoCProvider.RegisterSingleton(new Theme());

            RegisterAppStart<RootViewModel>();
        }

        public override void LoadPlugins(IMvxPluginManager pluginManager)
        {
            base.LoadPlugins(pluginManager);

            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Messenger.Plugin>(true);
        }

        public override async Task Startup()
        {
            await base.Startup();

            // Startup waits for InitializeAsync, so it finishes only once pronunciation setup
            // completes.
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.CanResolve<IPronunciationService>())
            {
                await Mvx.IoCProvider
                    .Resolve<IPronunciationService>()?
                    .InitializeAsync();
            }
        }
    }
}
