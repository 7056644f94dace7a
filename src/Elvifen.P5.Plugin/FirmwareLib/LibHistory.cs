/*
 * History and statistics queries on a loaded handle. Each one fills a caller-supplied
 * StringBuilder of the stated size with JSON text and returns an int length. IncidentReader treats
 * a result larger than the size as the capacity needed and calls again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using Elvifen.P5.Plugin.Parameters.Constants;

namespace Elvifen.P5.Plugin.FirmwareLib
{
    [ExcludeFromCodeCoverage]
    public static class LibHistory
    {
        private const string LibName = "libpts.dll";

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int history_alarms(IntPtr handle, long timepoint, long duration,
            StringBuilder buffer, int size);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int history_events(IntPtr handle, long timepoint, long duration,
                StringBuilder buffer, int size);
        
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int statistic_config(IntPtr handle, DeviceProductType deviceProductType, StringBuilder buffer, int size);

    }
}
