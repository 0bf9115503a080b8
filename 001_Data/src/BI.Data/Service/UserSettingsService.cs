/*
 * Reads and writes the current user's settings row, keyed by PermissionService.CurentUserId, and
 * each call opens its own short-lived database context. Setters create the row on first write and
 * save at once. Getters fall back to defaults when no row exists.
 */
namespace Weldemex.BI.Data.Service
{
    using System.Linq;
    using Weldemex.BI.Data.Model;

    public static class UserSettingsService
    {
        public static bool GetSortUsersUserSettings()
        {
            using (var dbContext = ApplicationDbContext.GetInstance())
            {
                var userSettings = dbContext.UserSettings.FirstOrDefault(x => x.UserId == PermissionService.CurentUserId);
                // No stored row means sorting is off.
                return userSettings?.SortUsers ?? false;
            }
        }

        public static void SetSortUsersUserSettings(bool value)
        {
            using (var dbContext = ApplicationDbContext.GetInstance())
            {
                // Lookup and insert run in the same context, so the new row and the changed flag
                // go out in one SaveChanges.
                var userSettings = dbContext.UserSettings.FirstOrDefault(x => x.UserId == PermissionService.CurentUserId);
                if (userSettings == null)
                {
                    userSettings = new UserSettings { UserId = PermissionService.CurentUserId };
                    dbContext.UserSettings.Add(userSettings);
                }
                userSettings.SortUsers = value;
                dbContext.SaveChanges();
            }
        }

        internal static void SetActiveModel(bool? isChecked)
        {
            // A null value, such as from an indeterminate checkbox, is treated as true before
            // saving.
            if (!isChecked.HasValue)
                isChecked = true;

            using (var dbContext = ApplicationDbContext.GetInstance())
            {
                var userSettings = dbContext.UserSettings.FirstOrDefault(x => x.UserId == PermissionService.CurentUserId);
                if (userSettings == null)
                {
                    userSettings = new UserSettings { UserId = PermissionService.CurentUserId };
                    dbContext.UserSettings.Add(userSettings);
                }
                userSettings.ActiveModel = isChecked.Value;
                dbContext.SaveChanges();
            }
        }

        internal static bool? GetActiveModel()
        {
            using (var dbContext = ApplicationDbContext.GetInstance())
            {
                var userSettings = dbContext.UserSettings.FirstOrDefault(x => x.UserId == PermissionService.CurentUserId);
                if (userSettings == null)
                    userSettings = new UserSettings();

                return userSettings.ActiveModel;
            }
        }
    }
}
