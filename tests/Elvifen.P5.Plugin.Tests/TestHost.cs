/*
 * Builds a temporary folder of test year files once per process by running the sqlite3 and 7z
 * command-line tools, and exposes their paths. It also creates plug-in classes by type from the
 * assembly holding P5StatisticReader. Reading any path property triggers the build, so tests need
 * no set-up call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Elvifen.P5.Plugin.Statistic;

namespace Elvifen.P5.Plugin.Tests
{
    /// <summary>
    /// Does the host's part: creates the plug-in classes from the plug-in assembly, and makes year files
    /// from the test data's SQL script.
    /// </summary>
    internal static class TestHost
    {
        public const string Password = "P5-secret";

        /// <summary>
        /// Lazy runs CreateYearFiles at most once, so all tests share one folder.
        /// </summary>
        private static readonly Lazy<string> Folder = new Lazy<string>(CreateYearFiles);

        public static string Database => Path.Combine(Folder.Value, "database.sqlite");

        public static string Archive => Path.Combine(Folder.Value, "year.7z");

        public static string AfterMidnightDatabase => Path.Combine(Folder.Value, "after-midnight.sqlite");

        public static T Create<T>()
        {
            // Single throws unless exactly one class in the plug-in assembly is assignable to T.
            var type = typeof(P5StatisticReader).Assembly.GetTypes()
                .Single(t => t.IsClass && typeof(T).IsAssignableFrom(t));
            return (T)Activator.CreateInstance(type);
        }

        private static string CreateYearFiles()
        {
            // The GUID gives each process its own folder.
            var folder = Path.Combine(Path.GetTempPath(), "p5-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            Run(folder, "sqlite3", $"database.sqlite \".read '{Path.Combine(data, "yearfile.sql")}'\"");
            Run(folder, "sqlite3", $"after-midnight.sqlite \".read '{Path.Combine(data, "after-midnight.sql")}'\"");
            // Must follow the sqlite3 runs, since it archives the database they create.
            Run(folder, "7z", $"a -p{Password} year.7z database.sqlite");
            return folder;
        }

        private static void Run(string folder, string command, string arguments)
        {
            var start = new ProcessStartInfo(command, arguments)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                // Draining output before waiting keeps a full pipe from blocking the child.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException($"{command} {arguments} failed");
            }
        }
    }
}
