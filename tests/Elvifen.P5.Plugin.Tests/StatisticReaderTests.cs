/*
 * Checks the plug-in's IStatisticReader on the test year files from TestHost. Settings that the
 * base interface lacks come through casts to further interfaces of the same reader. The
 * therapy-day definition and the device type are set before Init. Expected numbers belong to the
 * test data, whose days run from February 28 or March 1 to March 5 2026, with March 4 unused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALSAREN.Plugin.Statistic;
using GALSAREN.Plugin.Statistic.V2;
using Xunit;

namespace Elvifen.P5.Plugin.Tests
{
    public class StatisticReaderTests
    {
        /// <summary>
        /// Id of the statistic value that most tests query.
        /// </summary>
        private const int DurationUsage = 504;

        private static readonly DateTime March1 = new DateTime(2026, 3, 1);

        [Theory]
        [InlineData(TherapyDay.From12To12, "2026-02-28", "2026-03-05")]
        [InlineData(TherapyDay.From0To24, "2026-03-01", "2026-03-05")]
        public void OpensArchiveAndPlainYearFileWithFirstAndLastTherapyDay(TherapyDay dayDefinition, string firstDay, string lastDay)
        {
            var reader = TestHost.Create<IStatisticReader>();
            ((ITherapyDaySelectable)reader).SelectTherapyDay(dayDefinition);
            ((IZippedStatistics)reader).Init(TestHost.Archive, TestHost.Password);

            // Under 12-to-12, a session before noon on March 1 belongs to the day that starts at
            // noon on February 28, so the first day moves back.
            Assert.Equal(DateTime.Parse(firstDay), reader.GetFirstDay());
            Assert.Equal(DateTime.Parse(lastDay), reader.GetLastDay());

            // Init on the plain database replaces the archive's data and keeps the chosen day
            // definition, so the days stay the same.
            reader.Init(TestHost.Database);

            Assert.Equal(DateTime.Parse(firstDay), reader.GetFirstDay());
            Assert.Equal(DateTime.Parse(lastDay), reader.GetLastDay());
            ((IDisposable)reader).Dispose();
        }

        [Fact]
        public void LastSessionBeginningAfterMidnightGivesItsDayAsLastDayUnder0To24()
        {
            var reader = Open(TherapyDay.From0To24, TestHost.AfterMidnightDatabase);

            var lastDay = new DateTime(2026, 6, 16);
            // The last session starts at 00:10 on June 16, so under 0-to-24 that calendar day is
            // the last day, a used day and a record's date.
            Assert.Equal(lastDay, reader.GetLastDay());
            Assert.Contains(reader.GetTherapyRecords(), r => r.Start == lastDay.AddMinutes(10));
            Assert.Contains(lastDay, reader.GetUsedDays());
        }

        [Fact]
        public void FileThatIsNoDatabaseHasNoTherapyDays()
        {
            var reader = TestHost.Create<IStatisticReader>();

            // A file that is not a database leaves the reader empty instead of making Init throw.
            reader.Init(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "yearfile.sql"));

            Assert.Null(reader.GetFirstDay());
            Assert.Empty(reader.GetTherapyRecords());
        }

        [Fact]
        public void SelectsPeriodByDateListLastDaysAndFirstLastDayWithCalculationOption()
        {
            var reader = Open(TherapyDay.From0To24);

            reader.SelectData(new List<DateTime> { March1.AddDays(2), March1.AddDays(4) }, "", 0);
            Assert.Equal(400, reader.GetValue(DurationUsage).Value);

            reader.SelectData(1, "", 0);
            Assert.Equal(240, reader.GetValue(DurationUsage).Value);

            var options = (ICalculationOptionSupporter)reader;
            options.SelectData(March1, March1.AddDays(1), CalculationOption.All);
            // The same two days give 450 for All, 840 for AllButHft and 60 for HftOnly, so the
            // value for All is not the sum of the other two.
            Assert.Equal(450, reader.GetValue(DurationUsage).Value);
            options.SelectData(March1, March1.AddDays(1), CalculationOption.AllButHft);
            Assert.Equal(840, reader.GetValue(DurationUsage).Value);
            options.SelectData(March1, March1.AddDays(1), CalculationOption.HftOnly);
            Assert.Equal(60, reader.GetValue(DurationUsage).Value);
        }

        [Fact]
        public void GetsValuesWithAndWithoutComplianceLimitForOneProgramAndAll()
        {
            var reader = Open(TherapyDay.From0To24);

            // Values here are read right after Init, with no SelectData call. A compliance limit
            // or a program changes the result: a limit of 600 gives 780 instead of 420.
            Assert.Equal(420, reader.GetValue(DurationUsage).Value);
            Assert.Equal(0, reader.GetValue(DurationUsage).State);
            Assert.Equal(780, reader.GetValue(DurationUsage, 600).Value);
            Assert.Equal(90, reader.GetValue(DurationUsage, (Program)2).Value);
            Assert.Equal(640, reader.GetValue(DurationUsage, 400, (Program)1).Value);
            // HftOnly over all programs gives 90, the same as program 2 alone.
            Assert.Equal(90, ((ICalculationOptionSupporter)reader).GetValue(DurationUsage, 0, Program.Unspecified, CalculationOption.HftOnly).Value);
        }

        [Fact]
        public void ValueOfAnIdWithoutDataIsNotAvailable()
        {
            // An id without data gives the same code, -6, in both State and Value instead of
            // throwing.
            var value = Open(TherapyDay.From0To24).GetValue(600);

            Assert.Equal(-6, value.State);
            Assert.Equal(-6, value.Value);
        }

        [Fact]
        public void GetsDaysWhoseValueIsAboveTheValueToCompare()
        {
            var reader = Open(TherapyDay.From0To24);

            // With compare method 0 and a threshold of 700, only March 1 and 3 qualify over all
            // programs; for program 2 with 100, only March 5 does.
            Assert.Equal(new[] { March1, March1.AddDays(2) }, reader.GetDaysWithIndex(DurationUsage, 0, 0, 700, "", Program.Unspecified));
            Assert.Equal(new[] { March1.AddDays(4) }, reader.GetDaysWithIndex(DurationUsage, 0, 0, 100, "", (Program)2));
        }

        [Theory]
        [InlineData(TherapyDay.From12To12, "2026-02-28,2026-03-01,2026-03-02,2026-03-03,2026-03-05", "P1,P2")]
        [InlineData(TherapyDay.From0To24, "2026-03-01,2026-03-02,2026-03-03,2026-03-05", "P2")]
        public void GetsTherapyRecordsUsedDaysAndProgramsOfTheTherapyDays(TherapyDay dayDefinition, string usedDays, string programsOfMarch2)
        {
            var reader = Open(dayDefinition);

            // Both definitions keep all seven records but assign them to different days: 12-to-12
            // adds February 28, and neither lists March 4.
            Assert.Equal(7, reader.GetTherapyRecords().Count);
            Assert.Equal(usedDays.Split(',').Select(DateTime.Parse), reader.GetUsedDays());
            Assert.Equal(new[] { "P1", "P2" }, reader.GetAvailablePrograms(new List<DateTime> { March1.AddDays(4) }, ""));

            var march2 = March1.AddDays(1);
            ((ICalculationOptionSupporter)reader).SelectData(march2, march2, CalculationOption.All);
            var records = reader.GetTherapyRecords();
            // After March 2 alone is selected, every record starts on calendar date March 2 under
            // both definitions. The programs of that day still differ: P1 and P2 under 12-to-12,
            // and P2 alone under 0-to-24.
            Assert.All(records, r => Assert.Equal(march2, r.Start.Date));
            Assert.Equal(programsOfMarch2.Split(','), reader.GetAvailablePrograms(new List<DateTime> { march2 }, ""));
            Assert.Equal(TimeSpan.FromHours(1), records.Single(r => r.Mode == "P2").Duration);
        }

        [Fact]
        public void FindsBestCompliancePeriodAndNoneWhenTheRecordingIsShorter()
        {
            var reader = (ICalculationOptionSupporter)Open(TherapyDay.From0To24);

            // A two-day HftOnly period with limit 100 is best on March 4 and 5, and a three-day
            // All period with limit 500 starts March 1. Six days exceed the five recorded days
            // from March 1 to 5, so the result is null.
            var best = reader.GetBestCompliancePeriod(2, CalculationOption.HftOnly, 100);
            Assert.Equal(March1.AddDays(3), best.FirstDay);
            Assert.Equal(March1.AddDays(4), best.LastDay);
            Assert.Equal(March1, reader.GetBestCompliancePeriod(3, CalculationOption.All, 500).FirstDay);
            Assert.Null(reader.GetBestCompliancePeriod(6, CalculationOption.All, 0));
        }

        [Fact]
        public void GetsLastParametersWithDeviceType()
        {
            var reader = TestHost.Create<IStatisticReader>();
            ((IDeviceTypeSettable)reader).SetDeviceType("LuisaHft");
            reader.Init(TestHost.Database);

            var parameters = reader.GetLastParameters(new List<DateTime> { March1, March1.AddDays(4) }, "");

            // The parameters come as JSON with ipap 20.5 in its own unit, not scaled like the
            // vector's 205. The device type comes from SetDeviceType, and EndDate is the last date
            // of the range.
            Assert.Equal("{\"ipap\":20.5,\"epap\":6.0}", parameters.Parameters);
            Assert.Equal("LuisaHft", parameters.DeviceType);
            Assert.Equal(March1.AddDays(4), parameters.EndDate);
        }

        [Fact]
        public void SetsAndReadsLogLevel()
        {
            var host = (ILogLevelHost)TestHost.Create<IStatisticReader>();

            // The level set through the interface reads back unchanged.
            host.LogLevel = "DEBUG";

            Assert.Equal("DEBUG", host.LogLevel);
        }

        private static IStatisticReader Open(TherapyDay dayDefinition, string yearFile = null)
        {
            var reader = TestHost.Create<IStatisticReader>();
            ((ITherapyDaySelectable)reader).SelectTherapyDay(dayDefinition);
            // A null file falls back to the shared test database.
            reader.Init(yearFile ?? TestHost.Database);
            return reader;
        }
    }
}
