/*
 * Extends Identity's SignInResult so a sign-in outcome can also carry a license-server error
 * message and code alongside the usual flags.
 */
using Microsoft.AspNetCore.Identity;

namespace Weldemex.Dashboard.Identity
{
    public class SmSignInResult : SignInResult
    {
        public const string UsersErrorCode = "users";


        public SmSignInResult() : base() { }

        public SmSignInResult(bool succeeded) : base()
        {
            this.Succeeded = succeeded;
        }

        /// <summary>
        /// Copies four Identity flags from an existing result; the subclass can set them through
        /// the base class's protected setters.
        /// </summary>
        public SmSignInResult(SignInResult signInResult) : base()
        {
            this.IsLockedOut = signInResult.IsLockedOut;
            this.Succeeded = signInResult.Succeeded;
            this.IsNotAllowed = signInResult.IsNotAllowed;
            this.RequiresTwoFactor = signInResult.RequiresTwoFactor;
        }

        public string ServerLicenseError { get; internal set; }
        public bool IsServerLicenseError { get; internal set; }

        public string ErrorCode { get; internal set; }

        /// <summary>
        /// Builds a failure marked IsServerLicenseError, while the lockout, not-allowed and
        /// two-factor flags stay false.
        /// </summary>
        internal static SmSignInResult GetLicenseErrorResult(string errorMessage, string errorCode)
        {
            return new SmSignInResult()
            {
                Succeeded = false,
                IsServerLicenseError = true,
                ServerLicenseError = errorMessage,
                ErrorCode = errorCode
            };
        }
    }
}
