/*
 * A splash window that prepares the local demo database, creates the main menu view and starts the
 * server app, then signs in with fixed demo credentials on a background worker once that view
 * raises ReadyToShow. When the worker finishes, the splash fades out and closes. On success the
 * main view is shown behind a waiting indicator. An outdated-application error shows an info view
 * with a versioned download link, an inactive licence opens the licence view, and other errors are
 * shown.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using Weldemex.BI.Data.DataLayer;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.Translate;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using Weldemex.BI.View;

namespace Weldemex.BI
{
    public partial class WinSplash : Window
    {
        /// <summary>
        /// Created in the constructor, its ReadyToShow event starts the sign-in worker, and it is
        /// shown only after sign-in.
        /// </summary>
        IMainMenuView mainWindow;
        public WinSplash()
        {
            InitializeComponent();
            OwnerWindow.Current = this;
            try
            {
                Main.LoadTheme();
                // The database lives under the per-user app data path, and the bundled copy is
                // copied there only when no file exists yet, so an existing user database is never
                // overwritten.
                string dbPath = System.IO.Path.Combine(MainSDataLayer.GetUserAppDataPath(), @"Database\EllatroBIDemo.db");
                if (!Directory.Exists(System.IO.Path.GetDirectoryName(dbPath)))
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(dbPath));
                }
                if (!File.Exists(dbPath))
                {
                    File.Copy(System.IO.Path.Combine("Database", "EllatroBIDemo.db"), dbPath);
                }
                this.txWersja.Text = Main.GetVersion();

                
                mainWindow = new MainMenuHamburgerView();
                mainWindow.ReadyToShow += this.mainWindow_ReadyToShow;
                Main.RunServerApp();
            }
            catch(Exception x)
            {
                // Any setup failure is logged and the splash is closed.
                Log.Error(x);
                this.Close();
            }
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The fade starts whatever the outcome, so the splash goes away after both success
                // and failure.
                this.CloseWithStoryboard();
                OwnerWindow.Current = null;
                
                if (e.Error == null)
                {
                    ShowWaitingRings.Show(
                        () => this.ShowMainWindow(),
                        (Exception ex) => ErrorInfoView.Show(ex));
                }
                else if (e.Error is OldApplicationException)
                {
                    OldApplicationException exception = e.Error as OldApplicationException;
                    InfoView.Show(exception.Message, "https://download.example/bi/desktop/ELLATRO_BI_Demo-" + exception.DatabaseVersion + ".exe");
                }
                else if (e.Error is LicenseIsNotActiveException)
                {
                    this.LicenseExpired();
                }
                else
                {
                    ErrorInfoView.Show(e.Error);
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }
        /// <summary>
        /// Runs on a worker thread, and an exception from SignIn reaches RunWorkerCompleted as
        /// e.Error.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            this.SignIn();
        }
        private void mainWindow_ReadyToShow(object sender, EventArgs args)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += BackgroundWorker_DoWork;
            worker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }
        private void ShowMainWindow()
        {
            this.mainWindow.SetServerAppUrl();
            
            this.mainWindow.Show();
        }
        private void CloseWithStoryboard()
        {
            if (OwnerWindow.Current.Equals(this))
            {
                OwnerWindow.Current = null;
            }
            Storyboard sb = new Storyboard();
            // Fades Opacity from 1 to 0 over 500 ms, and the window closes only when the
            // storyboard completes.
            DoubleAnimation ani = new DoubleAnimation()
            {
                From = 1.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromMilliseconds(500))
            };

            Storyboard.SetTarget(ani, this);
            Storyboard.SetTargetProperty(ani, new PropertyPath(Window.OpacityProperty));
            sb.Children.Add(ani);

            sb.Completed += this.sb_CompletedAsync;
            sb.Begin();
        }
        private void SignIn()
        {
            // Zalogowanie

            if (Main.CheckIfCorrectData(LocalInfo.ServerApp, "demo", "demo"))
            {
                LocalInfo.SaveUser("demo", "demo", true);
                SignalRClient.Instance.Start();
            }
            else
            {
                throw new Exception("Błąd ładowania aplikacji.");
            }
        }
        private void LicenseExpired()
        {
            // Retries only when the licence view returns true, with sign-in and showing the main
            // window run together inside the waiting indicator.
            if (Main.ShowLicenseView() == true)
            {
                ShowWaitingRings.Show(
                        () =>
                        {
                            SignIn();
                            ShowMainWindow();
                        },
                        (Exception ex) => ErrorInfoView.Show(ex));
            }
        }
        private void sb_CompletedAsync(object sender, EventArgs e)
        {
            try
            {
                this.Close();

                //Pokazanie sie okna wywoluje wczesniej zapytania do serwera bez zalogowania
                mainWindow.Loaded += this.MainWindow_Loaded;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // A failure while closing shuts down the whole application.
                Application.Current.Shutdown();
            }
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so activation happens only on the first Loaded event.
            mainWindow.Loaded -= this.MainWindow_Loaded;
            mainWindow.Activate();
        }
    }
}
