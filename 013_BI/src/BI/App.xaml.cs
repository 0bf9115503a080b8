/*
 * Calls Main.Init when the application is constructed, before any window exists. At startup it
 * takes an optional mode from the first command-line argument and then applies application
 * resources.
 */
using Weldemex.BI.Data.Helper;
using Weldemex.BI;
using System.Windows;

namespace Weldemex.BI.App
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {      
        public App()
        {
            Weldemex.BI.Main.Init(false, false);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if(e.Args.Length > 0 && e.Args[0].Length > 0)
            {
                string mode = e.Args[0];
                // A leading dash is dropped before trimming, so "-x " becomes "x" but " -x" keeps
                // its dash.
                if (mode.StartsWith("-"))
                {
                    mode = mode.Substring(1);
                }
                LocalInfo.Mode = mode.Trim();
            }
           
            Weldemex.BI.Main.SetAppResources();
        }
       
    }
}
