/*
 * Converts values from the firmware library into the host's types. A P5 date struct becomes a
 * DateTime or a block of unmanaged memory, and a result variant becomes a StatisticValue. JSON
 * event and alarm tokens become Incident objects, and a TimeSpan becomes nanoseconds. The methods
 * are static and independent and share no state.
 */
using System;
using System.Runtime.InteropServices;
using Elvifen.P5.Plugin.Constants;
using Elvifen.P5.Plugin.FirmwareLib;
using GALSAREN.Plugin;
using GALSAREN.Plugin.Statistic;
using GALSAREN.StatisticTypes.Enums;
using Newtonsoft.Json.Linq;

namespace Elvifen.P5.Plugin
{
    /// <summary>
    /// Converts the firmware library's types to the host's types.
    /// </summary>
    public static class TypeConverter
    {
        public static DateTime ToDateTime(P5DateTimeStruct dateTime)
        {
            // The result has unspecified kind; a field out of range, such as month 0, makes the
            // constructor throw ArgumentOutOfRangeException.
            return new DateTime((int)dateTime.year, (int)dateTime.month, (int)dateTime.day,
                (int)dateTime.hour, (int)dateTime.minute, (int)dateTime.second);
        }

        /// <summary>
        /// Copies the struct to unmanaged memory; the caller frees it with Marshal.FreeHGlobal.
        /// </summary>
        public static IntPtr MarshalP5DateTimeStruct(P5DateTimeStruct dateTime)
        {
            var pointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(P5DateTimeStruct)));
            // Passing false is correct because the block was just allocated and holds no earlier
            // structure to free.
            Marshal.StructureToPtr(dateTime, pointer, false);
            return pointer;
        }

        public static StatisticValue ToStatisticValue(ResultVariant result)
        {
            double value;
            // Each type tag reads its own field; Int and any tag not listed fall to IntValue.
            switch (result.TypeValue)
            {
                case ResultVariantType.Float:
                    value = result.FloatValue;
                    break;
                case ResultVariantType.Double:
                    value = result.DoubleValue;
                    break;
                case ResultVariantType.Bool:
                    value = result.BoolValue;
                    break;
                case ResultVariantType.UInt32:
                    value = result.UIntValue;
                    break;
                default:
                    value = result.IntValue;
                    break;
            }

            // The state is Valid for every variant type.
            return new StatisticValue { State = (int)ValueState.Valid, Value = value };
        }

        public static long ToNanoSeconds(TimeSpan span)
        {
            // One tick is 100 ns, so one second, 10,000,000 ticks, gives 1,000,000,000; spans
            // beyond about 292 years do not fit in a long.
            return span.Ticks * 100;
        }

        /// <summary>
        /// Reads the keys id, type and time, and End keeps default(DateTime); on a JObject a
        /// missing key gives null, and the ToObject call on it throws.
        /// </summary>
        public static Incident GetEventIncident(JToken eventToken)
        {
            return new Incident
            {
                Id = eventToken["id"].ToObject<int>(),
                Name = eventToken["type"].ToObject<string>(),
                Start = eventToken["time"].ToObject<DateTime>()
            };
        }

        /// <summary>
        /// Alarms read begin and end instead of time, so both ends of the incident are set.
        /// </summary>
        public static Incident GetAlarmIncident(JToken alarmToken)
        {
            return new Incident
            {
                Id = alarmToken["id"].ToObject<int>(),
                Name = alarmToken["type"].ToObject<string>(),
                Start = alarmToken["begin"].ToObject<DateTime>(),
                End = alarmToken["end"].ToObject<DateTime>()
            };
        }
    }
}
