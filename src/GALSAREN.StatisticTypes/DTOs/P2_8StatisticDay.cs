/*
 * Holds one day's statistics as public settable properties: integer counts and durations, three
 * per-day series (two integer lists and one list of flags), plus the day's Date and a Parameters
 * string. The constructor starts all three lists empty, so a freshly built instance has no null
 * lists, though the public setters can still replace any of them with null later.
 */
using System;
using System.Collections.Generic;

namespace GALSAREN.StatisticTypes.DTOs
{
    public class P2_8StatisticDay
    {
        public P2_8StatisticDay()
        {
            Leakage = new List<int>();
            Pressure = new List<int>();
            UsagePattern = new List<bool>();
        }

        /// <summary>
        /// Integer properties start at 0 and nothing here marks them as set, so a value that was
        /// never filled in cannot be told apart from a measured zero.
        /// </summary>
        public int oAhi { get; set; }

        public int cAhi { get; set; }

        public int oAi { get; set; }

        public int cAi { get; set; }

        public int Usage { get; set; }

        public int HumidifierUsage { get; set; }

        public int DurationCyclicBreathing { get; set; }

        public List<int> Leakage { get; set; }

        public List<bool> UsagePattern { get; set; }

        public int Rera { get; set; }

        public int DurationFlattening { get; set; }

        public List<int> Pressure { get; set; }

        public int DurationSnore { get; set; }

        public DateTime Date { get; set; }

        public string Parameters { get; set; }

        public int AmbientTemperature { get; set; }

        public int DurationDeepSleep { get; set; }

        public int DurationSleepFragmentation { get; set; }

        public int uAi { get; set; }

        public int LeakageEndsIndex { get; set; }
    }
}
