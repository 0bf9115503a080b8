/*
 * Entity for one sign-in session of a user. It holds a byte payload, expiry and last-activity
 * times, the sign-in date, a token pair with its expiry, and the outcome of the last refresh. It
 * also records the client address, operating system and browser details, and the application type.
 * ApplicationDbContext maps UserId to the user's Sessions collection.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Weldemex.Dashboard.Services;

namespace Weldemex.Dashboard.Data.Models
{
    public class UserSession
    {
        [Key]
        public Guid Id { get; set; }
        public string UserId { get; set; }
        public AppUser User { get; set; }
        public byte[] Value { get; set; }
        public DateTimeOffset? Expires { get; set; }
        public DateTimeOffset? LastActivity { get; set; }
        public DateTimeOffset SignInDate { get; set; }
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public DateTime TokenExpire { get; set; }
        public bool AdminSession { get; set; }
        public bool SucessRefresh { get; set; }
        public string ErrorMessage { get; set; }
        public string RemoteIpAddress { get; set; }
        public string OperatingSystem { get; set; }
        public string UserAgentFamily { get; set; }
        public string UserAgentVersion { get; set; }
        public ApplicationType ApplicationType { get; set; }
    }
}
