/*
 * Keeps the process's command-line arguments in a static field for MainWindow, leaving it null
 * when none are given.
 */
using System.Windows;
using System.Windows.Threading;

namespace _911Exporter.WpfServiceHost
{
    public partial class App : Application
    {
        public static string[] mArgs;

        private void Application_Startup( object sender, StartupEventArgs e ) 
        {
            if( e.Args.Length > 0 )
            {
               mArgs = e.Args;
            }
        }
    }
}
