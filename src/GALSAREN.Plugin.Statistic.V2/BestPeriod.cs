using System;

namespace GALSAREN.Plugin.Statistic.V2
{
    /// <summary>
    /// used for "GetBestCompliancePeriod"
    /// </summary>
    public class BestPeriod
    {
        /// <summary>
        /// Start of the period that GetBestCompliancePeriod returns; LastDay marks its end.
        /// </summary>
        public DateTime FirstDay { get; set; }

        public DateTime LastDay { get; set; }
    }
}
