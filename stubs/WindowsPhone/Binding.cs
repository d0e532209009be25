// Stand-in for Silverlight for Windows Phone 7.1: data binding.
// Written from this code base's callers and the platform's documented behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows
{
    public class PropertyPath
    {
        public PropertyPath(string path) { Path = path; }
        public PropertyPath(object parameter) { Property = parameter as DependencyProperty; Path = Property != null ? Property.Name : Convert.ToString(parameter); }
        public string Path { get; private set; }
        internal DependencyProperty Property;
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }
    public enum UpdateSourceTrigger { Default, PropertyChanged, Explicit }
    public enum RelativeSourceMode { TemplatedParent = 1, Self = 2 }

    public class RelativeSource
    {
        public RelativeSource() { }
        public RelativeSource(RelativeSourceMode mode) { Mode = mode; }
        public RelativeSourceMode Mode { get; set; }
    }

    public abstract class BindingBase
    {
        public object FallbackValue { get; set; }
        public string StringFormat { get; set; }
    }

    public class Binding : BindingBase
    {
        public Binding() { Mode = BindingMode.OneWay; }
        public Binding(string path) : this() { Path = new PropertyPath(path ?? ""); }
        public PropertyPath Path { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public RelativeSource RelativeSource { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public CultureInfo ConverterCulture { get; set; }
        public UpdateSourceTrigger UpdateSourceTrigger { get; set; }
        public bool ValidatesOnExceptions { get; set; }
        public bool NotifyOnValidationError { get; set; }
    }

    public abstract class BindingExpressionBase { }

    /// <summary>Keeps a target property in step with a source path; TwoWay writes back.</summary>
    public class BindingExpression : BindingExpressionBase
    {
        readonly FrameworkElement target;
        readonly DependencyProperty property;
        readonly List<Action> unhooks = new List<Action>();
        object leafObject;
        string leafName;
        bool hasError;
        internal bool Updating;

        internal BindingExpression(FrameworkElement target, DependencyProperty property, Binding binding)
        {
            this.target = target; this.property = property; ParentBinding = binding;
        }

        public Binding ParentBinding { get; private set; }
        public object DataItem { get; private set; }

        internal void Attach()
        {
            if (ParentBinding.Source == null && ParentBinding.ElementName == null && ParentBinding.RelativeSource == null)
                target.AnyPropertyChanged += OnTargetContextChanged;
            if (ParentBinding.ElementName != null && target.FindName(ParentBinding.ElementName) == null)
                target.Loaded += OnTargetLoaded;
            Refresh();
        }

        internal void Detach()
        {
            target.AnyPropertyChanged -= OnTargetContextChanged;
            target.Loaded -= OnTargetLoaded;
            Unhook();
        }

        void OnTargetLoaded(object sender, RoutedEventArgs e) { target.Loaded -= OnTargetLoaded; Refresh(); }

        void OnTargetContextChanged(DependencyObject d, DependencyProperty dp, object o, object n)
        {
            if (dp == FrameworkElement.DataContextProperty && property != FrameworkElement.DataContextProperty) Refresh();
        }

        void Unhook() { foreach (var u in unhooks) u(); unhooks.Clear(); }

        object RootSource()
        {
            var b = ParentBinding;
            if (b.Source != null) return b.Source;
            if (b.ElementName != null) return target.FindName(b.ElementName);
            if (b.RelativeSource != null) return b.RelativeSource.Mode == RelativeSourceMode.Self ? target : target.TemplatedParent;
            if (property == FrameworkElement.DataContextProperty) return target.VisualParent == null ? null : target.VisualParent.GetValue(FrameworkElement.DataContextProperty);
            return target.DataContext;
        }

        /// <summary>Reads the source path again, hooks change notification along it and sets the target.</summary>
        internal void Refresh()
        {
            Unhook();
            object current = RootSource();
            DataItem = current;
            leafObject = null; leafName = null;
            var steps = Steps(ParentBinding.Path == null ? "" : ParentBinding.Path.Path);
            bool ok = current != null || steps.Count == 0;
            for (int i = 0; i < steps.Count && current != null; i++)
            {
                Hook(current, steps[i]);
                if (i == steps.Count - 1) { leafObject = current; leafName = steps[i]; }
                bool found;
                current = Read(current, steps[i], out found);
                if (!found) { ok = false; current = null; break; }
            }
            if (steps.Count > 0 && leafObject == null) ok = false;
            if (ParentBinding.Mode == BindingMode.OneTime) Unhook();
            object value;
            if (!ok) value = ParentBinding.FallbackValue ?? property.GetDefault();
            else
            {
                value = current;
                // Without ConverterCulture the stub passes InvariantCulture, whereas Silverlight
                // uses the culture from the target's Language property, which is en-US by default.
                if (ParentBinding.Converter != null) value = ParentBinding.Converter.Convert(value, property.PropertyType, ParentBinding.ConverterParameter, ParentBinding.ConverterCulture ?? CultureInfo.InvariantCulture);
                if (ParentBinding.StringFormat != null) value = string.Format(CultureInfo.InvariantCulture, ParentBinding.StringFormat.Contains("{") ? ParentBinding.StringFormat : "{0:" + ParentBinding.StringFormat + "}", value);
                value = ToTarget(value, property.PropertyType);
            }
            Updating = true;
            try { target.SetValueCore(property, value); }
            finally { Updating = false; }
        }

        static object ToTarget(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            try { return Xaml.XamlLoader.ConvertValue(value, type); }
            catch (Exception) { return value; }
        }

        static List<string> Steps(string path)
        {
            var steps = new List<string>();
            foreach (var part in path.Replace("[", ".[").Split('.'))
            {
                var p = part.Trim().Trim('(', ')');
                if (p.Length > 0) steps.Add(p);
            }
            return steps;
        }

        void Hook(object source, string name)
        {
            var npc = source as INotifyPropertyChanged;
            if (npc != null)
            {
                PropertyChangedEventHandler h = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || (name.StartsWith("[") && e.PropertyName == "Item[]")) Refresh(); };
                npc.PropertyChanged += h;
                unhooks.Add(() => npc.PropertyChanged -= h);
            }
            var d = source as DependencyObject;
            if (d != null)
            {
                Action<DependencyObject, DependencyProperty, object, object> h = (o, dp, a, b) => { if (dp.Name == name) Refresh(); };
                d.AnyPropertyChanged += h;
                unhooks.Add(() => d.AnyPropertyChanged -= h);
            }
        }

        static object Read(object source, string name, out bool found)
        {
            found = true;
            if (name.StartsWith("["))
            {
                var key = name.Trim('[', ']');
                var list = source as IList;
                int index;
                if (list != null && int.TryParse(key, out index)) return index < list.Count ? list[index] : null;
                var dict = source as IDictionary;
                if (dict != null) return dict.Contains(key) ? dict[key] : null;
                found = false; return null;
            }
            var pi = Property(source.GetType(), name);
            if (pi != null) return pi.GetValue(pi.GetGetMethod().IsStatic ? null : source, null);
            var d = source as DependencyObject;
            var dp = d == null ? null : DependencyProperty.Find(d.GetType(), name);
            if (dp != null) return d.GetValue(dp);
            found = false;
            return null;
        }

        static PropertyInfo Property(Type type, string name)
        {
            foreach (var pi in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy))
                if (pi.Name == name && pi.GetIndexParameters().Length == 0) return pi;
            return null;
        }

        /// <summary>The target changed: TwoWay writes back, except TextBox.Text, which waits for focus to go (as on the phone).</summary>
        internal void TargetChanged()
        {
            if (ParentBinding.Mode != BindingMode.TwoWay) return;
            if (ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.Explicit) return;
            if (ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.Default && target is Controls.TextBox && property == Controls.TextBox.TextProperty) return;
            UpdateSource();
        }

        /// <summary>Writes the target's value to the source now.</summary>
        public void UpdateSource()
        {
            if (ParentBinding.Mode != BindingMode.TwoWay || leafObject == null) return;
            object value = target.GetValue(property);
            Exception error = null;
            Updating = true;
            try
            {
                // ConvertBack is given typeof(object) as targetType here, whereas Silverlight
                // passes the type of the source property.
                if (ParentBinding.Converter != null) value = ParentBinding.Converter.ConvertBack(value, typeof(object), ParentBinding.ConverterParameter, ParentBinding.ConverterCulture ?? CultureInfo.InvariantCulture);
                var pi = Property(leafObject.GetType(), leafName);
                var d = leafObject as DependencyObject;
                if (pi != null && pi.CanWrite)
                {
                    object converted = value;
                    if (converted != null && !pi.PropertyType.IsInstanceOfType(converted)) converted = Xaml.XamlLoader.ConvertValue(converted, pi.PropertyType);
                    if (converted == null && pi.PropertyType.IsValueType && Nullable.GetUnderlyingType(pi.PropertyType) == null) throw new InvalidCastException("null is no " + pi.PropertyType.Name);
                    pi.SetValue(pi.GetSetMethod().IsStatic ? null : leafObject, converted, null);
                }
                else if (d != null && DependencyProperty.Find(d.GetType(), leafName) != null)
                {
                    var dp = DependencyProperty.Find(d.GetType(), leafName);
                    d.SetValue(dp, Xaml.XamlLoader.ConvertValue(value, dp.PropertyType));
                }
            }
            catch (Exception ex)
            {
                error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
            }
            finally { Updating = false; }
            if (error != null)
            {
                hasError = true;
                if (ParentBinding.ValidatesOnExceptions && ParentBinding.NotifyOnValidationError)
                    target.RaiseBindingValidationError(new Controls.ValidationErrorEventArgs(Controls.ValidationErrorEventAction.Added, new Controls.ValidationError(error)) { OriginalSource = target });
            }
            else if (hasError)
            {
                hasError = false;
                if (ParentBinding.ValidatesOnExceptions && ParentBinding.NotifyOnValidationError)
                    target.RaiseBindingValidationError(new Controls.ValidationErrorEventArgs(Controls.ValidationErrorEventAction.Removed, null) { OriginalSource = target });
            }
        }
    }
}
