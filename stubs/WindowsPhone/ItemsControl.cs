// Stand-in for Silverlight for Windows Phone 7.1: ItemsControl, Selector and ListBox.
// Written from this code base's callers and the platform's documented behaviour; draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class ItemCollection : ObservableCollection<object> { }

    public class ItemContainerGenerator
    {
        readonly ItemsControl owner;
        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }
        public DependencyObject ContainerFromIndex(int index) { return index >= 0 && index < owner.Containers.Count ? owner.Containers[index] : null; }
        public DependencyObject ContainerFromItem(object item) { return ContainerFromIndex(owner.IndexOfItem(item)); }
    }

    public class ItemsPanelTemplate : FrameworkTemplate { }

    [Markup.ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(OnItemsSourceChanged));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), new PropertyMetadata(OnTemplateChanged));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(ItemsControl), new PropertyMetadata(OnTemplateChanged));

        public ItemsControl()
        {
            Items = new ItemCollection();
            // Changes to Items while ItemsSource is set are ignored here, where the platform
            // throws InvalidOperationException.
            Items.CollectionChanged += (s, e) => { if (ItemsSource == null) Regenerate(); };
            ItemContainerGenerator = new ItemContainerGenerator(this);
        }

        public ItemCollection Items { get; private set; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public string DisplayMemberPath { get { return (string)GetValue(DisplayMemberPathProperty); } set { SetValue(DisplayMemberPathProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get; set; }
        public ItemContainerGenerator ItemContainerGenerator { get; private set; }

        internal readonly List<UIElement> Containers = new List<UIElement>();
        internal readonly List<object> CurrentItems = new List<object>();

        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ic = (ItemsControl)d;
            var oldNcc = e.OldValue as INotifyCollectionChanged;
            if (oldNcc != null) oldNcc.CollectionChanged -= ic.OnSourceCollectionChanged;
            var ncc = e.NewValue as INotifyCollectionChanged;
            if (ncc != null) ncc.CollectionChanged += ic.OnSourceCollectionChanged;
            ic.Regenerate();
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { Regenerate(); }

        static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((ItemsControl)d).Regenerate(); }

        internal int IndexOfItem(object item) { return CurrentItems.IndexOf(item); }

        /// <summary>Makes one container per item again, in order.</summary>
        internal void Regenerate()
        {
            // Every change throws away all the containers and builds them again, so a container
            // fetched earlier may already be detached. The platform only generates or removes
            // containers for the items that changed.
            foreach (var c in Containers) DetachChild(c);
            Containers.Clear();
            CurrentItems.Clear();
            // When ItemsSource is set, any entries in Items are silently skipped; the platform
            // refuses to take an ItemsSource while Items is not empty.
            IEnumerable source = ItemsSource ?? (IEnumerable)Items;
            foreach (var item in source) CurrentItems.Add(item);
            foreach (var item in CurrentItems)
            {
                var container = IsItemItsOwnContainerOverride(item) ? (UIElement)item : (UIElement)GetContainerForItemOverride();
                Containers.Add(container);
                AttachChild(container);
                PrepareContainerForItemOverride(container, item);
            }
            // Overrides get null here, where the platform passes the change that happened to the
            // collection.
            OnItemsChanged(null);
        }

        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }
        protected virtual DependencyObject GetContainerForItemOverride() { return new ContentPresenter(); }

        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            if (element == item) return;
            var fe = (FrameworkElement)element;
            fe.DataContext = item;
            DataTemplate template = ItemTemplate;
            object content = item;
            if (template == null && !string.IsNullOrEmpty(DisplayMemberPath))
            {
                var tb = new TextBlock();
                tb.SetBinding(TextBlock.TextProperty, new Binding(DisplayMemberPath));
                content = tb;
            }
            var cc = element as ContentControl;
            if (cc != null) { cc.ContentTemplate = template; cc.Content = content; }
            var cp = element as ContentPresenter;
            if (cp != null) { cp.ContentTemplate = template; cp.Content = content; }
        }

        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                if (TemplateRoot != null) yield return TemplateRoot;
                foreach (var c in Containers) yield return c;
            }
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList RemovedItems { get; private set; }
        public IList AddedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace System.Windows.Controls.Primitives
{
    public class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1, OnSelectedIndexChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(OnSelectedItemChanged));

        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>Whether the first item is selected when items arrive and nothing is (ListPicker, Pivot, Panorama).</summary>
        internal virtual bool SelectsFirst { get { return false; } }
        bool syncing;

        static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = (Selector)d;
            if (s.syncing) return;
            int i = (int)e.NewValue;
            if (s.CurrentItems.Count == 0) return; // kept until the items arrive
            s.Sync(i >= 0 && i < s.CurrentItems.Count ? s.CurrentItems[i] : null, i >= 0 && i < s.CurrentItems.Count ? i : -1);
        }

        static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = (Selector)d;
            if (s.syncing) return;
            int i = s.CurrentItems.IndexOf(e.NewValue);
            if (s.CurrentItems.Count == 0) return; // kept until the items arrive
            s.Sync(i >= 0 ? e.NewValue : null, i);
        }

        void Sync(object item, int index)
        {
            object oldItem = null;
            int oldIndex = -1;
            syncing = true;
            try
            {
                oldItem = lastItem; oldIndex = lastIndex;
                if (SelectedIndex != index) SetValue(SelectedIndexProperty, index);
                if (!Equals(SelectedItem, item)) SetValue(SelectedItemProperty, item);
            }
            finally { syncing = false; }
            lastItem = item; lastIndex = index;
            if (oldIndex == index && Equals(oldItem, item)) return;
            for (int i = 0; i < Containers.Count; i++)
            {
                var lbi = Containers[i] as ListBoxItem;
                if (lbi != null) lbi.IsSelected = i == index;
            }
            OnSelectionChanged(new SelectionChangedEventArgs(oldIndex >= 0 ? new List<object> { oldItem } : new List<object>(), index >= 0 ? new List<object> { item } : new List<object>()));
        }

        object lastItem;
        int lastIndex = -1;

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            e.OriginalSource = this;
            if (SelectionChanged != null) SelectionChanged(this, e);
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            var item = SelectedItem;
            int i = CurrentItems.IndexOf(item), index = SelectedIndex;
            if (i >= 0) Sync(item, i);
            else if (item == null && index >= 0 && index < CurrentItems.Count) Sync(CurrentItems[index], index);
            else if (SelectsFirst && CurrentItems.Count > 0) Sync(CurrentItems[0], 0);
            else Sync(null, -1);
        }

        internal void SelectContainer(UIElement container)
        {
            int i = Containers.IndexOf(container);
            if (i >= 0) SelectedIndex = i;
        }
    }
}

namespace System.Windows.Controls
{
    public class ListBoxItem : ContentControl
    {
        /// <summary>
        /// A plain property in this stub: setting it does not select the item in its ListBox,
        /// whereas on the platform it is a dependency property and setting it updates the owner's
        /// selection.
        /// </summary>
        public bool IsSelected { get; set; }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            var owner = VisualParent as Primitives.Selector;
            if (owner != null) { owner.SelectContainer(this); e.Handled = true; }
        }
    }

    public class ListBox : Primitives.Selector
    {
        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }
    }
}
