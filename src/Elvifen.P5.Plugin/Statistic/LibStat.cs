using Elvifen.P5.Plugin.Constants;
using Elvifen.P5.Plugin.FirmwareLib;
using GALSAREN.Plugin.Statistic;
using GALSAREN.Plugin.Statistic.V2;
using GALSAREN.StatisticTypes.Enums;
using System.Runtime.InteropServices;
using System.Text;

namespace Elvifen.P5.Plugin.Statistic
{
    /// <summary>
    /// Every import uses Cdecl and takes the log handle first. Struct and enum arguments must match
    /// the native layout exactly. The bool results use the default 4-byte BOOL marshalling.
    /// statistic_selectPeriod takes IntPtr so that IntPtr.Zero can leave the start or end open.
    /// Each StringBuilder needs a capacity of at least the size argument, because the native side
    /// may write up to that many characters.
    /// </summary>
    public static class LibStat
    {
        /// <summary>
        /// DllImport needs a compile-time constant, so every import shares this name and renaming
        /// the library means changing only this line.
        /// </summary>
        private const string LibName = "libpts.dll";

        #region dll methods

        /// <summary>
        /// Get the Recording period for the logfile denoted by handle.
        /// The result denotes the first and last Datetime in the log that have valid data.
        /// </summary>
        /// <returns>TRUE if valid dates found. false otherwise.</returns>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool statistic_recordingPeriod(System.IntPtr handle, ref P5DateTimeStruct start, ref P5DateTimeStruct end);

        /// <summary>
        /// Set the ranges from start to end in the logfile that should be used for the next calculation.
        /// Can be all in the logfile or part of the Logfile. (A null marks the end/begin) throw away all previously selected ranges.
        /// </summary>
        ///
        /// <param name="start"> Pointer to DateTime object that defines when to start. Can be NULL to denote logfile beginning.</param>
        /// <param name="end">Pointer to DateTime object that defines when to end. Can be NULL to denote logfile end.</param>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void statistic_selectPeriod(System.IntPtr handle, System.IntPtr start, System.IntPtr end);

        /// <summary>
        /// Calculate a statistic value taking the previously specified calculation options into consideration.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool statistic_value(System.IntPtr handle, StatisticId statisticId, Program program, CalculationOption complianceOption, uint threshold, ref ResultVariant result);

        /// <summary>
        /// Get a string of concatenated therapy start and end times for the currently loaded logfile.
        /// Format "2010-11-15T20:28:06;2010-11-15T21:56:31;\0"
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int statistic_therapyPeriods(System.IntPtr handle, StringBuilder buffer, int size);

        /// <summary>
        /// Find and return the start and end for the period with a given length (in full days) that has the best therapy compliance.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int statistic_bestCompliancePeriod(System.IntPtr handle, int days, CalculationOption complianceOption, uint threshold, ref P5DateTimeStruct start, ref P5DateTimeStruct end);

        /// <summary>
        /// Returns the number of records(if results given back) for a given statistic.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int statistic_usageDays(System.IntPtr handle, StatisticId id, Program program, CalculationOption complianceOption, uint threshold, StringBuilder buffer, int size);

        #endregion dll methods
    }
}
