// Stand-in for MvvmCross 8 (core, Messenger, ResxLocalization and WebBrowser plugins), which NuGet
// here does not serve. Own code written from the Core's calls: IoC with constructor injection,
// view model lifecycle, navigation handed to a presenter that the host sets, commands,
// interactions, the messenger and the resx text provider.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross
{
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; internal set; }
    }
}

namespace MvvmCross.Exceptions
{
    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message) { }
    }
}

namespace MvvmCross.Base
{
    public class MvxValueEventArgs<T> : EventArgs
    {
        public T Value { get; }
        public MvxValueEventArgs(T value) { Value = value; }
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;
        void RegisterSingleton(Type type, Func<object> factory);
        TInterface Resolve<TInterface>() where TInterface : class;
        bool CanResolve<TInterface>() where TInterface : class;
        TInterface GetSingleton<TInterface>() where TInterface : class;
        T IoCConstruct<T>() where T : class;
    }

    /// <summary>
    /// Singletons only, each kept behind a lazy factory; IoCConstruct fills the widest public
    /// constructor from what is registered.
    /// </summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Lazy<object>> _singletons = new Dictionary<Type, Lazy<object>>();

        public static IMvxIoCProvider Initialize()
        {
            Mvx.IoCProvider = new MvxIoCProvider();
            return Mvx.IoCProvider;
        }

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class =>
            _singletons[typeof(TInterface)] = new Lazy<object>(() => instance);

        public void RegisterSingleton(Type type, Func<object> factory) =>
            _singletons[type] = new Lazy<object>(factory);

        public TInterface Resolve<TInterface>() where TInterface : class => (TInterface)Resolve(typeof(TInterface));

        public bool CanResolve<TInterface>() where TInterface : class => _singletons.ContainsKey(typeof(TInterface));

        public TInterface GetSingleton<TInterface>() where TInterface : class => Resolve<TInterface>();

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        private object Resolve(Type type)
        {
            if (!_singletons.TryGetValue(type, out var lazy))
            {
                throw new MvxIoCResolveException("Failed to resolve type " + type.FullName);
            }
            return lazy.Value;
        }

        internal object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }

        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix) =>
            types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types) =>
            types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        /// <summary>
        /// One lazily built instance serves every interface of its type.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var provider = (MvxIoCProvider)Mvx.IoCProvider;
            foreach (var pair in pairs)
            {
                var instance = new Lazy<object>(() => provider.IoCConstruct(pair.ImplementationType));
                foreach (var service in pair.ServiceTypes)
                {
                    provider.RegisterSingleton(service, () => instance.Value);
                }
            }
        }
    }
}

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
    }

    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;
        public event EventHandler CanExecuteChanged;

        public MvxCommand(Action execute) { _execute = execute; }

        /// <summary>
        /// CanExecute is always true and CanExecuteChanged is never raised in this stub;
        /// MvvmCross's MvxCommand also takes an optional canExecute function and offers
        /// RaiseCanExecuteChanged.
        /// </summary>
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute();
        public void Execute() => _execute();
    }

    public class MvxCommand<T> : IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        public event EventHandler CanExecuteChanged;

        public MvxCommand(Action<T> execute) { _execute = execute; }

        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute((T)parameter);
        public void Execute() => _execute(default);
        public void Execute(T parameter) => _execute(parameter);
    }
}

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModel : INotifyPropertyChanged
    {
        void Prepare();
        Task Initialize();
        void ViewAppearing();
        void ViewAppeared();
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public void RaisePropertyChanged<T>(Expression<Func<T>> property) =>
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class MvxNavigationViewModel : MvxViewModel
    {
        protected IMvxNavigationService NavigationService { get; }
        protected ILogger Log { get; }

        protected MvxNavigationViewModel(ILoggerFactory logFactory, IMvxNavigationService navigationService)
        {
            Log = logFactory.CreateLogger(GetType().Name);
            NavigationService = navigationService;
        }
    }

    public interface IMvxAppStart
    {
        Task StartAsync();
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public Task StartAsync() => Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
    }

    public abstract class MvxApplication
    {
        public virtual void Initialize() { }

        /// <summary>
        /// Loads the plugins that the platform brings along (here the web browser task).
        /// </summary>
        public virtual void LoadPlugins(IMvxPluginManager pluginManager) =>
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.WebBrowser.Plugin>();

        public virtual Task Startup() => Task.CompletedTask;

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel =>
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());

        protected IEnumerable<Type> CreatableTypes() =>
            GetType().Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructors().Any());
    }

    /// <summary>
    /// The app hands hints no bundle, so none is kept.
    /// </summary>
    public class MvxBundle
    {
    }

    public class MvxPresentationHint
    {
        /// <summary>
        /// The body is dropped in this stub; MvvmCross's MvxPresentationHint keeps it in its Body
        /// property.
        /// </summary>
        public MvxPresentationHint(MvxBundle body = null) { }
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public IMvxViewModel ViewModelToClose { get; }
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose) { ViewModelToClose = viewModelToClose; }
    }

    public class MvxViewModelInstanceRequest
    {
        public IMvxViewModel ViewModelInstance { get; }
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) { ViewModelInstance = viewModelInstance; }
    }

    public interface IMvxInteraction<T>
    {
        event EventHandler<MvxValueEventArgs<T>> Requested;
    }

    public class MvxInteraction<T> : IMvxInteraction<T>
    {
        public event EventHandler<MvxValueEventArgs<T>> Requested;
        public void Raise(T request) => Requested?.Invoke(this, new MvxValueEventArgs<T>(request));
    }
}

namespace MvvmCross.Views
{
    /// <summary>
    /// What the host sets under navigation: it shows a view for each request and carries out hints.
    /// </summary>
    public interface IMvxViewDispatcher
    {
        Task<bool> ShowViewModel(MvxViewModelInstanceRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Navigate(IMvxViewModel viewModel);
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    /// <summary>
    /// Builds view models through IoC, runs Prepare and Initialize as MvvmCross does, then hands
    /// the request to the host's dispatcher, whose view runs ViewAppearing and ViewAppeared.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewDispatcher _dispatcher;

        public MvxNavigationService(IMvxViewDispatcher dispatcher) { _dispatcher = dispatcher; }

        public async Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            var viewModel = (IMvxViewModel)((MvxIoCProvider)Mvx.IoCProvider).IoCConstruct(typeof(TViewModel));
            viewModel.Prepare();
            await viewModel.Initialize();
            return await _dispatcher.ShowViewModel(new MvxViewModelInstanceRequest(viewModel));
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = (IMvxViewModel<TParameter>)((MvxIoCProvider)Mvx.IoCProvider).IoCConstruct(typeof(TViewModel));
            viewModel.Prepare();
            viewModel.Prepare(param);
            await viewModel.Initialize();
            return await _dispatcher.ShowViewModel(new MvxViewModelInstanceRequest(viewModel));
        }

        public Task<bool> Navigate(IMvxViewModel viewModel) => _dispatcher.ShowViewModel(new MvxViewModelInstanceRequest(viewModel));

        public Task<bool> Close(IMvxViewModel viewModel) => _dispatcher.ChangePresentation(new MvxClosePresentationHint(viewModel));

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => _dispatcher.ChangePresentation(hint);
    }
}

namespace MvvmCross.Plugin
{
    public interface IMvxPlugin
    {
        void Load();
    }

    public interface IMvxPluginManager
    {
        void EnsurePluginLoaded<TPlugin>(bool forceLoad = false) where TPlugin : IMvxPlugin, new();
    }

    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly HashSet<Type> _loaded = new HashSet<Type>();

        public void EnsurePluginLoaded<TPlugin>(bool forceLoad = false) where TPlugin : IMvxPlugin, new()
        {
            if (_loaded.Add(typeof(TPlugin)))
            {
                new TPlugin().Load();
            }
        }
    }
}

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        public object Sender { get; }
        protected MvxMessage(object sender) { Sender = sender; }
    }

    public interface IMvxMessenger
    {
        void Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly List<Delegate> _subscriptions = new List<Delegate>();

        /// <summary>
        /// No token is returned and each action is held strongly for the hub's lifetime;
        /// MvvmCross's Subscribe returns an MvxSubscriptionToken and, by default, drops the
        /// subscription once that token is garbage collected.
        /// </summary>
        public void Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage =>
            _subscriptions.Add(deliveryAction);

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            foreach (var action in _subscriptions.OfType<Action<TMessage>>().ToList())
            {
                action(message);
            }
        }
    }

    public class Plugin : IMvxPlugin
    {
        public void Load() => Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
    }
}

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }
}

namespace MvvmCross.Plugin.ResxLocalization
{
    public class MvxResxTextProvider : IMvxTextProvider
    {
        private readonly ResourceManager _resourceManager;

        public MvxResxTextProvider(ResourceManager resourceManager) { _resourceManager = resourceManager; }

        public string GetText(string namespaceKey, string typeKey, string name) =>
            _resourceManager.GetString(typeKey + "." + name, System.Globalization.CultureInfo.CurrentUICulture);
    }
}

namespace MvvmCross.Plugin.WebBrowser
{
    public interface IMvxWebBrowserTask
    {
        void ShowWebPage(string url);
    }

    /// <summary>
    /// There is no browser here: the pages asked for are kept in order.
    /// </summary>
    public class MvxWebBrowserTask : IMvxWebBrowserTask
    {
        public List<string> OpenedPages { get; } = new List<string>();
        public void ShowWebPage(string url) => OpenedPages.Add(url);
    }

    public class Plugin : IMvxPlugin
    {
        public void Load() => Mvx.IoCProvider.RegisterSingleton<IMvxWebBrowserTask>(new MvxWebBrowserTask());
    }
}

namespace MvvmCross.Logging
{
    /// <summary>
    /// Here so that the namespace the app names exists.
    /// </summary>
    public static class MvxLogHost
    {
    }
}
