/*
 * Points the SevenZipSharp wrapper at the 7z.dll that sits next to the executing assembly. The
 * archive extraction in IncidentReader relies on this.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using GALSAREN.Plugin;
using SevenZip;

namespace Elvifen.P5.Plugin.ExtensionMethods
{
    [ExcludeFromCodeCoverage]
    public static class SevenZipBaseInitializer
    {
        public static void Init()
        {
            try
            {
                SevenZipBase.SetLibraryPath(Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "7z.dll"));
            }
            catch (Exception e)
            {
                // The failure is logged and not rethrown, so Init always returns and the caller
                // goes on to extraction with whatever library path is already set.
                Logger.Error("Could not set 7z library path. Most likely, this was already set by a different " +
                    "plugin - nothing to worry about in the first place.",
                    e, true);
            }
        }
    }
}
