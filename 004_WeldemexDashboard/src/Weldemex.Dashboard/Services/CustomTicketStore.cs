/*
 * Keeps ASP.NET Core cookie authentication tickets on the server as UserSession rows, so the
 * cookie only carries the row's Guid key. StoreAsync serializes a new ticket into a row, records
 * client details from the current request and deletes the user's earlier non-admin sessions of the
 * same application type. RetrieveAsync, RenewAsync and RemoveAsync later find that row by parsing
 * the key. The store holds no state of its own, so each method opens a service scope through
 * Program.CreateScope and disposes it in a finally block. Retrieval yields no ticket while no
 * active license is found, and the session and license lookups share a 15-minute memory cache.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Services.License;
using System;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using UAParser;

namespace Weldemex.Dashboard.Services
{
    public class CustomTicketStore : ITicketStore
    {
        /// <summary>
        /// Tickets from this scheme carry the user id directly in their NameIdentifier claim.
        /// </summary>
        private const string AuthenticationScheme = "Identity.Application";
        /// <summary>
        /// For this scheme NameIdentifier holds the external provider key, which StoreAsync maps to
        /// a user id through UserLogins.
        /// </summary>
        private const string AuthenticationSchemeExternal = "Identity.External";
        /// <summary>
        /// A User-Agent header starting with this prefix marks the new session as a desktop
        /// application session.
        /// </summary>
        private const string DesktopUserAgent = "ELLATRO_BI";
        public CustomTicketStore()
        {
        }

        public async Task RemoveAsync(string key)
        {
            // Keys are the Guid ids returned by StoreAsync, and any other key can match no row, so
            // removal does nothing.
            if (!Guid.TryParse(key, out var id))
            {
                return;
            }

            var scope = Program.CreateScope();
            try
            {
                var context = scope.ServiceProvider.GetService<ApplicationDbContext>();
                var client = scope.ServiceProvider.GetService<Weldemex.Dashboard.Services.License.ILicenseService>();
                var logger = scope.ServiceProvider.GetService<ILogger<CustomTicketStore>>();


                var ticket = await context.UserSessions.SingleOrDefaultAsync(x => x.Id == id);
                if (ticket == null)
                {
                    return;
                }

                logger.LogTrace("Remove session UserId =" + ticket.UserId);

                // The row is deleted and saved before the check below, so that check only sees the
                // user's remaining sessions.
                context.UserSessions.Remove(ticket);
                await context.SaveChangesAsync();


                // vaild session in other app
                var sessions = await context.UserSessions.AnyAsync(x => x.UserId == ticket.UserId);
                // While the user still has another session, for example a desktop one next to a
                // web one, the license-service token stays logged in.
                if (sessions)
                {
                    return;
                }

                // A session without a token has nothing to log out from the license service.
                if (string.IsNullOrEmpty(ticket.Token))
                {
                    return;
                }

                // A failure in the remote logout is logged and swallowed, so the local removal
                // that was already saved stays in effect.
                try
                {
                    logger.LogTrace("Logout not active session " + ticket.UserId);

                    await client.Logout(ticket.Token);

                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "");
                }
            }
            finally
            {
                // Disposing the scope also disposes the scoped services it resolved, such as the
                // DbContext.
                scope?.Dispose();
            }
        }

        public async Task RenewAsync(string key, AuthenticationTicket ticket)
        {
            if (!Guid.TryParse(key, out var id))
            {
                return;
            }

            var scope = Program.CreateScope();
            try
            {
                var context = scope.ServiceProvider.GetService<ApplicationDbContext>();
                var logger = scope.ServiceProvider.GetService<ILogger<CustomTicketStore>>();

                // An unknown or already removed id leaves nothing to renew, so the call only logs
                // and returns.
                var userSessions = await context.UserSessions.FindAsync(id);
                if (userSessions == null)
                {
                    logger.LogTrace($"CustomTicketStore -> RenewAsync -> UserSessionsId ={id} not found.");
                    return;
                }

                // The whole ticket is serialized again because renewal can change its properties,
                // such as the expiry that is also copied into Expires.
                userSessions.Value = SerializeToBytes(ticket);
                userSessions.LastActivity = DateTimeOffset.UtcNow;
                userSessions.Expires = ticket.Properties.ExpiresUtc;

                await context.SaveChangesAsync();
            }
            finally
            {
                scope?.Dispose();
            }
        }

        public async Task<AuthenticationTicket> RetrieveAsync(string key)
        {
            if (!Guid.TryParse(key, out var id))
            {
                return null;
            }
            var scope = Program.CreateScope();
            try
            {
                var cache = scope.ServiceProvider.GetRequiredService<IMemoryCache>();
                var logger = scope.ServiceProvider.GetService<ILogger<CustomTicketStore>>();

                // The license check comes before the session lookup, so with no active license
                // every key yields null and the cookie fails authentication.
                var isLicense = await AnyActiveLicenseAsync(cache, scope);
                if (!isLicense)
                {
                    return null;
                }

                var context = scope.ServiceProvider.GetService<ApplicationDbContext>();

                // The session may come from the memory cache rather than the database.
                var session = await GetSessionByKeyAsync(key, id, cache, context);

                if (session != null)
                {
                    // DeserializeFromBytes returns null when the stored Value is null.
                    var authenticationTicket = DeserializeFromBytes(session.Value);
                    return authenticationTicket;
                }
                else
                {
                    logger.LogTrace($"CustomTicketStore -> RetrieveAsync -> UserSessionsId ={id} not found.");
                    return null;
                }
            }
            finally
            {
                scope?.Dispose();
            }
        }

        public async Task<string> StoreAsync(AuthenticationTicket ticket)
        {
            var scope = Program.CreateScope();
            try
            {
                var userId = string.Empty;
                // First throws if the principal has no NameIdentifier claim, so every stored
                // ticket must carry one.
                var nameIdentifier = ticket.Principal.Claims.First(x => x.Type == ClaimTypes.NameIdentifier).Value;
                var token = ticket.Principal.Claims.FirstOrDefault(x => x.Type == "Token")?.Value;
                var refreshToken = ticket.Principal.Claims.FirstOrDefault(x => x.Type == "RefreshToken")?.Value;
                var tokenExpired = ticket.Principal.Claims.FirstOrDefault(x => x.Type == "ExpireTokenDate")?.Value;
                var adminSession = ticket.Principal.Claims.FirstOrDefault(x => x.Type == "AdminSession")?.Value;
                // Admin sessions get the largest DateTime as their token expiry, written as a
                // string so it goes through the same DateTime.Parse as a claim value.
                if (adminSession != null)
                {
                    tokenExpired = DateTime.MaxValue.ToString();
                }

                var context = scope.ServiceProvider.GetService<ApplicationDbContext>();

                var repo = scope.ServiceProvider.GetService<ISessionRepository>();

                // For any other scheme userId stays empty.
                if (ticket.AuthenticationScheme == AuthenticationScheme)
                {
                    userId = nameIdentifier;
                }
                else if (ticket.AuthenticationScheme == AuthenticationSchemeExternal)
                {
                    // SingleAsync throws unless exactly one login row has this provider key.
                    var x = await context.UserLogins.SingleAsync(x => x.ProviderKey == nameIdentifier);
                    userId = x.UserId;
                }



                var authenticationTicket = new UserSession
                {
                    UserId = userId,
                    LastActivity = DateTimeOffset.UtcNow,
                    SignInDate = DateTimeOffset.UtcNow,
                    Value = SerializeToBytes(ticket),
                    Token = token,
                    TokenExpire = DateTime.Parse(tokenExpired),
                    RefreshToken = refreshToken,
                    AdminSession = adminSession != null
                };

                if (ticket.Properties.ExpiresUtc.HasValue)
                {
                    authenticationTicket.Expires = ticket.Properties.ExpiresUtc.Value;
                }

                var httpContextAccessor = scope.ServiceProvider.GetService<IHttpContextAccessor>();
                var httpContext = httpContextAccessor?.HttpContext;
                // When there is no current request, no client details are recorded and no older
                // sessions are deleted.
                if (httpContext != null)
                {
                    if (httpContext.Connection.RemoteIpAddress is IPAddress remoteIpAddress)
                    {
                        authenticationTicket.RemoteIpAddress = remoteIpAddress.ToString();
                    }

                    var header = httpContext.Request.Headers["User-Agent"];

                    // Major, Minor and Patch are joined with dots, and a null part becomes an
                    // empty segment, as in "17..".
                    if (!string.IsNullOrEmpty(header))
                    {
                        var uaParser = Parser.GetDefault();
                        ClientInfo c = uaParser.Parse(header);

                        authenticationTicket.OperatingSystem = c.OS.ToString();
                        authenticationTicket.UserAgentFamily = c.UA.Family;
                        authenticationTicket.UserAgentVersion = $"{c.UA.Major}.{c.UA.Minor}.{c.UA.Patch}";

                        var h = header.ToString();

                        // Only this prefix check sets Desktop; otherwise ApplicationType keeps the
                        // value the new UserSession was created with.
                        if (h.StartsWith(DesktopUserAgent))
                        {
                            authenticationTicket.ApplicationType = ApplicationType.Desktop;
                        }
                    }

                    // delete old session
                    var sessions = repo.UserSessions
                        .Where((x) => x.ApplicationType == authenticationTicket.ApplicationType && x.UserId == userId && !x.AdminSession)
                        .ToList();

                    // A new sign-in replaces the user's earlier non-admin sessions of the same
                    // application type, while admin sessions are left in place.
                    if (sessions.Any())
                    {
                        repo.RemoveRange(sessions);

                        // desktop session -> kill
                        if (sessions.Any(x => x.ApplicationType == ApplicationType.Desktop))
                        {

                            // The connected desktop client is told over SignalR that its session
                            // was closed, because its stored ticket is being deleted.
                            var hub = scope.ServiceProvider.GetService<IHubContext<MainHub, IMainHubClient>>();
                            await hub.Clients.User(userId).SessionKill("Twoja sesja została automatycznie zamknięta.");
                        }
                    }
                }



                context.UserSessions.Add(authenticationTicket);

                await repo.SaveChangesAsync();

                // This Id is the key the cookie carries and the other methods parse back with
                // Guid.TryParse.
                return authenticationTicket.Id.ToString();
            }
            finally
            {
                scope?.Dispose();
            }
        }

        /// <summary>
        /// Works as a read-through cache: on a miss the row is loaded by id and cached for 15
        /// minutes absolute. A missing row is not cached, so each lookup of an unknown id reaches
        /// the database.
        /// </summary>
        private static async Task<UserSession> GetSessionByKeyAsync(string key, Guid id, IMemoryCache cache, ApplicationDbContext context)
        {
            if (!cache.TryGetValue<UserSession>(key, out var session))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(TimeSpan.FromMinutes(15));

                session = await context.UserSessions.FindAsync(id);
                if (session != null)
                {
                    cache.Set(id.ToString(), session, cacheEntryOptions);
                }
            }

            return session;
        }

        /// <summary>
        /// Caches the active license under the fixed key "license" for 15 minutes. When none is
        /// active, nothing is cached and the repository is queried on every call. Once an entry is
        /// cached, the call reports an active license until that entry expires, without asking the
        /// repository again.
        /// </summary>
        private static async Task<bool> AnyActiveLicenseAsync(IMemoryCache cache, IServiceScope scope)
        {
            if (!cache.TryGetValue<Data.Models.License>("license", out var session))
            {
                var repo = scope.ServiceProvider.GetService<ILicenseRepository>();
                var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(TimeSpan.FromMinutes(15));

                session = await repo.GetActiveLicense();
                if (session != null)
                {
                    cache.Set("license", session, cacheEntryOptions);
                }
            }

            return session != null;
        }

        /// <summary>
        /// TicketSerializer.Default turns the ticket's principal and properties into a byte array,
        /// and DeserializeFromBytes turns it back into a ticket.
        /// </summary>
        private byte[] SerializeToBytes(AuthenticationTicket source)
        {
            return TicketSerializer.Default.Serialize(source);
        }

        private AuthenticationTicket DeserializeFromBytes(byte[] source)
        {
            return source == null ? null : TicketSerializer.Default.Deserialize(source);
        }
    }

}
