/*
 * Prepares the database at startup: it applies pending migrations, then creates missing reference
 * rows and initial accounts. EnsurePopulatedAsync takes the context and UserManager from the root
 * service provider and runs its steps in order. An emptiness or existence check guards each step,
 * so repeated starts do not add the same rows twice. Configuration rows must exist before
 * UpdateVersion runs, and permissions must be saved before the first users are granted AD_ADMIN.
 * NewPermision numbers Ordinal values through a ref counter. CheckVersion compares the stored web
 * version with the assembly version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Identity;
using Weldemex.Dashboard.Data.Models;
using Microsoft.AspNetCore.Hosting;
using System.Reflection;
using Serilog;

namespace Weldemex.Dashboard.Data
{
    internal class SeedData
    {
        /// <summary>
        /// Saves after each group of inserts, because the later Any and FirstOrDefault calls query
        /// the database and would not see unsaved rows.
        /// </summary>
        internal static async Task EnsurePopulatedAsync(IApplicationBuilder app, IWebHostEnvironment env)
        {
            ApplicationDbContext context = app.ApplicationServices.GetRequiredService<ApplicationDbContext>();
            if (CanMigrate(context) == false)
            {
                return;
            }
            // Applies every pending migration, so the tables queried below exist even on a fresh
            // database.
            context.Database.Migrate();
            // Seeds the four known keys only when the table has no rows at all: the versions as
            // 0.0.0 and printing settings as an empty string. A table that already holds some rows
            // gets no missing keys filled in.
            if (!context.ApplicationConfiguration.Any())
            {
                context.ApplicationConfiguration.Add(new ApplicationConfiguration(ApplicationConfiguration.WEB_VERSION, "0.0.0"));
                context.ApplicationConfiguration.Add(new ApplicationConfiguration(ApplicationConfiguration.NOTIFICATION_VERSION, "0.0.0"));
                context.ApplicationConfiguration.Add(new ApplicationConfiguration(ApplicationConfiguration.DESKTOP_VERSION, "0.0.0"));
                context.ApplicationConfiguration.Add(new ApplicationConfiguration(ApplicationConfiguration.PRINTING_SETTINGS, ""));
                await context.SaveChangesAsync();
            }
            // Runs on every start and overwrites WEB_VERSION with the running assembly's version,
            // so it relies on that row existing.
            UpdateVersion(context);
            // role admina
            UserManager<AppUser> _userManager = app.ApplicationServices.GetRequiredService<UserManager<AppUser>>();
            RoleManager<IdentityRole> rolesManager = app.ApplicationServices.GetRequiredService<RoleManager<IdentityRole>>();
            // Roles are added straight through the context with NormalizedName set by hand,
            // because Identity looks roles up by the normalized form.
            if (!context.Roles.Any())
            {
                context.Roles.Add(new IdentityRole { Name = "Admin", NormalizedName = "ADMIN" });
                context.Roles.Add(new IdentityRole { Name = "Podgląd", NormalizedName = "PODGLAD" });
                await context.SaveChangesAsync();
            }
            // Counter passed by ref to NewPermision. The eleven permissions below receive Ordinal
            // 1 through 11 in listing order.
            int ordinal = 1;
            if (!context.Permissions.Any())
            {
                context.Permissions.AddRange(new List<Permission>() { 
                    NewPermision(Permission.CathegoryType.ADMIN, Permission.SymbolType.AD_ADMIN, "Administrator", "możliwość wykonania wszystkich operacji w ramach całej aplikacji", ref ordinal),

                    NewPermision(Permission.CathegoryType.DASHBOARDY, Permission.SymbolType.DA_PODGLAD, "Podgląd", "możliwość tylko i wyłącznie podglądu udostępnionych dashboardów", ref ordinal),
                    NewPermision(Permission.CathegoryType.DASHBOARDY, Permission.SymbolType.DA_EDYCJA, "Edycja", "możliwość dopisania, edycji i usunięcia swojego dashboardu", ref ordinal),

                    NewPermision(Permission.CathegoryType.ADHOC, Permission.SymbolType.AN_PODGLAD, "Podgląd", "możliwość tylko i wyłącznie podglądu udostępnionych analiz ad-hoc", ref ordinal),
                    NewPermision(Permission.CathegoryType.ADHOC, Permission.SymbolType.AN_EDYCJA, "Edycja", "możliwość dopisania, edycji i usunięcia swojej analizy ad-hoc", ref ordinal),

                    NewPermision(Permission.CathegoryType.ARKUSZE, Permission.SymbolType.AR_PODGLAD, "Podgląd", "możliwość tylko i wyłącznie podglądu udostępnionych arkuszy", ref ordinal),
                    NewPermision(Permission.CathegoryType.ARKUSZE, Permission.SymbolType.AR_EDYCJA, "Edycja", "możliwość dopisania, edycji i usunięcia swojego arkusza", ref ordinal),

                    NewPermision(Permission.CathegoryType.RAPORTY, Permission.SymbolType.RA_PODGLAD, "Podgląd", "możliwość tylko i wyłącznie podglądu udostępnionych raportów", ref ordinal),
                    NewPermision(Permission.CathegoryType.RAPORTY, Permission.SymbolType.RA_EDYCJA, "Edycja", "możliwość dopisania, edycji i usunięcia swojego raportu", ref ordinal),

                    NewPermision(Permission.CathegoryType.POWIADOMIENIA, Permission.SymbolType.PO_PODGLAD, "Podgląd", "możliwość tylko i wyłącznie podglądu udostępnionych powiadomień", ref ordinal),
                    NewPermision(Permission.CathegoryType.POWIADOMIENIA, Permission.SymbolType.PO_EDYCJA, "Edycja", "możliwość dopisania, edycji i usunięcia swojego powiadomienia", ref ordinal)
                });
                await context.SaveChangesAsync();
            }

            // Checked separately so that a database already holding the first eleven permissions
            // also receives ZD_DEFINICJA. The counter is reset to 12 to continue after them.
            if (!context.Permissions.Any(x => x.Symbol == Permission.SymbolType.ZD_DEFINICJA))
            {
                ordinal = 12;
                context.Permissions.AddRange(new Permission[] {
                    NewPermision(Permission.CathegoryType.ZRODLA_DANCYH, Permission.SymbolType.ZD_DEFINICJA, "Defnicja", "możliwość dopisania, edycji i usunięcia źródła danych", ref ordinal)
                });
                await context.SaveChangesAsync();
            }

            AppUser user;

            // The supervisor account is created only when no user exists at all. Supervisor.Login
            // fills the names and Supervisor.Password is the password.
            if (!context.Users.Any())
            {
                user = new AppUser() { FirstName = Supervisor.Login, LastName = "", UserName = Supervisor.Login, DisplayName = Supervisor.Login, Email = Supervisor.Login + "@company.example" };
                // When creation fails, the account is skipped and startup continues without an
                // error.
                IdentityResult adminAdded = await _userManager.CreateAsync(user, Supervisor.Password);
                if (adminAdded.Succeeded)
                {
                    // After creation the e-mail and its normalized form are blanked. The account
                    // is then granted AD_ADMIN, which HasPermission treats as every permission,
                    // but only if that permission row was found.
                    user.EmailConfirmed = true;
                    user.Email = "";
                    user.NormalizedEmail = "";

                    Permission p = context.Permissions.FirstOrDefault(x => x.Symbol == Permission.SymbolType.AD_ADMIN);
                    if (p != null)
                    {
                        user.AdmitedPermissions.Add(new UserPermission() { PermissionId = p.Id });
                    }
                    await context.SaveChangesAsync();
                }
            }
            // When env.IsDemo() is true, a demo account with the AD_ADMIN grant is added once,
            // identified by its user name.
            if (env.IsDemo())
            {
                if (!context.Users.Any(x => x.UserName == "demo"))
                {
                    user = new AppUser() { FirstName = "demo", LastName = "", UserName = "demo", DisplayName = "demo", Email = "demo@company.example" };
                    IdentityResult adminAdded = await _userManager.CreateAsync(user, "demo");
                    if (adminAdded.Succeeded)
                    {
                        user.EmailConfirmed = true;
                        Permission p = context.Permissions.FirstOrDefault(x => x.Symbol == Permission.SymbolType.AD_ADMIN);
                        if (p != null)
                        {
                            user.AdmitedPermissions.Add(new UserPermission() { PermissionId = p.Id });
                        }
                        await context.SaveChangesAsync();
                    }
                }
            }
        }

        private static void UpdateVersion(ApplicationDbContext context)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            Version version = asm.GetName().Version;
            string webVersion = $"{version.Major}.{version.Minor}.{version.Build}";
            ApplicationConfiguration config = context.ApplicationConfiguration.FirstOrDefault(x => x.Key == ApplicationConfiguration.WEB_VERSION);
            config.Value = webVersion;
            context.SaveChanges();
        }

        /// <summary>
        /// Gate checked before migrating. It returns true, so EnsurePopulatedAsync always
        /// continues.
        /// </summary>
        private static bool CanMigrate(ApplicationDbContext context)
        {
            return true;
        }

        private static bool CheckVersion(ApplicationDbContext context)
        {
            string dbVersion = "";
            if (!context.Database.GetAppliedMigrations().Any() || !context.ApplicationConfiguration.Any()) { return true; }
            dbVersion = context.ApplicationConfiguration.FirstOrDefault(x => x.Key == ApplicationConfiguration.WEB_VERSION)?.Value;
            Assembly asm = Assembly.GetExecutingAssembly();
            Version version = asm.GetName().Version;
            string webVersion = $"{version.Major}.{version.Minor}.{version.Build}";

            int[] bits = dbVersion.Split('.').Select(x => int.Parse(x)).ToArray();
            Version dbOekVersion = new Version(bits[0], bits[1], bits[2], 0);

            if (version < dbOekVersion)
            {
                throw new Exception($"Wykryto niezgodność wersji bazy danych (v.{dbVersion}) z wersją serwera aplikacji (v.{webVersion}).\n" +
                $"Zainstaluj wersję {dbVersion} (lub wyższą) serwera aplikacji ELLATRO BI.");
            }
            return true;
        }

        /// <summary>
        /// Builds an unsaved Permission and advances the caller's counter. Calls that start from 1
        /// number their results 1, 2, 3 and so on.
        /// </summary>
        private static Permission NewPermision(Permission.CathegoryType cathegory, Permission.SymbolType symbol, string name, string description, ref int ordinal)
        {
            return new Permission()
            {
                Ordinal = ordinal++,
                Cathegory = cathegory,
                Symbol = symbol,
                Name = name,
                Description = description
            };
        }
    }
}
