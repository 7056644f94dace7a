using System;
using System.Collections.Generic;

namespace GALSAREN.Plugin.Statistic.V2
{
    /// <summary>
    /// Base interface of all incident reader 
    /// </summary>
    public interface IIncidentReader : IZippedStatistics, IDisposable
    {
        /// <summary>
        /// get device incidents
        /// </summary>
        IList<Incident> GetDeviceEvents(long start, TimeSpan span);

        /// <summary>
        /// get respiratory incidents
        /// </summary>
        IList<Incident> GetRespiratoryEvents(long start, TimeSpan span);

        /// <summary>
        /// get alarms
        /// </summary>
        IList<Incident> GetAlarms(long start, TimeSpan span);

        /// <summary>
        /// make a copy of this object
        /// </summary>
        IIncidentReader CreateInstance();
    }
}
