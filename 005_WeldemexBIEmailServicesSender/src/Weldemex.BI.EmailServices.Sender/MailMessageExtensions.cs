/*
 * Converts a System.Net.Mail message into a SendGrid message. The plain-text body is passed in
 * separately, and the mail body is used as HTML content only when IsBodyHtml is set.
 */
using SendGrid.Helpers.Mail;
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace Weldemex.BI.EmailServices
{
    public static class MailMessageExtensions
    {
        /// <summary>
        /// Wiadomość SendGrid z wiadomości pocztowej: nadawca, odbiorcy, temat, treść (tekst i HTML) i załączniki plików
        /// </summary>
        public static SendGridMessage GetSendGridMessage(this MailMessage mail, string plainText)
        {
            var message = new SendGridMessage
            {
                From = Address(mail.From),
                Subject = mail.Subject,
                PlainTextContent = plainText,
                HtmlContent = mail.IsBodyHtml ? mail.Body : null
            };
            message.AddTos(mail.To.Select(Address).ToList());
            // CC and BCC lists are added only when the mail has entries for them.
            if (mail.CC.Count > 0)
                message.AddCcs(mail.CC.Select(Address).ToList());
            if (mail.Bcc.Count > 0)
                message.AddBccs(mail.Bcc.Select(Address).ToList());

            foreach (var attachment in mail.Attachments)
            {
                // Each attachment stream is read into memory from its current position and added
                // as Base64, with the attachment's media type.
                using (var content = new MemoryStream())
                {
                    attachment.ContentStream.CopyTo(content);
                    message.AddAttachment(attachment.Name, Convert.ToBase64String(content.ToArray()), attachment.ContentType.MediaType);
                }
            }
            return message;
        }

        /// <summary>
        /// MailAddress reports an unset display name as an empty string, which becomes null here so
        /// only the bare address is sent.
        /// </summary>
        private static EmailAddress Address(MailAddress address) => new EmailAddress(address.Address, address.DisplayName == "" ? null : address.DisplayName);
    }
}
