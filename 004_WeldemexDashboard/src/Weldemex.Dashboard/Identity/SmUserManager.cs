/*
 * Extends the Identity user manager for AppUser in two ways. It looks up the user signed in on the
 * current HTTP request, and it soft-deletes a user by flagging the account and locking it instead
 * of removing the row. The HTTP context accessor comes from dependency injection alongside the
 * usual Identity services.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Weldemex.Dashboard.Data.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Identity
{
    public class SmUserManager : UserManager<AppUser>
    {
        private readonly IHttpContextAccessor contextAccessor;

        public SmUserManager(IUserStore<AppUser> store, IOptions<IdentityOptions> optionsAccessor, IPasswordHasher<AppUser> passwordHasher,
            IEnumerable<IUserValidator<AppUser>> userValidators, IEnumerable<IPasswordValidator<AppUser>> passwordValidators,
            ILookupNormalizer keyNormalizer, IdentityErrorDescriber errors, IServiceProvider services, ILogger<UserManager<AppUser>> logger,
            IHttpContextAccessor contextAccessor)
            : base(store, optionsAccessor, passwordHasher, userValidators, passwordValidators, keyNormalizer, errors, services, logger)
        {
            this.contextAccessor = contextAccessor;
        }

        /// <summary>
        /// Zalogowany użytkownik bieżącego żądania.
        /// </summary>
        public Task<AppUser> GetCurrentUserAsync()
        {
            // Outside a request HttpContext is null, and the method then returns null without
            // asking the store. For an anonymous principal, GetUserAsync finds no user id claim
            // and also gives null.
            var principal = contextAccessor.HttpContext?.User;
            return principal == null ? Task.FromResult<AppUser>(null) : GetUserAsync(principal);
        }

        /// <summary>
        /// Usuwa użytkownika: oznacza jako usuniętego i blokuje do <paramref name="lockoutEnd"/>.
        /// </summary>
        public async Task<IdentityResult> DeletUserAsync(string id, DateTimeOffset lockoutEnd, bool hardDelete)
        {
            var user = await FindByIdAsync(id);
            // An unknown id gives the describer's generic error rather than an exception.
            if (user == null)
            {
                return IdentityResult.Failed(ErrorDescriber.DefaultError());
            }
            // The flag is set only in memory; it is saved by the user update that the lockout
            // calls below make. Lockout is enabled first because an end date has no effect on an
            // account without lockout, and only the end-date result is returned.
            user.IsDeleted = true;
            await SetLockoutEnabledAsync(user, true);
            return await SetLockoutEndDateAsync(user, lockoutEnd);
        }
    }
}
