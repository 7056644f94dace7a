/*
 * Gathers the days of one statistics year together with year-wide totals and the device type; the
 * constructor creates Days empty, so callers add entries rather than allocate the map.
 */
using System;
using System.Collections.Generic;

namespace GALSAREN.StatisticTypes.DTOs
{
    public class P2_8StatisticYear
    {

        public P2_8StatisticYear()
        {
            Days = new Dictionary<DateTime, P2_8StatisticDay>();
        }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// DateTime keys compare by ticks, so two values on the same date but at different times of
        /// day become separate entries; Dictionary.Add throws on a repeated key while the indexer
        /// silently overwrites it.
        /// </summary>
        public Dictionary<DateTime, P2_8StatisticDay> Days { get; set; }

        public int TherapyDuration { get; set; }

        public int HumidifierUsage { get; set; }

        public int UsageDuration { get; set; }
        
        public int OperatingHours { get; set; }

        public string DeviceType { get; set; }
    }
}
