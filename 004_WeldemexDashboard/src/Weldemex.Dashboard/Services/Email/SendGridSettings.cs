/*
 * Holds the SendGrid API key, sender address and API host for EmailSender.
 */
namespace Weldemex.Dashboard.Services.Email
{
    public class SendGridSettings
    {
        public string ApiKey { get; set; }
        public string AddressFrom { get; set; }
        public string Host { get; set; }
    }
}
