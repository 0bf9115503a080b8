/*
 * Exception type callers can catch apart from others, with the three usual constructors forwarding
 * to Exception.
 */
using System;

namespace Weldemex.BI.Framework
{
    public class SmException : Exception
    {
        public SmException() : base()
        {
        }

        public SmException(string message) : base(message) { }

        public SmException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
