/*
 * Ties the application lifetime to the shared Main helper: it initializes in the constructor,
 * applies app resources at startup and cleans up on exit, logging any cleanup exception.
 */
using System;
using System.Runtime.Versioning;
using System.Windows;

using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Translate;
using Weldemex.BI.Framework;
using System.Windows.Resources;
using System.Windows.Markup;

namespace Weldemex.BI.Demo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            Weldemex.BI.Main.Init(true, false);
        }
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Weldemex.BI.Main.SetAppResources();
        }
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                Weldemex.BI.Main.CleanUp();
            }
            catch(Exception ex)
            {
                Log.Error(ex);
            }
            // This runs after the catch, so base exit handling still happens when cleanup throws.
            base.OnExit(e);
        }
    }
}
