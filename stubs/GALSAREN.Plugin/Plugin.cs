// Stand-in for the host's SDK assembly GALSAREN.Plugin (namespace GALSAREN.Plugin):
// only the types and members that the P5 plug-in uses.
using System;
using System.Reflection;
using log4net;

namespace GALSAREN.Plugin
{
    /// <summary>
    /// Versions of a plug-in class, read by the host.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginMetadataAttribute : Attribute
    {
        public string Version { get; set; }

        public uint InterfaceVersion { get; set; }

        public string AcceptanceVersion { get; set; }
    }

    /// <summary>
    /// A respiratory event, alarm or device event of a year file.
    /// </summary>
    public class Incident
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }
    }

    /// <summary>
    /// The host's log: writes the messages at or above LogLevel, handing on to log4net.
    /// The flag tells plug-in messages (true) from firmware output (false).
    /// </summary>
    public static class Logger
    {
        private static readonly string[] Levels = { "DEBUG", "INFO", "WARN", "ERROR" };

        public static string LogLevel { get; set; } = "INFO";

        public static void Debug(string message, bool isPluginMessage)
        {
            if (IsEnabled(0)) GetLog(isPluginMessage).Debug(message);
        }

        public static void Info(string message, bool isPluginMessage)
        {
            if (IsEnabled(1)) GetLog(isPluginMessage).Info(message);
        }

        public static void Warn(string message, bool isPluginMessage)
        {
            if (IsEnabled(2)) GetLog(isPluginMessage).Warn(message);
        }

        public static void Warn(string message, Exception exception, bool isPluginMessage)
        {
            if (IsEnabled(2)) GetLog(isPluginMessage).Warn(message, exception);
        }

        public static void Error(string message, Exception exception, bool isPluginMessage)
        {
            if (IsEnabled(3)) GetLog(isPluginMessage).Error(message, exception);
        }

        private static bool IsEnabled(int level)
        {
            var current = Array.IndexOf(Levels, (LogLevel ?? string.Empty).ToUpperInvariant());
            return level >= current;
        }

        private static ILog GetLog(bool isPluginMessage)
        {
            return LogManager.GetLogger(Assembly.GetExecutingAssembly(), isPluginMessage ? "Plugin" : "Firmware");
        }
    }
}
