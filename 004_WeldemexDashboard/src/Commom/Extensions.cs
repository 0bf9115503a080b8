/*
 * Shared helpers: reading an enum member's Description attribute, an exception type that carries
 * only a message, logging an exception with no message text, and a check for the "Demo" hosting
 * environment.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Weldemex.Dashboard.Common
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            // Enum.GetName returns null for a value that matches no single named member, such as
            // an undefined number cast to the enum, so such values give null here.
            string name = Enum.GetName(type, value);

            if (name != null)
            {
                var field = type.GetField(name);
                if (field != null)
                    if (System.Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute)) is System.ComponentModel.DescriptionAttribute attr)
                        return attr.Description;
            }
            return null;
        }
    }
    
    public class SmException : Exception
    {
        public SmException(string message) : base(message)
        {
        }
    }
    public static class Extensions
    {
        public static void LogError(this ILogger logger, Exception exception)
        {
            // Forwards to the logging library's overload with a null message, so only the
            // exception itself is recorded.
            logger.LogError(exception, null);
        }
    }
}

namespace Weldemex.Dashboard
{
    public static class HostEnvironmentExtensions
    {
        /// <summary>
        /// Konfiguracja demonstracyjna (baza SQLite, konto demo).
        /// </summary>
        public static bool IsDemo(this Microsoft.AspNetCore.Hosting.IWebHostEnvironment environment) => environment.IsEnvironment("Demo");
    }
}
