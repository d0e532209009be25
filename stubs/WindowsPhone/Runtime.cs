// Stand-in for Silverlight for Windows Phone 7.1: Application, the dispatcher, timers and the virtual clock,
// and StandIn, the hook through which the console host (stubs/PhoneHost) and tests play the phone's shell.
// Written from this code base's callers and the platform's documented behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary { Fallback = () => Xaml.XamlLoader.PhoneTheme };
            ApplicationLifetimeObjects = new List<object>();
            Host = new SilverlightHost();
        }

        public static Application Current { get; internal set; }
        public ResourceDictionary Resources { get; set; }
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; private set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.XamlLoader.LoadComponent(component, resourceLocator);
        }

        /// <summary>A file built into the app (an embedded resource at that path), or null.</summary>
        public static Resources.StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var asm = Current == null ? System.Reflection.Assembly.GetEntryAssembly() : Current.GetType().Assembly;
            var path = uriResource.OriginalString.TrimStart('/');
            var name = asm.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, path, StringComparison.OrdinalIgnoreCase));
            return name == null ? null : new Resources.StreamResourceInfo(asm.GetManifestResourceStream(name), null);
        }

        /// <summary>Raises UnhandledException; true when a handler marked it handled.</summary>
        internal bool RaiseUnhandledException(Exception ex)
        {
            var e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (UnhandledException != null) UnhandledException(this, e);
            return e.Handled;
        }
    }

    public class SilverlightHost
    {
        public SilverlightHost() { Content = new HostContent(); Settings = new HostSettings(); }
        public HostContent Content { get; private set; }
        public HostSettings Settings { get; private set; }
        public bool IsLoaded { get { return Application.Current != null && Application.Current.RootVisual != null; } }

        public class HostContent
        {
            public double ActualWidth { get { return StandIn.ScreenWidth; } }
            public double ActualHeight { get { return StandIn.ScreenHeight; } }
            public bool IsFullScreen { get; set; }
        }

        public class HostSettings
        {
            public bool EnableFrameRateCounter { get; set; }
            public bool EnableRedrawRegions { get; set; }
        }
    }

    /// <summary>The time of the stand-in: it moves only when the host or a test advances it.</summary>
    public class VirtualClock
    {
        class Entry { public TimeSpan Due; public long Seq; public Action Action; }
        readonly List<Entry> entries = new List<Entry>();
        long seq;
        public TimeSpan Now { get; private set; }
        public static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(16);

        /// <summary>Runs the action on the dispatcher once the delay has passed.</summary>
        internal void After(TimeSpan delay, Action action)
        {
            entries.Add(new Entry { Due = Now + (delay < TimeSpan.Zero ? TimeSpan.Zero : delay), Seq = seq++, Action = action });
        }

        /// <summary>Hands every action that is due to the dispatcher; true if there was any.</summary>
        internal bool RunDue()
        {
            var due = entries.Where(e => e.Due <= Now).OrderBy(e => e.Due).ThenBy(e => e.Seq).ToList();
            foreach (var e in due) { entries.Remove(e); Dispatcher.Main.BeginInvoke(e.Action); }
            return due.Count > 0;
        }

        /// <summary>Moves time on frame by frame: due timers and storyboards, then CompositionTarget.Rendering, then the dispatcher and layout.</summary>
        public void Advance(TimeSpan span)
        {
            var end = Now + span;
            while (Now < end)
            {
                var step = end - Now < Frame ? end - Now : Frame;
                Now += step;
                RunDue();
                StandIn.Guard(Media.CompositionTarget.RaiseRendering);
                StandIn.Pump();
            }
        }

        internal void Reset() { entries.Clear(); Now = TimeSpan.Zero; }
    }

    public static class StandIn
    {
        public const double ScreenWidth = 480, ScreenHeight = 800;
        static readonly List<string> reports = new List<string>();
        static VirtualClock clock = new VirtualClock();
        internal static readonly List<Tuple<UIElement, Size>> PendingSizeChanges = new List<Tuple<UIElement, Size>>();

        public static VirtualClock Clock { get { return clock; } }
        /// <summary>The control that has focus, if any.</summary>
        public static Control Focused { get; private set; }
        /// <summary>Whether the app let an exception go unhandled since the last Reset.</summary>
        public static bool AppThrew { get; private set; }

        /// <summary>Something the phone would show outside the page: a task opening, a message box, an exception.</summary>
        public static void Report(string line) { lock (reports) reports.Add(line); }

        public static List<string> TakeReports()
        {
            lock (reports) { var r = new List<string>(reports); reports.Clear(); return r; }
        }

        /// <summary>Forgets the previous app: for a new start in the same process.</summary>
        public static void Reset()
        {
            clock.Reset();
            Dispatcher.Main.Clear();
            Focused = null;
            AppThrew = false;
            Application.Current = null;
            TakeReports();
            Input.Touch.Reset();
            Xaml.XamlLoader.Reset();
            System.IO.IsolatedStorage.IsolatedStorageSettings.Reset();
            Media.CompositionTarget.ResetHandlers();
        }

        /// <summary>Runs code as the platform would, reporting an exception that the app does not handle.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception ex)
            {
                var inner = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                if (Application.Current != null && Application.Current.RaiseUnhandledException(inner)) return;
                AppThrew = true;
                Report("unhandled exception: " + inner.GetType().Name + ": " + inner.Message);
            }
        }

        /// <summary>Runs the dispatcher queue, what is due on the clock, and layout, until nothing is left.</summary>
        public static void Pump()
        {
            for (int i = 0; i < 50; i++)
            {
                bool work = clock.RunDue();
                work |= Dispatcher.Main.RunAll();
                Layout();
                if (!work && !Dispatcher.Main.HasWork) break;
            }
        }

        /// <summary>Applies the templates of what is new in the tree, measures and arranges the root at the screen's size, then raises Loaded.</summary>
        public static void Layout()
        {
            var root = Application.Current == null ? null : Application.Current.RootVisual;
            if (root == null) return;
            for (int pass = 0; pass < 5; pass++)
            {
                var fresh = new List<FrameworkElement>();
                Collect(root, fresh);
                PendingSizeChanges.Clear();
                Guard(() =>
                {
                    root.Measure(new Size(ScreenWidth, ScreenHeight));
                    root.Arrange(new Rect(0, 0, ScreenWidth, ScreenHeight));
                });
                var changes = new List<Tuple<UIElement, Size>>(PendingSizeChanges);
                foreach (var c in changes) { var fe = c.Item1 as FrameworkElement; if (fe != null) Guard(() => fe.RaiseSizeChanged(c.Item2)); }
                // As on the phone, Loaded comes after the layout pass, so a handler reads ActualWidth and ActualHeight.
                foreach (var fe in fresh) if (fe.IsLoadedInternal) Guard(fe.RaiseLoaded);
                foreach (var el in Walk(root).OfType<FrameworkElement>().ToList()) Guard(el.RaiseLayoutUpdated);
                if (changes.Count == 0 && fresh.Count == 0) break;
            }
        }

        static void Collect(UIElement el, List<FrameworkElement> fresh)
        {
            if (!el.IsLoadedInternal)
            {
                var c = el as Control;
                if (c != null) Guard(() => c.ApplyTemplate());
                el.IsLoadedInternal = true;
                var fe = el as FrameworkElement;
                if (fe != null) fresh.Add(fe);
            }
            foreach (var child in el.VisualChildren.ToList()) Collect(child, fresh);
        }

        internal static IEnumerable<UIElement> Walk(UIElement el)
        {
            yield return el;
            foreach (var c in el.VisualChildren.ToList())
                foreach (var d in Walk(c)) yield return d;
        }

        internal static void Unload(UIElement el)
        {
            foreach (var d in Walk(el).ToList())
            {
                if (!d.IsLoadedInternal) continue;
                d.IsLoadedInternal = false;
                if (d == Focused) SetFocus(null);
                var fe = d as FrameworkElement;
                if (fe != null) Guard(fe.RaiseUnloaded);
            }
        }

        internal static void SetFocus(Control c)
        {
            if (Focused == c) return;
            var old = Focused;
            Focused = c;
            if (old != null) Guard(() => old.RaiseLostFocus(new RoutedEventArgs { OriginalSource = old }));
            if (c != null) Guard(() => c.RaiseGotFocus(new RoutedEventArgs { OriginalSource = c }));
        }

        /// <summary>The element's top-left corner on the screen, from the rectangles layout gave it.</summary>
        internal static Point AbsoluteOffset(UIElement el)
        {
            double x = 0, y = 0;
            for (var e = el; e != null; e = e.VisualParent)
            {
                x += e.LayoutSlot.X; y += e.LayoutSlot.Y;
                var fe = e as FrameworkElement;
                if (fe != null) { x += fe.Margin.Left; y += fe.Margin.Top; }
            }
            return new Point(x, y);
        }

        #region The phone's shell
        public static void RaiseLaunching() { var s = Microsoft.Phone.Shell.PhoneApplicationService.Current; if (s != null) Guard(s.RaiseLaunching); }
        public static void RaiseClosing() { var s = Microsoft.Phone.Shell.PhoneApplicationService.Current; if (s != null) Guard(s.RaiseClosing); }
        public static void RaiseDeactivated() { var s = Microsoft.Phone.Shell.PhoneApplicationService.Current; if (s != null) Guard(s.RaiseDeactivated); }
        public static void RaiseActivated() { var s = Microsoft.Phone.Shell.PhoneApplicationService.Current; if (s != null) Guard(s.RaiseActivated); }

        /// <summary>The hardware back key; false when the back stack is empty and the app closes.</summary>
        public static bool BackKey(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            bool stays = true;
            Guard(() => stays = frame.BackKey());
            return stays;
        }

        /// <summary>Clicks the page's n-th application-bar button (0-based); as on the phone it takes no focus.</summary>
        public static void ClickAppBarButton(Microsoft.Phone.Controls.PhoneApplicationPage page, int index)
        {
            var bar = page.ApplicationBar;
            if (bar == null || index < 0 || index >= bar.Buttons.Count) throw new ArgumentOutOfRangeException("index", "no application-bar button " + index);
            var button = (Microsoft.Phone.Shell.ApplicationBarIconButton)bar.Buttons[index];
            Guard(button.PerformClick);
        }
        #endregion

        /// <summary>A transform as the host prints it, or null when it leaves every point where it is.</summary>
        public static string DescribeTransform(Media.Transform transform)
        {
            return transform == null || transform.IsIdentity ? null : transform.Describe();
        }

        /// <summary>The rectangle layout gave the element, relative to its parent.</summary>
        public static Rect LayoutSlotOf(UIElement el) { return el.LayoutSlot; }
        /// <summary>The element's visual children, in tree order.</summary>
        public static IEnumerable<UIElement> ChildrenOf(UIElement el) { return el.VisualChildren; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}

namespace System.Windows.Threading
{
    public class DispatcherOperation { }

    public class Dispatcher
    {
        internal static readonly Dispatcher Main = new Dispatcher();
        readonly Queue<Action> queue = new Queue<Action>();

        public bool CheckAccess() { return true; }
        public DispatcherOperation BeginInvoke(Action a) { lock (queue) queue.Enqueue(a); return new DispatcherOperation(); }
        public DispatcherOperation BeginInvoke(Delegate d, params object[] args) { return BeginInvoke(() => d.DynamicInvoke(args)); }
        internal bool HasWork { get { lock (queue) return queue.Count > 0; } }
        internal void Clear() { lock (queue) queue.Clear(); }

        /// <summary>Runs what is queued, including what the queued actions queue; true if anything ran.</summary>
        internal bool RunAll()
        {
            bool any = false;
            for (int i = 0; i < 10000; i++)
            {
                Action a;
                lock (queue) { if (queue.Count == 0) break; a = queue.Dequeue(); }
                any = true;
                StandIn.Guard(a);
            }
            return any;
        }
    }

    public class DispatcherTimer
    {
        long generation;
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            Schedule(++generation);
        }

        void Schedule(long gen)
        {
            StandIn.Clock.After(Interval > TimeSpan.Zero ? Interval : VirtualClock.Frame, () =>
            {
                if (gen != generation || !IsEnabled) return;
                Schedule(gen);
                if (Tick != null) Tick(this, EventArgs.Empty);
            });
        }

        public void Stop() { IsEnabled = false; generation++; }
    }
}
