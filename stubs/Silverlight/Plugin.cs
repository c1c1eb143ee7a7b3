// Stand-in for the plug-in's host, the part that starts an app as the browser plug-in does: it
// loads the app's assembly, runs its UI thread, raises Startup and shows RootVisual. For a person
// or a test it gives the screen as text and clicks elements by name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;

namespace System.Windows
{
    public static class Plugin
    {
        /// <summary>
        /// Starts the app in the assembly, as the page of the source address. The plug-in holds one
        /// app at a time: the UI thread of the one before is ended.
        /// </summary>
        public static void Start(Assembly app, Uri source)
        {
            Dispatcher.Current?.Stop();
            Dispatcher.Current = new Dispatcher();
            Invoke(() =>
            {
                Application application = (Application)Activator.CreateInstance(app.GetTypes().First(t => t.IsSubclassOf(typeof(Application))));
                application.Host.Source = source;
                application.OnStartup();
                application.RootVisual.OnLoaded();
                return application;
            });
        }

        // Runs the work on the UI thread and returns its result.
        public static T Invoke<T>(Func<T> work)
        {
            TaskCompletionSource<T> done = new TaskCompletionSource<T>();
            Dispatcher.Current.BeginInvoke(() =>
            {
                try
                {
                    done.SetResult(work());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// The screen as text: a line "name: value" for each named element of the root visual that
        /// shows a value, in XAML order, and a line while full screen is on.
        /// </summary>
        public static string Render()
        {
            return Invoke(() =>
            {
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, object> named in Application.Current.RootVisual.NameScope)
                {
                    if (named.Value is FrameworkElement element && element.IsShown && element.Render() is string text)
                    {
                        lines.AddRange(text.Split('\n').Select(line => named.Key + ": " + line));
                    }
                }
                if (Application.Current.Host.Content.IsFullScreen)
                {
                    lines.Add("full screen");
                }
                return string.Join("\n", lines);
            });
        }

        // Clicks the named Button (nothing while it is disabled) or checks the named RadioButton.
        public static void Click(string name)
        {
            Invoke(() =>
            {
                object element = Application.Current.RootVisual.FindName(name);
                if (element is Button button)
                {
                    button.OnClick();
                }
                if (element is RadioButton radioButton)
                {
                    radioButton.IsChecked = true;
                }
                return element;
            });
        }

        /// <summary>
        /// Arguments: the app's assembly and the address it is served from. Then an empty line
        /// prints the screen, a name clicks that element, and the end of input ends the program.
        /// </summary>
        static void Main(string[] args)
        {
            Start(Assembly.LoadFrom(Path.GetFullPath(args[0])), new Uri(args[1]));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Length == 0)
                {
                    Console.WriteLine(Render());
                }
                else
                {
                    Click(line);
                }
            }
        }
    }
}
