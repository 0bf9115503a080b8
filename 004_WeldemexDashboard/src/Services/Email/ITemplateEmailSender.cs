using Microsoft.AspNetCore.Identity.UI.Services;
using SendGrid.Helpers.Mail;
using Weldemex.Dashboard.Models;
using System;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Services.Email
{
    /// <summary>
    /// Extends IEmailSender from ASP.NET Core Identity UI, so it can stand in wherever Identity
    /// sends mail. It also adds SendGrid-specific sends. The overload with optionalPreperation lets
    /// the caller adjust the SendGridMessage before sending, for example to add attachments or
    /// headers. Pass null to send it as built. Each SendTemplate method covers one account event
    /// (lock, unlock, invite, installation, confirmation, password reset) and takes only that
    /// event's fields.
    /// </summary>
    public interface ITemplateEmailSender : IEmailSender
    {
        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="email">To</param>
        /// <param name="subject">Subject</param>
        /// <param name="htmlMessage">Message</param>
        /// <param name="optionalPreperation">Addjusts</param>
        /// <returns></returns>
        Task SendEmailAsync(string email, string subject, string htmlMessage, Action<SendGridMessage> optionalPreperation = null);

        /// <summary>
        /// Sends email with template.
        /// </summary>
        /// <param name="email">To</param>
        /// <param name="userName">Lock user account</param>
        /// <returns></returns>
        Task SendTemplateAccountLockAsync(string email, string userName);
        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="email">To</param>
        /// <param name="inviteLink">Invite link</param>
        /// <returns></returns>
        Task SendTemplateAccountRegisterAsync(string email, string inviteLink);
        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="email">To</param>
        /// <param name="userName">Unlock user account</param>
        /// <returns></returns>
        Task SendTemplateAccountUnlockAsync(string email, string userName);
        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="template">Template</param>
        /// <param name="model">Model</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        Task SendTemplatedEmailAsync(string email, string subject, string template, object model);
        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="email">To</param>
        /// <param name="userName">UserName</param>
        /// <param name="message">Info about application installation.</param>
        /// <param name="serverApp">Instalation for server part.</param>
        /// <param name="desktorpUrl">Url to intallation file.</param>
        /// <returns></returns>
        Task SendTemplateInstallationAsync(string email, string userName, string message, string serverApp, string desktorpUrl);

        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="email">To</param>
        /// <param name="userName">User name</param>
        /// <returns></returns>
        Task SendTemplateRegisterConfirmationAsync(string email, string userName);

        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="email">To</param>
        /// <param name="userName">User name</param>
        /// <returns></returns>
        Task SendTemplatePasswordResetAsync(string email, string userName, string resetLink);
    }
}
