using DevExpress.XtraPrinting;
using Newtonsoft.Json;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Weldemex.BI.Data.Service
{
    public static class PermissionService
    {
        private static string currentUserName;
        /// <summary>
        /// Cookies are matched by prefix with StartsWith, so the first cookie whose name begins
        /// with this text is taken.
        /// </summary>
        private const string AuthorizationCookieName = "ELLATRO_BI.Identity.Application";
        /// <summary>
        /// A relative path resolved against the client's BaseAddress. It is used both to post the
        /// credentials and to read cookies back for the same URI.
        /// </summary>
        private const string signInUri = "/api/User/Permissions";

        public static string CurentUserName
        {
            get { return currentUserName; }
            // Also copies the name into PrintingSystemBase.UserName, the static user name used by
            // DevExpress printing.
            set
            {
                currentUserName = value;
                PrintingSystemBase.UserName = value;
            }
        }

        public static string CurentUserId { get; set; }

        public static byte[] UserImage { get; set; }

        /// <summary>
        /// Caches display names by user id. Only successful lookups are stored, so an unknown id
        /// queries the database on every call.
        /// </summary>
        private static Dictionary<string, string> DisplayNames = new Dictionary<string, string>();

        /// <summary>
        /// Starts empty, so every check that needs a symbol fails until SetPermissions or
        /// SetIsAdmin replaces the whole list.
        /// </summary>
        public static List<SymbolType> PermissionsSymbol { get; private set; } = new List<SymbolType>();

        /// <summary>
        /// Posts the credentials as JSON and blocks on the async calls. On success it returns the
        /// deserialized response after checking the license and capturing the identity cookie.
        /// Failures become exceptions: 401 means a wrong login or password, 403 carries the
        /// server's body text or a default message, and any other status gives a generic
        /// cannot-connect message.
        /// </summary>
        public static PermissionResponse SignIn(string userName, string password)
        {
            // A new container for each sign-in. GetServerAppClient also puts any earlier identity
            // cookie into it, so a cookie from an earlier session can be found here again.
            var cookies = new CookieContainer();

            using (var client = GetServerAppClient(cookies))
            {
                var json = JsonConvert.SerializeObject(new PermissionRequest { UserName = userName, Password = password });
                var response = client.PostAsync(signInUri, new StringContent(json, Encoding.UTF8, "application/json")).GetAwaiter().GetResult();

                if (response.IsSuccessStatusCode)
                {
                    var permissionResponse = JsonConvert.DeserializeObject<PermissionResponse>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());

                    if (!permissionResponse.LicenseIsActive)
                        throw new LicenseIsNotActiveException();

                    var uri = new Uri(client.BaseAddress, signInUri);
                    var responseCookies = cookies.GetCookies(uri).Cast<Cookie>();
                    // FirstOrDefault gives null when no cookie matches, and later clients then
                    // send no identity cookie.
                    AuthenticateService.IdentityCookie = responseCookies.FirstOrDefault(x => x.Name.StartsWith(AuthorizationCookieName));

                    return permissionResponse;
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new LoadPermissionException("Błedny login lub hasło.");

                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    var message = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    throw new LoadPermissionException(string.IsNullOrEmpty(message) ? "Serwer nie zezwala na logowanie." : message);
                }

                throw new LoadPermissionException("Nie udało się połączyć z serwerem aplikacji.");
            }
        }

        /// <summary>
        /// Signs in, then applies the result step by step: default dashboard, user name (the
        /// display name, or the login name when it is empty), id, avatar, decoded connection
        /// string, and then AuthenticateService.Run. A failure partway through leaves the earlier
        /// steps applied. For example, a null Avatar makes FromBase64String throw after the name
        /// and id are already set.
        /// </summary>
        public static (List<SymbolType>, List<int>, List<string>) GetPermissionAndTeams(string userName, string password)
        {
            try
            {
                var response = SignIn(userName, password);

                DataService.DefaultDashboard = response.DefaultDashboard;
                CurentUserName = string.IsNullOrEmpty(response.DisplayName) ? response.UserName : response.DisplayName;
                CurentUserId = response.UserId;
                UserImage = Convert.FromBase64String(response.Avatar);
                // The server sends the connection string as Base64 of UTF-8 text, and it is
                // decoded before being handed to LocalInfo.
                LocalInfo.SetConnStrDBMS(Encoding.UTF8.GetString(Convert.FromBase64String(response.Connection)));
                AuthenticateService.Run();

                // Enum.Parse is case-sensitive. A permission name the client's SymbolType lacks
                // throws, and the general catch turns that into the generic login error.
                var permissions = response.Permissions
                    .Select(x => (SymbolType)Enum.Parse(typeof(SymbolType), x))
                    .ToList();

                return (permissions, response.Teams, response.Users);
            }
            catch (LoadPermissionException ex)
            {
                Log.Error(ex);
                throw;
            }
            catch (LicenseIsNotActiveException ex)
            {
                Log.Error(ex);
                throw;
            }
            catch (Exception ex)
            {
                var message = "Wystąpił błąd podczas logowania.";
                Log.Error(ex, message);
                throw new SmException(message);
            }
        }

        /// <summary>
        /// Any error, including a null userId, is logged and gives "". An unknown user also gives
        /// "" and is not cached.
        /// </summary>
        internal static string GetDisplayName(string userId)
        {
            try
            {
                if (DisplayNames.ContainsKey(userId))
                    return DisplayNames[userId];

                using (var context = ApplicationDbContext.GetInstance())
                {
                    var user = context.UserQuery.FirstOrDefault(x => x.Id == userId);

                    if (user != null)
                        return DisplayNames[userId] = user.DisplayName;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return "";
        }

        public static void SetPermissions()
        {
            // Uses the stored credentials. If sign-in throws, the assignments below do not run and
            // the earlier permissions stay in place.
            var (permissions, teams, users) = GetPermissionAndTeams(LocalInfo.GetUser(), LocalInfo.GetPassword());

            PermissionsSymbol = permissions;
            DataPermissionService.Teams = teams;
            DataPermissionService.Users = users;
        }

        /// <summary>
        /// Compares enum names by prefix. For example, "AN_" matches both AN_PODGLAD and AN_EDYCJA.
        /// Admin always passes.
        /// </summary>
        public static bool HavePermissionStartsWith(string startsWith)
        {
            if (IsAdmin())
                return true;

            var permissions = PermissionsSymbol;
            if (permissions == null)
                return false;

            return permissions.Any(x => x.ToString().StartsWith(startsWith));
        }

        public static bool HaveDashboardPermission(params SymbolType[] enumPermissions)
        {
            // DA_EDYCJA and AD_ADMIN are always accepted. With no arguments the check passes for
            // dashboard editors and admins only.
            var permissions = new List<SymbolType> { SymbolType.DA_EDYCJA, SymbolType.AD_ADMIN };
            permissions.AddRange(enumPermissions);

            foreach (var permission in permissions)
            {
                if (PermissionsSymbol?.Contains(permission) == true)
                    return true;
            }

            return false;
        }

        public static void SetIsAdmin()
        {
            // Replaces every other permission with AD_ADMIN alone. Checks built on IsAdmin or
            // HavePermission then pass, apart from the unmapped document types below.
            PermissionsSymbol = new List<SymbolType> { SymbolType.AD_ADMIN };
        }

        public static bool IsAdmin()
        {
            return PermissionsSymbol?.Contains(SymbolType.AD_ADMIN) ?? false;
        }

        internal static bool HavePermission(params SymbolType[] enumPermissions)
        {
            // AD_ADMIN is always added, so an admin passes. With no arguments this is the same as
            // IsAdmin.
            var permissions = new List<SymbolType> { SymbolType.AD_ADMIN };
            permissions.AddRange(enumPermissions);

            foreach (var permission in permissions)
            {
                if (PermissionsSymbol?.Contains(permission) == true)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Maps each document type to its edit symbol. Any other type gives false, even for an
        /// admin.
        /// </summary>
        private static bool HaveEditPermission(DocumentType documentType)
        {
            switch (documentType)
            {
                case DocumentType.Analysis:
                    return HavePermission(SymbolType.AN_EDYCJA);
                case DocumentType.Report:
                    return HavePermission(SymbolType.RA_EDYCJA);
                case DocumentType.Sheet:
                    return HavePermission(SymbolType.AR_EDYCJA);
                case DocumentType.Notification:
                    return HavePermission(SymbolType.PO_EDYCJA);
                default:
                    return false;
            }
        }

        public static bool CanOpen(SmEntity entity, DocumentType documentType)
        {
            // Rejects a null entity and one whose Id is 0.
            if (entity == null || entity.Id == 0)
                return false;

            if (IsAdmin())
                return true;

            // Viewing needs either the view symbol or the edit symbol of the type. Unlisted types
            // fall through to false.
            switch (documentType)
            {
                case DocumentType.Analysis:
                    return HavePermission(SymbolType.AN_PODGLAD, SymbolType.AN_EDYCJA);
                case DocumentType.Report:
                    return HavePermission(SymbolType.RA_PODGLAD, SymbolType.RA_EDYCJA);
                case DocumentType.Sheet:
                    return HavePermission(SymbolType.AR_PODGLAD, SymbolType.AR_EDYCJA);
                case DocumentType.Notification:
                    return HavePermission(SymbolType.PO_PODGLAD, SymbolType.PO_EDYCJA);
            }

            return false;
        }

        public static bool CanCreateNewAnalysis()
        {
            return HavePermission(SymbolType.AN_EDYCJA);
        }

        public static bool CanCreateNewReport()
        {
            return HavePermission(SymbolType.RA_EDYCJA);
        }

        public static bool CanCreateNewSpreadsheet()
        {
            return HavePermission(SymbolType.AR_EDYCJA);
        }

        public static bool CanCreateNewNotification()
        {
            return HavePermission(SymbolType.PO_EDYCJA);
        }

        public static bool CanShare(SmEntity entity, DocumentType documentType)
        {
            // && binds tighter than ||, so the check passes for an admin, or for a user who is
            // among DataPermissionService.Users as the entity's author and who has edit permission
            // for the type. For example, a user with RA_EDYCJA on a report by an author outside
            // Users gets false. CanChangeName, CanEdit and CanDelete use the same rule.
            return entity != null && entity.Id != 0 && (IsAdmin() || DataPermissionService.Users.Contains(entity.AuthorId) && HaveEditPermission(documentType));
        }

        public static bool CanChangeName(SmEntity entity, DocumentType documentType)
        {
            return entity != null && entity.Id != 0 && (IsAdmin() || DataPermissionService.Users.Contains(entity.AuthorId) && HaveEditPermission(documentType));
        }

        public static bool CanEdit(SmEntity entity, DocumentType documentType)
        {
            return entity != null && entity.Id != 0 && (IsAdmin() || DataPermissionService.Users.Contains(entity.AuthorId) && HaveEditPermission(documentType));
        }

        public static bool CanDelete(SmEntity entity, DocumentType documentType)
        {
            return entity != null && entity.Id != 0 && (IsAdmin() || DataPermissionService.Users.Contains(entity.AuthorId) && HaveEditPermission(documentType));
        }

        internal static bool CanEditDataSource(DataSource entity)
        {
            // Any one of the three edit symbols is enough, together with the same authorship rule.
            return entity != null && entity.Id != 0 && (IsAdmin() || DataPermissionService.Users.Contains(entity.AuthorId) && HavePermission(SymbolType.AN_EDYCJA, SymbolType.AR_EDYCJA, SymbolType.RA_EDYCJA));
        }

        public static bool CanEditCatalog(Catalog entity)
        {
            // Checks authorship only, with no permission symbol needed.
            return entity != null && entity.Id != 0 && (IsAdmin() || DataPermissionService.Users.Contains(entity.AuthorId));
        }

        internal static bool CanDeleteCatalog(Catalog catalog)
        {
            // Unlike CanEditCatalog it does not check Id, so a catalog with Id 0 can pass.
            return catalog != null && (IsAdmin() || DataPermissionService.Users.Contains(catalog.AuthorId));
        }

        public static bool CanRunSendNowNotification(Notification notification)
        {
            // Viewing or editing notifications is enough to send one now.
            return HavePermission(SymbolType.PO_PODGLAD, SymbolType.PO_EDYCJA);
        }

        /// <summary>
        /// Returns an empty list on a non-success status, without logging, and on any exception,
        /// with logging.
        /// </summary>
        internal static List<Dashboard> GetDashboards()
        {
            try
            {
                using (var client = GetServerAppClient())
                {
                    var response = client.GetAsync("/api/User/GetDashboards").GetAwaiter().GetResult();

                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<List<Dashboard>>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return new List<Dashboard>();
        }

        /// <summary>
        /// The caller owns and disposes the client, and the handler is disposed with it. Any
        /// identity cookie from an earlier sign-in is added so requests are authenticated.
        /// </summary>
        public static HttpClient GetServerAppClient(CookieContainer cookies)
        {
            if (cookies == null)
                throw new ArgumentNullException("CookieContainer is required.");

            var handler = new HttpClientHandler();
            handler.CookieContainer = cookies;

            if (AuthenticateService.IdentityCookie != null)
                cookies.Add(AuthenticateService.IdentityCookie);

            var client = new HttpClient(handler, true) { BaseAddress = new Uri(LocalInfo.ServerApp) };
            client.DefaultRequestHeaders.UserAgent.Clear();
            // Spaces are replaced because a User-Agent product token cannot contain them. For
            // example, "My App" is sent as "My_App".
            client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(LocalInfo.ApplicationExeName.Replace(" ", "_"), LocalInfo.AppFullVersion));

            return client;
        }

        /// <summary>
        /// A new container for each call, so only the identity cookie carries over between calls.
        /// </summary>
        public static HttpClient GetServerAppClient()
        {
            return GetServerAppClient(new CookieContainer());
        }

        /// <summary>
        /// Its message is meant for the user, and GetPermissionAndTeams rethrows it unchanged.
        /// </summary>
        public class LoadPermissionException : SmException
        {
            public LoadPermissionException(string message) : base(message)
            {
            }
        }

        public class JwtRequest
        {
            public string UserName { get; set; }
            public string Password { get; set; }
        }

        public class JwtResponse
        {
            public DateTime Date { get; set; }
            public string Token { get; set; } = "";
        }
    }

    /// <summary>
    /// Thrown by SignIn when the server reports an inactive license, and rethrown unchanged by
    /// GetPermissionAndTeams.
    /// </summary>
    public class LicenseIsNotActiveException : SmException
    {
        public LicenseIsNotActiveException()
        {
        }
    }

    public class AnyAdminUserException : SmException
    {
        public AnyAdminUserException()
        {
        }
    }
}
