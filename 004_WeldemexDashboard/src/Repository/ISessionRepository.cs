/*
 * Declares storage operations for user sessions: a queryable set of sessions, removal of one or
 * many, lookups by id, by user or for the desktop application, a check for whether a user has any
 * session, and a separate SaveChangesAsync.
 */
using Microsoft.EntityFrameworkCore;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Repository
{
    public interface ISessionRepository
    {
        IQueryable<UserSession> UserSessions { get; }

        Task SaveChangesAsync();

        void RemoveRange(List<UserSession> sessionToKill);
        void Remove(UserSession sessionToKill);

        Task<List<UserSession>> GetActiveSession();

        Task<UserSession> Get(Guid id);

        /// <summary>
        /// Overloaded: given a session this returns its AppUser, while the string overload returns
        /// the session list for a user id.
        /// </summary>
        Task<AppUser> GetUserSessions(UserSession session);

        Task<List<UserSession>> GetUserSessions(string userId);

        /// <summary>
        /// Gets user session for desktop application.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        Task<UserSession> GetDesktopSession(AppUser user);

        Task<bool> AnySessions(AppUser value);
    }
}
