using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Xml.Linq;
using DalvoVel.Controls;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DalvoVel.Host
{
    /// <summary>
    /// The console "phone": starts the app, shows the current page (its view model's values and commands, and what
    /// happened outside the page) and carries out the user's steps: set, tap, back, yes / no, gps, maptap, network.
    /// </summary>
    public class ConsolePhone
    {
        static readonly Regex ListItem = new Regex(@"^@(\w+)\[(\d+)\]$");
        /// <summary>
        /// Captures the property name after "{Binding", e.g. "{Binding SaveCommand, Mode=OneWay}"
        /// yields "SaveCommand".
        /// </summary>
        static readonly Regex Binding = new Regex(@"^\{Binding\s+(\w+)");

        public App App { get; private set; }

        /// <summary>What happened outside the pages since the app started (dialogs, launches, failures).</summary>
        public List<string> Log { get; } = new List<string>();

        /// <summary>
        /// The App must exist before SendStart, so two separate Invoke calls keep that order. The
        /// closing Collect puts startup dialogs and crashes into Log before the first step.
        /// </summary>
        public static ConsolePhone Start(string dataFolder)
        {
            var phone = new ConsolePhone();
            MainLoop.Invoke(() => phone.App = new App(new PlatformInitializer(dataFolder)));
            MainLoop.Invoke(() => phone.App.SendStart());
            phone.Collect();
            return phone;
        }

        /// <summary>
        /// Resolved again on every access, so after a navigation step PageName, ViewModel and
        /// Describe all follow the new page. They are null while there is no page.
        /// </summary>
        public Page Page => PageNavigationService.CurrentPage(App.MainPage);

        public string PageName => Page?.GetType().Name;

        public object ViewModel => Page?.BindingContext;

        /// <summary>The flyout menu's view model ("Index"), when the app shows it.</summary>
        public object Menu => (App.MainPage as MasterDetailPage)?.BindingContext;

        /// <summary>
        /// Non-null while the app waits for a yes/no answer; the yes and no steps are refused
        /// otherwise.
        /// </summary>
        public string Question => StandIns.Phone.Question;

        /// <summary>Carries out one line; returns null, or why it could not.</summary>
        public string Do(string line)
        {
            // At most three words, so the third keeps its inner spaces: "set
            // UserProfile.FirstNames Anna Marie" gives the value "Anna Marie".
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return null;
            try
            {
                switch (words[0])
                {
                    case "set" when words.Length >= 2:
                        // "set Name" with no value sets the empty string. Value then gives "" for
                        // string properties and a FormatException message for numbers.
                        return Set(words[1], words.Length > 2 ? words[2] : "");
                    case "tap" when words.Length >= 2:
                        return Tap(words[1], words.Length > 2 ? words[2] : null);
                    case "back":
                        // The page is captured before going back. If the same page is still
                        // showing afterwards, nothing was popped and the step reports it.
                        var page = Page;
                        var container = (Container)App.Container;
                        MainLoop.Invoke(() => new PageNavigationService(container, App, page).GoBackAsync());
                        return Collect(page == Page ? "there is no page to go back to" : null);
                    case "yes":
                    case "no":
                        if (Question == null) return "no question is open";
                        MainLoop.Invoke(() => StandIns.Phone.Answer(words[0] == "yes"));
                        return Collect();
                    case "gps" when words.Length == 3:
                        // Only changes the location the app will read next. No app code runs here,
                        // so there is nothing to Collect.
                        Geolocation.Current = new Location(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2].Trim(), CultureInfo.InvariantCulture));
                        return null;
                    case "maptap" when words.Length == 3:
                        // The tap is refused unless the page's XAML declares a CustomMap. A fresh
                        // CustomMap sends the click, because its handler publishes through
                        // MessagingCenter and whoever subscribes on the page receives it no matter
                        // which map instance raised it.
                        if (PageXaml()?.Descendants().Any(e => e.Name.LocalName == nameof(CustomMap)) != true) return "this page has no map to tap";
                        var position = new Position(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2].Trim(), CultureInfo.InvariantCulture));
                        MainLoop.Invoke(() => new CustomMap().SendMapClicked(position));
                        return Collect();
                    case "network" when words.Length == 2 && (words[1] == "on" || words[1] == "off"):
                        // The network state is switched on the main loop, so app handlers that
                        // react to the change run as they would on a device.
                        MainLoop.Invoke(() => Connectivity.Set(words[1] == "on" ? NetworkAccess.Internet : NetworkAccess.None));
                        return Collect();
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                // Bad numbers, casts or enum names come back as the step's error text. Any other
                // exception still propagates to the caller.
                return e.Message;
            }
            // Reached for unknown verbs and also for known ones with the wrong word count, e.g.
            // "gps 12" or "network maybe".
            return "unknown step: " + line;
        }

        /// <summary>
        /// First tries the whole name as a property of the view model or menu. Failing that, it
        /// walks a dotted path from the first segment, e.g. "UserProfile.FirstNames" reads
        /// UserProfile and then sets FirstNames on that object.
        /// </summary>
        public string Set(string property, string value)
        {
            var (target, info) = Find(property);
            // a binding path into an object that the view model holds, e.g. UserProfile.FirstNames
            var path = property.Split('.');
            // Names starting with "Menu" are left to Find, which already strips that prefix and
            // searches only the menu.
            if (info == null && path.Length > 1 && path[0] != "Menu")
            {
                (target, info) = Find(path[0]);
                foreach (var name in path.Skip(1))
                {
                    // Once a segment is missing or its value is null, both target and info stay
                    // null for the rest of the walk, which ends in the "no ... to set" message.
                    target = info?.GetValue(target);
                    info = target?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                }
            }
            // Read-only properties are refused the same way as missing ones.
            if (info == null || !info.CanWrite) return $"this page has no {property} to set";
            var converted = Value(value, info.PropertyType);
            // The setter runs on the main loop because its change notifications update bound UI
            // and may start app logic.
            MainLoop.Invoke(() => info.SetValue(target, converted));
            return Collect();
        }

        /// <summary>
        /// Reads the command from the named property and converts the optional value to the
        /// command's parameter type. The command only runs if it is enabled both by CanExecute and
        /// by the page's XAML.
        /// </summary>
        public string Tap(string command, string value = null)
        {
            var (target, info) = Find(command);
            if (!(info?.GetValue(target) is ICommand cmd)) return $"this page has no {command} to tap";
            object argument = value;
            // For a generic command type such as Command<int>, the first generic argument is the
            // parameter type. Otherwise object is used, so a typed value is passed on as the raw
            // string.
            var parameterType = info.PropertyType.IsGenericType ? info.PropertyType.GetGenericArguments()[0] : typeof(object);
            if (value != null) argument = Value(value, parameterType);
            // Checks the same argument the command will receive, so a command whose CanExecute
            // depends on its parameter is judged correctly.
            if (!cmd.CanExecute(argument) || DisabledInXaml(target, info.Name)) return $"{command} is disabled";
            MainLoop.Invoke(() => cmd.Execute(argument));
            return Collect();
        }

        // The page's XAML binds the command's element IsEnabled="{Binding Name}" to a property of the target that is false,
        // and no trigger of the element on another binding (which the host does not evaluate) may enable it.
        bool DisabledInXaml(object target, string command)
        {
            // Returns the bound property name from an attribute such as Command="{Binding X}", or
            // null when the attribute is missing or not a binding.
            string Bound(XElement element, string attribute) => Binding.Match((string)element.Attribute(attribute) ?? "") is var m && m.Success ? m.Groups[1].Value : null;
            // True only when an element bound to this command also binds IsEnabled to a property
            // currently false on the target. The element must also contain no trigger on a
            // different binding that sets IsEnabled; such a trigger is not evaluated here, so it
            // is given the benefit of the doubt.
            return PageXaml()?.Descendants().Any(e => Bound(e, "Command") == command
                && Bound(e, "IsEnabled") is string flag && target.GetType().GetProperty(flag)?.GetValue(target) is false
                && !e.Descendants().Any(t => t.Attribute("Binding") != null && Bound(t, "Binding") != flag && t.Descendants().Any(s => (string)s.Attribute("Property") == "IsEnabled"))) == true;
        }

        // The current page's XAML, as the stand-in loader finds it.
        XDocument PageXaml() => Page != null && Xamarin.Forms.Xaml.Extensions.FindXaml(Page.GetType()) is string xaml ? XDocument.Parse(xaml) : null;

        (object Target, PropertyInfo Info) Find(string name)
        {
            // The view model is searched before the menu, so a view-model property hides a menu
            // property with the same name.
            var targets = new[] { ViewModel, Menu };
            if (name.StartsWith("Menu."))
                (targets, name) = (new[] { Menu }, name.Substring(5));
            foreach (var target in targets)
            {
                var info = target?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (info != null) return (target, info);
            }
            // Both null when no target has the name; every caller tests info before use.
            return (null, null);
        }

        object Value(string text, Type type)
        {
            // Every target type accepts list references; the item itself is returned without
            // conversion.
            var m = ListItem.Match(text.Trim());
            if (m.Success)
            {
                var (target, info) = Find(m.Groups[1].Value);
                var list = (info?.GetValue(target) as IEnumerable)?.Cast<object>().ToList();
                if (list == null) throw new FormatException($"this page has no list {m.Groups[1].Value}");
                // The regex allows only digits, so the index is never negative. A huge number
                // throws OverflowException, which Do reports.
                var index = int.Parse(m.Groups[2].Value);
                // E.g. "@Items[3]" against a list of 3 gives "Items has 3 items".
                if (index >= list.Count) throw new FormatException($"{m.Groups[1].Value} has {list.Count} items");
                return list[index];
            }
            // Nullable types are converted to their underlying type, e.g. int? becomes int.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return text;
            // Enum names match regardless of case, e.g. "email" parses as Email.
            if (type.IsEnum) return Enum.Parse(type, text, true);
            // Uses the invariant culture, so "1.5" is read with a dot whatever the machine's
            // culture.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns its argument unchanged, so a step can report its result and pull in new log
        /// entries in one statement.
        /// </summary>
        string Collect(string result = null)
        {
            Log.AddRange(StandIns.Phone.TakeLog());
            // Copying and clearing happen under one lock, so no crash recorded by code locking the
            // same list can fall between the two steps.
            lock (MainLoop.Crashes)
            {
                Log.AddRange(MainLoop.Crashes.Select(e => "The app crashed: " + e));
                MainLoop.Crashes.Clear();
            }
            return result;
        }

        /// <summary>The current page as the console shows it.</summary>
        public string Describe(int logFrom = 0)
        {
            var text = new StringBuilder();
            var vm = ViewModel;
            // The view model's Title wins over the page's own Title.
            var title = vm?.GetType().GetProperty("Title")?.GetValue(vm) as string ?? Page?.Title;
            text.AppendLine($"=== {PageName} \"{title}\"");
            if (vm != null)
            {
                // Properties are listed by name; indexers and Title are skipped.
                foreach (var p in vm.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0 && p.Name != "Title").OrderBy(p => p.Name))
                {
                    var value = p.GetValue(vm);
                    // Generic commands are never marked disabled, since calling CanExecute with
                    // null says nothing about a typed parameter.
                    if (value is ICommand cmd)
                        text.AppendLine($"  [{p.Name}]{(cmd.CanExecute(null) || p.PropertyType.IsGenericType ? "" : " (disabled)")}");
                    else if (value is IEnumerable list && !(value is string))
                    {
                        var items = list.Cast<object>().ToList();
                        text.AppendLine($"  {p.Name}: {items.Count} items");
                        // Lists show at most 30 items but report the full count. Each line uses
                        // the "@Name[i]" form that ListItem accepts, so it can be typed back into
                        // set or tap.
                        for (int i = 0; i < items.Count && i < 30; i++)
                            text.AppendLine($"    @{p.Name}[{i}] {Show(items[i])}");
                    }
                    else if (!(typeof(ICommand).IsAssignableFrom(p.PropertyType)))
                        text.AppendLine($"  {p.Name} = {Show(value)}");
                }
            }
            // The menu line is printed only when the menu is not the page's own view model, which
            // was already listed above.
            if (Menu != null && Menu != vm)
            {
                var items = (Menu.GetType().GetProperty("MenuItems")?.GetValue(Menu) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                text.AppendLine("  Menu (set SelectedMenuItem @MenuItems[i], then tap Menu.NavigateCommand): "
                    + string.Join(", ", items.Select((item, i) => $"[{i}] {item.GetType().GetProperty("Title")?.GetValue(item)}")));
            }
            // logFrom lets the caller show only entries added since a given count.
            foreach (var entry in Log.Skip(logFrom))
                text.AppendLine("  >> " + entry);
            if (Question != null)
                text.AppendLine("  ?? answer yes or no");
            return text.ToString();
        }

        /// <summary>
        /// Turns a value into one line of text. Scalars use the invariant culture, and types with
        /// their own ToString use it. Anything else lists its public scalar properties, e.g. "{
        /// Town=X, Latitude=1.5 }"; null and nested values are left out.
        /// </summary>
        static string Show(object value)
        {
            if (value == null) return "(none)";
            var type = value.GetType();
            if (type.IsPrimitive || value is string || value is decimal || value is DateTime || type.IsEnum)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object))
                return value.ToString();
            var parts = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => (p.Name, Value: p.GetValue(value)))
                .Where(p => p.Value != null && (p.Value.GetType().IsPrimitive || p.Value is string || p.Value is DateTime || p.Value is decimal || p.Value.GetType().IsEnum))
                .Select(p => $"{p.Name}={Convert.ToString(p.Value, CultureInfo.InvariantCulture)}");
            return "{ " + string.Join(", ", parts) + " }";
        }
    }
}
