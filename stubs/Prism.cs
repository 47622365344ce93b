// Stand-in for Prism (Prism.Core, Prism.Forms, Prism.DryIoc.Forms 7.x): BindableBase, DelegateCommand, a small
// constructor-injection container, page registration and navigation (with parameters and the INavigationAware calls),
// IPageDialogService (recorded through StandIns.Phone) and PrismApplication.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Ioc;
using Prism.Navigation;
using StandIns;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        /// <summary>
        /// CanExecuteChanged is never raised in this stub, unlike Prism's DelegateCommandBase,
        /// which raises it through RaiseCanExecuteChanged and observed properties.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);
        void ICommand.Execute(object parameter) => Execute(parameter);

        protected abstract bool CanExecute(object parameter);
        protected abstract void Execute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        readonly Action _executeMethod;
        readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

        /// <summary>
        /// A null executeMethod or canExecuteMethod is stored as given here; Prism's
        /// DelegateCommand throws ArgumentNullException for either one.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public void Execute() => _executeMethod();
        public bool CanExecute() => _canExecuteMethod();
        protected override void Execute(object parameter) => Execute();
        protected override bool CanExecute(object parameter) => CanExecute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        readonly Action<T> _executeMethod;
        readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true) { }

        /// <summary>
        /// No null check is made here, unlike Prism, which throws ArgumentNullException for a null
        /// delegate. Prism also throws InvalidCastException when T is a non-nullable value type;
        /// this stub allows one.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public void Execute(T parameter) => _executeMethod(parameter);
        public bool CanExecute(T parameter) => _canExecuteMethod(parameter);
        protected override void Execute(object parameter) => Execute(Convert(parameter));
        protected override bool CanExecute(object parameter) => CanExecute(Convert(parameter));

        /// <summary>
        /// Converts a parameter that is not already a T through Convert.ChangeType, so the string
        /// "3" reaches a DelegateCommand&lt;int&gt; as 3. Prism casts with (T)parameter, which
        /// throws InvalidCastException for that string.
        /// </summary>
        static T Convert(object parameter)
        {
            if (parameter == null || parameter is T) return (T)parameter;
            return (T)System.Convert.ChangeType(parameter, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
    }
}

namespace Prism.Events
{
    public interface IEventAggregator { }

    /// <summary>
    /// This stub has no GetEvent, unlike Prism's EventAggregator, which hands out events to publish
    /// and subscribe.
    /// </summary>
    public class EventAggregator : IEventAggregator { }
}

namespace Prism.Behaviors
{
    /// <summary>
    /// This stub is an empty class, unlike Prism's behavior, which binds a control's event
    /// (EventName) to a Command.
    /// </summary>
    public class EventToCommandBehavior { }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
    }

    public class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            Phone.Record($"Alert: {title}: {message} [{cancelButton}]");
            return Task.CompletedTask;
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
            => Phone.Ask($"Question: {title}: {message} [yes = {acceptButton} / no = {cancelButton}]");
    }
}

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry RegisterPage(string name, Type view, Type viewModel);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider { }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo));
        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance) => registry.RegisterInstance(typeof(T), instance);
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page
            => registry.RegisterPage(name ?? typeof(TView).Name, typeof(TView), null);
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page
            => registry.RegisterPage(name ?? typeof(TView).Name, typeof(TView), typeof(TViewModel));
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    /// <summary>Builds classes through their constructor with the most parameters that it can supply.</summary>
    public class Container : IContainerExtension
    {
        readonly Dictionary<Type, Func<Container, object>> _factories = new Dictionary<Type, Func<Container, object>>();
        internal readonly Dictionary<string, (Type View, Type ViewModel)> Pages = new Dictionary<string, (Type, Type)>();

        public IContainerRegistry RegisterInstance(Type type, object instance) { _factories[type] = _ => instance; return this; }

        public IContainerRegistry Register(Type from, Type to) { _factories[from] = c => c.Build(to, new (Type, object)[0]); return this; }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            object instance = null;
            _factories[from] = c => instance ?? (instance = c.Build(to, new (Type, object)[0]));
            return this;
        }

        public IContainerRegistry RegisterPage(string name, Type view, Type viewModel) { Pages[name] = (view, viewModel); return this; }

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            foreach (var p in parameters)
                if (p.Type == type) return p.Instance;
            if (_factories.TryGetValue(type, out var factory)) return factory(this);
            if (!CanBuild(type)) throw new InvalidOperationException($"Nothing is registered for {type.FullName}");
            return Build(type, parameters);
        }

        static bool CanBuild(Type type) => type.IsClass && !type.IsAbstract && type != typeof(string);

        bool CanResolve(Type type, (Type Type, object Instance)[] parameters)
            => parameters.Any(p => p.Type == type) || _factories.ContainsKey(type) || CanBuild(type);

        object Build(Type type, (Type Type, object Instance)[] parameters)
        {
            var ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType, parameters)));
            if (ctor == null)
                throw new InvalidOperationException($"{type.FullName} needs {string.Join(", ", type.GetConstructors().SelectMany(c => c.GetParameters()).Where(p => !CanResolve(p.ParameterType, parameters)).Select(p => p.ParameterType.Name).Distinct())}, which nothing supplies");
            try
            {
                return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType, parameters)).ToArray());
            }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}

namespace Prism.Navigation
{
    public enum NavigationMode { Back, New, Forward, Refresh }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        int Count { get; }
        object this[string key] { get; }
    }

    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        internal NavigationMode Mode { get; set; } = NavigationMode.New;

        public NavigationParameters() { }

        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                var key = WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i));
                Add(key, i < 0 ? "" : WebUtility.UrlDecode(pair.Substring(i + 1)));
            }
        }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));
        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);
        public int Count => _entries.Count;
        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal NavigationParameters With(INavigationParameters more, NavigationMode mode)
        {
            var copy = new NavigationParameters { Mode = mode };
            copy._entries.AddRange(_entries);
            if (more != null) copy._entries.AddRange(more);
            return copy;
        }
    }

    public static class INavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
            => (parameters as NavigationParameters)?.Mode ?? NavigationMode.New;
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigatingAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware, INavigatingAware { }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    /// <summary>
    /// The navigation of one page (or of the application, when Page is null). "/A/B" resets the application's
    /// root to A holding B; a relative name pushes onto the page's NavigationPage, or, from the flyout page or the
    /// application, "Navigation/X" replaces the detail / root with a new NavigationPage holding X.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        readonly Container _container;
        readonly Application _application;

        public PageNavigationService(Container container, Application application, Page page)
        {
            _container = container;
            _application = application;
            Page = page;
        }

        public Page Page { get; }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            try
            {
                var old = CurrentPage(_application.MainPage);
                var created = new List<(Page Page, NavigationParameters Parameters)>();
                var segments = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
                var root = name.StartsWith("/") || Page == null ? null : Page as MasterDetailPage ?? (Page.Parent as MasterDetailPage);
                var nav = Page?.Parent as NavigationPage;
                List<Page> removed;
                if (name.StartsWith("/") || Page == null)
                {
                    removed = AllPages(_application.MainPage);
                    var page = Build(segments, 0, parameters, created);
                    Raise(created, old);
                    _application.MainPage = page;
                }
                else if (root != null && segments.Length > 0)
                {
                    removed = AllPages(root.Detail);
                    var page = Build(segments, 0, parameters, created);
                    Raise(created, old);
                    page.Parent = root;
                    root.Detail = page;
                }
                else
                {
                    if (nav == null) throw new InvalidOperationException($"{Page.GetType().Name} is not in a NavigationPage");
                    removed = new List<Page>();
                    foreach (var segment in segments)
                    {
                        var (view, query) = Split(segment);
                        if (typeof(NavigationPage).IsAssignableFrom(Lookup(view).View)) continue;
                        created.Add((Create(view, nav), new NavigationParameters(query).With(parameters, NavigationMode.New)));
                    }
                    Raise(created, old);
                    nav.Pages.AddRange(created.Select(c => c.Page));
                }
                foreach (var c in created)
                    (c.Page.BindingContext as INavigatedAware)?.OnNavigatedTo(c.Parameters);
                foreach (var page in removed)
                    (page.BindingContext as IDestructible)?.Destroy();
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                Phone.Record($"Navigation to {name} failed: {e.GetType().Name}: {e.Message}");
                return new NavigationResult { Success = false, Exception = e };
            }
        }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            var nav = Page?.Parent as NavigationPage;
            if (nav == null || nav.Pages.Count < 2 || nav.CurrentPage != Page)
                return new NavigationResult { Success = false };
            var back = new NavigationParameters().With(parameters, NavigationMode.Back);
            nav.Pages.RemoveAt(nav.Pages.Count - 1);
            try
            {
                (Page.BindingContext as INavigatedAware)?.OnNavigatedFrom(back);
                (nav.CurrentPage.BindingContext as INavigatedAware)?.OnNavigatedTo(back);
                (Page.BindingContext as IDestructible)?.Destroy();
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                Phone.Record($"Navigation to {nav.CurrentPage.GetType().Name} (back) failed: {e.GetType().Name}: {e.Message}");
                return new NavigationResult { Success = false, Exception = e };
            }
        }

        /// <summary>The page on top: the detail of a flyout, the top of a navigation stack.</summary>
        public static Page CurrentPage(Page page)
        {
            if (page is MasterDetailPage md) return CurrentPage(md.Detail);
            if (page is NavigationPage nav) return CurrentPage(nav.CurrentPage);
            return page;
        }

        static List<Page> AllPages(Page page)
        {
            var pages = new List<Page>();
            if (page == null) return pages;
            pages.Add(page);
            if (page is MasterDetailPage md) pages.AddRange(AllPages(md.Detail));
            if (page is NavigationPage nav) pages.AddRange(nav.Pages);
            return pages;
        }

        static (string View, string Query) Split(string segment)
        {
            var i = segment.IndexOf('?');
            return i < 0 ? (segment, "") : (segment.Substring(0, i), segment.Substring(i + 1));
        }

        (Type View, Type ViewModel) Lookup(string name)
            => _container.Pages.TryGetValue(name, out var entry) ? entry : throw new InvalidOperationException($"No page is registered as '{name}'");

        Page Build(string[] segments, int index, INavigationParameters parameters, List<(Page, NavigationParameters)> created)
        {
            var (view, query) = Split(segments[index]);
            var page = Create(view, null);
            created.Add((page, new NavigationParameters(query).With(parameters, NavigationMode.New)));
            if (index + 1 < segments.Length)
            {
                if (page is MasterDetailPage md)
                {
                    md.Detail = Build(segments, index + 1, parameters, created);
                    md.Detail.Parent = md;
                }
                else if (page is NavigationPage nav)
                {
                    for (int i = index + 1; i < segments.Length; i++)
                    {
                        var (childView, childQuery) = Split(segments[i]);
                        var child = Create(childView, nav);
                        created.Add((child, new NavigationParameters(childQuery).With(parameters, NavigationMode.New)));
                        nav.Pages.Add(child);
                    }
                }
                else throw new InvalidOperationException($"{view} can't hold {segments[index + 1]}");
            }
            return page;
        }

        Page Create(string name, Page parent)
        {
            var (viewType, viewModelType) = Lookup(name);
            var page = (Page)_container.Resolve(viewType);
            page.Parent = parent;
            if (viewModelType != null)
                page.BindingContext = _container.Resolve(viewModelType, (typeof(INavigationService), new PageNavigationService(_container, _application, page)));
            return page;
        }

        static void Raise(List<(Page Page, NavigationParameters Parameters)> created, Page old)
        {
            foreach (var c in created)
                (c.Page.BindingContext as INavigatingAware)?.OnNavigatingTo(c.Parameters);
            if (old != null && created.Count > 0)
                (old.BindingContext as INavigatedAware)?.OnNavigatedFrom(created.Last().Parameters);
        }
    }
}

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        readonly IPlatformInitializer _platformInitializer;

        protected PrismApplicationBase(IPlatformInitializer initializer = null)
        {
            _platformInitializer = initializer;
            var container = new Container();
            Container = container;
            container.RegisterInstance(typeof(IContainerProvider), container);
            container.RegisterSingleton(typeof(Prism.Services.IPageDialogService), typeof(Prism.Services.PageDialogService));
            container.RegisterSingleton(typeof(Prism.Events.IEventAggregator), typeof(Prism.Events.EventAggregator));
            container.RegisterPage("NavigationPage", typeof(NavigationPage), null);
            _platformInitializer?.RegisterTypes(container);
            RegisterTypes(container);
            // The navigation service is kept here and handed to view models only when a page is
            // created. It is never registered in the container, so resolving INavigationService
            // elsewhere fails as an unregistered interface. Prism registers it in the container.
            NavigationService = new PageNavigationService(container, this, null);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; set; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer = null) : base(initializer) { }
    }
}
