/*
 * Implements permission-based authorization. Each delegate in Policy adds one
 * PermissionRequirement naming a permission symbol. PermissionHandler then decides that
 * requirement from the signed-in user's dashboard permissions, loaded through the users
 * repository. Sessions carrying an AdminSession claim are confined to AD_ADMIN requirements. Other
 * users' permissions form a ladder: AD_ADMIN satisfies every requirement, DA_EDYCJA satisfies all
 * but AD_ADMIN, and any other symbol must be held directly, while a null symbol only needs a
 * signed-in user.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using static Weldemex.Dashboard.Data.Models.Permission;
using Weldemex.Dashboard.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Authorization
{
    public class PermissionRequirement : IAuthorizationRequirement
    {
        /// <summary>
        /// Jeśli wartość klasy jest równa null to przepuszczamy użytkownika automatycznie
        /// </summary>
        public SymbolType? PermissionSymbol { get; set; }

        public PermissionRequirement(SymbolType? symbol)
        {
            PermissionSymbol = symbol;
        }
    }

    public class PermissionHandler : AuthorizationHandler<PermissionRequirement>
    {
        private readonly IUsersRepository usersRepository;
        private readonly SignInManager<AppUser> signInManager;

        public PermissionHandler(IUsersRepository usersRepository, SignInManager<AppUser> signInManager)
        {
            this.usersRepository = usersRepository;
            this.signInManager = signInManager;
        }

        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, PermissionRequirement requirement)
        {
            // Unauthenticated users fail before any permission lookup, and this includes the
            // null-symbol default policy.
            if (!signInManager.IsSignedIn(context.User))
            {
                context.Fail();
                return;
            }

            // Only the presence of a claim of this type matters; its value is never read.
            var isAdmin = context.User.Claims.FirstOrDefault(x => x.Type == "AdminSession");

            List<SymbolType> permissionList = await usersRepository.GetDashboardPermissionAsync(context.User);
            bool success = false;
            // An admin session succeeds only for AD_ADMIN and fails with a reason for every other
            // requirement, including the null default one, so such a session cannot pass ordinary
            // dashboard policies.
            if (isAdmin != null)
            {
                if (requirement.PermissionSymbol == SymbolType.AD_ADMIN)
                {
                    context.Succeed(requirement);
                }
                else
                {
                    context.Fail(new AuthorizationFailureReason(this, "Dostęp tylko do sekcji administracyjnej."));
                }
                return;
            }

            if (requirement.PermissionSymbol == null)
            {
                success = true;
            }
            else if (requirement.PermissionSymbol == SymbolType.AD_ADMIN)
            {
                if (permissionList.Contains(requirement.PermissionSymbol.Value))
                    success = true;
            }
            else if (requirement.PermissionSymbol == SymbolType.DA_EDYCJA)
            {
                if (permissionList.Contains(requirement.PermissionSymbol.Value) || permissionList.Contains(SymbolType.AD_ADMIN))
                    success = true;
            }
            else
            {
                // Example: a DA_PODGLAD requirement passes for a user holding only DA_EDYCJA, but
                // a DA_EDYCJA requirement fails for a user holding only DA_PODGLAD.
                if (permissionList.Contains(requirement.PermissionSymbol.Value) || permissionList.Contains(SymbolType.DA_EDYCJA) || permissionList.Contains(SymbolType.AD_ADMIN))
                    success = true;
            }

            if (success)
            {
                context.Succeed(requirement);
            }
            else
            {
                // Calling Fail makes the whole authorization fail, even if another handler
                // succeeds for the same requirement.
                context.Fail();
            }
        }
    }

    public static class Policy
    {
        /// <summary>
        /// Requires DA_EDYCJA, which holders of AD_ADMIN also pass through the handler's ladder.
        /// </summary>
        public static Action<AuthorizationPolicyBuilder> RequireDashboardAdmin = (policyBuilder) =>
        {
            policyBuilder.Requirements.Add(new PermissionRequirement(SymbolType.DA_EDYCJA));
        };

        public static Action<AuthorizationPolicyBuilder> RequireAplicationAdmin = (policyBuilder) =>
        {
            policyBuilder.Requirements.Add(new PermissionRequirement(SymbolType.AD_ADMIN));
        };

        public static Action<AuthorizationPolicyBuilder> RequirePreview = (policyBuilder) =>
        {
            policyBuilder.Requirements.Add(new PermissionRequirement(SymbolType.DA_PODGLAD));
        };

        /// <summary>
        /// A null symbol only demands a signed-in user without an admin session.
        /// </summary>
        public static Action<AuthorizationPolicyBuilder> DefaultPolicy = (policyBuilder) =>
        {
            policyBuilder.Requirements.Add(new PermissionRequirement(null));
        };
    }
}
