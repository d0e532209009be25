// Stand-in for Silverlight for Windows Phone 7.1: mouse, key, touch and manipulation input.
// The console host raises these as the finger and keys would; written from this code base's callers.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
        internal Point Position;
        public Point GetPosition(UIElement relativeTo)
        {
            if (relativeTo == null) return Position;
            var o = StandIn.AbsoluteOffset(relativeTo);
            return new Point(Position.X - o.X, Position.Y - o.Y);
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs, IHandled
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    /// <summary>
    /// Holds only part of the platform's Key members: there are no function keys, number-pad keys
    /// or punctuation keys, so a platform key value outside these cannot be named here.
    /// </summary>
    public enum Key
    {
        None = 0, Back = 1, Tab = 2, Enter = 3, Shift = 4, Ctrl = 5, Alt = 6, CapsLock = 7, Escape = 8, Space = 9,
        PageUp = 10, PageDown = 11, End = 12, Home = 13, Left = 14, Up = 15, Right = 16, Down = 17, Insert = 18, Delete = 19,
        D0 = 20, D1 = 21, D2 = 22, D3 = 23, D4 = 24, D5 = 25, D6 = 26, D7 = 27, D8 = 28, D9 = 29,
        A = 30, B = 31, C = 32, D = 33, E = 34, F = 35, G = 36, H = 37, I = 38, J = 39, K = 40, L = 41, M = 42,
        N = 43, O = 44, P = 45, Q = 46, R = 47, S = 48, T = 49, U = 50, V = 51, W = 52, X = 53, Y = 54, Z = 55,
        Unknown = 255
    }

    public class KeyEventArgs : RoutedEventArgs, IHandled
    {
        public Key Key { get; internal set; }
        public int PlatformKeyCode { get; internal set; }
        public bool Handled { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public static class FocusManager
    {
        public static object GetFocusedElement() { return StandIn.Focused; }
    }

    public enum TouchAction { Down = 1, Move = 2, Up = 3 }

    public sealed class TouchDevice
    {
        public int Id { get; internal set; }
        public UIElement DirectlyOver { get; internal set; }
    }

    public class TouchPoint
    {
        public TouchAction Action { get; internal set; }
        public Point Position { get; internal set; }
        public Size Size { get; internal set; }
        public TouchDevice TouchDevice { get; internal set; }
    }

    public sealed class TouchPointCollection : List<TouchPoint> { }

    public sealed class TouchFrameEventArgs : EventArgs
    {
        readonly TouchPoint point;
        internal TouchFrameEventArgs(TouchPoint point, int timestamp) { this.point = point; Timestamp = timestamp; }
        public int Timestamp { get; private set; }

        public TouchPoint GetPrimaryTouchPoint(UIElement relativeTo)
        {
            var o = relativeTo == null ? new Point() : StandIn.AbsoluteOffset(relativeTo);
            return new TouchPoint { Action = point.Action, Position = new Point(point.Position.X - o.X, point.Position.Y - o.Y), TouchDevice = point.TouchDevice, Size = point.Size };
        }

        /// <summary>
        /// Gives only the primary point in a one-element collection; the platform returns every
        /// touch point reported in the frame.
        /// </summary>
        public TouchPointCollection GetTouchPoints(UIElement relativeTo) { return new TouchPointCollection { GetPrimaryTouchPoint(relativeTo) }; }
        /// <summary>
        /// The body is empty, so mouse events are never held back after this call, whereas on the
        /// phone it stops mouse events from being promoted from the primary touch point until that
        /// touch is lifted.
        /// </summary>
        public void SuspendMousePromotionUntilTouchUp() { }
    }

    public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);

    public static class Touch
    {
        public static event TouchFrameEventHandler FrameReported;
        internal static void Reset() { FrameReported = null; }

        /// <summary>Reports one touch point to the listeners (the host's finger).</summary>
        internal static void Report(TouchAction action, Point screenPosition, UIElement over)
        {
            var h = FrameReported;
            if (h != null) h(null, new TouchFrameEventArgs(new TouchPoint { Action = action, Position = screenPosition, TouchDevice = new TouchDevice { Id = 1, DirectlyOver = over } }, (int)StandIn.Clock.Now.TotalMilliseconds));
        }
    }

    public sealed class ManipulationDelta
    {
        public ManipulationDelta() { }
        internal ManipulationDelta(Point translation, Point scale) { Translation = translation; Scale = scale; }
        public Point Translation { get; private set; }
        public Point Scale { get; private set; }
    }

    public sealed class ManipulationVelocities
    {
        internal ManipulationVelocities(Point linear, Point expansion) { LinearVelocity = linear; ExpansionVelocity = expansion; }
        public Point LinearVelocity { get; private set; }
        public Point ExpansionVelocity { get; private set; }
    }

    public abstract class ManipulationEventArgsBase : RoutedEventArgs, IHandled
    {
        public bool Handled { get; set; }
        public UIElement ManipulationContainer { get; internal set; }
        public Point ManipulationOrigin { get; internal set; }
        internal bool Completed;
        public void Complete() { Completed = true; }
    }

    public sealed class ManipulationStartedEventArgs : ManipulationEventArgsBase { }

    public sealed class ManipulationDeltaEventArgs : ManipulationEventArgsBase
    {
        public ManipulationDelta CumulativeManipulation { get; internal set; }
        public ManipulationDelta DeltaManipulation { get; internal set; }
        public ManipulationVelocities Velocities { get; internal set; }
        public bool IsInertial { get; internal set; }
    }

    public sealed class ManipulationCompletedEventArgs : ManipulationEventArgsBase
    {
        public ManipulationDelta TotalManipulation { get; internal set; }
        public ManipulationVelocities FinalVelocities { get; internal set; }
        public bool IsInertial { get; internal set; }
    }

    /// <summary>What the host's finger does: the events the phone raises for a tap, a hold, a drag or a pinch.</summary>
    public static class Finger
    {
        static Point Center(UIElement el)
        {
            var o = StandIn.AbsoluteOffset(el);
            return new Point(o.X + el.RenderSize.Width / 2, o.Y + el.RenderSize.Height / 2);
        }

        /// <summary>Puts the finger down on the element: touch, mouse button down, ManipulationStarted.</summary>
        public static void Down(UIElement el)
        {
            var p = Center(el);
            Touch.Report(TouchAction.Down, p, el);
            UIElement.Route(el, new MouseButtonEventArgs { Position = p }, e => a => e.RaiseMouseDown(a));
            UIElement.Route(el, new ManipulationStartedEventArgs { ManipulationContainer = el, ManipulationOrigin = new Point(el.RenderSize.Width / 2, el.RenderSize.Height / 2) }, e => a => e.RaiseManipulationStarted(a));
        }

        /// <summary>Moves the finger (or two, for a pinch) by the cumulative translation and scale since Down.</summary>
        public static void Move(UIElement el, Point cumulative, Point delta, Point cumulativeScale, Point deltaScale, Point velocity)
        {
            var p = Center(el);
            Touch.Report(TouchAction.Move, new Point(p.X + cumulative.X, p.Y + cumulative.Y), el);
            UIElement.Route(el, new ManipulationDeltaEventArgs
            {
                ManipulationContainer = el,
                ManipulationOrigin = new Point(el.RenderSize.Width / 2, el.RenderSize.Height / 2),
                CumulativeManipulation = new ManipulationDelta(cumulative, cumulativeScale),
                DeltaManipulation = new ManipulationDelta(delta, deltaScale),
                Velocities = new ManipulationVelocities(velocity, new Point())
            }, e => a => e.RaiseManipulationDelta(a));
        }

        /// <summary>Lifts the finger: touch up, mouse button up, ManipulationCompleted (inertial when it moved fast).</summary>
        public static void Up(UIElement el, Point total, Point totalScale, Point velocity)
        {
            var p = Center(el);
            var moved = total.X != 0 || total.Y != 0;
            Touch.Report(TouchAction.Up, new Point(p.X + total.X, p.Y + total.Y), el);
            if (!moved && totalScale.X == 0) UIElement.Route(el, new MouseButtonEventArgs { Position = p }, e => a => e.RaiseMouseUp(a));
            bool inertial = Math.Sqrt(velocity.X * velocity.X + velocity.Y * velocity.Y) > 0;
            UIElement.Route(el, new ManipulationCompletedEventArgs
            {
                ManipulationContainer = el,
                ManipulationOrigin = new Point(el.RenderSize.Width / 2, el.RenderSize.Height / 2),
                TotalManipulation = new ManipulationDelta(total, totalScale),
                FinalVelocities = new ManipulationVelocities(velocity, new Point()),
                IsInertial = inertial
            }, e => a => e.RaiseManipulationCompleted(a));
        }

        /// <summary>A key press on the element: KeyDown, then KeyUp.</summary>
        public static void Key(UIElement el, Key key)
        {
            UIElement.Route(el, new KeyEventArgs { Key = key }, e => a => e.RaiseKeyDown(a));
            UIElement.Route(el, new KeyEventArgs { Key = key }, e => a => e.RaiseKeyUp(a));
        }
    }
}
