/*
 * Offers the same level-named overloads as Log, from Trace to Fatal, with and without an
 * exception. These are internal members, so only code in this assembly can call them. Every body
 * is empty, so a call evaluates its arguments and returns without writing anything anywhere.
 */
using Weldemex.Util;
using System;

namespace Weldemex.BI.Framework
{
    public static class NLog
    {
        internal static void Trace(string message)
        {
        }

        internal static void Debug(string message)
        {
        }
        internal static void Info(string message)
        {
        }
        internal static void Info(Exception exception, string message)
        {
        }

        internal static void Warn(string message)
        {
        }

        internal static void Warn(Exception exception, string message)
        {
        }

        internal static void Error(string message)
        {
        }

        internal static void Error(Exception exception, string message)
        {
        }

        internal static void Fatal(string message)
        {
        }

        internal static void Fatal(Exception exception, string message)
        {
        }

        /// <summary>
        /// Unlike Log.Error(Exception), which logs the exception's message, this overload ignores
        /// the exception it receives.
        /// </summary>
        internal static void Error(Exception exception)
        {
        }

        internal static void Debug(Exception exception, string message)
        {
        }
        internal static void Trace(Exception exception, string message)
        {
        }
    }
}
