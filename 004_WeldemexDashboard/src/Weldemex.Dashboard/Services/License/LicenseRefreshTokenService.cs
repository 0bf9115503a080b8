/*
 * Runs a background loop that, about once a minute, keeps users' license-server tokens fresh and
 * removes stale sessions. Each pass opens a new dependency scope, loads the active sessions and
 * groups them by user. The first session of each group decides the whole group's fate: drop it,
 * log out an idle lone desktop session, or refresh its token. One SaveChangesAsync persists
 * refreshed tokens and removals together, and an error in a pass is logged before the loop waits
 * and carries on.
 */
namespace Weldemex.Dashboard.Services.License
{
    using Microsoft.Extensions.Logging;

    using Weldemex.Dashboard.Common;
    using Weldemex.Dashboard.Repository;

    public class LicenseRefreshTokenService : Basic.BackgroundService
    {
        private readonly ILogger<LicenseRefreshTokenService> logger;
        private readonly ILicenseService licenseClient;
        private readonly IServiceProvider services;

        /// <summary>
        /// Pause between passes: 1000 × 60 ms, one minute.
        /// </summary>
        private const int delay = 1000 * 60;
        /// <summary>
        /// Kept from ExecuteAsync so Loop can check for shutdown before each pass.
        /// </summary>
        private CancellationToken stoppingToken;

        public LicenseRefreshTokenService(IServiceProvider services, ILogger<LicenseRefreshTokenService> logger, ILicenseService licenseClient)
        {
            this.logger = logger;
            this.licenseClient = licenseClient;
            this.services = services;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            this.stoppingToken = stoppingToken;

            this.logger.LogDebug("LicenseRefreshTokenService is starting.");

            stoppingToken.Register(() =>
                this.logger.LogDebug($"LicenseRefreshTokenService background task is stopping."));

            await this.Loop();

            this.logger.LogDebug($"LicenseRefreshTokenService background task is stopping.");
        }

        private async Task Loop()
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // A scope per pass gives the repository and client fresh scoped instances and
                    // disposes them after the pass.
                    using (var scope = this.services.CreateScope())
                    {
                        var sessionRepository = scope.ServiceProvider.GetRequiredService<ISessionRepository>();
                        var client = scope.ServiceProvider.GetRequiredService<ILicenseService>();

                        await this.LoopProcess(sessionRepository, client);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, $"Wystąpił błąd podczas odświeżania aktywnych sesji na serwerze licencji.");
                }

                await Task.Delay(delay);
            }
        }

        private async Task LoopProcess(ISessionRepository sessionRepository, ILicenseService client)
        {
            var sessionList = await sessionRepository.GetActiveSession();
            // With no active sessions the pass ends without saving.
            if (!sessionList.Any()) return;

            var sessionToKill = new List<Data.Models.UserSession>();

            foreach (var group in sessionList.GroupBy(x => x.User))
            {
                var userSession = group.First();
                // Example with TokenExpire 12:00: at 15:01 it is over 3 hours past expiry and the
                // user's sessions are removed; at 12:06 it is over 5 minutes past and a logout or
                // refresh is tried; at 12:04 nothing happens this pass.
                if (userSession.TokenExpire.AddHours(3) < DateTime.Now)
                {
                    this.logger.LogTrace("Token wygasł clearer na serwerze licencji (3 godziny) posprzątał sesję użytkownika {0}.", userSession.UserId);
                    sessionToKill.AddRange(group);
                }
                else if (userSession.TokenExpire.AddMinutes(5) < DateTime.Now)
                {
                    this.logger.LogTrace("Próba odświeżenia tokenu {0}.", userSession.UserId);

                    if (this.IsLastNotActiveDesktopSession(group, userSession))
                    {
                        this.logger.LogTrace("Próba wylogowania nieaktywnej sesji desktopowej {0}.", userSession.UserId);

                        try
                        {
                            // Logout uses the constructor-injected licenseClient; if it throws,
                            // the error is logged and the session stays for a later pass.
                            await this.licenseClient.Logout(userSession.Token);

                            this.logger.LogTrace("Wylogowanie nieaktywnej sesji desktopowej {0}.", userSession.UserId);
                            sessionToKill.AddRange(group);
                        }
                        catch (Exception ex)
                        {
                            this.logger.LogError(ex);
                        }
                    }
                    else
                    {
                        var res = await this.TryRefresh(client, sessionToKill, group, userSession);
                        if (res) this.logger.LogTrace("Udana próba odświeżenia tokenu {0} {1}.", userSession.UserId, userSession.Token);
                    }
                }
            }

            if (sessionToKill.Any())
            {
                this.logger.LogTrace($"Zabicie {sessionToKill.Count} sesji.");

                sessionRepository.RemoveRange(sessionToKill);
            }

            // Runs even when nothing is removed, so token changes made by TryRefresh are
            // persisted.
            await sessionRepository.SaveChangesAsync();
        }

        /// <summary>
        /// Asks the license server for a new token pair. On success it writes the pair to the user
        /// and every session in the group and pushes both expiry stamps 15 minutes ahead; a false
        /// result queues the whole group for removal. If the call throws, only the first session is
        /// marked failed with the message, nothing is queued, and the next pass tries again.
        /// </summary>
        private async Task<bool> TryRefresh(ILicenseService client, List<Data.Models.UserSession> sessionToKill, IGrouping<Data.Models.AppUser, Data.Models.UserSession> group, Data.Models.UserSession userSession)
        {
            try
            {
                //odświeżanie tokenu
                var (result, token, refreshToken) = await client.Refresh(userSession.RefreshToken, userSession.Token);
                if (result)
                {
                    this.logger.LogTrace("Refresh session " + userSession.UserId + " succeeded.");

                    group.Key.Token = token;
                    group.Key.RefreshToken = refreshToken;

                    foreach (var item in group)
                    {
                        item.SucessRefresh = true;
                        item.Token = token;
                        item.RefreshToken = refreshToken;
                        item.Expires = DateTime.UtcNow.AddMinutes(15);
                        // Expires is set in UTC, while TokenExpire uses local time to match the
                        // DateTime.Now comparisons in LoopProcess.
                        item.TokenExpire = DateTime.Now.AddMinutes(15);
                    }
                }
                else
                {
                    this.logger.LogTrace("Refresh session " + userSession.UserId + " failed.");
                    sessionToKill.AddRange(group);
                }

                return result;
            }
            catch (Exception ex)
            {
                userSession.SucessRefresh = false;
                userSession.ErrorMessage = "Błąd odświeżania...\n" + ex.Message;

                this.logger.LogError(ex, "Błąd odświeżania..");
            }

            return false;
        }

        /// <summary>
        /// True only for a user with exactly one session that is a desktop session whose last
        /// activity, in local time, is more than 15 minutes ago, e.g. last activity 10:00 and now
        /// 10:16.
        /// </summary>
        private bool IsLastNotActiveDesktopSession(IGrouping<Data.Models.AppUser, Data.Models.UserSession> group, Data.Models.UserSession userSession)
        {
            return group.Count() == 1 && userSession.ApplicationType == ApplicationType.Desktop && userSession.LastActivity.HasValue && userSession.LastActivity.Value.LocalDateTime.AddMinutes(15) < DateTime.Now;
        }
    }
}
