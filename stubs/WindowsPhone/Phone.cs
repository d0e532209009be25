// Stand-in for the Windows Phone 7.1 shell: frame and page navigation, the application service and its
// lifetime events, the application bar, the system tray and the tasks (which tell the host what would open).
// Written from this code base's callers and the platform's documented behaviour; draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; internal set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; IsCancelable = true; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
        public bool IsCancelable { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception ex) { Uri = uri; Exception = ex; }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> query) { QueryString = query; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public void GoForward() { frame.GoForward(); }
        public bool CanGoBack { get { return frame.CanGoBack; } }
        public bool CanGoForward { get { return frame.CanGoForward; } }
        public Uri CurrentSource { get { return frame.CurrentSource; } }
        public Uri Source { get { return frame.CurrentSource; } set { Navigate(value); } }
        public event NavigatedEventHandler Navigated { add { frame.Navigated += value; } remove { frame.Navigated -= value; } }
        public event NavigatingCancelEventHandler Navigating { add { frame.Navigating += value; } remove { frame.Navigating -= value; } }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void NavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
    }
}

namespace Microsoft.Phone.Controls
{
    [Flags]
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation) { Orientation = orientation; }
        public PageOrientation Orientation { get; private set; }
    }

    public class PhoneApplicationPage : Page
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(PageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(PageOrientation.Portrait, OnOrientationChanged));
        public PageOrientation Orientation { get { return (PageOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public Microsoft.Phone.Shell.IApplicationBar ApplicationBar { get; set; }
        /// <summary>
        /// State can be read and written at any time here. On the phone, using a page's State
        /// outside the span from OnNavigatedTo to OnNavigatedFrom throws InvalidOperationException.
        /// </summary>
        public IDictionary<string, object> State { get; private set; }
        public event EventHandler<CancelEventArgs> BackKeyPress;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public PhoneApplicationPage() { State = new Dictionary<string, object>(); }

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }
        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e) { if (OrientationChanged != null) OrientationChanged(this, e); }

        static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PhoneApplicationPage)d).OnOrientationChanged(new OrientationChangedEventArgs((PageOrientation)e.NewValue));
        }

        /// <summary>The hardware back key on this page; true when the page cancelled it.</summary>
        internal bool RaiseBackKeyPress()
        {
            var e = new CancelEventArgs();
            OnBackKeyPress(e);
            if (BackKeyPress != null) BackKeyPress(this, e);
            return e.Cancel;
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<Tuple<PhoneApplicationPage, Uri>> backStack = new Stack<Tuple<PhoneApplicationPage, Uri>>();
        readonly NavigationService service;

        public PhoneApplicationFrame() { service = new NavigationService(this); }

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;
        public Uri CurrentSource { get; private set; }
        public Uri Source { get { return CurrentSource; } set { Navigate(value); } }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        public bool CanGoForward { get { return false; } }
        public PageOrientation Orientation { get { var p = Content as PhoneApplicationPage; return p == null ? PageOrientation.Portrait : p.Orientation; } }
        public IEnumerable<Uri> BackStack { get { return backStack.Select(b => b.Item2); } }

        public bool Navigate(Uri source)
        {
            var current = Content as PhoneApplicationPage;
            // Navigation here completes before Navigate returns, so Navigating, Navigated,
            // OnNavigatedFrom and OnNavigatedTo have all run by then. On the phone Navigate
            // returns at once and these follow asynchronously.
            if (!RaiseNavigating(current, source, NavigationMode.New)) return false;
            PhoneApplicationPage page;
            try { page = CreatePage(source); }
            catch (Exception ex)
            {
                var failed = new NavigationFailedEventArgs(source, ex);
                if (NavigationFailed != null) NavigationFailed(this, failed);
                if (failed.Handled) return false;
                throw;
            }
            if (current != null) backStack.Push(Tuple.Create(current, CurrentSource));
            Show(current, page, source, NavigationMode.New);
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("No entry in the back stack");
            var current = Content as PhoneApplicationPage;
            var entry = backStack.Peek();
            if (!RaiseNavigating(current, entry.Item2, NavigationMode.Back)) return;
            backStack.Pop();
            Show(current, entry.Item1, entry.Item2, NavigationMode.Back);
        }

        public void GoForward() { throw new InvalidOperationException("No forward navigation on the phone"); }

        bool RaiseNavigating(PhoneApplicationPage current, Uri uri, NavigationMode mode)
        {
            var e = new NavigatingCancelEventArgs(uri, mode);
            if (Navigating != null) Navigating(this, e);
            if (!e.Cancel && current != null) current.NavigatingFrom(e);
            return !e.Cancel;
        }

        void Show(PhoneApplicationPage old, PhoneApplicationPage page, Uri uri, NavigationMode mode)
        {
            if (old != null) old.NavigatedFrom(new NavigationEventArgs(page, uri) { NavigationMode = mode });
            page.NavigationService = service;
            page.NavigationContext = new NavigationContext(Query(uri));
            CurrentSource = uri;
            Content = page;
            var e = new NavigationEventArgs(page, uri) { NavigationMode = mode };
            if (Navigated != null) Navigated(this, e);
            page.NavigatedTo(e);
            StandIn.Report("navigated " + (mode == NavigationMode.Back ? "back " : "") + "to " + uri.OriginalString + " (" + page.GetType().Name + ")");
        }

        static IDictionary<string, string> Query(Uri uri)
        {
            var q = new Dictionary<string, string>();
            var s = uri.OriginalString;
            int i = s.IndexOf('?');
            if (i < 0) return q;
            foreach (var pair in s.Substring(i + 1).Split('&'))
            {
                var kv = pair.Split('=');
                q[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            return q;
        }

        /// <summary>The page class is the x:Class of the .xaml at that path in the app's assembly.</summary>
        static PhoneApplicationPage CreatePage(Uri uri)
        {
            var path = uri.OriginalString.Split('?')[0].TrimStart('/');
            var asm = Application.Current.GetType().Assembly;
            int i = path.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (i >= 0)
            {
                var name = path.Substring(0, i);
                asm = System.Windows.Xaml.XamlLoader.LoadAssembly(name);
                path = path.Substring(i + ";component/".Length);
            }
            var doc = System.Windows.Xaml.XamlLoader.Document(asm, path);
            if (doc == null) throw new InvalidOperationException("No XAML file " + uri.OriginalString);
            var cls = (string)doc.Root.Attribute(XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml") + "Class");
            var type = asm.GetType(cls, true);
            try { return (PhoneApplicationPage)Activator.CreateInstance(type); }
            catch (System.Reflection.TargetInvocationException ex) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); throw; }
        }

        /// <summary>The hardware back key: BackKeyPress, then GoBack; false when the app would close.</summary>
        internal bool BackKey()
        {
            var page = Content as PhoneApplicationPage;
            if (page != null && page.RaiseBackKeyPress()) return true;
            if (!CanGoBack) return false;
            GoBack();
            return true;
        }
    }

    public class PanoramaItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(PanoramaItem), null);
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public System.Windows.Controls.Orientation Orientation { get; set; }
    }

    public class Panorama : System.Windows.Controls.Primitives.Selector
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Panorama), null);
        public static readonly DependencyProperty DefaultItemProperty = DependencyProperty.Register("DefaultItem", typeof(object), typeof(Panorama), new PropertyMetadata(OnDefaultItemChanged));
        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        /// <summary>The item the panorama shows first; it becomes the current item.</summary>
        public object DefaultItem { get { return GetValue(DefaultItemProperty); } set { SetValue(DefaultItemProperty, value); } }
        public System.Windows.Media.Brush Background { get; set; }
        internal override bool SelectsFirst { get { return true; } }
        protected override DependencyObject GetContainerForItemOverride() { return new PanoramaItem(); }
        static void OnDefaultItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((Panorama)d).SelectedItem = e.NewValue; }
    }

    public class PivotItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(PivotItem), null);
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
    }

    public class Pivot : System.Windows.Controls.Primitives.Selector
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Pivot), null);
        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        internal override bool SelectsFirst { get { return true; } }
        protected override DependencyObject GetContainerForItemOverride() { return new PivotItem(); }
    }

    /// <summary>The toolkit's date picker: Value is the chosen date.</summary>
    public class DatePicker : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DatePicker), new PropertyMetadata(OnValueChanged));
        public DateTime? Value { get { return (DateTime?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public string ValueStringFormat { get; set; }
        public object Header { get; set; }
        /// <summary>
        /// ValueStringFormat is applied as a DateTime format string with the invariant culture, for
        /// example "d" gives 01/31/2024. The toolkit instead treats it as a composite format such
        /// as {0:d} and formats with the current culture.
        /// </summary>
        public string ValueString { get { return Value.HasValue ? Value.Value.ToString(ValueStringFormat ?? "d", System.Globalization.CultureInfo.InvariantCulture) : ""; } }
        public event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;
        public DatePicker() { Value = DateTime.Now.Date; }

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (DatePicker)d;
            if (p.ValueChanged != null) p.ValueChanged(p, new DateTimeValueChangedEventArgs((DateTime?)e.OldValue, (DateTime?)e.NewValue));
        }
    }

    public class DateTimeValueChangedEventArgs : EventArgs
    {
        public DateTimeValueChangedEventArgs(DateTime? oldDateTime, DateTime? newDateTime) { OldDateTime = oldDateTime; NewDateTime = newDateTime; }
        public DateTime? OldDateTime { get; private set; }
        public DateTime? NewDateTime { get; private set; }
    }

    public class ListPickerItem : ContentControl { }

    /// <summary>The toolkit's list picker: one item is always selected once there are items.</summary>
    public class ListPicker : System.Windows.Controls.Primitives.Selector
    {
        public object Header { get; set; }
        public object FullModeHeader { get; set; }
        internal override bool SelectsFirst { get { return true; } }
        protected override DependencyObject GetContainerForItemOverride() { return new ListPickerItem(); }
    }

    #region Transitions (toolkit)
    public enum TurnstileTransitionMode { ForwardIn, ForwardOut, BackwardIn, BackwardOut }

    public abstract class TransitionElement : DependencyObject { }

    public class TurnstileTransition : TransitionElement
    {
        public TurnstileTransitionMode Mode { get; set; }
    }

    public class NavigationTransition : DependencyObject
    {
        public TransitionElement Backward { get; set; }
        public TransitionElement Forward { get; set; }
    }

    public class NavigationInTransition : NavigationTransition { }
    public class NavigationOutTransition : NavigationTransition { }

    public static class TransitionService
    {
        public static readonly DependencyProperty NavigationInTransitionProperty = DependencyProperty.RegisterAttached("NavigationInTransition", typeof(NavigationInTransition), typeof(TransitionService), null);
        public static readonly DependencyProperty NavigationOutTransitionProperty = DependencyProperty.RegisterAttached("NavigationOutTransition", typeof(NavigationOutTransition), typeof(TransitionService), null);
        public static NavigationInTransition GetNavigationInTransition(UIElement element) { return (NavigationInTransition)element.GetValue(NavigationInTransitionProperty); }
        public static void SetNavigationInTransition(UIElement element, NavigationInTransition value) { element.SetValue(NavigationInTransitionProperty, value); }
        public static NavigationOutTransition GetNavigationOutTransition(UIElement element) { return (NavigationOutTransition)element.GetValue(NavigationOutTransitionProperty); }
        public static void SetNavigationOutTransition(UIElement element, NavigationOutTransition value) { element.SetValue(NavigationOutTransitionProperty, value); }
    }
    #endregion
}

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { public bool IsApplicationInstancePreserved { get; internal set; } }
    public class DeactivatedEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; State = new Dictionary<string, object>(); }
        public static PhoneApplicationService Current { get; private set; }
        public IDictionary<string, object> State { get; private set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        internal void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
        /// <summary>
        /// IsApplicationInstancePreserved is always true here. On the phone it is false when the
        /// app returns after being tombstoned, and then page and application state must be
        /// restored.
        /// </summary>
        internal void RaiseActivated() { if (Activated != null) Activated(this, new ActivatedEventArgs { IsApplicationInstancePreserved = true }); }
        internal void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    [System.Windows.Markup.ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        /// <summary>
        /// Buttons accepts any number of entries here. The phone's ApplicationBar holds at most
        /// four icon buttons and throws InvalidOperationException when a fifth is added.
        /// </summary>
        public ApplicationBar() { Buttons = new ArrayList(); MenuItems = new ArrayList(); IsVisible = true; IsMenuEnabled = true; Opacity = 1; }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public double Opacity { get; set; }
        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
    }

    public class ApplicationBarIconButton
    {
        public ApplicationBarIconButton() { IsEnabled = true; }
        public Uri IconUri { get; set; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;
        /// <summary>A finger on the button: it takes no focus.</summary>
        internal void PerformClick() { if (IsEnabled && Click != null) Click(this, EventArgs.Empty); }
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public event EventHandler Click;
        internal void PerformClick() { if (Click != null) Click(this, EventArgs.Empty); }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
        public static bool GetIsVisible(DependencyObject element) { return (bool)element.GetValue(IsVisibleProperty); }
    }

    public enum UpdateRecurrence { Interval, Onetime }
    public enum UpdateInterval { EveryHour, EveryDay, EveryWeek, EveryMonth }

    public class ShellTileSchedule
    {
        public Uri RemoteImageUri { get; set; }
        public UpdateRecurrence Recurrence { get; set; }
        public UpdateInterval Interval { get; set; }
        public DateTime StartTime { get; set; }
        public int MaxUpdateCount { get; set; }
        /// <summary>
        /// Start and Stop only report to the host. The phone downloads RemoteImageUri on the given
        /// recurrence and interval and updates the application tile with it.
        /// </summary>
        public void Start() { StandIn.Report("tile schedule started: " + (RemoteImageUri == null ? "" : RemoteImageUri.OriginalString) + " " + Recurrence); }
        public void Stop() { StandIn.Report("tile schedule stopped"); }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs() { }
        public TaskEventArgs(TaskResult taskResult) { TaskResult = taskResult; }
        public TaskResult TaskResult { get; set; }
        public Exception Error { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public PhotoResult() { }
        public PhotoResult(TaskResult taskResult) : base(taskResult) { }
        public Stream ChosenPhoto { get; set; }
        public string OriginalFileName { get; set; }
    }

    /// <summary>The mail composer: the host shows what it would open.</summary>
    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Cc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public void Show()
        {
            StandIn.Report("task EmailComposeTask To=" + To + (Cc == null ? "" : " Cc=" + Cc) + (Subject == null ? "" : " Subject=" + Subject) + (Body == null ? "" : " Body=" + Body));
        }
    }
}
