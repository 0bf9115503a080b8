/*
 * Exception whose message HomeController.ErrorAsync shows to the user as it is, instead of its
 * generic text.
 */
using System;

namespace Weldemex.Dashboard.Controllers
{
    public class ApplicationHandledException : Exception
    { 
        public ApplicationHandledException(string cilentFriendlyMessage, Exception innerException = null) 
            : base(cilentFriendlyMessage, innerException)
        {
        }
    }
}
