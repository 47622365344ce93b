// Stand-in for Xamarin.Forms (and Xamarin.Forms.Xaml): the page, application, messaging and XAML-loading
// members that the app calls, and the UI thread (a single-thread main loop). It builds no visual tree.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

        public string PropertyName { get; private set; }
        public object DefaultValue { get; private set; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; private set; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, object validateValue = null, BindingPropertyChangedDelegate propertyChanged = null)
        {
            // The return type, declaring type, binding mode and validateValue are ignored here.
            // Xamarin.Forms uses them: it validates assigned values and applies the default
            // binding mode.
            return new BindableProperty { PropertyName = propertyName, DefaultValue = defaultValue, PropertyChanged = propertyChanged };
        }
    }

    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        object _bindingContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => _bindingContext;
            set { _bindingContext = value; OnPropertyChanged(nameof(BindingContext)); }
        }

        public object GetValue(BindableProperty property) => _values.TryGetValue(property, out var value) ? value : property.DefaultValue;

        /// <summary>
        /// The propertyChanged delegate and PropertyChanged run even when the new value equals the
        /// old one. Xamarin.Forms skips both when the value is unchanged.
        /// </summary>
        public void SetValue(BindableProperty property, object value)
        {
            var old = GetValue(property);
            _values[property] = value;
            property.PropertyChanged?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class Element : BindableObject
    {
        public Element Parent { get; set; }
    }

    public class VisualElement : Element { }

    public class View : VisualElement { }

    public class Page : VisualElement
    {
        public string Title { get; set; }
    }

    public class ContentPage : Page { }

    public class CarouselPage : Page { }

    public class NavigationPage : Page
    {
        public List<Page> Pages { get; } = new List<Page>();
        public Page CurrentPage => Pages.LastOrDefault();
    }

    public class MasterDetailPage : Page
    {
        public Page Master { get; set; }
        public Page Detail { get; set; }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Application : Element
    {
        public static Application Current { get; set; }

        public Application() { Current = this; }

        public Page MainPage { get; set; }

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Nothing is written to storage here, so Properties persist only in memory. Xamarin.Forms
        /// saves them to disk.
        /// </summary>
        public Task SavePropertiesAsync() => Task.CompletedTask;

        /// <summary>What the phone does when the app comes to the front (the host calls it once).</summary>
        public void SendStart() => OnStart();

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
    }

    public static class Device
    {
        public const string Android = "Android";
        /// <summary>
        /// Always reports Android in this stub; Xamarin.Forms reports the platform the app actually
        /// runs on.
        /// </summary>
        public static string RuntimePlatform => Android;
    }

    public static class MessagingCenter
    {
        class Subscription
        {
            public WeakReference Subscriber;
            public string Message;
            public Type Sender, Args;
            public Action<object, object> Callback;
        }

        static readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// The source argument is ignored here, so callbacks receive messages from every sender of
        /// type TSender. Xamarin.Forms delivers only those sent by source when one is given, and
        /// throws ArgumentNullException for a null subscriber or callback.
        /// </summary>
        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            lock (_subscriptions)
                _subscriptions.Add(new Subscription
                {
                    Subscriber = new WeakReference(subscriber), Message = message, Sender = typeof(TSender), Args = typeof(TArgs),
                    Callback = (s, a) => callback((TSender)s, (TArgs)a)
                });
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Subscriber.Target == subscriber && s.Message == message && s.Sender == typeof(TSender) && s.Args == typeof(TArgs));
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            List<Subscription> targets;
            lock (_subscriptions)
                targets = _subscriptions.Where(s => s.Message == message && s.Sender == typeof(TSender) && s.Args == typeof(TArgs) && s.Subscriber.IsAlive).ToList();
            foreach (var s in targets)
                s.Callback(sender, args);
        }
    }

    /// <summary>
    /// The UI thread: one thread runs every piece of the app's work that is posted to it (async void
    /// continuations included). <see cref="WaitIdle"/> returns once nothing is queued or running,
    /// or the app waits only for an answer to a dialog.
    /// </summary>
    public static class MainLoop
    {
        class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _thread) d(state);
                else Invoke(() => d(state));
            }
            public override void OperationStarted() => Interlocked.Increment(ref _operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref _operations);
            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        static Thread _thread;
        static int _operations;
        static int _running;

        /// <summary>Work that waits for the user (a dialog): the app counts as idle while only that is pending.</summary>
        public static int WaitingForUser;

        /// <summary>Exceptions that escaped the app's work (on a phone: a crash).</summary>
        public static readonly List<Exception> Crashes = new List<Exception>();

        static void EnsureStarted()
        {
            lock (_queue)
            {
                if (_thread != null) return;
                _thread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new LoopContext());
                    foreach (var action in _queue.GetConsumingEnumerable())
                    {
                        try { action(); }
                        catch (Exception e) { lock (Crashes) Crashes.Add(e); }
                        finally { Interlocked.Decrement(ref _running); }
                    }
                }) { IsBackground = true, Name = "UI" };
                _thread.Start();
            }
        }

        public static void Post(Action action)
        {
            EnsureStarted();
            Interlocked.Increment(ref _running);
            _queue.Add(action);
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread and returns once the app is idle again.</summary>
        public static void Invoke(Action action)
        {
            Post(action);
            WaitIdle();
        }

        public static bool WaitIdle(int timeoutMs = 30000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            int quiet = 0;
            while (DateTime.UtcNow < end)
            {
                bool idle = Volatile.Read(ref _running) == 0 && Volatile.Read(ref _operations) - Volatile.Read(ref WaitingForUser) <= 0;
                quiet = idle ? quiet + 1 : 0;
                if (quiet >= 5) return true;
                Thread.Sleep(10);
            }
            return false;
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public class Preserve : Attribute { }
}

namespace Xamarin.Forms.Xaml
{
    using System.IO;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }

    /// <summary>
    /// Loads a page's XAML (an embedded resource whose x:Class is the page's class) as the real
    /// InitializeComponent would, up to its type checks: every element must be a valid XAML name and
    /// every type named through a clr-namespace of the app's own assembly must exist. No visual tree.
    /// </summary>
    public static class Extensions
    {
        const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
        static readonly Regex ValidName = new Regex(@"^[A-Za-z_]\w*(\.[A-Za-z_]\w*)?$");
        static readonly Regex MarkupType = new Regex(@"\{\s*([A-Za-z_]\w*):([A-Za-z_]\w*)");
        static readonly Dictionary<Assembly, Dictionary<string, string>> _xamlByClass = new Dictionary<Assembly, Dictionary<string, string>>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var xaml = FindXaml(callingType);
            if (xaml == null)
                throw new XamlParseException($"No embedded XAML has x:Class=\"{callingType.FullName}\"");
            var root = XDocument.Parse(xaml).Root;
            foreach (var element in root.DescendantsAndSelf())
            {
                CheckType(callingType.Assembly, element, element.Name.NamespaceName, element.Name.LocalName);
                foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
                    foreach (Match m in MarkupType.Matches(attribute.Value))
                        if (m.Groups[1].Value != "x")
                            CheckType(callingType.Assembly, element, element.GetNamespaceOfPrefix(m.Groups[1].Value)?.NamespaceName, m.Groups[2].Value);
            }
            var title = (string)root.Attribute("Title");
            if (view is Page page && title != null && !title.StartsWith("{"))
                page.Title = title;
            return view;
        }

        static void CheckType(Assembly own, XElement element, string xmlns, string name)
        {
            if (xmlns == null)
                throw new XamlParseException($"Undeclared xmlns prefix in {name}");
            if (xmlns == FormsNamespace)
            {
                if (!ValidName.IsMatch(name))
                    throw new XamlParseException($"'{name}' is not a valid type or property element name");
                return;
            }
            if (!xmlns.StartsWith("clr-namespace:"))
                return;
            var parts = xmlns.Substring("clr-namespace:".Length).Split(';');
            var assembly = parts.Skip(1).FirstOrDefault(p => p.StartsWith("assembly="))?.Substring("assembly=".Length);
            if (assembly != null && assembly != own.GetName().Name)
                return;
            var typeName = parts[0] + "." + name.Split('.')[0];
            if (own.GetType(typeName) == null)
                throw new XamlParseException($"Type {name} not found in xmlns {xmlns}");
        }

        // The embedded XAML whose x:Class is the type (also read by the host, for the bindings of a page's buttons).
        public static string FindXaml(Type callingType)
        {
            var assembly = callingType.Assembly;
            Dictionary<string, string> map;
            lock (_xamlByClass)
            {
                if (!_xamlByClass.TryGetValue(assembly, out map))
                {
                    map = new Dictionary<string, string>();
                    foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                        {
                            var text = reader.ReadToEnd();
                            var cls = Regex.Match(text, "x:Class=\"([^\"]+)\"").Groups[1].Value;
                            map[cls] = text;
                        }
                    }
                    _xamlByClass[assembly] = map;
                }
            }
            return map.TryGetValue(callingType.FullName, out var xaml) ? xaml : null;
        }
    }
}
