// Stand-in for the plug-in runtime's XAML parser behind Application.LoadComponent: builds the XAML
// embedded under "/<assembly>;component/<file>" onto the component. Attributes that no property of
// the stand-in takes (layout, fonts, grid placement) are passed over, since nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    static class XamlLoader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly string[] PresentationNamespaces = { "System.Windows", "System.Windows.Controls" };

        internal static void Load(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == parts[0]);
            // The app's references are loaded first, so that each clr-namespace finds its types.
            foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
            {
                Assembly.Load(reference);
            }
            using (Stream stream = assembly.GetManifestResourceStream(parts[1]))
            {
                Fill(component, XElement.Load(stream), new OrderedDictionary<string, object>());
            }
        }

        // The root element (x:Class) is the component itself; all elements share one name scope.
        static void Fill(object target, XElement element, OrderedDictionary<string, object> nameScope)
        {
            if (target is FrameworkElement frameworkElement)
            {
                frameworkElement.NameScope = nameScope;
            }
            foreach (XAttribute attribute in element.Attributes())
            {
                // Only x:Name enters the name scope here. A plain Name attribute just sets the
                // property, whereas Silverlight's parser registers it as the element's name.
                if (attribute.Name == X + "Name")
                {
                    nameScope.Add(attribute.Value, target);
                    if (target is FrameworkElement named)
                    {
                        named.Name = attribute.Value;
                    }
                }
                PropertyInfo property = attribute.Name.Namespace == XNamespace.None ? target.GetType().GetProperty(attribute.Name.LocalName) : null;
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, FromText(attribute.Value, property.PropertyType));
                }
            }
            foreach (XElement child in element.Elements())
            {
                string[] names = child.Name.LocalName.Split('.');
                if (names.Length == 2)
                {
                    // A property element such as Grid.RowDefinitions fills that property.
                    PropertyInfo property = target.GetType().GetProperty(names[1]);
                    foreach (XElement item in child.Elements())
                    {
                        Add(target, property, item, nameScope);
                    }
                }
                else
                {
                    string contentProperty = target.GetType().GetCustomAttribute<ContentPropertyAttribute>().Name;
                    Add(target, target.GetType().GetProperty(contentProperty), child, nameScope);
                }
            }
        }

        static void Add(object target, PropertyInfo property, XElement element, OrderedDictionary<string, object> nameScope)
        {
            object created = Activator.CreateInstance(TypeOf(element.Name));
            if (created is FrameworkElement child)
            {
                child.Parent = target as FrameworkElement;
            }
            Fill(created, element, nameScope);
            object current = property.GetValue(target);
            if (current is ResourceDictionary resources)
            {
                resources[(string)element.Attribute(X + "Key") ?? (string)element.Attribute(X + "Name")] = created;
            }
            else if (current is IList list)
            {
                list.Add(created);
            }
            else
            {
                property.SetValue(target, created);
            }
        }

        // The presentation namespace maps to the stand-in's System.Windows namespaces;
        // clr-namespace:N;assembly=A to N.Name in whichever loaded assembly holds it.
        static Type TypeOf(XName name)
        {
            if (name.NamespaceName == Presentation)
            {
                // The presentation namespace is searched only in these two namespaces. A Media or
                // Animation element written in XAML, such as LinearGradientBrush or Storyboard,
                // finds no type, and First throws. Silverlight maps that namespace onto those
                // namespaces too.
                return PresentationNamespaces.Select(n => typeof(XamlLoader).Assembly.GetType(n + "." + name.LocalName)).First(t => t != null);
            }
            string fullName = name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).First(t => t != null);
        }

        static object FromText(string text, Type type)
        {
            if (type == typeof(Brush))
            {
                // Brush text is read only as a property name of Colors, and that class here has
                // only White. Silverlight's parser also takes hex colours and its other named
                // colours.
                return new SolidColorBrush((Color)typeof(Colors).GetProperty(text).GetValue(null));
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return type == typeof(object) ? text : Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }
}
