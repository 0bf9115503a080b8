/*
 * Follows InnerException links to the deepest exception and returns its message. A null argument
 * gives null, and an exception without an inner one gives its own message.
 */
using System;

namespace Weldemex.BI.Framework
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Komunikat najgłębszego wyjątku wewnętrznego (przyczyny błędu).
        /// </summary>
        public static string GetInnerErrorMessage(Exception exception)
        {
            while (exception?.InnerException != null)
                exception = exception.InnerException;
            return exception?.Message;
        }
    }
}
