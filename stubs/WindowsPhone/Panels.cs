// Stand-in for Silverlight for Windows Phone 7.1: panels, borders, shapes and child collections.
// Written from this code base's callers and the platform's documented behaviour; it has no layout rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement owner;
        internal UIElementCollection(UIElement owner) { this.owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.AttachChild(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            owner.DetachChild(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            var old = this[index];
            base.SetItem(index, item);
            owner.DetachChild(old);
            owner.AttachChild(item);
        }

        protected override void ClearItems()
        {
            var old = new List<UIElement>(this);
            base.ClearItems();
            foreach (var o in old) owner.DetachChild(o);
        }
    }

    [Markup.ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
        internal override void DetachChildOnly(UIElement child) { Children.Remove(child); }
    }

    public class RowDefinition : DependencyObject
    {
        public RowDefinition() { Height = new GridLength(1, GridUnitType.Star); }
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition : DependencyObject
    {
        public ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star); }
        public GridLength Width { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public Grid() { RowDefinitions = new List<RowDefinition>(); ColumnDefinitions = new List<ColumnDefinition>(); }
        public List<RowDefinition> RowDefinitions { get; private set; }
        public List<ColumnDefinition> ColumnDefinitions { get; private set; }

        public static void SetRow(UIElement e, int v) { e.SetValue(RowProperty, v); }
        public static int GetRow(UIElement e) { return (int)e.GetValue(RowProperty); }
        public static void SetColumn(UIElement e, int v) { e.SetValue(ColumnProperty, v); }
        public static int GetColumn(UIElement e) { return (int)e.GetValue(ColumnProperty); }
        public static void SetRowSpan(UIElement e, int v) { e.SetValue(RowSpanProperty, v); }
        public static void SetColumnSpan(UIElement e, int v) { e.SetValue(ColumnSpanProperty, v); }

        /// <summary>
        /// Every child is given the whole final size, and row, column and span settings are
        /// ignored. Silverlight's Grid sizes rows and columns from their definitions and places
        /// each child in its cell.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize) { return ArrangeChildrenFill(finalSize); }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
        /// <summary>
        /// Every child fills the panel instead of being stacked. Orientation is ignored, whereas
        /// Silverlight's StackPanel places children one after another along Orientation.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize) { return ArrangeChildrenFill(finalSize); }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);
        public static void SetLeft(UIElement e, double v) { e.SetValue(LeftProperty, v); }
        public static double GetLeft(UIElement e) { return (double)e.GetValue(LeftProperty); }
        public static void SetTop(UIElement e, double v) { e.SetValue(TopProperty, v); }
        public static double GetTop(UIElement e) { return (double)e.GetValue(TopProperty); }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (var c in Children) c.Arrange(new Rect(GetLeft(c), GetTop(c), c.DesiredSize.Width, c.DesiredSize.Height));
            return finalSize;
        }
    }

    [Markup.ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Border), null);
        UIElement child;
        public UIElement Child
        {
            get { return child; }
            set { DetachChild(child); child = value; AttachChild(value); }
        }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
        public CornerRadius CornerRadius { get; set; }
        internal override IEnumerable<UIElement> VisualChildren { get { if (child != null) yield return child; } }
        internal override void DetachChildOnly(UIElement c) { if (c == child) child = null; }
        /// <summary>
        /// The child fills the whole border here. Silverlight's Border first insets it by
        /// BorderThickness and Padding.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize) { return ArrangeChildrenFill(finalSize); }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(Shape), null);
        public Brush Fill { get { return (Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class Rectangle : Shape
    {
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }
}
