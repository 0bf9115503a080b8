namespace Weldemex.Dashboard.Common
{
    /// <summary>
    /// Class responsable for sharing constants connected to claim types
    /// </summary>
    public static class LicenseClaimType
    {
        /// <summary>
        /// Token licence, jwt token.
        /// </summary>
        public const string Token = "Token";
        
        /// <summary>
        /// These values are claim type names. Changing one stops lookups of claims already issued
        /// under the old name.
        /// </summary>
        public const string RefreshToken = "RefreshToken";
        
        public const string ExpireTokenDate = "ExpireTokenDate";
        
        public const string ApplicationType = "ApplicationType";
        
        public const string AdminSession = "AdminSession";
    }
}
