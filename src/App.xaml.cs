/*
 * Holds application-wide state: the first startup argument, kept in CommandLine, and a settings
 * object that is saved when the application exits.
 */
using System.Windows;

namespace PelsaNo.ComicBookArchiveReader
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string CommandLine = "";
        internal static Properties.Settings Settings = new Properties.Settings();

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Settings.Save();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Only the first argument is kept; with no arguments CommandLine stays empty.
            if (e.Args.Length > 0)
            {
                CommandLine = e.Args[0];
            }
        }
    }
}
