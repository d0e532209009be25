// Stand-in for Silverlight for Windows Phone 7.1: the dependency property system.
// Written from this code base's callers and the platform's documented behaviour; draws nothing.
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        public DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property; OldValue = oldValue; NewValue = newValue;
        }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; HasDefault = true; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) : this(defaultValue) { PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; private set; }
        internal bool HasDefault;
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public sealed class DependencyProperty
    {
        static readonly Dictionary<Type, Dictionary<string, DependencyProperty>> registry = new Dictionary<Type, Dictionary<string, DependencyProperty>>();
        public static readonly object UnsetValue = new object();

        internal string Name;
        internal Type PropertyType;
        internal Type OwnerType;
        internal PropertyMetadata Metadata;
        internal bool Inherits;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return Add(name, propertyType, ownerType, typeMetadata);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Add(name, propertyType, ownerType, defaultMetadata);
        }

        internal static DependencyProperty Add(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            var dp = new DependencyProperty { Name = name, PropertyType = propertyType, OwnerType = ownerType, Metadata = metadata ?? new PropertyMetadata((PropertyChangedCallback)null) };
            lock (registry)
            {
                Dictionary<string, DependencyProperty> byName;
                if (!registry.TryGetValue(ownerType, out byName)) registry[ownerType] = byName = new Dictionary<string, DependencyProperty>();
                byName[name] = dp;
            }
            return dp;
        }

        /// <summary>Finds a property registered by the type or one of its bases (XAML and bindings use it).</summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (registry)
                {
                    Dictionary<string, DependencyProperty> byName;
                    DependencyProperty dp;
                    if (registry.TryGetValue(t, out byName) && byName.TryGetValue(name, out dp)) return dp;
                }
            }
            return null;
        }

        internal object GetDefault()
        {
            if (Metadata.HasDefault && Metadata.DefaultValue != null) return Metadata.DefaultValue;
            return PropertyType.IsValueType && Nullable.GetUnderlyingType(PropertyType) == null ? Activator.CreateInstance(PropertyType) : null;
        }

        public override string ToString() { return OwnerType.Name + "." + Name; }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        internal readonly Dictionary<DependencyProperty, BindingExpression> bindings = new Dictionary<DependencyProperty, BindingExpression>();

        /// <summary>The x:Name scope of the XAML that made this object, if any.</summary>
        internal NameScope XamlScope;
        /// <summary>Raised after any property of this object changed; bindings listen to it.</summary>
        internal event Action<DependencyObject, DependencyProperty, object, object> AnyPropertyChanged;

        public Dispatcher Dispatcher { get { return Dispatcher.Main; } }
        /// <summary>
        /// Every object reports Dispatcher.Main, and CheckAccess returns true on any thread, unlike
        /// Silverlight, where CheckAccess is false away from the object's UI thread.
        /// </summary>
        public bool CheckAccess() { return true; }

        public object GetValue(DependencyProperty dp)
        {
            object v;
            if (values.TryGetValue(dp, out v)) return v;
            if (dp.Inherits)
            {
                var parent = InheritanceParent;
                if (parent != null) return parent.GetValue(dp);
            }
            return dp.GetDefault();
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object v;
            return values.TryGetValue(dp, out v) ? v : DependencyProperty.UnsetValue;
        }

        internal bool HasLocalValue(DependencyProperty dp) { return values.ContainsKey(dp); }

        internal virtual DependencyObject InheritanceParent { get { return null; } }

        public void SetValue(DependencyProperty dp, object value)
        {
            BindingExpression be;
            if (bindings.TryGetValue(dp, out be) && !be.Updating)
            {
                if (be.ParentBinding.Mode != BindingMode.TwoWay) { be.Detach(); bindings.Remove(dp); }
            }
            SetValueCore(dp, value);
            if (bindings.TryGetValue(dp, out be) && !be.Updating) be.TargetChanged();
        }

        internal void SetValueCore(DependencyProperty dp, object value)
        {
            value = Xaml.XamlLoader.Coerce(value, dp.PropertyType);
            object old = GetValue(dp);
            values[dp] = value;
            Changed(dp, old, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            BindingExpression be;
            if (bindings.TryGetValue(dp, out be)) { be.Detach(); bindings.Remove(dp); }
            if (!values.ContainsKey(dp)) return;
            object old = GetValue(dp);
            values.Remove(dp);
            Changed(dp, old, GetValue(dp));
        }

        void Changed(DependencyProperty dp, object old, object value)
        {
            if (Equals(old, value)) return;
            var args = new DependencyPropertyChangedEventArgs(dp, old, value);
            if (dp.Metadata.PropertyChangedCallback != null) dp.Metadata.PropertyChangedCallback(this, args);
            OnPropertyChangedInternal(args);
            RaiseAnyPropertyChanged(dp, old, value);
        }

        internal virtual void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e) { }

        internal void RaiseAnyPropertyChanged(DependencyProperty dp, object old, object value)
        {
            var h = AnyPropertyChanged;
            if (h != null) h(this, dp, old, value);
        }
    }

    /// <summary>The names declared by one XAML load (a page, a user control, a template instance).</summary>
    internal class NameScope
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        public void Register(string name, object o) { names[name] = o; }
        public object Find(string name) { object o; return name != null && names.TryGetValue(name, out o) ? o : null; }
    }
}
