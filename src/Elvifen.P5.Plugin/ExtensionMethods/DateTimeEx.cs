/*
 * Converts a DateTime into the native date-time record. Each component is copied field by field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Elvifen.P5.Plugin.FirmwareLib;

namespace Elvifen.P5.Plugin.ExtensionMethods
{
    [ExcludeFromCodeCoverage]
    internal static class DateTimeEx
    {
        /// <summary>
        /// Copies the calendar and clock parts only. Milliseconds and DateTimeKind are dropped, and
        /// no time-zone conversion happens.
        /// </summary>
        internal static P5DateTimeStruct ToLibDateTimeObject(this DateTime dateTime)
        {
            return new P5DateTimeStruct
            {
                year = (uint) dateTime.Year,
                month = (uint) dateTime.Month,
                day = (uint) dateTime.Day,
                hour = (uint) dateTime.Hour,
                minute = (uint) dateTime.Minute,
                second = (uint) dateTime.Second
            };
        }
    }
}
