// Stand-in for Silverlight for Windows Phone 7.1: Control, templates and the common controls.
// Written from this code base's callers and the platform's documented behaviour; draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplateVisualStateAttribute : Attribute
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }

    /// <summary>A piece of XAML loaded again each time a template is applied.</summary>
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal System.Xml.Linq.XElement Content;
        internal Xaml.ResourceScope Scope;
        internal object Root;
    }

    [Markup.ContentProperty("Template")]
    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() { return Xaml.XamlLoader.LoadTemplate(this, null); }
    }

    public class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), new PropertyMetadata(OnTemplateChanged));
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true, OnIsEnabledChanged));
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), null);

        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public bool IsTabStop { get; set; }
        public int TabIndex { get; set; }
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public VerticalAlignment VerticalContentAlignment { get; set; }
        public event DependencyPropertyChangedEventHandler IsEnabledChanged;
        protected object DefaultStyleKey { get; set; }

        public Control() { IsTabStop = true; }

        internal FrameworkElement TemplateRoot;
        internal NameScope TemplateScope;
        bool styleLooked;

        static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (Control)d;
            if (c.TemplateRoot != null) { c.DetachChild(c.TemplateRoot); c.TemplateRoot = null; c.TemplateScope = null; }
            if (c.IsLoadedInternal) c.ApplyTemplate();
        }

        static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (Control)d;
            if (c.IsEnabledChanged != null) c.IsEnabledChanged(c, e);
        }

        public bool ApplyTemplate()
        {
            if (!styleLooked)
            {
                styleLooked = true;
                var key = DefaultStyleKey as Type;
                if (Style == null && key != null)
                {
                    var style = Xaml.XamlLoader.DefaultStyle(key);
                    if (style != null) style.Apply(this);
                }
            }
            if (TemplateRoot != null || Template == null) return false;
            BeforeTemplate();
            NameScope scope;
            TemplateRoot = Xaml.XamlLoader.LoadTemplate(Template, this, out scope) as FrameworkElement;
            TemplateScope = scope;
            AttachChild(TemplateRoot);
            OnApplyTemplate();
            return true;
        }

        internal virtual void BeforeTemplate() { }

        protected DependencyObject GetTemplateChild(string childName)
        {
            return TemplateScope == null ? null : TemplateScope.Find(childName) as DependencyObject;
        }

        /// <summary>
        /// IsTabStop is not checked here, so a control whose IsTabStop is false still takes focus
        /// and returns true, unlike Silverlight, where such a control cannot receive focus.
        /// </summary>
        public bool Focus()
        {
            if (!IsEnabled || Visibility == Visibility.Collapsed) return false;
            StandIn.SetFocus(this);
            return true;
        }

        internal override IEnumerable<UIElement> VisualChildren { get { if (TemplateRoot != null) yield return TemplateRoot; } }
        internal override void DetachChildOnly(UIElement child) { if (child == TemplateRoot) TemplateRoot = null; }
        protected override Size ArrangeOverride(Size finalSize) { return ArrangeChildrenFill(finalSize); }
    }

    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    [Markup.ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(OnContentChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), new PropertyMetadata(OnContentChanged));
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        /// <summary>The element showing Content when there is no template: the content itself, or its data template's root.</summary>
        internal UIElement ContentElement;
        /// <summary>ContentPresenters of the template that show this control's Content.</summary>
        internal readonly List<ContentPresenter> ImplicitPresenters = new List<ContentPresenter>();

        static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ContentControl)d;
            if (c.ContentElement != null) c.DetachChild(c.ContentElement);
            c.ContentElement = null;
            if (c.TemplateRoot == null) c.ContentElement = ContentPresenter.MakeElement(c.Content, c.ContentTemplate, c);
            foreach (var p in c.ImplicitPresenters) p.SetValueCore(ContentPresenter.ContentProperty, c.Content);
            c.OnContentChanged(e.Property == ContentProperty ? e.OldValue : c.Content, c.Content);
        }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                if (TemplateRoot != null) yield return TemplateRoot;
                else if (ContentElement != null) yield return ContentElement;
            }
        }

        internal override void DetachChildOnly(UIElement child)
        {
            if (child == ContentElement) ContentElement = null;
            base.DetachChildOnly(child);
        }

        internal override void BeforeTemplate()
        {
            if (ContentElement != null) DetachChild(ContentElement);
            ContentElement = null;
            ImplicitPresenters.Clear();
        }
    }

    [Markup.ContentProperty("Content")]
    public class ContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter), new PropertyMetadata(OnContentChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentPresenter), new PropertyMetadata(OnContentChanged));
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }
        internal UIElement ContentElement;

        static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ContentPresenter)d;
            if (c.ContentElement != null) c.DetachChild(c.ContentElement);
            c.ContentElement = MakeElement(c.Content, c.ContentTemplate, c);
        }

        /// <summary>Makes the element that shows a content: the content itself, its template's root, or a TextBlock.</summary>
        internal static UIElement MakeElement(object content, DataTemplate template, FrameworkElement owner)
        {
            UIElement el = content as UIElement;
            if (el == null && template != null)
            {
                var fe = template.LoadContent() as FrameworkElement;
                if (fe != null) fe.DataContext = content;
                el = fe;
            }
            else if (el == null && content != null && owner is ContentPresenter)
            {
                el = new TextBlock { Text = content.ToString() };
            }
            if (el != null) owner.AttachChild(el);
            return el;
        }

        internal override IEnumerable<UIElement> VisualChildren { get { if (ContentElement != null) yield return ContentElement; } }
        internal override void DetachChildOnly(UIElement child) { if (child == ContentElement) ContentElement = null; }
        protected override Size ArrangeOverride(Size finalSize) { return ArrangeChildrenFill(finalSize); }
    }

    [Markup.ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(OnContentChanged));
        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        public UserControl() { IsTabStop = false; }

        static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (UserControl)d;
            c.DetachChild(e.OldValue as UIElement);
            c.AttachChild(e.NewValue as UIElement);
        }

        internal override IEnumerable<UIElement> VisualChildren { get { if (Content != null) yield return Content; } }
        internal override void DetachChildOnly(UIElement child) { if (child == Content) SetValueCore(ContentProperty, null); }
    }

    /// <summary>
    /// This is only a ContentControl: it has none of Silverlight's scrolling members, such as the
    /// offsets or ScrollToVerticalOffset.
    /// </summary>
    public class ScrollViewer : ContentControl { }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public FontWeight FontWeight { get; set; }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata("", OnTextChanged));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public event TextChangedEventHandler TextChanged;
        public TextWrapping TextWrapping { get; set; }
        public bool AcceptsReturn { get; set; }
        public bool IsReadOnly { get; set; }
        public int MaxLength { get; set; }
        public object InputScope { get; set; }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }

        public void Select(int start, int length)
        {
            if (start < 0 || length < 0 || start > Text.Length) throw new ArgumentOutOfRangeException("start");
            SelectionStart = start; SelectionLength = Math.Min(length, Text.Length - start);
        }

        static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var t = (TextBox)d;
            if (t.TextChanged != null) t.TextChanged(t, new TextChangedEventArgs { OriginalSource = t });
        }

        /// <summary>As on the phone, the Text binding writes back when the box loses focus.</summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            var be = GetBindingExpression(TextProperty);
            if (be != null && be.ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.Default) be.UpdateSource();
            base.OnLostFocus(e);
        }
    }

    public class PasswordBox : Control
    {
        public string Password { get; set; }
    }

    public class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);
        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get; set; }
    }

    public class ValidationError
    {
        internal ValidationError(Exception ex) { Exception = ex; ErrorContent = ex == null ? null : ex.Message; }
        public Exception Exception { get; private set; }
        public object ErrorContent { get; private set; }
    }

    public enum ValidationErrorEventAction { Added, Removed }

    public class ValidationErrorEventArgs : RoutedEventArgs
    {
        internal ValidationErrorEventArgs(ValidationErrorEventAction action, ValidationError error) { Action = action; Error = error; }
        public ValidationErrorEventAction Action { get; private set; }
        public ValidationError Error { get; private set; }
        public bool Handled { get; set; }
    }

    public class ToolTip : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(ToolTip), null);
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
    }

    public static class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.RegisterAttached("ToolTip", typeof(object), typeof(ToolTipService), null);
        public static object GetToolTip(DependencyObject element) { return element.GetValue(ToolTipProperty); }
        public static void SetToolTip(DependencyObject element, object value) { element.SetValue(ToolTipProperty, value); }
    }
}

namespace System.Windows.Controls.Primitives
{
    public enum ClickMode { Release, Press, Hover }

    public class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonBase), null);
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ButtonBase), null);
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        /// <summary>
        /// ClickMode is stored but ignored. Click is raised only when the button is released,
        /// whereas in Silverlight Press raises it on press and Hover raises it when the pointer
        /// enters.
        /// </summary>
        public ClickMode ClickMode { get; set; }
        public bool IsPressed { get; private set; }
        public event RoutedEventHandler Click;

        protected virtual void OnClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
            var cmd = Command;
            // CanExecute is checked only at click time. CanExecuteChanged is never listened to and
            // IsEnabled is never set from the command, unlike Silverlight, which disables the
            // button while the command cannot execute.
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!IsEnabled) return;
            IsPressed = true;
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e) { IsPressed = false; }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!IsPressed) return;
            IsPressed = false;
            ReleaseMouseCapture();
            e.Handled = true;
            if (IsEnabled) OnClick();
        }
    }

    [Markup.ContentProperty("Child")]
    public class Popup : FrameworkElement
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup), new PropertyMetadata(OnIsOpenChanged));
        UIElement child;
        public UIElement Child
        {
            get { return child; }
            set { DetachChild(child); child = value; AttachChild(value); }
        }
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public event EventHandler Opened;
        public event EventHandler Closed;

        static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (Popup)d;
            var h = (bool)e.NewValue ? p.Opened : p.Closed;
            if (h != null) h(p, EventArgs.Empty);
        }

        internal override IEnumerable<UIElement> VisualChildren { get { if (child != null) yield return child; } }
        internal override void DetachChildOnly(UIElement c) { if (c == child) child = null; }
        protected override Size ArrangeOverride(Size finalSize) { return ArrangeChildrenFill(finalSize); }
    }
}

namespace System.Windows.Controls
{
    public class Button : Primitives.ButtonBase { }

    public class HyperlinkButton : Primitives.ButtonBase
    {
        /// <summary>
        /// NavigateUri is stored only. A click raises Click and runs the command but never
        /// navigates, unlike Silverlight's HyperlinkButton.
        /// </summary>
        public Uri NavigateUri { get; set; }
    }
}
