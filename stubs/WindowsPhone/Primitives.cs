// Stand-in for Silverlight for Windows Phone 7.1: value types, enums, resources and styles.
// Written from this code base's callers and the platform's documented behaviour; draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace System.Windows.Markup
{
    /// <summary>
    /// Provides the geometry structs, enums, event arguments, resource dictionary, styles and
    /// message box that the other stubs and the app build on. ResourceDictionary keeps keys in
    /// insertion order and sends a missing key to its Fallback dictionary. Style.Apply applies a
    /// BasedOn style first, then its own setters, skipping any property that already has a local
    /// value or a binding.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }
}

namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y) : this() { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y); }
    }

    public struct Size
    {
        public Size(double width, double height) : this() { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static Size Empty { get { return new Size(double.NegativeInfinity, double.NegativeInfinity); } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height); }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height) : this() { X = x; Y = y; Width = width; Height = height; }
        public Rect(Point location, Point end) : this(Math.Min(location.X, end.X), Math.Min(location.Y, end.Y), Math.Abs(end.X - location.X), Math.Abs(end.Y - location.Y)) { }
        public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
        public bool Contains(Point p) { return p.X >= X && p.X <= Right && p.Y >= Y && p.Y <= Bottom; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height); }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) : this() { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom); }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniform) : this() { TopLeft = TopRight = BottomRight = BottomLeft = uniform; }
        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomRight { get; set; }
        public double BottomLeft { get; set; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) : this() { Value = value; GridUnitType = type; }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
        public override string ToString() { return GridUnitType == GridUnitType.Auto ? "Auto" : GridUnitType == GridUnitType.Star ? Value + "*" : Value.ToString(CultureInfo.InvariantCulture); }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) : this() { TimeSpan = timeSpan; HasTimeSpan = true; }
        public TimeSpan TimeSpan { get; private set; }
        public bool HasTimeSpan { get; private set; }
        /// <summary>
        /// Automatic and Forever both return the default Duration here, so the two compare equal
        /// and neither has a TimeSpan, whereas Silverlight keeps them as distinct values.
        /// </summary>
        public static Duration Automatic { get { return new Duration(); } }
        public static Duration Forever { get { return new Duration(); } }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum FontWeight { Normal, Bold, SemiBold, Light }
    public enum FontStyle { Normal, Italic }
    public enum MessageBoxResult { None, OK, Cancel }
    public enum MessageBoxButton { OK, OKCancel }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        public Size PreviousSize { get; internal set; }
        public Size NewSize { get; internal set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class ResourceDictionary : IDictionary<object, object>, IDictionary
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>();
        readonly List<object> order = new List<object>();
        public ResourceDictionary() { }

        /// <summary>Consulted for a key this dictionary lacks (the application's resources see the phone's theme).</summary>
        internal Func<ResourceDictionary> Fallback;

        public object this[object key]
        {
            get { object v; return key != null && items.TryGetValue(key, out v) ? v : Fallback != null ? Fallback()[key] : null; }
            set { if (!items.ContainsKey(key)) order.Add(key); items[key] = value; }
        }
        public void Add(object key, object value) { items.Add(key, value); order.Add(key); }
        public bool Contains(object key) { return items.ContainsKey(key) || Fallback != null && Fallback().Contains(key); }
        public bool ContainsKey(object key) { return items.ContainsKey(key); }
        public bool Remove(object key) { order.Remove(key); return items.Remove(key); }
        public int Count { get { return items.Count; } }
        public ICollection<object> Keys { get { return order; } }
        public ICollection<object> Values { get { return items.Values; } }
        public bool TryGetValue(object key, out object value) { return items.TryGetValue(key, out value); }
        public void Clear() { items.Clear(); order.Clear(); }
        public bool IsReadOnly { get { return false; } }
        void ICollection<KeyValuePair<object, object>>.Add(KeyValuePair<object, object> item) { Add(item.Key, item.Value); }
        bool ICollection<KeyValuePair<object, object>>.Contains(KeyValuePair<object, object> item) { return items.ContainsKey(item.Key); }
        void ICollection<KeyValuePair<object, object>>.CopyTo(KeyValuePair<object, object>[] array, int index) { ((ICollection<KeyValuePair<object, object>>)items).CopyTo(array, index); }
        bool ICollection<KeyValuePair<object, object>>.Remove(KeyValuePair<object, object> item) { return Remove(item.Key); }
        public IEnumerator<KeyValuePair<object, object>> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
        bool IDictionary.IsFixedSize { get { return false; } }
        ICollection IDictionary.Keys { get { return order; } }
        ICollection IDictionary.Values { get { return items.Values; } }
        void IDictionary.Remove(object key) { Remove(key); }
        IDictionaryEnumerator IDictionary.GetEnumerator() { return items.GetEnumerator(); }
        /// <summary>
        /// This body is empty, so the non-generic CopyTo copies nothing into the array, whereas a
        /// Silverlight ResourceDictionary fills it with its entries.
        /// </summary>
        void ICollection.CopyTo(Array array, int index) { }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }
    }

    [Markup.ContentProperty("Setters")]
    public class Style
    {
        public Style() { Setters = new List<Setter>(); }
        public Style(Type targetType) : this() { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public List<Setter> Setters { get; private set; }

        internal void Apply(FrameworkElement fe)
        {
            if (BasedOn != null) BasedOn.Apply(fe);
            foreach (var s in Setters)
            {
                var dp = DependencyProperty.Find(fe.GetType(), s.Property);
                if (dp == null || fe.HasLocalValue(dp) || fe.bindings.ContainsKey(dp)) continue;
                if (s.Value is Data.Binding) fe.SetBinding(dp, (Data.Binding)s.Value);
                else fe.SetValueCore(dp, Xaml.XamlLoader.ConvertValue(s.Value, dp.PropertyType));
            }
        }
    }

    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    public static class Deployment
    {
        public static DeploymentCurrent Current { get { return current; } }
        static readonly DeploymentCurrent current = new DeploymentCurrent();
        public class DeploymentCurrent { public Threading.Dispatcher Dispatcher { get { return Threading.Dispatcher.Main; } } }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string text) { return Show(text, "", MessageBoxButton.OK); }
        /// <summary>
        /// This stub draws no dialog and never waits for the user: it adds a report line and always
        /// answers OK, even for OKCancel, where the phone's message box returns Cancel if the user
        /// cancels.
        /// </summary>
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            StandIn.Report("MessageBox: " + (string.IsNullOrEmpty(caption) ? "" : caption + ": ") + text);
            return MessageBoxResult.OK;
        }
    }
}
