/*
 * Wraps Serilog behind static level-named methods. A single logger is built lazily on first use
 * and also installed as Serilog's global logger. Trace and Info both write at Information level,
 * and the remaining methods map to the Serilog level of the same name. Every call goes through the
 * Logger property, so nothing needs configuring in advance.
 */
using Serilog;
using Serilog.Events;
using Weldemex.Util;
using System;
using System.Windows;

namespace Weldemex.BI.Framework
{
    public static class Log
    {
        private static Serilog.ILogger logger;
        private static Serilog.ILogger Logger
        {
            get
            {
                if (logger != null)
                    return logger;
                // The Debug minimum lets every level except Verbose through. Output goes to the
                // console and to a file under the user's application data folder. The file rolls
                // daily and the newest 30 files are kept.
                logger = new Serilog.LoggerConfiguration()
                    .MinimumLevel.Debug()
                    .WriteTo.Console()
                    .WriteTo.File(Environment.ExpandEnvironmentVariables("%APPDATA%/Weldemex.pl/ELLATRO BI Demo/Log/Desktop.txt"), rollingInterval: Serilog.RollingInterval.Day, retainedFileCountLimit: 30)
                    .CreateLogger();

                // Assigning the global logger makes code that calls Serilog's static Log directly
                // write to the same console and file sinks.
                Serilog.Log.Logger = logger;

                return logger;
            }
        }
        public static void SetupDatabaseTarget(string connStrDBMS)
        {
        }

        public static void Trace(string message)
        {
            // Trace has no separate level here. It writes at Information, the same as Info.
            Logger.Information(message);
        }
        public static void Trace(Exception exception, string message)
        {
            Logger.Information(exception, message);
        }

        public static void Debug(string message)
        {
            Logger.Debug(message);
        }
        public static void Debug(Exception exception, string message)
        {
            Logger.Debug(exception, message);
        }
        public static void Info(string message)
        {
            Logger.Information(message);
        }
        public static void Info(Exception exception, string message)
        {
            Logger.Information(exception, message);
        }

        public static void Warn(string message)
        {
            Logger.Warning(message);
        }

        public static void Warn(Exception exception, string message)
        {
            Logger.Warning(exception, message);
        }

        public static void Error(string message)
        {
            Logger.Error(message);
        }
        public static void Error(Exception exception)
        {
            // The exception's message is passed as a property value, not as the template, so
            // braces inside it are not read as placeholders. A null exception logs a null message.
            Logger.Error(exception, "{message}", exception?.Message);
        }

        public static void Error(Exception exception, string message)
        {
            Logger.Error(exception, message);
        }

        public static void Fatal(string message)
        {
            Logger.Fatal(message);
        }

        public static void Fatal(Exception exception, string message)
        {
            Logger.Fatal(exception, message);
        }
    }
}
