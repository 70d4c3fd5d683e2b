using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using TorriVo.Core;
using TorriVo.Core.Utils;
using TorriVo.Core.ViewModels;

namespace TorriVo.Example
{
    /// <summary>
    /// Does the host's part that Android and the Droid Setup do for the app, and no more: the app
    /// data folder, IoC and navigation, Setup's registrations, the app's start, the system style,
    /// and a view for each screen navigated to (a screen appears when it is shown).
    /// </summary>
    public class ConsoleHost : IMvxViewDispatcher
    {
        public RootViewModel Root { get; private set; }
        public TabViewModel CurrentTab { get; private set; }
        /// <summary>
        /// Sub-screens over the current tab, the top one last.
        /// </summary>
        public List<IMvxViewModel> Screens { get; } = new List<IMvxViewModel>();

        public static async Task<ConsoleHost> StartAsync(string dataFolder)
        {
            // The documents folder of .NET on Linux is $HOME/Documents, where it exists.
            Directory.CreateDirectory(Path.Combine(dataFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", dataFolder);

            var host = new ConsoleHost();
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(host));
            ioc.RegisterSingleton<ILoggerProvider>(new MvxLoggerProvider());
            ioc.RegisterSingleton<ILoggerFactory>(new MvxLoggerFactory());

            var app = new App();
            app.LoadPlugins(new MvxPluginManager());
            app.Initialize();
            ioc.RegisterSingleton<IPronunciationService>(new ConsolePronunciationService());
            await app.Startup();
            ioc.Resolve<Theme>().SetDelegate(new SystemStyleDelegate());
            await ioc.Resolve<IMvxAppStart>().StartAsync();
            return host;
        }

        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        public Task<bool> ShowViewModel(MvxViewModelInstanceRequest request)
        {
            var viewModel = request.ViewModelInstance;
            if (viewModel is RootViewModel root)
            {
                // The root activity opens on its first tab, under whatever the root then shows.
                Root = root;
                root.ViewAppearing();
                root.BottomNavigationItemSelectedCommand.Execute(root.Tabs[0].TabId);
                root.ViewAppeared();
                return Task.FromResult(true);
            }
            if (viewModel is TabViewModel tab)
            {
                Screens.Clear();
                CurrentTab = tab;
            }
            else
            {
                Screens.Add(viewModel);
            }
            viewModel.ViewAppearing();
            viewModel.ViewAppeared();
            return Task.FromResult(true);
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is ActivateTabHint tabHint)
            {
                // As the root view does: the Pro tab leaves once bought, then the tab is selected,
                // whose selection navigates to it.
                _ = Root.ProTabWasRemoved;
                var index = Root.TabIndexForViewModel(tabHint.ViewModelType);
                if (index < Root.Tabs.Count)
                {
                    Root.BottomNavigationItemSelectedCommand.Execute(Root.Tabs[index].TabId);
                }
            }
            else if (hint is MvxClosePresentationHint closeHint && Screens.Remove(closeHint.ViewModelToClose))
            {
                var below = Screens.Count > 0 ? Screens[Screens.Count - 1] : CurrentTab;
                below.ViewAppearing();
                below.ViewAppeared();
            }
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// Text-to-speech stand-in: there is no speech here, so what would be spoken is printed and
    /// kept.
    /// </summary>
    public class ConsolePronunciationService : PronunciationService
    {
        public List<string> Spoken { get; } = new List<string>();

        public override Task InitializeAsync()
        {
            DidInitialize = true;
            DebugInfo = "console";
            return Task.CompletedTask;
        }

        public override bool CanPronounceSpanish() => DidInitialize;

        public override Task SpeakAsync(string text, bool useEuropeanSpanish)
        {
            Spoken.Add(text);
            Console.WriteLine("(speaks " + (useEuropeanSpanish ? "es-ES" : "es-MX") + ") " + text);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The system's style as the host reports it: the console has only the light one.
    /// </summary>
    public class SystemStyleDelegate : IThemeDelegate
    {
        public ThemeStyle SystemStyle => ThemeStyle.Light;
        public event Action<ThemeStyle> SystemStyleChanged { add { } remove { } }
    }
}
