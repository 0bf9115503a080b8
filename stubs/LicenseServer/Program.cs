// Stand-in for the vendor's licence server (not reachable here). It always refuses: every endpoint that ELLATRO BI calls
// answers 403 with { success: false, message }. No licence or token is ever issued.
namespace LicenseServer
{
    public class Program
    {
        public const string Refusal = "Serwer licencji odmówił: brak licencji dla tej instalacji.";

        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls(builder.Configuration["Urls"] ?? "http://127.0.0.1:5101");
            var app = builder.Build();
            foreach (var path in new[] { "/api/Administrative/Login", "/api/Account/LoginWithSilentRegistration",
                "/api/Account/Refresh", "/api/Account/Logout", "/api/License/Activate" })
            {
                app.MapPost(path, () => Results.Json(new { success = false, message = Refusal }, statusCode: StatusCodes.Status403Forbidden));
            }
            return app;
        }
    }
}
