using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Brimeto.OBVANEX.Elements;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.OBVANEX.Resources;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;

namespace FieldApp
{
    /// <summary>
    /// The one view of the console host, for every view key: it shows the key's view model and
    /// takes typed or piped lines (see Usage).
    /// </summary>
    public class ConsoleView : INavigationService
    {
        public const string Usage =
            "show [<Part>] | set <Property> <value> | set <List>[i][.<List>[j]] <value> | do <Command> [text | number | <Collection>[i]] | do <Part>.<Method> | open <View> | watch | back | wait <ms> | js <callback-url> | quit";

        private readonly Dictionary<string, Type> _viewModels;
        private readonly Stack<KeyValuePair<string, ViewModelBaseEx>> _views = new Stack<KeyValuePair<string, ViewModelBaseEx>>();
        private readonly TextReader _input;
        private ConsoleMainThread _mainThread;
        private ConsoleJavaScriptHost _javaScriptHost;
        private readonly Dictionary<ViewModelBaseEx, PropertyChangedEventHandler> _watched = new Dictionary<ViewModelBaseEx, PropertyChangedEventHandler>();

        /// <param name="viewModels">The view model of each view key.</param>
        public ConsoleView(Dictionary<string, Type> viewModels, TextReader input)
        {
            _viewModels = viewModels;
            _input = input;
        }

        public string CurrentPageKey
        {
            get { return _views.Count == 0 ? null : _views.Peek().Key; }
        }

        private ViewModelBaseEx Current
        {
            get { return _views.Count == 0 ? null : _views.Peek().Value; }
        }

        public void NavigateTo(string pageKey)
        {
            NavigateTo(pageKey, null);
        }

        public void NavigateTo(string pageKey, object parameter)
        {
            Type type;
            if (!_viewModels.TryGetValue(pageKey, out type))
            {
                Console.WriteLine("VIEW " + pageKey + " (not in this build)");
                return;
            }
            var viewModel = (ViewModelBaseEx)SimpleIoc.Default.GetInstance(type);
            _views.Push(new KeyValuePair<string, ViewModelBaseEx>(pageKey, viewModel));
            Console.WriteLine("VIEW " + pageKey);
            viewModel.Initialize(parameter);
            Shown(viewModel);
        }

        /// <summary>
        /// What a view sets when it shows: the form view its position row (which the form's checks
        /// mark when the geometry fails), the settings view the rows that hang on the receiver (the
        /// real-time configurations, then their NTRIP credentials).
        /// </summary>
        private static void Shown(ViewModelBaseEx viewModel)
        {
            var form = viewModel as FormViewModel;
            var settings = viewModel as SettingsViewModel;
            if (form != null && form.PositionElement == null)
                form.PositionElement = new PositionElement();
            if (settings == null)
                return;
            settings.SetMobileConfigurationSelectionElementVisiblity();
            settings.SetAuthenticationGroupVisibility();
        }

        public void GoBack()
        {
            if (_views.Count == 0)
                return;
            ViewModelBaseEx left = _views.Pop().Value;
            PropertyChangedEventHandler watch;
            if (_watched.TryGetValue(left, out watch))
            {
                left.PropertyChanged -= watch;
                _watched.Remove(left);
            }
            left.Cleanup();
            Console.WriteLine("VIEW " + (CurrentPageKey ?? "(none)"));
            if (Current != null)
                Shown(Current);
        }

        public string ReadLine()
        {
            return _input.ReadLine();
        }

        /// <summary>
        /// Reads and runs lines until "quit" or the end of the input; queued work runs after each.
        /// </summary>
        public void Run(ConsoleMainThread mainThread, ConsoleJavaScriptHost javaScriptHost)
        {
            _mainThread = mainThread;
            _javaScriptHost = javaScriptHost;
            _mainThread.RunQueued(0);
            string line;
            while ((line = ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                try
                {
                    Execute(line);
                }
                catch (Exception ex)
                {
                    Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                    Console.WriteLine("ERROR " + inner.GetType().Name + ": " + inner.Message);
                }
                _mainThread.RunQueued(0);
            }
            while (_views.Count > 0)
                _views.Pop().Value.Cleanup();
        }

        private void Execute(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts[0];
            if (verb == "wait")
            {
                _mainThread.RunQueued(parts.Length > 1 ? int.Parse(parts[1]) : 1000);
                return;
            }
            if (verb == "back")
            {
                GoBack();
                return;
            }
            // A view opened by another view, as the GNSS status view opens the receiver list.
            if (verb == "open" && parts.Length == 2)
            {
                NavigateTo(parts[1]);
                return;
            }
            if (verb == "js")
            {
                _javaScriptHost.RaiseCallback(line.Substring(2).Trim());
                return;
            }

            ViewModelBaseEx viewModel = Current;
            if (viewModel == null)
                throw new InvalidOperationException("No view is shown");
            if (verb == "show" && parts.Length > 1)
                Console.WriteLine("  " + parts[1] + ": " + Describe(Part(parts[1])));
            else if (verb == "show")
                Show(viewModel);
            else if (verb == "watch")
                Watch(viewModel);
            else if (verb == "set" && parts.Length >= 2)
                Set(viewModel, parts[1], parts.Length > 2 ? parts[2] : string.Empty);
            else if (verb == "do" && parts.Length >= 2)
                Do(viewModel, parts[1], parts.Length > 2 ? parts[2] : null);
            else
                Console.WriteLine("Usage: " + Usage);
        }

        private void Show(ViewModelBaseEx viewModel)
        {
            Console.WriteLine("[" + CurrentPageKey + "]");
            var commands = new List<string>();
            foreach (PropertyInfo property in Properties(viewModel))
            {
                if (typeof(ICommand).IsAssignableFrom(property.PropertyType))
                {
                    commands.Add(property.Name);
                    continue;
                }
                object value = Get(viewModel, property);
                if (value is IEnumerable && !(value is string) && !(value is byte[]))
                {
                    Console.WriteLine("  " + property.Name + ":");
                    int index = 0;
                    foreach (object item in (IEnumerable)value)
                    {
                        Console.WriteLine("    [" + index++ + "] " + Describe(item));
                        // A group's elements, shown in it as the form view shows them.
                        if (item is GroupElement)
                            for (int child = 0; child < ((GroupElement)item).ChildElements.Count; child++)
                                Console.WriteLine("      .ChildElements[" + child + "] " + Describe(((GroupElement)item).ChildElements[child]));
                    }
                }
                else
                {
                    Console.WriteLine("  " + property.Name + " = " + Format(value));
                }
            }
            Console.WriteLine("  commands: " + string.Join(", ", commands));
        }

        /// <summary>
        /// Prints each change of the view model's properties, as a view shows them, until the view
        /// is left.
        /// </summary>
        private void Watch(ViewModelBaseEx viewModel)
        {
            if (_watched.ContainsKey(viewModel))
                return;
            string key = CurrentPageKey;
            PropertyChangedEventHandler watch = (sender, e) =>
            {
                PropertyInfo property = e.PropertyName == null ? null : sender.GetType().GetProperty(e.PropertyName);
                if (property != null)
                    Console.WriteLine("[" + key + "] " + property.Name + " = " + Format(Get(sender, property)));
            };
            viewModel.PropertyChanged += watch;
            _watched[viewModel] = watch;
        }

        /// <summary>
        /// A property of the view model, or the value of an item of one of its lists
        /// (<c>set Elements[2] text</c>: a form element, as the form view edits it).
        /// </summary>
        private static void Set(ViewModelBaseEx viewModel, string name, string text)
        {
            if (name.EndsWith("]"))
            {
                object item = Argument(viewModel, name);
                if (item is Element && SetElement(viewModel, (Element)item, text))
                    return;
                PropertyInfo value = item.GetType().GetProperty("StringValue") ?? item.GetType().GetProperty("BooleanValue") ?? item.GetType().GetProperty("Value");
                value.SetValue(item, value.PropertyType == typeof(object) ? text : Convert(text, value.PropertyType));
                return;
            }
            PropertyInfo property = viewModel.GetType().GetProperty(name);
            if (property == null || !property.CanWrite)
                throw new ArgumentException("No settable property " + name);
            property.SetValue(viewModel, Convert(text, property.PropertyType));
        }

        /// <summary>
        /// A form element takes what its control on the Android view gives it: a choice element
        /// (a list or a sub-inspection) the choice whose shown text matches, as a tap on the list
        /// (a multi-select list the list of the values of several, as its checked rows); a date
        /// element its date; a photo or signature element an image file as the camera's or drawing
        /// screen's result. A read-only form, or a read-only or hidden element, takes no edit.
        /// False for an element that takes its text or flag as other items do.
        /// </summary>
        private static bool SetElement(ViewModelBaseEx viewModel, Element element, string text)
        {
            var form = viewModel as FormViewModel;
            if (form != null && form.IsReadOnly)
                throw new InvalidOperationException("The form is read-only");
            if (element.ReadOnly || !element.Visible)
                throw new InvalidOperationException(element.Caption + " is read-only or hidden");
            var list = element as ListElement;
            var subInspections = element as SubInspectionElement;
            if (list != null && list.AllowMultiSelect)
                list.Value = Choices(text).Select(choice => Pick(list, choice)).ToList();
            else if (list != null)
                list.Value = Pick(list, text);
            else if (subInspections != null)
            {
                int index = subInspections.StringChoices.IndexOf(text);
                if (index < 0)
                    throw new ArgumentException("No choice " + text + " (" + string.Join(" | ", subInspections.StringChoices) + ")");
                element.Value = subInspections.ObjectChoices[index];
            }
            else if (element is DateTimeElement)
                ((DateTimeElement)element).DateTimeValue = DateTime.Parse(text, CultureInfo.InvariantCulture);
            else if (element is ImageElement)
            {
                var images = (ImageElement)element;
                if (!images.AllowMultipleImages)
                    images.Items.Clear();
                images.Items.Add(new ImageElementItem(Capture(text)));
                images.RaiseValueChanged();
            }
            else if (element is SignatureElement)
                ((SignatureElement)element).Item = new ImageElementItem(Capture(text));
            else
                return false;
            return true;
        }

        /// <summary>
        /// The value of the list's choice whose shown text matches; on a list that allows a value of
        /// its own, another text is that value, as the list view's other-value entry gives it.
        /// </summary>
        private static object Pick(ListElement list, string text)
        {
            int index = list.StringChoices.IndexOf(text);
            if (index >= 0)
                return list.ObjectChoices[index];
            if (!list.AllowNonDomainValues)
                throw new ArgumentException("No choice " + text + " (" + string.Join(" | ", list.StringChoices) + ")");
            if (list.OtherMaximumLength > 0 && text.Length > list.OtherMaximumLength)
                text = text.Substring(0, list.OtherMaximumLength);
            list.OtherTextValue = text;
            return text;
        }

        /// <summary>
        /// The texts of several choices, as a multi-select list shows them: <c>a | b</c>.
        /// </summary>
        private static IEnumerable<string> Choices(string text)
        {
            return text.Split('|').Select(choice => choice.Trim()).Where(choice => choice.Length > 0);
        }

        /// <summary>
        /// The filter view's option groups (<c>do UpdateFilter Not updated | Updated ; Meter</c>):
        /// the statuses ticked, then the forms of the current project shown; without the forms the
        /// forms' filter stays as it is.
        /// </summary>
        private static OptionGroupList Filter(string text)
        {
            string[] groups = text.Split(';');
            var options = new OptionGroupList();
            options[OptionGroupType.Status] = Ticked(groups[0], new[]
            {
                new Option(OptionType.NotUpdated, TerraFlexStrings.NotUpdated, Guid.Empty, false),
                new Option(OptionType.Updated, TerraFlexStrings.Updated, Guid.Empty, false),
                new Option(OptionType.Collected, TerraFlexStrings.Collected, Guid.Empty, false),
            });
            if (groups.Length > 1)
                options[OptionGroupType.Layer] = Ticked(groups[1], ApplicationController.Instance.DataManager.CurrentProject.EntityDefinitions
                    .Select(form => new Option(OptionType.UserLayer, form.Name, form.ID, false)));
            return options;
        }

        private static List<Option> Ticked(string text, IEnumerable<Option> shown)
        {
            List<Option> options = shown.ToList();
            foreach (string name in Choices(text))
            {
                Option option = options.FirstOrDefault(o => o.Name == name);
                if (option == null)
                    throw new ArgumentException("No choice " + name + " (" + string.Join(" | ", options.Select(o => o.Name)) + ")");
                option.Selected = true;
            }
            return options;
        }

        /// <summary>
        /// The camera's or drawing screen's result: a new copy of the image file, which the form
        /// moves to its binary objects when it is saved.
        /// </summary>
        private static string Capture(string file)
        {
            string photo = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(file));
            File.Copy(file, photo);
            return photo;
        }

        /// <summary>
        /// The checks of the Android views' save: a read-only form has no save; a form's values, the
        /// settings' NTRIP credentials or the antenna height that fail are shown as an alert and
        /// nothing is saved.
        /// </summary>
        private static bool SaveChecked(ViewModelBaseEx viewModel)
        {
            var form = viewModel as FormViewModel;
            var settings = viewModel as SettingsViewModel;
            var antenna = viewModel as AntennaSettingsViewModel;
            if (form != null && form.IsReadOnly)
                throw new InvalidOperationException("A read-only form has no save");
            var errors = new List<string>();
            string message = null;
            if (form != null && !form.ValidateElementValues(errors))
                message = string.Join("\n", errors);
            if (settings != null)
                settings.IsValidMobileConfiguration(out message);
            if (antenna != null)
                antenna.IsValidAntennaHeight(out message);
            if (message == null)
                return true;
            viewModel.AlertService.Show(TerraFlexStrings.ErrorsOccurred, message);
            return false;
        }

        /// <summary>
        /// Runs a command of the view model; a public method of that name stands for the view's
        /// own calls into its view model.
        /// </summary>
        private void Do(ViewModelBaseEx viewModel, string name, string argument)
        {
            object value = argument == null ? null : Argument(viewModel, argument);
            object target = viewModel;
            int dot = name.LastIndexOf('.');
            if (dot > 0)
            {
                target = Part(name.Substring(0, dot));
                name = name.Substring(dot + 1);
            }
            else if (name == "Save" && !SaveChecked(viewModel))
                return;
            PropertyInfo property = target.GetType().GetProperty(name) ?? target.GetType().GetProperty(name + "Command");
            if (property != null && typeof(ICommand).IsAssignableFrom(property.PropertyType))
            {
                var command = (ICommand)property.GetValue(target);
                if (!command.CanExecute(value))
                    throw new InvalidOperationException(name + " can't run now");
                command.Execute(value);
                return;
            }
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (value == null ? 0 : 1));
            if (method == null)
                throw new ArgumentException("No command " + name);
            method.Invoke(target, value == null ? new object[0] : new[] { Convert(value, method.GetParameters()[0].ParameterType) });
        }

        /// <summary>
        /// A part a view model hands its view (<c>do GeometryCollector.CollectVertex</c>: the form's
        /// geometry collector, as the form view's capture buttons use it); a view shown over the
        /// form, as the map capture view, reaches the form's.
        /// </summary>
        private object Part(string name)
        {
            foreach (KeyValuePair<string, ViewModelBaseEx> view in _views)
            {
                PropertyInfo property = view.Value.GetType().GetProperty(name);
                if (property != null)
                    return property.GetValue(view.Value);
            }
            throw new ArgumentException("No part " + name);
        }

        /// <summary>
        /// An item of a list (<c>Elements[2]</c>, or <c>Elements[2].ChildElements[0]</c> in a
        /// group), a number or text.
        /// </summary>
        private static object Argument(object owner, string argument)
        {
            int open = argument.IndexOf('[');
            int close = argument.IndexOf(']');
            if (open > 0 && close > open && argument.EndsWith("]"))
            {
                PropertyInfo collection = owner.GetType().GetProperty(argument.Substring(0, open));
                if (collection != null)
                {
                    int index = int.Parse(argument.Substring(open + 1, close - open - 1));
                    object item = ((IEnumerable)collection.GetValue(owner)).Cast<object>().ElementAt(index);
                    return close == argument.Length - 1 ? item : Argument(item, argument.Substring(close + 2));
                }
            }
            double number;
            if (double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return argument.Contains(".") ? (object)number : (int)number;
            return argument;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            string text = value.ToString();
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(OptionGroupList))
                return Filter(text);
            if (target.IsEnum)
                return Enum.Parse(target, text, true);
            if (target == typeof(Guid))
                return Guid.Parse(text);
            return System.Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }

        private static IEnumerable<PropertyInfo> Properties(object viewModel)
        {
            return viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.DeclaringType.Namespace != "GalaSoft.MvvmLight")
                .OrderBy(p => p.Name);
        }

        private static object Get(object target, PropertyInfo property)
        {
            try
            {
                return property.GetValue(target);
            }
            catch (Exception ex)
            {
                return "(" + (ex.InnerException ?? ex).GetType().Name + ")";
            }
        }

        /// <summary>
        /// An item of a list: its text, number and flag properties, and its lists of texts (the
        /// choices of a choice element).
        /// </summary>
        private static string Describe(object item)
        {
            if (item == null || item is string || item.GetType().IsPrimitive)
                return Format(item);
            IEnumerable<string> values = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType == typeof(string) || p.PropertyType == typeof(List<string>) || p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(Guid)))
                .OrderBy(p => p.Name)
                .Select(p => p.Name + "=" + Format(Get(item, p)));
            return string.Join("; ", values);
        }

        private static string Format(object value)
        {
            if (value == null)
                return "(null)";
            if (value is byte[])
                return "(" + ((byte[])value).Length + " bytes)";
            if (value is List<string>)
                return string.Join(" | ", (List<string>)value);
            return System.Convert.ToString(value, CultureInfo.InvariantCulture).Replace("\r", "").Replace("\n", " / ");
        }
    }
}
