/*
 * Queries user sessions and their owning users through the EF Core context, and deletes sessions
 * from both the in-memory cache and the context. Remove and RemoveRange only mark sessions for
 * deletion, so SaveChangesAsync must be called afterward to commit. The cache entry, keyed by the
 * session id string, is dropped right away either way.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Services;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Repository
{
    public class SessionRepository : ISessionRepository
    {
        private readonly IMemoryCache cache;

        private readonly ApplicationDbContext context;

        /// <summary>
        /// Exposes the raw set so callers can build their own queries; nothing runs until the query
        /// is enumerated.
        /// </summary>
        public IQueryable<UserSession> UserSessions => context.UserSessions;

        public SessionRepository(ApplicationDbContext dashboardContext, IMemoryCache cache)
        {
            context = dashboardContext;
            this.cache = cache;
        }

        public Task<UserSession> Get(Guid id)
        {
            return context.UserSessions.Include(x => x.User).FirstOrDefaultAsync(x => x.Id == id);
        }

        public Task<List<UserSession>> GetActiveSession()
        {
             // Leaves out sessions of the user whose UserName equals Supervisor.Login, and all
             // admin sessions. User is included so callers can read it.
             return context.UserSessions
                .Include(x => x.User)
                .Where(x => x.User.UserName != Supervisor.Login && !x.AdminSession)
                .ToListAsync();
        }

        public Task<AppUser> GetUserSessions(UserSession session)
        {
            // Returns the user who owns the given session, with all of that user's sessions
            // loaded, or null if no user matches.
            return context.Users.Include(x => x.Sessions).FirstOrDefaultAsync(x => x.Sessions.Any(s => s.Id == session.Id));
        }

        public void RemoveRange(List<UserSession> sessionToKill)
        {
            foreach (UserSession userSession in sessionToKill)
            {
                Remove(userSession);
            }
        }

        public void Remove(UserSession sessionToKill)
        {
           // The cache removal happens at once, even if a later SaveChangesAsync fails.
           cache.Remove(sessionToKill.Id.ToString());
           context.UserSessions.RemoveRange(sessionToKill);
        }

        public Task SaveChangesAsync()
        {
            return context.SaveChangesAsync();
        }

        public Task<List<UserSession>> GetUserSessions(string userId)
        {
            return context.UserSessions.Where(x => x.UserId == userId).ToListAsync();
        }

        public Task<UserSession> GetDesktopSession(AppUser user)
        {
            // Returns the first desktop session for the user, or null if the user has none.
            return context.UserSessions.FirstOrDefaultAsync(x => x.UserId == user.Id && x.ApplicationType == ApplicationType.Desktop);
        }

        public Task<bool> AnySessions(AppUser value)
        {
            return context.UserSessions.AnyAsync(x => x.UserId == value.Id);
        }
    }
}
