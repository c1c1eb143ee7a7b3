// Stand-in for the plug-in runtime's System.Windows types that the page uses. Nothing is drawn or
// laid out: an element only holds its values, its name scope and its parent.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows.Threading;

[assembly: InternalsVisibleTo("Telerik")]

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public SilverlightHost Host { get; } = new SilverlightHost();

        public FrameworkElement RootVisual { get; set; }

        public event StartupEventHandler Startup;

        internal void OnStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }
    }

    public class FrameworkElement
    {
        // All x:Names of one XAML, in XAML order; shared by every element that the XAML made.
        internal OrderedDictionary<string, object> NameScope;

        internal FrameworkElement Parent;

        public string Name { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public Dispatcher Dispatcher { get; } = Dispatcher.Current;

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return NameScope != null && NameScope.TryGetValue(name, out object found) ? found : null;
        }

        internal void OnLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }

        // Whether the host shows the element: elements of a closed window are not shown.
        internal virtual bool IsShown => Parent == null || Parent.IsShown;

        // The element's line on the host's text screen, or null where it shows no value.
        internal virtual string Render()
        {
            return null;
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// X and Y can only be set through the constructor here; Silverlight's Point also has
        /// setters for both.
        /// </summary>
        public double X { get; }

        public double Y { get; }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; }
    }

    public class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    [Markup.ContentProperty("Setters")]
    public class Style
    {
        public List<Setter> Setters { get; } = new List<Setter>();
    }

    public class Setter
    {
        public string Property { get; set; }

        public object Value { get; set; }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Uri Source { get; internal set; }

        public Content Content { get; } = new Content();
    }

    public class Content
    {
        /// <summary>
        /// Setting this only stores the value. In Silverlight, full screen can be turned on only
        /// from a user-initiated event such as a click, and a change raises FullScreenChanged; this
        /// stub does neither.
        /// </summary>
        public bool IsFullScreen { get; set; }
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
