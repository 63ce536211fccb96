// Part of the Silverlight stand-in: the XAML reader behind Application.LoadComponent. It builds the
// tree from the XAML embedded in the part onto the component, hooks event attributes to the
// component's own methods and records each x:Name in the component's name scope.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlReader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Elements outside a clr-namespace are matched by local name alone against this assembly's
        /// exported System.Windows types, whatever their XML namespace, while Silverlight resolves
        /// each XML namespace to its own set of types.
        /// </summary>
        private static readonly Dictionary<string, Type> StandInTypes = typeof(XamlReader).Assembly.GetExportedTypes()
            .Where(t => t.Namespace != null && t.Namespace.StartsWith("System.Windows"))
            .ToDictionary(t => t.Name);

        internal static void Load(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            string file = path.Substring(path.IndexOf(";component/") + ";component/".Length);
            XElement root;
            using (Stream stream = component.GetType().Assembly.GetManifestResourceStream(file))
            {
                if (stream == null) throw new InvalidOperationException("No XAML resource " + path);
                root = XDocument.Load(stream).Root;
            }
            Dictionary<string, object> scope = new Dictionary<string, object>();
            Fill(component, root, component, scope);
            if (component is FrameworkElement) ((FrameworkElement)component).nameScope = scope;
        }

        private static object Create(XElement element, object component, Dictionary<string, object> scope)
        {
            string ns = element.Name.NamespaceName;
            Type type;
            if (ns.StartsWith("clr-namespace:"))
            {
                // The ;assembly= part is dropped and the type is sought only in the component's
                // own assembly, while Silverlight loads it from the named assembly.
                type = component.GetType().Assembly.GetType(ns.Substring(14).Split(';')[0] + "." + element.Name.LocalName, true);
            }
            else if (!StandInTypes.TryGetValue(element.Name.LocalName, out type))
            {
                throw new InvalidOperationException("Unknown XAML element " + element.Name.LocalName);
            }
            object created;
            try
            {
                created = Activator.CreateInstance(type);
            }
            catch (TargetInvocationException error)
            {
                throw error.InnerException;
            }
            Fill(created, element, component, scope);
            return created;
        }

        private static void Fill(object target, XElement element, object component, Dictionary<string, object> scope)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration) continue;
                if (attribute.Name == X + "Name")
                {
                    scope[attribute.Value] = target;
                    if (target is FrameworkElement) ((FrameworkElement)target).Name = attribute.Value;
                }
                else if (attribute.Name.Namespace != X)
                {
                    SetMember(target, attribute.Name.LocalName, attribute.Value, component);
                }
            }
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (!name.Contains('.'))
                {
                    AddContent(target, Create(child, component, scope));
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1));
                ResourceDictionary resources = property.GetValue(target) as ResourceDictionary;
                foreach (XElement value in child.Elements())
                {
                    object created = Create(value, component, scope);
                    if (resources != null) resources[(string)value.Attribute(X + "Key") ?? (string)value.Attribute(X + "Name")] = created;
                    else property.SetValue(target, created);
                }
            }
        }

        private static void AddContent(object target, object child)
        {
            if (target is Panel) ((Panel)target).Children.Add((UIElement)child);
            else if (target is ItemsControl) ((ItemsControl)target).Items.Add(child);
            else if (target is UserControl) ((UserControl)target).Content = (UIElement)child;
            else if (target is ContentControl) ((ContentControl)target).Content = child;
            else if (target is Storyboard) ((Storyboard)target).Children.Add((Timeline)child);
            else throw new InvalidOperationException(target.GetType().Name + " takes no content");
        }

        private static void SetMember(object target, string name, string text, object component)
        {
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                DependencyProperty attached = DependencyProperty.Find(StandInTypes[name.Substring(0, dot)], name.Substring(dot + 1));
                ((DependencyObject)target).SetValue(attached, Convert(text, attached.PropertyType));
                return;
            }
            EventInfo ev = target.GetType().GetEvent(name);
            if (ev != null)
            {
                MethodInfo handler = component.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (handler == null) throw new InvalidOperationException("No handler " + text + " for " + name);
                ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, component, handler));
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(name);
            if (property == null) throw new InvalidOperationException("No property " + target.GetType().Name + "." + name);
            property.SetValue(target, Convert(text, property.PropertyType));
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type == typeof(double)) return Invariant.Number(text);
            if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(Brush)) return new SolidColorBrush(ParseColor(text));
            if (type == typeof(ImageSource)) return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            if (type == typeof(Cursor)) return typeof(Cursors).GetProperty(text).GetValue(null);
            if (type == typeof(Rect))
            {
                double[] n = text.Split(',').Select(Invariant.Number).ToArray();
                return new Rect(n[0], n[1], n[2], n[3]);
            }
            // Only the types above are converted. Silverlight also converts text to types such as
            // Thickness, Point and Geometry, which here end in this exception.
            throw new InvalidOperationException("No XAML conversion to " + type.Name);
        }

        /// <summary>A named colour, or #AARRGGBB / #RRGGBB.</summary>
        private static Color ParseColor(string text)
        {
            // Only names that the stub's Colors defines resolve. Any other, such as Black, gives a
            // null property and a NullReferenceException here, while Silverlight knows every named
            // colour.
            if (!text.StartsWith("#")) return (Color)typeof(Colors).GetProperty(text).GetValue(null);
            uint argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            if (text.Length == 7) argb |= 0xFF000000;
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
