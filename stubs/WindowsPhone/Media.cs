// Stand-in for Silverlight for Windows Phone 7.1: brushes, colours, transforms, images and the visual tree helper.
// Written from this code base's callers and the platform's documented behaviour; draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }

        internal static Color Parse(string s)
        {
            if (s.StartsWith("#"))
            {
                var hex = s.Substring(1);
                if (hex.Length == 6) hex = "FF" + hex;
                uint v = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            var pi = typeof(Colors).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (pi == null) throw new FormatException("no colour " + s);
            return (Color)pi.GetValue(null, null);
        }
    }

    public static class Colors
    {
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
    }

    public abstract class Brush : DependencyObject
    {
        public double Opacity { get; set; }
        protected Brush() { Opacity = 1; }
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
        public override string ToString() { return Color.ToString(); }
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
        public Stretch Stretch { get; set; }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
        public override string ToString() { return Source; }
    }

    public abstract class ImageSource : DependencyObject { }

    public abstract class Geometry : DependencyObject { }

    public class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
    }

    public abstract class GeneralTransform : DependencyObject
    {
        public abstract Point Transform(Point point);
    }

    public abstract class Transform : GeneralTransform
    {
        /// <summary>Whether the transform leaves every point where it is (the host prints the others).</summary>
        internal abstract bool IsIdentity { get; }
        internal abstract string Describe();
        static string F(double d) { return d.ToString("0.###", CultureInfo.InvariantCulture); }
        internal static string Fmt(params object[] parts)
        {
            var sb = new List<string>();
            for (int i = 0; i < parts.Length; i += 2) sb.Add(parts[i] + "=" + F((double)parts[i + 1]));
            return string.Join(" ", sb);
        }
    }

    public class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), null);
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), null);
        public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }
        public override Point Transform(Point p) { return new Point(p.X + X, p.Y + Y); }
        internal override bool IsIdentity { get { return X == 0 && Y == 0; } }
        internal override string Describe() { return "Translate(" + Fmt("X", X, "Y", Y) + ")"; }
    }

    public class ScaleTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public override Point Transform(Point p) { return new Point(CenterX + (p.X - CenterX) * ScaleX, CenterY + (p.Y - CenterY) * ScaleY); }
        internal override bool IsIdentity { get { return ScaleX == 1 && ScaleY == 1; } }
        internal override string Describe() { return "Scale(" + Fmt("X", ScaleX, "Y", ScaleY) + ")"; }
    }

    public class RotateTransform : Transform
    {
        public double Angle { get; set; }
        /// <summary>
        /// Here a rotation always turns about (0,0), because this stub has no CenterX and CenterY;
        /// Silverlight's RotateTransform has both and turns about that point.
        /// </summary>
        public override Point Transform(Point p) { var r = Angle * Math.PI / 180; return new Point(p.X * Math.Cos(r) - p.Y * Math.Sin(r), p.X * Math.Sin(r) + p.Y * Math.Cos(r)); }
        internal override bool IsIdentity { get { return Angle == 0; } }
        internal override string Describe() { return "Rotate(" + Fmt("Angle", Angle) + ")"; }
    }

    public class CompositeTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(CompositeTransform), null);
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double TranslateX { get { return (double)GetValue(TranslateXProperty); } set { SetValue(TranslateXProperty, value); } }
        public double TranslateY { get { return (double)GetValue(TranslateYProperty); } set { SetValue(TranslateYProperty, value); } }
        public double CenterX { get { return (double)GetValue(CenterXProperty); } set { SetValue(CenterXProperty, value); } }
        public double CenterY { get { return (double)GetValue(CenterYProperty); } set { SetValue(CenterYProperty, value); } }
        public double Rotation { get; set; }
        /// <summary>
        /// Rotation is stored, but Transform, IsIdentity and Describe all ignore it. Silverlight's
        /// CompositeTransform also rotates (and skews) about CenterX and CenterY before it
        /// translates.
        /// </summary>
        public override Point Transform(Point p) { return new Point(CenterX + (p.X - CenterX) * ScaleX + TranslateX, CenterY + (p.Y - CenterY) * ScaleY + TranslateY); }
        internal override bool IsIdentity { get { return ScaleX == 1 && ScaleY == 1 && TranslateX == 0 && TranslateY == 0; } }
        internal override string Describe() { return "Composite(" + Fmt("ScaleX", ScaleX, "ScaleY", ScaleY, "TranslateX", TranslateX, "TranslateY", TranslateY, "CenterX", CenterX, "CenterY", CenterY) + ")"; }
    }

    [Markup.ContentProperty("Children")]
    public class TransformGroup : Transform
    {
        public TransformGroup() { Children = new Collection<Transform>(); }
        public Collection<Transform> Children { get; private set; }
        public override Point Transform(Point p) { foreach (var t in Children) p = t.Transform(p); return p; }
        internal override bool IsIdentity { get { return Children.All(c => c.IsIdentity); } }
        internal override string Describe() { return "Group[" + string.Join(", ", Children.Where(c => !c.IsIdentity).Select(c => c.Describe())) + "]"; }
    }

    public class CompositionTarget
    {
        /// <summary>Raised once a frame of the stand-in's virtual clock.</summary>
        public static event EventHandler Rendering;
        internal static void RaiseRendering() { var h = Rendering; if (h != null) h(null, EventArgs.Empty); }
        internal static void ResetHandlers() { Rendering = null; }
    }

    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            var el = reference as UIElement;
            return el == null ? null : el.VisualParent;
        }

        public static int GetChildrenCount(DependencyObject reference)
        {
            var el = reference as UIElement;
            return el == null ? 0 : el.VisualChildren.Count();
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren.ElementAt(childIndex);
        }

        /// <summary>The elements under a point, in host coordinates, topmost first.</summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var hits = new List<UIElement>();
            Collect(subtree, intersectingPoint, hits);
            hits.Reverse();
            return hits;
        }

        static void Collect(UIElement el, Point p, List<UIElement> hits)
        {
            if (el == null || el.Visibility == Visibility.Collapsed || !el.IsHitTestVisible) return;
            var o = StandIn.AbsoluteOffset(el);
            // An element counts as hit when its layout box at its absolute offset holds the point.
            // Its clip, fill and outline are never checked, whereas Silverlight tests what the
            // element actually renders, so the empty corners of an ellipse or a rounded border
            // count as hits here.
            if (new Rect(o.X, o.Y, el.RenderSize.Width, el.RenderSize.Height).Contains(p)) hits.Add(el);
            foreach (var c in el.VisualChildren) Collect(c, p, hits);
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
        internal int[] Argb;

        /// <summary>Decodes the image's pixels (PNG, JPEG, BMP, GIF) into 32-bit ARGB.</summary>
        public void SetSource(Stream streamSource)
        {
            var img = StbImageSharp.ImageResult.FromStream(streamSource, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            PixelWidth = img.Width;
            PixelHeight = img.Height;
            Argb = new int[img.Width * img.Height];
            for (int i = 0; i < Argb.Length; i++)
            {
                var d = img.Data;
                // The decoded pixels are stored with straight alpha, whereas Silverlight's
                // WriteableBitmap.Pixels hold premultiplied ARGB, so a WriteableBitmap copied from
                // this source differs from the platform's wherever alpha is below 255.
                Argb[i] = (d[4 * i + 3] << 24) | (d[4 * i] << 16) | (d[4 * i + 1] << 8) | d[4 * i + 2];
            }
        }
    }

    public enum BitmapCreateOptions { None, DelayCreation, IgnoreImageCache, BackgroundCreation }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        /// <summary>
        /// UriSource is only stored. Nothing is loaded, so PixelWidth and PixelHeight stay 0 and no
        /// pixels are kept. Silverlight loads and decodes the image from the URI and raises
        /// ImageOpened.
        /// </summary>
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
        public BitmapCreateOptions CreateOptions { get; set; }
        public override string ToString() { return UriSource == null ? "(stream)" : UriSource.OriginalString; }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight) { PixelWidth = pixelWidth; PixelHeight = pixelHeight; Pixels = new int[pixelWidth * pixelHeight]; }
        public WriteableBitmap(BitmapSource source)
        {
            PixelWidth = source.PixelWidth; PixelHeight = source.PixelHeight;
            Pixels = source.Argb == null ? new int[PixelWidth * PixelHeight] : (int[])source.Argb.Clone();
        }
        public int[] Pixels { get; private set; }
        /// <summary>
        /// This does nothing here. In Silverlight it redraws the bitmap wherever it is shown.
        /// </summary>
        public void Invalidate() { }
    }
}
