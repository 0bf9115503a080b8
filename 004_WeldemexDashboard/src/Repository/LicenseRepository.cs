/*
 * Reads and writes licenses, a few key-value application settings and a user's license tokens
 * through ApplicationDbContext. A license is usable when today's local date falls between StartOn
 * and Expiration, both inclusive. Adding a license first deactivates all the others, and lookups
 * prefer the activated one. The application address and desktop version are rows in
 * ApplicationConfiguration addressed by key.
 */
using Microsoft.EntityFrameworkCore;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Services.License;

namespace Weldemex.Dashboard.Repository
{
    public class LicenseRepository : ILicenseRepository
    {
        private readonly ApplicationDbContext context;

        public LicenseRepository(ApplicationDbContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Prefers an activated license whose date range covers today. If none exists, it falls
        /// back to the most recently activated license covering today whatever its IsActivated
        /// flag, and returns null only when no license covers today.
        /// </summary>
        public async Task<License> GetActiveLicense()
        {
            var license = await context.Licenses
                .FirstOrDefaultAsync(x => x.IsActivated == true && x.Expiration >= DateTime.Today && x.StartOn <= DateTime.Today);

            if (license == null)
            {
                license = await context.Licenses
                    .OrderByDescending(x => x.ActivationDate)
                    .FirstOrDefaultAsync(x => x.Expiration >= DateTime.Today && x.StartOn <= DateTime.Today);
            }

            return license;
        }

        public string GetApplicationAddres()
        {
            return context.ApplicationConfiguration.FirstOrDefault(x => x.Key == "APPLICATION_ADDRESS")?.Value;
        }

        /// <summary>
        /// Rejects null, empty or whitespace input with false; otherwise updates the address row or
        /// inserts it when missing.
        /// </summary>
        public async Task<bool> ChangeApplicationAddres(string applicationAddres)
        {
            if (string.IsNullOrWhiteSpace(applicationAddres))
            {
                return false;
            }
            var entity = context.ApplicationConfiguration.FirstOrDefault(x => x.Key == "APPLICATION_ADDRESS");

            if (entity != null)
            {
                entity.Value = applicationAddres;
            }
            else
            {
                context.ApplicationConfiguration.Add(new ApplicationConfiguration("APPLICATION_ADDRESS", applicationAddres));
            }

            await context.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Marks every existing license inactive and adds the new active one stamped with the local
        /// time. A single SaveChangesAsync writes both changes together.
        /// </summary>
        public async Task AddNewLicenseAsync(string nip, string pin, LicenseInfoFull licenseInfoFull)
        {
            foreach (var license in context.Licenses.ToList())
            {
                license.IsActivated = false;
            }

            context.Licenses.Add(new License
            {
                IsActivated = true,
                Expiration = licenseInfoFull.Expiration,
                LicenseKey = licenseInfoFull.LicenseKey,
                Nip = nip,
                Pin = pin,
                Seats = licenseInfoFull.Seats,
                StartOn = licenseInfoFull.StartOn,
                Type = licenseInfoFull.Type,
                Version = licenseInfoFull.Version,
                ActivationDate = DateTime.Now
            });

            await context.SaveChangesAsync();
        }

        public async Task<string> GetDesktopVersion()
        {
            var version = await context.ApplicationConfiguration
                .FirstOrDefaultAsync(x => x.Key == ApplicationConfiguration.DESKTOP_VERSION);
            // A missing row, an empty value or "0.0.0" all mean no version and give null.
            if (version != null && !string.IsNullOrEmpty(version.Value) && version.Value != "0.0.0")
            {
                return version.Value;
            }
            return null;
        }

        /// <summary>
        /// Takes the Nip of the first license the database returns; with no ordering, which row
        /// that is when several exist is up to the database.
        /// </summary>
        public Task<string> GetNIPAsync()
        {
            return context.Licenses
                            .Select(x => x.Nip)
                            .FirstOrDefaultAsync();
        }

        /// <summary>
        /// True exactly when GetActiveLicense finds a license, including the inactive fallback.
        /// </summary>
        public async Task<bool> LicenseIsActive()
        {
            return (await GetActiveLicense()) != null;
        }

        public Task<List<License>> GetList()
        {
            return context.Licenses
                            .OrderByDescending(x => x.ActivationDate)
                            .ToListAsync();
        }

        /// <summary>
        /// Delegates by the user's Id, so the tokens are written to the user row loaded from the
        /// context, not to the passed object.
        /// </summary>
        public Task UpdateLicenseTokenAsync(AppUser user, string token, string refreshToken)
        {
            return UpdateLicenseTokenAsync(user.Id, token, refreshToken);
        }

        /// <summary>
        /// Throws NullReferenceException when no user has this id, because the result is used
        /// without a null check.
        /// </summary>
        public async Task UpdateLicenseTokenAsync(string userId, string token, string refreshToken)
        {
            var user = await context.Users.FirstOrDefaultAsync(x => x.Id == userId);
            user.Token = token;
            user.RefreshToken = refreshToken;
            await context.SaveChangesAsync();
        }
    }
}
