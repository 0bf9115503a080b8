/*
 * Drives the login dialog. It loads the stored server and credentials, verifies them behind a
 * waiting indicator, and on success saves the credentials and signals the owner through
 * SetDialogResultAction with dialogResult true. Failures from the check are sorted by exception
 * type. An administrator can migrate an outdated database, an outdated application or inactive
 * license sends the user to a download or license page, and anything else is shown as an error.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using Weldemex.BI.Helper;
using Weldemex.BI.UserControls;
using Weldemex.BI.View;
using System;
using System.Diagnostics;

namespace Weldemex.BI.ViewModel
{
    public class LoginViewModel : ViewModelBase
    {
        public bool dialogResult = false;

        public LoginViewModel(Action setDialogResult)
        {
            SetDialogResultAction = setDialogResult;
            ServerApp = LocalInfo.GetAppServer();
            string username;
            string password;
            // ReadUser fills both credentials and returns the stored remember-me flag, which is
            // restored into RememberMe.
            RememberMe = LocalInfo.ReadUser(out username, out password);
            this.Username = username;
            this.Password = password;
        }

        [Command]
        public void ForgotPassword()
        {
            Uri forgottenPasswordUri;
            if (string.IsNullOrEmpty(ServerApp))
                ErrorInfoView.Show("Wprować adres serwera.");
            else if (!Uri.TryCreate(ServerApp + "Identity/Account/ForgotPassword", UriKind.Absolute, out forgottenPasswordUri)
                || (forgottenPasswordUri.Scheme != Uri.UriSchemeHttp && forgottenPasswordUri.Scheme != Uri.UriSchemeHttps))
                ErrorInfoView.Show("Wprować adres serwera.");
            else
                Process.Start(new ProcessStartInfo(forgottenPasswordUri.AbsoluteUri) { UseShellExecute = true });
        }

        [Command]
        public void Login()
        {
            ShowWaitingRings.Show(() =>
            {
                // The entered server is assigned before the credential check, so it is already set
                // whether or not login succeeds.
                LocalInfo.ServerApp = ServerApp;
                if (Main.CheckIfCorrectData(ServerApp, Username, Password))
                    SignIn();
            }, (ex) =>
            {
                // The second callback receives the exception from the first, or null when it
                // finished. The checks below test in order for a database that is too old, an
                // application that is too old and an inactive license, then fall back to a generic
                // error.
                if (ex != null)
                {
                    OldDatabaseException oldDatabaseException = ex as OldDatabaseException;
                    if (oldDatabaseException != null)
                        TryUpdateDatabase(oldDatabaseException);
                    else
                    {
                        OldApplicationException oldApplicationException = ex as OldApplicationException;
                        if (oldApplicationException != null)
                            InfoView.Show(
                                oldApplicationException.Message,
                                "https://download.example/bi/desktop/ELLATRO_BI-" + oldApplicationException.DatabaseVersion + ".exe");
                        else if (ex is Weldemex.BI.Data.Service.LicenseIsNotActiveException)
                        {
                            Main.OpenBrowserLicenseView();
                        }
                        else ErrorInfoView.Show(ex);
                    }
                }
                else
                {
                    SignalRClient.Instance.Start();
                }
            });
        }

        /// <summary>
        /// Completes a login: it logs it, sets dialogResult true, stores the credentials with the
        /// RememberMe choice and only then notifies the owner, so the owner sees the final result.
        /// </summary>
        private void SignIn()
        {
            Log.Trace("Użytkownik " + Username + " został zalogowany.");
            dialogResult = true;
            LocalInfo.SaveUser(Username, Password, RememberMe);
            SetDialogResultAction.Invoke();
        }

        /// <summary>
        /// Offers the migration only to administrators; other users get the server's message and an
        /// installer link for the database version.
        /// </summary>
        public void TryUpdateDatabase(OldDatabaseException oldDatabaseException)
        {
            // The target version is the running application's version, so the database is migrated
            // up to match this client.
            string appDatabaseVersion = LocalInfo.AppVersion;
            if (PermissionService.IsAdmin())
            {
                // The catch covers only showing the question and starting the task; failures
                // during the migration itself reach the callback below.
                try
                {
                    // A dismissed question returns null, which counts as declined.
                    bool result = QuestionView.Show("Nastąpi aktualizacja systemu ELLATRO BI do wersji " + appDatabaseVersion + ".", "Aktualizuj", "Anuluj") ?? false;
                    if (result == true)
                        ShowWaitingRings.Show(() =>
                        {
                            Main.DatabaseMigrationsUp(appDatabaseVersion);
                        },
                        (ex) =>
                        {
                            if (ex != null)
                                ErrorInfoView.Show(ex);
                            else
                            {
                                // After a successful migration the user is signed in and the
                                // realtime client is started, the same steps a normal login takes.
                                InfoView.Show("System ELLATRO BI został zaktualizowany do wersji " + appDatabaseVersion + ".");
                                SignIn();
                                SignalRClient.Instance.Start();
                            }
                        });
                }
                catch (Exception ex)
                {
                    ErrorInfoView.Show(ex, "Wystąpił błąd podczasz aktualizacji bazy danych.");
                }
            }
            else
            {
                InfoView.Show(oldDatabaseException.Message,
                    "https://download.example/bi/desktop/ELLATRO_BI-" + oldDatabaseException.DatabaseVersion + ".exe");
            }
        }


        #region Properties
        public string ServerApp
        {
            get { return GetProperty(() => ServerApp); }
            set { SetProperty(() => ServerApp, value); }
        }

        public bool RememberMe
        {
            get { return GetProperty(() => RememberMe); }
            set { SetProperty(() => RememberMe, value); }
        }

        public bool ServiceAccess
        {
            get { return GetProperty(() => ServiceAccess); }
            set { SetProperty(() => ServiceAccess, value); }
        }

        public string Username
        {
            get { return GetProperty(() => Username); }
            set { SetProperty(() => Username, value); }
        }

        public string Password
        {
            get { return GetProperty(() => Password); }
            set { SetProperty(() => Password, value); }
        }

        public Action SetDialogResultAction { get; set; }
        #endregion

        [Command]
        public void Close(object obj)
        {
            dialogResult = false;
            SetDialogResultAction.Invoke();
        }

        /// <summary>
        /// Shows the administrator login modally and copies its result into Main.aFree before
        /// returning it.
        /// </summary>
        public bool AdminLogin()
        {
            AdminLoginViewModel viewModelAdmin = new AdminLoginViewModel();
            AdminLoginView LoginView = new AdminLoginView(viewModelAdmin);

            LoginView.ShowDialog();
            Main.aFree = viewModelAdmin.dialogResult;

            return viewModelAdmin.dialogResult;
        }
    }
}
