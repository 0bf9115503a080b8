/*
 * Keeps the server session alive on a background worker. Run starts a loop that posts a refresh
 * every 30 seconds, retries every 10 seconds after a failure, and signs in again with the stored
 * credentials when the server answers 401 or 400. If no refresh has succeeded for 15 minutes, the
 * loop ends and the completion handler closes the application, unless the worker was cancelled.
 * Cancel, and a 401 from Logout, stop the loop through the worker's cancellation flag.
 */
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.Net;
using System.Net.Http;
using System.Windows;

namespace Weldemex.BI.Data.Service
{
    public static class AuthenticateService
    {
        private static Cookie identityCookie;
        /// <summary>
        /// Every assignment raises IdentityCookieChanged, even when it sets null or the same cookie
        /// again.
        /// </summary>
        public static Cookie IdentityCookie
        {
            get { return identityCookie; }
            set
            {
                identityCookie = value;
                IdentityCookieChanged?.Invoke();
            }
        }

        public static event Action IdentityCookieChanged;

        private static System.ComponentModel.BackgroundWorker bw;
        public static void Run()
        {
            bw = new System.ComponentModel.BackgroundWorker();
            bw.DoWork += Bw_DoWork;
            bw.RunWorkerCompleted += Bw_RunWorkerCompleted;
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.RunWorkerAsync();
        }

        public static void Cancel()
        {
            if (bw != null)
            {
                bw.CancelAsync();
            }
        }

        /// <summary>
        /// A cancelled run returns quietly. Any other end shows the session-ended message and shuts
        /// the application down: either the 15-minute limit or an exception, which is logged first.
        /// </summary>
        private static void Bw_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                return;

            if (e.Error != null)
                Log.Error(e.Error);

            InfoView.Show("Twoja sesja została zakończona, nastąpi zamknięcie aplikacji.");
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Before the first successful refresh this field holds DateTime.MinValue, so a failure on
        /// the very first attempt already exceeds the 15-minute limit.
        /// </summary>
        private static DateTime LastSuccessRefreshSessionDate;
        private static void Bw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                while (bw.CancellationPending == false)
                {
                    if (TryRefreshSession(bw))
                    {
                        System.Threading.Thread.Sleep(30000);
                    }
                    else
                    {
                        // Example: the last success was at 10:00 and a failure comes at 10:16.
                        // Then 10:15 < 10:16, so the loop returns without setting e.Cancel, and
                        // the completion handler closes the application.
                        if (LastSuccessRefreshSessionDate.AddMinutes(15) < DateTime.Now)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(10000);
                    }
                }
                // This line is reached only when cancellation was requested, so the completion
                // handler sees Cancelled and leaves the application running.
                e.Cancel = true;
            }
            catch (CancelException)
            {
                if (bw.CancellationPending)
                    e.Cancel = true;
            }
        }

        public class SessionExpiredException : Exception
        {
            public SessionExpiredException() : base()
            {
            }
        }

        /// <summary>
        /// Returns true after a refresh or a re-sign-in succeeds, and false after any other error,
        /// which is logged. An exception from ReSignIn is not caught by the sibling catch clause;
        /// it leaves DoWork and arrives in the completion handler as e.Error.
        /// </summary>
        private static bool TryRefreshSession(System.ComponentModel.BackgroundWorker bw)
        {
            try
            {
                RefreshSession();
            }
            catch (SessionExpiredException)
            {
                if (bw.CancellationPending)
                {
                    throw new CancelException();
                }
                Log.Trace("Próba ponownego logowania.");
                ReSignIn();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
            return true;
        }

        private static void ReSignIn()
        {
            PermissionService.SignIn(Helper.LocalInfo.GetUser(), Helper.LocalInfo.GetPassword());
        }

        /// <summary>
        /// Blocks the worker thread until the POST completes. A success status updates the
        /// last-success time. 401 or 400 counts as an expired session; any other status becomes an
        /// error that TryRefreshSession logs before it retries.
        /// </summary>
        private static void RefreshSession()
        {
            using (var client = PermissionService.GetServerAppClient())
            {
                var res = client.PostAsync("/api/Auth/Refresh", null).GetAwaiter().GetResult();
                if (res.IsSuccessStatusCode)
                {
                    LastSuccessRefreshSessionDate = DateTime.Now;
                }
                else
                {
                    if (res.StatusCode == HttpStatusCode.Unauthorized || res.StatusCode == HttpStatusCode.BadRequest)
                    {
                        throw new SessionExpiredException();
                    }
                    else
                    {
                        throw new SmException("Nie udało się połączyć z serwerem aplikacji.");
                    }
                }
            }
        }

        /// <summary>
        /// Wylogowanie z aplikacji.
        /// </summary>
        public static void Logout()
        {
            try
            {
                using (var client = PermissionService.GetServerAppClient())
                {
                    // Every exception here is logged and not rethrown, including the one for other
                    // failed statuses.
                    var res = client.PostAsync("/api/Auth/Logout", null).GetAwaiter().GetResult();

                    if (res.IsSuccessStatusCode)
                        return;
                    else if (res.StatusCode == HttpStatusCode.Unauthorized)
                        bw.CancelAsync();
                    else
                        throw new SmException("Nie udało się połączyć z serwerem aplikacji.");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
