/*
 * A single native query that takes an incident type number and no handle. It returns a
 * DayOutlineArray by value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Elvifen.P5.Plugin.FirmwareLib
{
    [ExcludeFromCodeCoverage]
    internal static class LibIncidents
    {
        private const string LibName = "libpts.dll";

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern DayOutlineArray GetDayOutline(uint incidentType);
 
    }
}
