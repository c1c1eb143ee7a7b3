/*
 * Starts the app by making a new Page its root visual when the Startup event is raised.
 */
using System.Windows;
namespace CumulusRealtime
{
    public class App : Application
    {
        public App()
        {
            Startup += new StartupEventHandler(Application_Startup);
        }

        void Application_Startup(object sender, StartupEventArgs e)
        {
            RootVisual = new Page();
        }
    }
}
