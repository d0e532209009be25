// Stand-in for Silverlight for Windows Phone 7.1: UIElement and FrameworkElement (tree, events, layout).
// Written from this code base's callers and the platform's documented behaviour; draws nothing.
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>
    /// Keeps a parent-linked tree of elements holding dependency-property values. It pushes the
    /// inherited DataContext down the tree when a node is attached, detached or gets a new
    /// DataContext. Sizing runs Measure then Arrange, which wrap MeasureOverride and
    /// ArrangeOverride with Margin and a set Width or Height. Input goes through Route, from the
    /// source up the parents until the argument reports Handled. Arrange queues a changed size in
    /// StandIn.PendingSizeChanges rather than raising SizeChanged itself.
    /// </summary>
    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);
        public static readonly DependencyProperty ClipProperty = DependencyProperty.Register("Clip", typeof(Geometry), typeof(UIElement), null);
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty RenderTransformOriginProperty = DependencyProperty.Register("RenderTransformOrigin", typeof(Point), typeof(UIElement), null);

        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public Geometry Clip { get { return (Geometry)GetValue(ClipProperty); } set { SetValue(ClipProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }
        public Point RenderTransformOrigin { get { return (Point)GetValue(RenderTransformOriginProperty); } set { SetValue(RenderTransformOriginProperty, value); } }

        internal UIElement VisualParent;
        internal bool IsLoadedInternal;
        /// <summary>The rectangle this element was arranged in, relative to its parent.</summary>
        internal Rect LayoutSlot;

        internal override DependencyObject InheritanceParent { get { return VisualParent; } }

        /// <summary>The visual children, in tree order.</summary>
        internal virtual IEnumerable<UIElement> VisualChildren { get { yield break; } }

        internal void AttachChild(UIElement child)
        {
            if (child == null) return;
            if (child.VisualParent != null && child.VisualParent != this) child.VisualParent.DetachChildOnly(child);
            child.VisualParent = this;
            child.OnInheritedChanged();
        }

        internal virtual void DetachChildOnly(UIElement child) { }

        internal void DetachChild(UIElement child)
        {
            if (child == null || child.VisualParent != this) return;
            child.VisualParent = null;
            if (child.IsLoadedInternal) StandIn.Unload(child);
            child.OnInheritedChanged();
        }

        /// <summary>The inherited values (DataContext) may have changed: bindings below re-read them.</summary>
        internal void OnInheritedChanged()
        {
            var fe = this as FrameworkElement;
            BindingExpression own;
            if (fe != null && fe.bindings.TryGetValue(FrameworkElement.DataContextProperty, out own)) { own.Refresh(); return; }
            if (fe != null && fe.HasLocalValue(FrameworkElement.DataContextProperty)) return;
            RaiseAnyPropertyChanged(FrameworkElement.DataContextProperty, null, GetValue(FrameworkElement.DataContextProperty));
            foreach (var c in new List<UIElement>(VisualChildren)) c.OnInheritedChanged();
        }

        #region Layout
        public Size DesiredSize { get; internal set; }
        public Size RenderSize { get; internal set; }

        public void Measure(Size availableSize)
        {
            if (Visibility == Visibility.Collapsed) { DesiredSize = new Size(0, 0); return; }
            DesiredSize = MeasureCore(availableSize);
        }

        public void Arrange(Rect finalRect)
        {
            LayoutSlot = finalRect;
            var size = Visibility == Visibility.Collapsed ? new Size(0, 0) : ArrangeCore(new Size(finalRect.Width, finalRect.Height));
            var old = RenderSize;
            RenderSize = size;
            if (old.Width != size.Width || old.Height != size.Height) StandIn.PendingSizeChanges.Add(Tuple.Create(this, old));
        }

        internal virtual Size MeasureCore(Size available) { return new Size(0, 0); }
        internal virtual Size ArrangeCore(Size final) { return final; }
        /// <summary>
        /// Both are empty here, whereas Silverlight marks the element for its next layout pass; in
        /// this stub they change nothing, and sizes are redone only through UpdateLayout.
        /// </summary>
        public void InvalidateMeasure() { }
        public void InvalidateArrange() { }
        public void UpdateLayout() { StandIn.Layout(); }
        #endregion

        public GeneralTransform TransformToVisual(UIElement visual)
        {
            var mine = StandIn.AbsoluteOffset(this);
            var theirs = visual == null ? new Point() : StandIn.AbsoluteOffset(visual);
            // Always a TranslateTransform here, so it can carry no scale or rotation, whereas
            // Silverlight's result includes the RenderTransforms between the two elements.
            return new TranslateTransform { X = mine.X - theirs.X, Y = mine.Y - theirs.Y };
        }

        #region Input
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        static UIElement captured;
        /// <summary>
        /// Always returns true and takes the capture even from another holder; Silverlight returns
        /// false when another element already holds the capture or no button is pressed.
        /// </summary>
        public bool CaptureMouse() { captured = this; return true; }
        /// <summary>Gives up the capture this element holds; it then hears OnLostMouseCapture (a button stops being pressed).</summary>
        public void ReleaseMouseCapture() { if (captured != this) return; captured = null; OnLostMouseCapture(new MouseEventArgs()); }
        protected virtual void OnLostMouseCapture(MouseEventArgs e) { }

        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }
        protected virtual void OnKeyDown(KeyEventArgs e) { }
        protected virtual void OnKeyUp(KeyEventArgs e) { }
        protected virtual void OnGotFocus(RoutedEventArgs e) { }
        protected virtual void OnLostFocus(RoutedEventArgs e) { }

        /// <summary>Raises a routed event here and on each parent until it is handled (the host's finger and keys).</summary>
        internal static void Route<T>(UIElement source, T e, Func<UIElement, Action<T>> step) where T : RoutedEventArgs
        {
            e.OriginalSource = source;
            for (var el = source; el != null; el = el.VisualParent)
            {
                step(el)(e);
                var handled = e as IHandled;
                if (handled != null && handled.Handled) break;
            }
        }

        internal void RaiseMouseDown(MouseButtonEventArgs e) { OnMouseLeftButtonDown(e); if (MouseLeftButtonDown != null) MouseLeftButtonDown(this, e); }
        internal void RaiseMouseUp(MouseButtonEventArgs e) { OnMouseLeftButtonUp(e); if (MouseLeftButtonUp != null) MouseLeftButtonUp(this, e); }
        internal void RaiseMouseEnter(MouseEventArgs e) { if (MouseEnter != null) MouseEnter(this, e); }
        internal void RaiseMouseLeave(MouseEventArgs e) { if (MouseLeave != null) MouseLeave(this, e); }
        internal void RaiseMouseMove(MouseEventArgs e) { if (MouseMove != null) MouseMove(this, e); }
        internal void RaiseKeyDown(KeyEventArgs e) { OnKeyDown(e); if (KeyDown != null) KeyDown(this, e); }
        internal void RaiseKeyUp(KeyEventArgs e) { OnKeyUp(e); if (KeyUp != null) KeyUp(this, e); }
        internal void RaiseGotFocus(RoutedEventArgs e) { OnGotFocus(e); if (GotFocus != null) GotFocus(this, e); }
        internal void RaiseLostFocus(RoutedEventArgs e) { OnLostFocus(e); if (LostFocus != null) LostFocus(this, e); }
        internal void RaiseManipulationStarted(ManipulationStartedEventArgs e) { if (ManipulationStarted != null) ManipulationStarted(this, e); }
        internal void RaiseManipulationDelta(ManipulationDeltaEventArgs e) { if (ManipulationDelta != null) ManipulationDelta(this, e); }
        internal void RaiseManipulationCompleted(ManipulationCompletedEventArgs e) { if (ManipulationCompleted != null) ManipulationCompleted(this, e); }
        #endregion
    }

    internal interface IHandled { bool Handled { get; } }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = Inherit(DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register("MinHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(OnStyleChanged));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(""));

        static DependencyProperty Inherit(DependencyProperty dp) { dp.Inherits = true; return dp; }

        /// <summary>
        /// Foreground, FontFamily and FontSize are plain properties of every FrameworkElement in
        /// this stub, not dependency properties of Control and TextBlock as in Silverlight, so they
        /// neither inherit down the tree nor take a binding.
        /// </summary>
        public FrameworkElement() { Resources = new ResourceDictionary(); Foreground = new SolidColorBrush(Colors.White); FontSize = 20; }

        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinHeight { get { return (double)GetValue(MinHeightProperty); } set { SetValue(MinHeightProperty, value); } }
        public double MinWidth { get { return (double)GetValue(MinWidthProperty); } set { SetValue(MinWidthProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public ResourceDictionary Resources { get; set; }
        public DependencyObject Parent { get { return VisualParent; } }
        public double ActualWidth { get { return RenderSize.Width; } }
        public double ActualHeight { get { return RenderSize.Height; } }
        public Media.FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        /// <summary>The control whose template made this element, if any.</summary>
        internal DependencyObject TemplatedParent;

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == DataContextProperty)
                foreach (var c in new List<UIElement>(VisualChildren)) c.OnInheritedChanged();
        }

        static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = e.NewValue as Style;
            if (s != null) s.Apply((FrameworkElement)d);
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event EventHandler LayoutUpdated;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler<Controls.ValidationErrorEventArgs> BindingValidationError;

        internal virtual void RaiseLoaded() { if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this }); }
        internal void RaiseUnloaded() { if (Unloaded != null) Unloaded(this, new RoutedEventArgs { OriginalSource = this }); }
        internal void RaiseLayoutUpdated() { if (LayoutUpdated != null) LayoutUpdated(this, EventArgs.Empty); }
        internal void RaiseSizeChanged(Size old) { if (SizeChanged != null) SizeChanged(this, new SizeChangedEventArgs { OriginalSource = this, PreviousSize = old, NewSize = RenderSize }); }
        internal void RaiseBindingValidationError(Controls.ValidationErrorEventArgs e)
        {
            for (var el = this; el != null; el = el.VisualParent as FrameworkElement)
            {
                if (el.BindingValidationError != null) el.BindingValidationError(el, e);
                if (e.Handled) break;
            }
        }

        public object FindName(string name)
        {
            for (UIElement el = this; el != null; el = el.VisualParent)
            {
                if (el.XamlScope != null) return el.XamlScope.Find(name);
            }
            return null;
        }

        public BindingExpressionBase SetBinding(DependencyProperty dp, BindingBase binding)
        {
            BindingExpression old;
            if (bindings.TryGetValue(dp, out old)) old.Detach();
            // Only a Binding is accepted: any other BindingBase fails this cast with
            // InvalidCastException, while Silverlight takes any BindingBase.
            var be = new BindingExpression(this, dp, (Binding)binding);
            bindings[dp] = be;
            be.Attach();
            return be;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            BindingExpression be;
            return bindings.TryGetValue(dp, out be) ? be : null;
        }

        public virtual void OnApplyTemplate() { }

        #region Layout
        /// <summary>
        /// MinWidth, MinHeight and the alignments play no part in this stub's measure or arrange,
        /// unlike Silverlight, which clamps to the minimums and aligns an element smaller than its
        /// slot.
        /// </summary>
        internal override Size MeasureCore(Size available)
        {
            var m = Margin;
            double w = Width, h = Height;
            var inner = new Size(Math.Max(0, (double.IsNaN(w) ? available.Width : w) - m.Left - m.Right), Math.Max(0, (double.IsNaN(h) ? available.Height : h) - m.Top - m.Bottom));
            if (!double.IsNaN(w)) inner.Width = w;
            if (!double.IsNaN(h)) inner.Height = h;
            var desired = MeasureOverride(inner);
            if (!double.IsNaN(w)) desired.Width = w;
            if (!double.IsNaN(h)) desired.Height = h;
            return new Size(Finite(desired.Width) + m.Left + m.Right, Finite(desired.Height) + m.Top + m.Bottom);
        }

        static double Finite(double d) { return double.IsNaN(d) || double.IsInfinity(d) ? 0 : d; }

        internal override Size ArrangeCore(Size final)
        {
            var m = Margin;
            double w = Width, h = Height;
            var inner = new Size(double.IsNaN(w) ? Math.Max(0, final.Width - m.Left - m.Right) : w, double.IsNaN(h) ? Math.Max(0, final.Height - m.Top - m.Bottom) : h);
            var size = ArrangeOverride(inner);
            return new Size(double.IsNaN(w) ? size.Width : w, double.IsNaN(h) ? size.Height : h);
        }

        /// <summary>Without an override an element takes its Width and Height if set, else the room it is given.</summary>
        protected virtual Size MeasureOverride(Size availableSize)
        {
            foreach (var c in VisualChildren) c.Measure(availableSize);
            return new Size(Finite(availableSize.Width), Finite(availableSize.Height));
        }

        protected virtual Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        /// <summary>Arranges every child in the whole rectangle (panels and content holders; no layout rules).</summary>
        internal Size ArrangeChildrenFill(Size finalSize)
        {
            foreach (var c in VisualChildren) c.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            return finalSize;
        }
        #endregion
    }
}
