// Stand-in for the SendGrid mail API server (not reachable here). POST /v3/mail/send takes the message that the SendGrid
// client sends (personalizations with to, subject, content, attachments) and writes it, as sent, to a .json file in the folder
// named by the setting MailFolder; it answers 202 like SendGrid. A request without an API key is refused with 401.
namespace SendGridServer
{
    public class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls(builder.Configuration["Urls"] ?? "http://127.0.0.1:5102");
            var folder = Path.GetFullPath(builder.Configuration["MailFolder"] ?? "mails");
            Directory.CreateDirectory(folder);
            var app = builder.Build();
            app.MapPost("/v3/mail/send", async (HttpRequest request) =>
            {
                if (!request.Headers.Authorization.ToString().StartsWith("Bearer "))
                {
                    return Results.Unauthorized();
                }
                using var reader = new StreamReader(request.Body);
                var message = await reader.ReadToEndAsync();
                await File.WriteAllTextAsync(Path.Combine(folder, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.json"), message);
                return Results.StatusCode(StatusCodes.Status202Accepted);
            });
            return app;
        }
    }
}
