// Stand-in for Silverlight for Windows Phone 7.1: the run-time half of XAML (Application.LoadComponent).
// Reads the .xaml that the build step (XamlBuild.targets) embedded; written from this code base's XAML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Xaml
{
    /// <summary>The resource dictionaries in scope where a piece of XAML stands, innermost first.</summary>
    internal class ResourceScope
    {
        /// <summary>
        /// Turns embedded XAML into objects. LoadComponent finds the resource named by a component
        /// URI and fills the given root from it; Create makes an object per element, and Populate
        /// sets its attributes, property elements and content. Types resolve through a cache,
        /// markup extensions through a small parser and strings through FromString. Resource
        /// lookups walk the chain of ResourceScope dictionaries, then Application.Resources, then a
        /// built-in theme. Template content stays as XML and is built again on each LoadTemplate
        /// call.
        /// </summary>
        public ResourceDictionary Dictionary;
        public ResourceScope Parent;
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception inner) : base(message, inner) { }
    }

    internal static class XamlLoader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] PresentationNamespaces = {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media",
            "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Shapes", "System.Windows.Data",
            "Microsoft.Phone.Controls", "Microsoft.Phone.Shell" };
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static readonly Dictionary<Assembly, ResourceDictionary> genericThemes = new Dictionary<Assembly, ResourceDictionary>();
        static ResourceDictionary phoneTheme;

        class Context
        {
            public object Root;
            public NameScope Scope;
            public ResourceScope Resources;
            public DependencyObject TemplatedParent;
        }

        #region Entry points
        public static void LoadComponent(object component, Uri uri)
        {
            var doc = LoadDocument(uri);
            var ctx = new Context { Root = component, Scope = new NameScope() };
            Populate(ctx, component, doc.Root);
        }

        static XDocument LoadDocument(Uri uri)
        {
            string s = uri.OriginalString.TrimStart('/');
            Assembly asm = null;
            int i = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (i >= 0)
            {
                var name = s.Substring(0, i);
                s = s.Substring(i + ";component/".Length);
                asm = LoadAssembly(name);
            }
            else asm = Application.Current == null ? Assembly.GetEntryAssembly() : Application.Current.GetType().Assembly;
            var doc = Document(asm, s);
            if (doc == null) throw new IOException("No XAML resource " + uri.OriginalString);
            return doc;
        }

        internal static XDocument Document(Assembly asm, string path)
        {
            var res = asm.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, path.Replace('\\', '/').TrimStart('/'), StringComparison.OrdinalIgnoreCase));
            if (res == null) return null;
            using (var st = asm.GetManifestResourceStream(res)) return XDocument.Load(st, LoadOptions.SetLineInfo);
        }

        /// <summary>Loads a template's content again, with its own name scope.</summary>
        public static DependencyObject LoadTemplate(FrameworkTemplate template, DependencyObject templatedParent)
        {
            NameScope scope;
            return LoadTemplate(template, templatedParent, out scope);
        }

        public static DependencyObject LoadTemplate(FrameworkTemplate template, DependencyObject templatedParent, out NameScope scope)
        {
            scope = new NameScope();
            if (template.Content == null) return null;
            var ctx = new Context { Root = template.Root, Scope = scope, Resources = template.Scope, TemplatedParent = templatedParent };
            var o = Create(ctx, template.Content) as DependencyObject;
            var fe = o as FrameworkElement;
            if (fe != null) fe.XamlScope = scope;
            return o;
        }

        /// <summary>The style for a control's DefaultStyleKey, from Themes/generic.xaml in the control's own assembly.</summary>
        public static Style DefaultStyle(Type key)
        {
            ResourceDictionary dict;
            lock (genericThemes)
            {
                if (!genericThemes.TryGetValue(key.Assembly, out dict))
                {
                    var doc = Document(key.Assembly, "Themes/generic.xaml");
                    dict = doc == null ? new ResourceDictionary() : Create(new Context { Scope = new NameScope() }, doc.Root) as ResourceDictionary;
                    genericThemes[key.Assembly] = dict;
                }
            }
            return dict[key] as Style;
        }

        internal static ResourceDictionary PhoneTheme
        {
            get
            {
                if (phoneTheme == null)
                {
                    var doc = Document(typeof(XamlLoader).Assembly, "Theme.xaml");
                    phoneTheme = new ResourceDictionary();
                    phoneTheme = doc == null ? phoneTheme : (ResourceDictionary)Create(new Context { Scope = new NameScope() }, doc.Root);
                }
                return phoneTheme;
            }
        }

        internal static object FindResource(object key, ResourceScope scope)
        {
            for (var s = scope; s != null; s = s.Parent)
                if (s.Dictionary != null && s.Dictionary.Contains(key)) return s.Dictionary[key];
            if (Application.Current != null && Application.Current.Resources.Contains(key)) return Application.Current.Resources[key];
            return PhoneTheme[key];
        }
        #endregion

        #region Elements
        static object Create(Context ctx, XElement el)
        {
            var type = ResolveType(el.Name, el);
            if (!el.HasElements && el.Value.Trim().Length > 0 && (type.IsValueType || type == typeof(string) || type.GetConstructor(Type.EmptyTypes) == null))
            {
                var v = FromString(el.Value.Trim(), type);
                var n = (string)el.Attribute(X + "Name");
                if (n != null) ctx.Scope.Register(n, v);
                return v;
            }
            object o;
            try { o = Activator.CreateInstance(type); }
            catch (TargetInvocationException ex) { throw new XamlParseException(Where(el) + "creating " + type.Name + ": " + ex.InnerException.Message, ex.InnerException); }
            Populate(ctx, o, el);
            return o;
        }

        static string Where(XElement el)
        {
            var li = (System.Xml.IXmlLineInfo)el;
            return li.HasLineInfo() ? "line " + li.LineNumber + ": " : "";
        }

        static void Populate(Context ctx, object o, XElement el)
        {
            var d = o as DependencyObject;
            if (d != null && d.XamlScope == null) d.XamlScope = ctx.Scope;
            var fe = o as FrameworkElement;
            if (fe != null && ctx.TemplatedParent != null && fe.TemplatedParent == null) fe.TemplatedParent = ctx.TemplatedParent;

            var template = o as FrameworkTemplate;
            if (template != null)
            {
                foreach (var a in el.Attributes()) if (!a.IsNamespaceDeclaration && a.Name.Namespace != X) Attribute(ctx, o, el, a);
                template.Content = el.Elements().FirstOrDefault(c => !c.Name.LocalName.Contains("."));
                template.Scope = ctx.Resources;
                template.Root = ctx.Root;
                return;
            }

            var dict = fe != null ? fe.Resources : o is Application ? ((Application)o).Resources : o as ResourceDictionary;
            var outer = ctx.Resources;
            if (dict != null) ctx.Resources = new ResourceScope { Dictionary = dict, Parent = outer };
            try
            {
                var name = (string)el.Attribute(X + "Name") ?? (string)el.Attribute("Name");
                if (name != null)
                {
                    ctx.Scope.Register(name, o);
                    var nameProperty = o.GetType().GetProperty("Name");
                    if (nameProperty != null && nameProperty.PropertyType == typeof(string) && nameProperty.GetSetMethod() != null) nameProperty.SetValue(o, name, null);
                }
                foreach (var a in el.Attributes())
                {
                    if (a.IsNamespaceDeclaration || a.Name.Namespace == X || a.Name.LocalName == "Name" && a.Name.Namespace == XNamespace.None) continue;
                    if (a.Name.NamespaceName.StartsWith("http://schemas.openxmlformats.org") || a.Name.NamespaceName.StartsWith("http://schemas.microsoft.com/expression")) continue;
                    Attribute(ctx, o, el, a);
                }
                var presenter = o as ContentPresenter;
                var tp = ctx.TemplatedParent as ContentControl;
                if (presenter != null && tp != null && !presenter.HasLocalValue(ContentPresenter.ContentProperty) && el.Attribute("Content") == null)
                {
                    tp.ImplicitPresenters.Add(presenter);
                    presenter.Content = tp.Content;
                }
                foreach (var node in el.Nodes())
                {
                    var child = node as XElement;
                    if (child == null)
                    {
                        var text = node as XText;
                        if (text != null && text.Value.Trim().Length > 0) AddContent(ctx, o, text.Value.Trim(), null);
                        continue;
                    }
                    if (child.Name.LocalName.Contains(".")) PropertyElement(ctx, o, el, child);
                    else AddContent(ctx, o, Create(ctx, child), child);
                }
            }
            finally { ctx.Resources = outer; }
        }

        static void PropertyElement(Context ctx, object o, XElement el, XElement pe)
        {
            var parts = pe.Name.LocalName.Split('.');
            var owner = ResolveType(pe.Name.Namespace + parts[0], pe);
            string prop = parts[1];
            bool attached = !owner.IsAssignableFrom(o.GetType());
            object current = null;
            if (attached)
            {
                var getter = owner.GetMethod("Get" + prop, BindingFlags.Public | BindingFlags.Static);
                if (getter != null) current = getter.Invoke(null, new[] { o });
            }
            else
            {
                var pi = o.GetType().GetProperty(prop, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                if (pi != null && pi.CanRead) current = pi.GetValue(o, null);
                if (current != null && pi.CanWrite && pi.GetSetMethod() != null && !(current is IList) && !(current is IDictionary)) current = null;
            }
            var childEls = pe.Elements().ToList();
            if (childEls.Count == 0)
            {
                var text = pe.Value.Trim();
                if (text.Length > 0) SetMember(ctx, o, pe, attached ? owner : null, prop, text);
                return;
            }
            if (current is IDictionary)
            {
                foreach (var c in childEls)
                {
                    var value = Create(ctx, c);
                    var rd = value as ResourceDictionary;
                    if (rd != null && childEls.Count == 1) { foreach (var k in rd.Keys.ToList()) ((IDictionary)current)[k] = rd[k]; }
                    else AddToDictionary(ctx, (IDictionary)current, value, c);
                }
                return;
            }
            var children = childEls.Select(c => Create(ctx, c)).ToList();
            var prop1 = attached ? null : o.GetType().GetProperty(prop, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            bool replace = prop1 != null && prop1.GetSetMethod() != null && children.Count == 1 && prop1.PropertyType.IsInstanceOfType(children[0]);
            if (current is IList && !replace)
            {
                foreach (var c in children) ((IList)current).Add(c);
                return;
            }
            SetMember(ctx, o, pe, attached ? owner : null, prop, children[0]);
        }

        static void AddToDictionary(Context ctx, IDictionary dict, object value, XElement c)
        {
            object key = (string)c.Attribute(X + "Key") ?? (string)c.Attribute(X + "Name");
            if (key == null && value is Style) key = ((Style)value).TargetType;
            if (key == null && value is ControlTemplate) key = ((ControlTemplate)value).TargetType;
            if (key == null) throw new XamlParseException(Where(c) + "a resource needs x:Key", null);
            dict[key] = value;
            var name = (string)c.Attribute(X + "Name");
            if (name != null) ctx.Scope.Register(name, value);
        }

        static void AddContent(Context ctx, object o, object child, XElement childEl)
        {
            var dict = o as IDictionary;
            if (dict != null && childEl != null) { AddToDictionary(ctx, dict, child, childEl); return; }
            var cpa = (ContentPropertyAttribute)System.Attribute.GetCustomAttribute(o.GetType(), typeof(ContentPropertyAttribute), true);
            if (cpa == null)
            {
                var list = o as IList;
                if (list != null) { list.Add(child); return; }
                throw new XamlParseException((childEl == null ? "" : Where(childEl)) + o.GetType().Name + " takes no content", null);
            }
            var pi = o.GetType().GetProperty(cpa.Name);
            var current = pi.CanRead ? pi.GetValue(o, null) : null;
            if (current is IList && (pi.GetSetMethod() == null || !pi.PropertyType.IsInstanceOfType(child))) { ((IList)current).Add(child); return; }
            SetMember(ctx, o, childEl, null, cpa.Name, child);
        }
        #endregion

        #region Members
        static void Attribute(Context ctx, object o, XElement el, XAttribute a)
        {
            string local = a.Name.LocalName;
            Type owner = null;
            if (local.Contains("."))
            {
                var parts = local.Split('.');
                var ns = a.Name.Namespace == XNamespace.None ? el.GetDefaultNamespace() : a.Name.Namespace;
                owner = ResolveType(ns + parts[0], el);
                local = parts[1];
                if (owner.IsAssignableFrom(o.GetType()) && owner.GetProperty(local) != null) owner = null;
            }
            if (owner == null)
            {
                var ev = o.GetType().GetEvent(local);
                if (ev != null) { WireEvent(ctx, o, ev, a.Value, el); return; }
            }
            object value = a.Value;
            if (a.Value.StartsWith("{") && !a.Value.StartsWith("{}")) value = MarkupExtension(ctx, a.Value, el);
            else if (a.Value.StartsWith("{}")) value = a.Value.Substring(2);
            SetMember(ctx, o, el, owner, local, value);
        }

        static void WireEvent(Context ctx, object o, EventInfo ev, string method, XElement el)
        {
            var root = ctx.Root;
            var mi = root == null ? null : root.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (mi == null) throw new XamlParseException(Where(el) + "no handler " + method + " for " + ev.Name, null);
            ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, root, mi));
        }

        static void SetMember(Context ctx, object o, XElement el, Type owner, string name, object value)
        {
            var binding = value as Binding;
            if (owner != null)
            {
                var dpField = owner.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                var dp = dpField == null ? DependencyProperty.Find(owner, name) : (DependencyProperty)dpField.GetValue(null);
                if (binding != null && o is FrameworkElement && dp != null) { ((FrameworkElement)o).SetBinding(dp, binding); return; }
                var setter = owner.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 2);
                if (setter != null)
                {
                    setter.Invoke(null, new[] { o, Convert(value, setter.GetParameters()[1].ParameterType, el) });
                    return;
                }
                if (dp != null && o is DependencyObject) { ((DependencyObject)o).SetValue(dp, Convert(value, dp.PropertyType, el)); return; }
                throw new XamlParseException(Where(el) + "no attached property " + owner.Name + "." + name, null);
            }
            var type = o.GetType();
            var pi = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            if (binding != null)
            {
                var dp = DependencyProperty.Find(type, name);
                var fe = o as FrameworkElement;
                if (dp != null && fe != null) { fe.SetBinding(dp, binding); return; }
                if (pi != null && pi.PropertyType.IsInstanceOfType(binding)) { pi.SetValue(o, binding, null); return; }
                throw new XamlParseException(Where(el) + "cannot bind " + type.Name + "." + name, null);
            }
            if (pi != null && pi.GetSetMethod() != null)
            {
                try { pi.SetValue(o, Convert(value, pi.PropertyType, el), null); }
                catch (TargetInvocationException ex) { throw new XamlParseException(Where(el) + "setting " + type.Name + "." + name + ": " + ex.InnerException.Message, ex.InnerException); }
                return;
            }
            var dprop = DependencyProperty.Find(type, name);
            if (dprop != null && o is DependencyObject) { ((DependencyObject)o).SetValue(dprop, Convert(value, dprop.PropertyType, el)); return; }
            if (pi != null && pi.GetValue(o, null) is IList && !(value is string)) { ((IList)pi.GetValue(o, null)).Add(value); return; }
            throw new XamlParseException(Where(el) + "no property " + type.Name + "." + name, null);
        }

        static object Convert(object value, Type type, XElement el)
        {
            var s = value as string;
            if (s != null && type == typeof(Type)) return ResolveTypeName(s, el);
            return ConvertValue(value, type);
        }

        static Type ResolveTypeName(string s, XElement el)
        {
            var i = s.IndexOf(':');
            XNamespace ns = i < 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(s.Substring(0, i));
            return ResolveType(ns + s.Substring(i + 1), el);
        }
        #endregion

        #region Markup extensions
        static object MarkupExtension(Context ctx, string text, XElement el)
        {
            var body = text.Trim();
            body = body.Substring(1, body.Length - 2).Trim();
            int sp = 0;
            while (sp < body.Length && !char.IsWhiteSpace(body[sp]) && body[sp] != ',') sp++;
            var kind = body.Substring(0, sp);
            var args = SplitArgs(body.Substring(sp));
            var positional = args.Where(x => !x.Contains("=") || x.StartsWith("{")).ToList();
            var named = args.Where(x => x.Contains("=") && !x.StartsWith("{")).ToDictionary(x => x.Substring(0, x.IndexOf('=')).Trim(), x => x.Substring(x.IndexOf('=') + 1).Trim());
            switch (kind)
            {
                case "StaticResource":
                    {
                        var key = positional.FirstOrDefault() ?? named["ResourceKey"];
                        var r = FindResource(key, ctx.Resources);
                        if (r == null) throw new XamlParseException(Where(el) + "no resource " + key, null);
                        return r;
                    }
                case "x:Null": return null;
                case "TemplateBinding":
                    return new Binding(positional.FirstOrDefault() ?? named["Property"]) { Source = ctx.TemplatedParent };
                case "RelativeSource":
                    return new RelativeSource((RelativeSourceMode)Enum.Parse(typeof(RelativeSourceMode), positional.FirstOrDefault() ?? named["Mode"]));
                case "Binding":
                    {
                        var b = new Binding(positional.Count > 0 ? positional[0] : "");
                        foreach (var kv in named)
                        {
                            object v = kv.Value.StartsWith("{") ? MarkupExtension(ctx, kv.Value, el) : kv.Value.Trim('\'');
                            switch (kv.Key)
                            {
                                case "Path": b.Path = new PropertyPath((string)v); break;
                                case "Source": b.Source = v; break;
                                case "ElementName": b.ElementName = (string)v; break;
                                case "RelativeSource": b.RelativeSource = (RelativeSource)v; break;
                                case "Mode": b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), (string)v); break;
                                case "Converter": b.Converter = (IValueConverter)v; break;
                                case "ConverterParameter": b.ConverterParameter = v; break;
                                case "UpdateSourceTrigger": b.UpdateSourceTrigger = (UpdateSourceTrigger)Enum.Parse(typeof(UpdateSourceTrigger), (string)v); break;
                                case "ValidatesOnExceptions": b.ValidatesOnExceptions = bool.Parse((string)v); break;
                                case "NotifyOnValidationError": b.NotifyOnValidationError = bool.Parse((string)v); break;
                                case "FallbackValue": b.FallbackValue = v; break;
                                case "StringFormat": b.StringFormat = (string)v; break;
                                // Binding properties this switch does not list, such as
                                // ConverterCulture or TargetNullValue, throw here although
                                // Silverlight's Binding accepts them in XAML.
                                default: throw new XamlParseException(Where(el) + "Binding has no " + kv.Key, null);
                            }
                        }
                        return b;
                    }
            }
            throw new XamlParseException(Where(el) + "unknown markup extension " + kind, null);
        }

        static List<string> SplitArgs(string s)
        {
            var list = new List<string>();
            int depth = 0, start = 0;
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\'') quote = !quote;
                else if (!quote && s[i] == '{') depth++;
                else if (!quote && s[i] == '}') depth--;
                else if (!quote && depth == 0 && s[i] == ',') { list.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            list.Add(s.Substring(start));
            return list.Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        }
        #endregion

        #region Types and values
        internal static Type ResolveType(XName name, XElement el)
        {
            string key = name.NamespaceName + "|" + name.LocalName;
            lock (typeCache)
            {
                Type t;
                if (typeCache.TryGetValue(key, out t)) return t;
                t = FindType(name);
                if (t == null) throw new XamlParseException(Where(el) + "unknown type " + name.LocalName + " in " + name.NamespaceName, null);
                typeCache[key] = t;
                return t;
            }
        }

        static Type FindType(XName name)
        {
            var ns = name.NamespaceName;
            if (ns == Presentation || ns == "http://schemas.microsoft.com/client/2007" || ns == "")
            {
                var asm = typeof(XamlLoader).Assembly;
                foreach (var n in PresentationNamespaces)
                {
                    var t = asm.GetType(n + "." + name.LocalName);
                    if (t != null && t.IsPublic) return t;
                }
                return null;
            }
            if (!ns.StartsWith("clr-namespace:")) return null;
            var parts = ns.Substring("clr-namespace:".Length).Split(';');
            string full = parts[0] + "." + name.LocalName;
            // The assembly named by assembly= is tried only after every app assembly and their
            // references, so a type of the same full name found there wins; Silverlight looks the
            // type up in the named assembly.
            foreach (var a in AppAssemblies())
            {
                var t = a.GetType(full);
                if (t != null) return t;
            }
            foreach (var a in AppAssemblies())
            {
                foreach (var r in a.GetReferencedAssemblies())
                {
                    Assembly loaded;
                    try { loaded = LoadAssembly(r.Name); } catch (Exception) { continue; }
                    var t = loaded.GetType(full);
                    if (t != null) return t;
                }
            }
            var asmPart = parts.FirstOrDefault(p => p.StartsWith("assembly="));
            if (asmPart != null)
            {
                try { var t = LoadAssembly(asmPart.Substring(9)).GetType(full); if (t != null) return t; } catch (Exception) { }
            }
            return null;
        }

        /// <summary>The assemblies the running app sees: those of its own load context first, then the shared ones.</summary>
        internal static List<Assembly> AppAssemblies()
        {
            var ctx = Application.Current == null ? null : AssemblyLoadContext.GetLoadContext(Application.Current.GetType().Assembly);
            var list = ctx == null || ctx == AssemblyLoadContext.Default ? new List<Assembly>() : ctx.Assemblies.ToList();
            list.AddRange(AssemblyLoadContext.Default.Assemblies);
            return list;
        }

        internal static Assembly LoadAssembly(string name)
        {
            var found = AppAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (found != null) return found;
            var ctx = Application.Current == null ? null : AssemblyLoadContext.GetLoadContext(Application.Current.GetType().Assembly);
            return ctx != null ? ctx.LoadFromAssemblyName(new AssemblyName(name)) : Assembly.Load(name);
        }

        /// <summary>Forgets the types and themes of the previous app (a new start).</summary>
        internal static void Reset()
        {
            lock (typeCache) typeCache.Clear();
            lock (genericThemes) genericThemes.Clear();
        }

        /// <summary>Converts a XAML string or a bound value to a property's type.</summary>
        internal static object ConvertValue(object value, Type type)
        {
            if (value == null || type == typeof(object) || type.IsInstanceOfType(value)) return value;
            var under = Nullable.GetUnderlyingType(type);
            if (under != null) type = under;
            if (type.IsInstanceOfType(value)) return value;
            var s = value as string;
            if (s == null)
            {
                if (type == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
                if (type.IsEnum) return Enum.ToObject(type, value);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                if (value is Color && typeof(Brush).IsAssignableFrom(type)) return new SolidColorBrush((Color)value);
                if (value is Uri && typeof(ImageSource).IsAssignableFrom(type)) return new BitmapImage((Uri)value);
                if (value is TimeSpan && type == typeof(Duration)) return new Duration((TimeSpan)value);
                throw new InvalidCastException("cannot convert " + value.GetType().Name + " to " + type.Name);
            }
            return FromString(s.Trim(), type);
        }

        internal static object Coerce(object value, Type type)
        {
            if (value == null || type == typeof(object) || type.IsInstanceOfType(value)) return value;
            try { return ConvertValue(value, type); }
            catch (Exception) { return value; }
        }

        static double[] Numbers(string s)
        {
            return s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        }

        static object FromString(string s, Type type)
        {
            var inv = CultureInfo.InvariantCulture;
            if (type == typeof(string)) return s;
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(double)) return s == "Auto" ? double.NaN : double.Parse(s, NumberStyles.Float, inv);
            if (type == typeof(bool)) return bool.Parse(s);
            if (type == typeof(int) || type == typeof(long) || type == typeof(float) || type == typeof(decimal) || type == typeof(byte) || type == typeof(short))
                return System.Convert.ChangeType(s, type, inv);
            if (type == typeof(Thickness))
            {
                var n = Numbers(s);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            // Only the first number is used, so "2,4,6,8" gives a uniform radius of 2; Silverlight
            // reads four values as separate corners.
            if (type == typeof(CornerRadius)) return new CornerRadius(Numbers(s)[0]);
            if (type == typeof(GridLength))
            {
                if (s == "Auto") return GridLength.Auto;
                if (s.EndsWith("*")) return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), inv), GridUnitType.Star);
                return new GridLength(double.Parse(s, inv));
            }
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            // Automatic and Forever both give the default Duration here, while Silverlight keeps
            // Duration.Automatic and Duration.Forever distinct.
            if (type == typeof(Duration)) return s == "Automatic" || s == "Forever" ? new Duration() : new Duration(TimeSpan.Parse(s, inv));
            if (type == typeof(KeyTime)) return KeyTime.FromTimeSpan(TimeSpan.Parse(s, inv));
            if (type == typeof(Point)) { var n = Numbers(s); return new Point(n[0], n[1]); }
            if (type == typeof(Size)) { var n = Numbers(s); return new Size(n[0], n[1]); }
            if (type == typeof(Rect)) { var n = Numbers(s); return new Rect(n[0], n[1], n[2], n[3]); }
            if (type == typeof(Color)) return Color.Parse(s);
            if (typeof(Brush).IsAssignableFrom(type)) return new SolidColorBrush(Color.Parse(s));
            if (type == typeof(FontFamily)) return new FontFamily(s);
            if (typeof(ImageSource).IsAssignableFrom(type)) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
            if (type == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type == typeof(PropertyPath)) return new PropertyPath(s);
            if (type == typeof(DateTime)) return DateTime.Parse(s, inv);
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { s });
            var ctor = type.GetConstructor(new[] { typeof(string) });
            if (ctor != null) return ctor.Invoke(new object[] { s });
            throw new InvalidCastException("cannot convert '" + s + "' to " + type.Name);
        }
        #endregion
    }
}
