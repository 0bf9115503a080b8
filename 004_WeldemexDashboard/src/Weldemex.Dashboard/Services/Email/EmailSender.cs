/*
 * Builds and sends HTML emails through SendGrid, either from a raw HTML body or from a Razor
 * template under /Views/EmailTemplates. The templated path renders the view to a string and
 * rewrites each <img> src to a cid: reference. It then hands the core send method a callback that
 * attaches the matching files from the web root's img/mail-template folder as inline parts. The
 * core method builds the message, lets the callback adjust it, posts it and turns a non-success
 * status into an exception. Both paths catch and log failures without rethrowing them.
 */
namespace Weldemex.Dashboard.Services.Email
{
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Identity.UI.Services;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;

    using SendGrid;
    using SendGrid.Helpers.Mail;

    using Weldemex.Dashboard.Models.Email;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    public class EmailSender : ITemplateEmailSender, IEmailSender
    {
        private readonly IViewRenderer viewRenderer;
        private readonly IWebHostEnvironment _env;
        private readonly SendGridSettings sendGrid;
        private readonly ILogger<EmailSender> logger;

        public EmailSender(IViewRenderer viewRenderer, IWebHostEnvironment environment, IOptions<SendGridSettings> sendGrid, ILogger<EmailSender> logger)
        {
            this.viewRenderer = viewRenderer;
            _env = environment;
            this.sendGrid = sendGrid.Value;
            this.logger = logger;
        }

        /// <summary>
        /// Sends the email asynchronous.
        /// </summary>
        /// <param name="email">The email.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="htmlMessage">The HTML message.</param>
        /// <param name="optionalPreperation">Action - optional message preperation.</param>
        /// <exception cref="System.Exception">Email send operation did not end successfully (status code: {response.StatusCode})</exception>
        public async Task SendEmailAsync(string email, string subject, string htmlMessage, Action<SendGridMessage> optionalPreperation = null)
        {
            try
            {
                var client = new SendGridClient(this.sendGrid.ApiKey, this.sendGrid.Host);
                var msg = this.PrepareMessage(email, subject, htmlMessage);

                // Runs after the message is built and before it is sent, so the templated path can
                // add its inline image attachments here.
                optionalPreperation?.Invoke(msg);

                var response = await client.SendEmailAsync(msg);
                if (response.IsSuccessStatusCode == false)
                {
                    // This exception is caught right below and only logged, so a rejected send
                    // ends quietly for the caller.
                    throw new Exception($"Email send operation did not end successfully (status code: {response.StatusCode})");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError($"Error occured while sending email to '{email}', with subject '{subject}'. Exception message: {ex.Message}");
            }
        }

        /// <summary>
        /// Sends the email asynchronous.
        /// </summary>
        /// <param name="email">The email.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="htmlMessage">The HTML message.</param>
        /// <exception cref="System.Exception">Email send operation did not end successfully (status code: {response.StatusCode})</exception>
        public Task SendEmailAsync(string email, string subject, string htmlMessage)
        {
            // Satisfies the three-argument IEmailSender signature by forwarding with no
            // preparation callback.
            return this.SendEmailAsync(email, subject, htmlMessage, null);
        }

        public async Task SendTemplatedEmailAsync(string email, string subject, string template, object model)
        {
            try
            {
                // The template name becomes a view path, e.g. "PasswordReset" renders
                // /Views/EmailTemplates/PasswordReset.cshtml with the given model.
                var htmlMessage = await this.viewRenderer.RenderToStringAsync($"/Views/EmailTemplates/{template}.cshtml", model);
                // Rewrites htmlMessage in place (hence ref) before it is sent, and returns the
                // images whose cid: references now appear in it.
                var replacedImages = this.ExtractImages(ref htmlMessage);

                await this.SendEmailAsync(email, subject, htmlMessage, (msg) =>
                {
                    foreach (var image in replacedImages)
                    {
                        // A missing file throws inside the callback, which the send method catches
                        // and logs, so no email goes out.
                        var bytes = System.IO.File.ReadAllBytes(this._env.WebRootPath + "/img/mail-template/" + image.FullName);
                        // The content id is the bare name, matching the cid:name written into the
                        // HTML, e.g. logo.png is attached with id logo and type image/png.
                        msg.AddAttachment(image.FullName, Convert.ToBase64String(bytes), $"image/{image.Extension}", "inline", image.Name);
                    }
                });
            }
            catch (Exception ex)
            {
                this.logger.LogError($"Error occured while sending templated email to '{email}', with subject '{subject}'. Exception message: {ex.Message}");
            }
        }

        /// <summary>
        /// Each template method only fixes the Polish subject line, the view name and the view
        /// model it fills.
        /// </summary>
        public Task SendTemplateAccountRegisterAsync(string email, string inviteLink)
        {
            return this.SendTemplatedEmailAsync(email, "Ellatro BI | Rejestracja konta", "AccountRegister", new AccountRegisterViewModel() { InviteLink = inviteLink });
        }

        public Task SendTemplateRegisterConfirmationAsync(string email, string userName)
        {
            return this.SendTemplatedEmailAsync(email, "Ellatro BI | Potwierdzenie rejestracji", "RegisterConfirmation", new CommonViewModel() { UserName = userName });
        }

        public Task SendTemplateInstallationAsync(string email, string userName, string message, string serverApp, string desktorpUrl)
        {
            return this.SendTemplatedEmailAsync(email, "Ellatro BI | Instalacja", "Installation", new CommonViewModel() { UserName = userName, Message = message, ServerApp = serverApp, DesktorpUrl = desktorpUrl });
        }
        public Task SendTemplateAccountLockAsync(string email, string userName)
        {
            return this.SendTemplatedEmailAsync(email, "Ellatro BI | Blokada konta", "AccountLock", new CommonViewModel() {UserName = userName });
        }
        public Task SendTemplateAccountUnlockAsync(string email, string userName)
        {
            return this.SendTemplatedEmailAsync(email, "Ellatro BI | Odblokowanie konta", "AccountUnlock", new CommonViewModel() { UserName = userName });
        }

        public Task SendTemplatePasswordResetAsync(string email, string userName, string resetLink)
        {
            return this.SendTemplatedEmailAsync(email, "Ellatro BI | Reset hasła", "PasswordReset", new PasswordResetViewModel() { UserName = userName, ResetLink = resetLink });
        }

        private List<FileDetails> ExtractImages(ref string htmlMessage)
        {
            var regex = new Regex(@"<img .*?src=(""|')(?<src>.*?)(?<!\\)(""|').*?>",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);

            var imageregex = new Regex(@"(?<name>[^\/]*)\.(?<ext>[^\s\/]*)$");
            var imageTags = new List<FileDetails>();

            int offset = 0;

            for (int i = 0; i < regex.Matches(htmlMessage).Count; i++)
            {
                try
                {
                    // Searching from offset skips tags already rewritten, since offset points just
                    // past the last inserted cid: text.
                    var imgtag = regex.Match(htmlMessage, offset).Groups["src"];
                    if (!imgtag.Success)
                    {
                        break;
                    }

                    var imgmatch = imageregex.Match(imgtag.Value);
                    var match = imgmatch.Groups["name"];

                    var ext = imgmatch.Groups["ext"];

                    var imageTag = new FileDetails()
                    {
                        Name = match.Value,
                        Extension = ext.Value,
                    };

                    // Removing and then inserting at the group's index swaps only the src value,
                    // keeping the quotes and the rest of the tag.
                    htmlMessage = htmlMessage.Remove(imgtag.Index, imgtag.Length);
                    htmlMessage = htmlMessage.Insert(imgtag.Index, $"cid:{imageTag.Name}");

                    imageTags.Add(imageTag);

                    offset = imgtag.Index + $"cid:{imageTag.Name}".Length;
                }
                catch(Exception ex)
                {
                    // An error in one tag is logged and the loop moves on to the next match.
                    this.logger.LogError(ex, ex.Message);
                }
            }

            return imageTags;
        }

        /// <summary>
        /// Builds a single-recipient message with the HTML body and a plain-text body made by
        /// deleting everything between &lt; and &gt;, e.g. "&lt;p&gt;Hi
        /// &lt;b&gt;there&lt;/b&gt;&lt;/p&gt;" becomes "Hi there".
        /// </summary>
        private SendGridMessage PrepareMessage(string email, string subject, string htmlMessage)
        {
            var from = new EmailAddress(this.sendGrid.AddressFrom, "ELLATRO BI");
            var to = new EmailAddress(email);
            var stripMessage = Regex.Replace(htmlMessage, "<[^>]*>", "");

            var msg = MailHelper.CreateSingleEmail(from, to, subject, stripMessage, htmlMessage);

            msg.SetClickTracking(true, true);

            return msg;
        }

        /// <summary>
        /// FullName joins Name and Extension with a dot and serves as both the file to read and the
        /// attachment's file name; Name alone is the content id.
        /// </summary>
        private struct FileDetails
        {
            public string Name;
            public string Extension;
            public string FullName { get { return $"{this.Name}.{this.Extension}"; } }
        }
    }
}
