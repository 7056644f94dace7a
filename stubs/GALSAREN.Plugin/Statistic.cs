// Stand-in for the host's SDK assembly GALSAREN.Plugin (namespace GALSAREN.Plugin.Statistic):
// only the types and members that the P5 plug-in uses.
using System;
using System.Collections.Generic;

namespace GALSAREN.Plugin.Statistic
{
    /// <summary>
    /// Program of a therapy: program n is (Program)n.
    /// </summary>
    public enum Program
    {
        Unspecified = 0,
    }

    public class StatisticValue
    {
        public int State { get; set; }

        public double Value { get; set; }
    }

    public class TherapyRecord
    {
        public string Mode { get; set; }

        public DateTime Start { get; set; }

        public TimeSpan Duration { get; set; }
    }

    public class StatisticParameterSet
    {
        public string Parameters { get; set; }

        public string DcmVersion { get; set; }

        public string DeviceType { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }

    public class StatisticModeUsage
    {
    }

    public class Histogram
    {
    }

    /// <summary>
    /// A statistic reader of a device's year file.
    /// </summary>
    public interface IStatisticReader
    {
        string GetRevision();

        void Init(string yearFile);

        void Init(List<string> statisticFileContents);

        void Append(string statisticFileContent);

        void SelectData(List<DateTime> dateRange, string mode, int complianceLimit);

        void SelectData(int lastNDays, string mode, int complianceLimit);

        StatisticValue GetValue(int id);

        StatisticValue GetValue(int id, Program programId);

        StatisticValue GetValue(int id, int complianceLimit);

        StatisticValue GetValue(int id, int complianceLimit, Program programId);

        StatisticValue GetValue(int id, int complianceLimit, DateTime day, string mode, Program programId);

        List<DateTime> GetDaysWithIndex(int id, int limitForId, int compareMethod, double valueToCompare, string mode, Program programId);

        List<string> GetAvailableModes(List<DateTime> dateRange);

        List<string> GetAvailablePrograms(List<DateTime> dateRange, string mode);

        List<StatisticModeUsage> GetModeUsages(List<DateTime> dateRange);

        int GetUnit(int id);

        int GetState(int id, double value, int threshold);

        DateTime? GetFirstDay();

        DateTime? GetLastDay();

        List<DateTime> GetUsedDays();

        StatisticParameterSet GetLastParameters(List<DateTime> dateRange, string mode);

        DateTime? GetCreationDate();

        Version GetModuleVersion();

        bool IsSufficient();

        int GetValuePrefix(int id, double value);

        Dictionary<DayOfWeek, StatisticValue> GetWeekDayHistogram(int id, int threshold = 0);

        List<TherapyRecord> GetTherapyRecords();

        List<TherapyRecord> GetTherapyRecords(DateTime therapyDay);

        List<TherapyRecord> GetTherapyRecords(List<DateTime> therapyDays);

        Histogram GetHistorgram(int id);

        IStatisticReader CreateInstance();
    }
}
