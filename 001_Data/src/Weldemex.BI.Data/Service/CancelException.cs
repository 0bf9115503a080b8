/*
 * Signals from a session refresh that the worker was asked to cancel.
 */
using System;

namespace Weldemex.BI.Data.Service
{
    public class CancelException : Exception
    {
        public CancelException()
        {
        }
    }
}
