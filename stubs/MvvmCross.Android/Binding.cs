// Stand-in for MvvmCross's Android binding (not served here): layouts inflated through BindingInflate or an MvvmCross
// activity's SetContentView bind their views to the screen's view model as their local:MvxBind, local:MvxLang and
// local:MvxItemTemplate attributes say, with converters found by name; the spinner and list views that show a bound
// list. Own code, written from the callers (003's BaseFragment, HamburgerMenuFragment, SelectPlanEdit and its layouts).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Converters;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>
    /// Binds each view of a layout as it is inflated, reading its binding attributes and reaching
    /// the data context's properties by reflection, with converters found by class name.
    /// </summary>
    public static class MvxBindingFragmentExtensions
    {
        /// <summary>The layout inflated by the fragment's activity, into the view group if one is given, bound to the fragment's view model.</summary>
        public static View BindingInflate(this MvxFragment fragment, int resourceId, ViewGroup viewGroup)
        {
            return MvxBindingInflater.Inflate(fragment.Activity, resourceId, viewGroup, fragment.ViewModel);
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    /// <summary>Inflates a layout whose views bind to a data context as they are created.</summary>
    public static class MvxBindingInflater
    {
        public static View Inflate(Context context, int resourceId, ViewGroup viewGroup, object dataContext)
        {
            var inflater = LayoutInflater.From(context);
            inflater.Factory2 = new MvxBindingFactory(inflater, dataContext);
            return inflater.Inflate(resourceId, viewGroup);
        }

        private sealed class MvxBindingFactory : Java.Lang.Object, LayoutInflater.IFactory2
        {
            private readonly LayoutInflater _inflater;
            private readonly object _dataContext;

            public MvxBindingFactory(LayoutInflater inflater, object dataContext)
            {
                _inflater = inflater;
                _dataContext = dataContext;
            }

            public View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
            {
                var view = _inflater.CreateView(name, null, attrs);
                MvxViewBinder.Bind(view, attrs, _dataContext);
                return view;
            }
        }
    }

    /// <summary>One "Target Path, Converter=Name, ConverterParameter=Value" of an MvxBind attribute.</summary>
    internal sealed class MvxBindingDescription
    {
        public string Target;
        public string Path;
        public string Converter;
        public string ConverterParameter;

        public static IEnumerable<MvxBindingDescription> Parse(string text)
        {
            foreach (var part in text.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                var space = part.IndexOfAny(new[] { ' ', '\t' });
                var description = new MvxBindingDescription { Target = space < 0 ? part : part.Substring(0, space), Path = "" };
                var clauses = space < 0 ? new string[0] : part.Substring(space + 1).Split(',').Select(c => c.Trim()).ToArray();
                foreach (var clause in clauses)
                {
                    var equals = clause.IndexOf('=');
                    // Any key other than Converter, ConverterParameter or CommandParameter, such
                    // as Mode or FallbackValue, is dropped here, so every binding keeps the
                    // direction this stub gives its target, whereas MvvmCross's parser honours
                    // Mode and FallbackValue.
                    if (equals < 0)
                        description.Path = clause;
                    else if (clause.Substring(0, equals).Trim() == "Converter")
                        description.Converter = clause.Substring(equals + 1).Trim();
                    else if (clause.Substring(0, equals).Trim() == "ConverterParameter")
                        description.ConverterParameter = clause.Substring(equals + 1).Trim().Trim('\'');
                    // MvvmCross's shorthand for its CommandParameter converter.
                    else if (clause.Substring(0, equals).Trim() == "CommandParameter")
                        (description.Converter, description.ConverterParameter) = ("CommandParameter", clause.Substring(equals + 1).Trim().Trim('\''));
                }
                yield return description;
            }
        }
    }

    /// <summary>Applies a view's binding attributes: MvxLang texts once, MvxBind bindings kept up in both directions.</summary>
    internal static class MvxViewBinder
    {
        public const string ResAuto = "http://schemas.android.com/apk/res-auto";

        public static void Bind(View view, IAttributeSet attrs, object dataContext)
        {
            if (attrs.GetAttributeValue(ResAuto, "MvxItemTemplate") is string template)
            {
                var templateId = view.Context.Resources.GetIdentifier(template.Substring(template.IndexOf('/') + 1), "layout", null);
                if (view is IMvxItemTemplated list)
                {
                    list.ItemTemplateId = templateId;
                }
                else if (view is MvxSpinner spinner)
                {
                    spinner.ItemTemplateId = templateId;
                }
            }
            if (dataContext == null)
            {
                return;
            }
            if (attrs.GetAttributeValue(ResAuto, "MvxLang") is string lang)
            {
                var textSource = dataContext.GetType().GetProperty("TextSource")?.GetValue(dataContext) as IMvxLanguageBinder;
                foreach (var description in MvxBindingDescription.Parse(lang))
                {
                    MvxTargetBinding.SetTarget(view, description.Target, textSource?.GetText(description.Path));
                }
            }
            if (attrs.GetAttributeValue(ResAuto, "MvxBind") is string bind)
            {
                foreach (var description in MvxBindingDescription.Parse(bind))
                {
                    new MvxTargetBinding(view, description, dataContext).Start();
                }
            }
        }
    }

    /// <summary>A view's property or event bound to a path of the data context.</summary>
    internal sealed class MvxTargetBinding
    {
        private readonly View _view;
        private readonly MvxBindingDescription _description;
        private readonly MvxSourcePath _source;
        private readonly IMvxValueConverter _converter;
        private bool _updating;
        // A Click or ItemClick binding: a view model's "all properties changed" has no property of the view to set.
        private bool _command;

        public MvxTargetBinding(View view, MvxBindingDescription description, object dataContext)
        {
            _view = view;
            _description = description;
            _source = new MvxSourcePath(dataContext, description.Path, SourceChanged);
            _converter = description.Converter == null ? null : MvxValueConverterRegistry.Find(description.Converter);
        }

        public void Start()
        {
            switch (_description.Target)
            {
                case "Click":
                    _command = true;
                    // The view's Enabled is never set from the command here; CanExecute is only
                    // asked at the moment of the click, whereas MvvmCross's Click binding keeps
                    // the view's Enabled in step with CanExecute and its CanExecuteChanged event.
                    _view.Click += (s, e) => Execute((_converter == null ? _source.Value : _converter.Convert(_source.Value, typeof(ICommand), _description.ConverterParameter, CultureInfo.CurrentUICulture)) as ICommand, null);
                    return;
                case "ItemClick" when _view is IMvxItemTemplated list:
                    _command = true;
                    list.ItemClick = new MvxPathCommand(_source);
                    return;
            }
            SourceChanged();
            switch (_view)
            {
                case CompoundButton button when _description.Target == "Checked":
                    button.CheckedChange += (s, e) => TargetChanged(button.Checked);
                    break;
                case EditText text when _description.Target == "Text":
                    text.TextChanged += (s, e) => TargetChanged(text.Text);
                    break;
                case MvxSpinner spinner when _description.Target == "SelectedItem":
                    spinner.SelectedItemChanged += (s, e) => TargetChanged(spinner.SelectedItem);
                    break;
            }
        }

        public static void Execute(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        private void SourceChanged()
        {
            if (_updating || _command)
            {
                return;
            }
            var property = TargetProperty(_view, _description.Target);
            var value = _source.Value;
            _updating = true;
            try
            {
                View.UiWork(() => SetTarget(_view, _description.Target, _converter != null
                    ? _converter.Convert(value, property.PropertyType, _description.ConverterParameter, CultureInfo.CurrentUICulture)
                    : value));
            }
            finally
            {
                _updating = false;
            }
        }

        /// <summary>The view's change written to the source; a value the source refuses (it keeps another) comes back to the view.</summary>
        private void TargetChanged(object value)
        {
            if (_updating)
            {
                return;
            }
            try
            {
                if (_converter != null)
                {
                    value = _converter.ConvertBack(value, _source.Type, _description.ConverterParameter, CultureInfo.CurrentUICulture);
                }
                if (MvxTypes.TryChange(value, _source.Type, out var converted))
                {
                    _source.Value = converted;
                    if (!Equals(_source.Value, converted))
                    {
                        SourceChanged();
                    }
                }
            }
            catch (NotSupportedException)
            {
            }
        }

        /// <summary>
        /// A target the view lacks throws here and stops the rest of the layout's inflation,
        /// whereas MvvmCross logs a warning and leaves out just that binding.
        /// </summary>
        private static PropertyInfo TargetProperty(View view, string target) =>
            view.GetType().GetProperty(target, BindingFlags.Public | BindingFlags.Instance)
            ?? throw new InvalidOperationException($"{view.GetType().Name} has no property {target} to bind");

        public static void SetTarget(View view, string target, object value)
        {
            var property = TargetProperty(view, target);
            // A list is handed on again, as its content may have changed.
            if (MvxTypes.TryChange(value, property.PropertyType, out var converted) && (converted is IEnumerable && !(converted is string) || !Equals(property.GetValue(view), converted)))
            {
                property.SetValue(view, converted);
            }
        }
    }

    /// <summary>A dotted property path from a data context, watched for changes on each object along it.</summary>
    internal sealed class MvxSourcePath
    {
        private readonly object _root;
        private readonly string[] _parts;
        private readonly Action _changed;
        private readonly List<INotifyPropertyChanged> _watched = new List<INotifyPropertyChanged>();

        public MvxSourcePath(object root, string path, Action changed)
        {
            _root = root;
            // Only dots split the path, so an indexed step such as Items[0] is looked up as a
            // property of that whole name, finds none and reads null; MvvmCross's path parser
            // reads indexers.
            _parts = string.IsNullOrEmpty(path) || path == "." ? new string[0] : path.Split('.');
            _changed = changed;
            Watch();
        }

        private void Watch()
        {
            foreach (var watched in _watched)
            {
                watched.PropertyChanged -= OnPropertyChanged;
            }
            _watched.Clear();
            var current = _root;
            for (var i = 0; i < _parts.Length && current != null; i++)
            {
                if (current is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += OnPropertyChanged;
                    _watched.Add(notifying);
                }
                current = i < _parts.Length - 1 ? Property(current, _parts[i])?.GetValue(current) : null;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var index = _watched.IndexOf((INotifyPropertyChanged)sender);
            if (index < 0 || !(string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _parts[index]))
            {
                return;
            }
            if (index < _parts.Length - 1)
            {
                Watch();
            }
            _changed();
        }

        private static PropertyInfo Property(object owner, string name) =>
            owner.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);

        private object Owner()
        {
            var current = _root;
            for (var i = 0; i < _parts.Length - 1 && current != null; i++)
            {
                current = Property(current, _parts[i])?.GetValue(current);
            }
            return current;
        }

        public Type Type
        {
            get
            {
                var owner = Owner();
                return _parts.Length == 0 ? _root?.GetType() ?? typeof(object) : owner == null ? typeof(object) : Property(owner, _parts.Last())?.PropertyType ?? typeof(object);
            }
        }

        public object Value
        {
            get
            {
                if (_parts.Length == 0)
                {
                    return _root;
                }
                // A getter that throws shows nothing, as MvvmCross reads a source that fails (it logs a warning).
                try
                {
                    var owner = Owner();
                    return owner == null ? null : Property(owner, _parts.Last())?.GetValue(owner);
                }
                catch (TargetInvocationException)
                {
                    return null;
                }
            }
            set
            {
                var owner = Owner();
                var property = owner == null || _parts.Length == 0 ? null : Property(owner, _parts.Last());
                if (property?.CanWrite == true && property.SetMethod.IsPublic && !Equals(property.GetValue(owner), value))
                {
                    property.SetValue(owner, value);
                }
            }
        }
    }

    /// <summary>An item's click handed to the command at the bound path, with the item as its parameter.</summary>
    internal sealed class MvxPathCommand : ICommand
    {
        private readonly MvxSourcePath _source;

        public MvxPathCommand(MvxSourcePath source)
        {
            _source = source;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => (_source.Value as ICommand)?.CanExecute(parameter) == true;

        public void Execute(object parameter) => (_source.Value as ICommand)?.Execute(parameter);
    }

    /// <summary>A value as a binding hands it to a property of another type: text shown, text typed back as a number or date.</summary>
    internal static class MvxTypes
    {
        public static bool TryChange(object value, Type type, out object changed)
        {
            changed = value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                changed = type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type.IsInstanceOfType(value))
            {
                return true;
            }
            if (target == typeof(string))
            {
                changed = Convert.ToString(value, CultureInfo.CurrentCulture);
                return true;
            }
            try
            {
                changed = target.IsEnum ? Enum.Parse(target, value.ToString(), true)
                    : target == typeof(DateTime) && value is string date ? DateTime.Parse(date, CultureInfo.CurrentCulture)
                    : target == typeof(TimeSpan) && value is string time ? TimeSpan.Parse(time, CultureInfo.CurrentCulture)
                    : target == typeof(DateTimeOffset) && value is string offset ? DateTimeOffset.Parse(offset, CultureInfo.CurrentCulture)
                    : Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }
    }

    /// <summary>Converters by name, as MvvmCross registers them: a class XValueConverter (or MvxXValueConverter) is X.</summary>
    public static class MvxValueConverterRegistry
    {
        private static Dictionary<string, IMvxValueConverter> _converters;

        public static IMvxValueConverter Find(string name)
        {
            _converters ??= AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                })
                .Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && t.Name.EndsWith("ValueConverter"))
                .GroupBy(t => t.Name.Substring(t.Name.StartsWith("Mvx") ? 3 : 0).Replace("ValueConverter", ""))
                .ToDictionary(g => g.Key, g => (IMvxValueConverter)Activator.CreateInstance(g.First()));
            // An unknown converter name throws here, whereas MvvmCross logs that it could not find
            // the named converter and binds without one.
            return _converters.TryGetValue(name, out var converter) ? converter : throw new InvalidOperationException("no value converter " + name);
        }
    }
}

namespace MvvmCross.Binding.ValueConverters
{
    /// <summary>The bound command, executed with the binding's parameter (a Click's CommandParameter=x).</summary>
    public class MvxCommandParameterValueConverter : MvxValueConverter<ICommand, ICommand>
    {
        protected override ICommand Convert(ICommand value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : new MvxParameterCommand(value, parameter);
        }

        private sealed class MvxParameterCommand : ICommand
        {
            private readonly ICommand _command;
            private readonly object _parameter;

            public MvxParameterCommand(ICommand command, object parameter)
            {
                _command = command;
                _parameter = parameter;
            }

            /// <summary>
            /// Subscribers are dropped, so the wrapped command's CanExecuteChanged never reaches
            /// them, whereas the wrapping command MvvmCross's CommandParameter converter returns
            /// passes that event on.
            /// </summary>
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => _command.CanExecute(_parameter);

            public void Execute(object parameter) => _command.Execute(_parameter);
        }
    }
}

namespace MvvmCross.Plugin.Visibility
{
    using global::Android.Views;

    /// <summary>Visible for true, a non-empty text, a number other than zero or any other object; else Gone.</summary>
    public class MvxVisibilityValueConverter : MvxValueConverter<object, ViewStates>
    {
        protected override ViewStates Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsVisible(value) ? ViewStates.Visible : ViewStates.Gone;
        }

        internal static bool IsVisible(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool flag:
                    return flag;
                case string text:
                    return text.Length > 0;
                case IConvertible number when value.GetType().IsPrimitive:
                    return number.ToDouble(CultureInfo.InvariantCulture) != 0;
                default:
                    return true;
            }
        }
    }

    public class MvxInvertedVisibilityValueConverter : MvxValueConverter<object, ViewStates>
    {
        protected override ViewStates Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return MvxVisibilityValueConverter.IsVisible(value) ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>A view that shows a bound list, each row from its item template bound to its item.</summary>
    public interface IMvxItemTemplated
    {
        int ItemTemplateId { get; set; }

        ICommand ItemClick { get; set; }
    }

    /// <summary>A list's items as a view's rows: rebuilt when the list or its content changes, each row's click handed on.</summary>
    internal sealed class MvxItemsSource
    {
        private readonly Action _changed;
        private IEnumerable _items;

        public MvxItemsSource(Action changed)
        {
            _changed = changed;
        }

        public IEnumerable Items
        {
            get => _items;
            set
            {
                if (_items is INotifyCollectionChanged old)
                {
                    old.CollectionChanged -= OnCollectionChanged;
                }
                _items = value;
                if (_items is INotifyCollectionChanged now)
                {
                    now.CollectionChanged += OnCollectionChanged;
                }
                _changed();
            }
        }

        public List<object> List => _items?.Cast<object>().ToList() ?? new List<object>();

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => View.UiWork(_changed);

        /// <summary>The row of one item: its template bound to it, or a text view with the item's text.</summary>
        public static View Row(Context context, int templateId, object item, Func<ICommand> click)
        {
            var row = templateId != 0
                ? MvxBindingInflater.Inflate(context, templateId, null, item)
                : new TextView(context) { Text = item?.ToString() };
            row.Click += (s, e) => MvxTargetBinding.Execute(click(), item);
            return row;
        }
    }

    public class MvxSpinner : Spinner
    {
        private readonly MvxItemsSource _items;
        private object _selectedItem;

        public MvxSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _items = new MvxItemsSource(ItemsChanged);
            // The dropdown rows come from this ArrayAdapter and never from ItemTemplateId, whereas
            // MvvmCross's MvxSpinner gives its adapter the item template, and a
            // DropDownItemTemplateId, for each row.
            Adapter = new ArrayAdapter<object>(context, 0, new List<object>());
            ItemSelected += (s, e) => SelectedItem = e.Position < 0 ? null : ((ArrayAdapter<object>)Adapter).GetItem(e.Position);
        }

        /// <summary>The layout that shows the chosen item, bound to it; without one the adapter's text is the item's.</summary>
        public int ItemTemplateId { get; set; }

        public IEnumerable ItemsSource
        {
            get => _items.Items;
            set => _items.Items = value;
        }

        /// <summary>A user's choice (SetSelection) or the bound value; a change is reported to SelectedItemChanged.</summary>
        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                {
                    return;
                }
                _selectedItem = value;
                var position = _items.List.IndexOf(value);
                if (position >= 0)
                {
                    SetSelection(position);
                }
                ShowSelectedItem();
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedItemChanged;

        private void ItemsChanged()
        {
            var items = _items.List;
            ChangeItems(new ArrayAdapter<object>(Context, 0, items));
            var position = items.IndexOf(_selectedItem);
            if (position >= 0)
            {
                SetSelection(position);
            }
        }

        private void ShowSelectedItem()
        {
            RemoveAllViews();
            if (ItemTemplateId != 0 && _selectedItem != null)
            {
                AddView(MvxBindingInflater.Inflate(Context, ItemTemplateId, null, _selectedItem));
            }
        }
    }

    public class MvxListView : ListView, IMvxItemTemplated
    {
        private readonly MvxItemsSource _items;

        public MvxListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Rows are added as child views, all rebuilt on each change, with no adapter, whereas
            // MvvmCross's MvxListView hands its items to an MvxAdapter that builds rows as they
            // come into view.
            _items = new MvxItemsSource(ItemsChanged);
        }

        public int ItemTemplateId { get; set; }

        public ICommand ItemClick { get; set; }

        public IEnumerable ItemsSource
        {
            get => _items.Items;
            set => _items.Items = value;
        }

        /// <summary>One rebuild at a time, each from the list as it then is, when several threads change the list.</summary>
        private void ItemsChanged()
        {
            lock (_items)
            {
                RemoveAllViews();
                foreach (var item in _items.List)
                {
                    AddView(MvxItemsSource.Row(Context, ItemTemplateId, item, () => ItemClick));
                }
            }
        }
    }
}
