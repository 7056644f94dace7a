using System;
using GALSAREN.Plugin.Statistic;
using GALSAREN.Plugin.Statistic.V2;
using Xunit;

namespace Elvifen.P5.Plugin.Tests
{
    public class StatisticReaderTests
    {
        [Theory]
        [InlineData(TherapyDay.From12To12, "2026-02-28", "2026-03-05")]
        [InlineData(TherapyDay.From0To24, "2026-03-01", "2026-03-05")]
        public void OpensArchiveAndPlainYearFileWithFirstAndLastTherapyDay(TherapyDay dayDefinition, string firstDay, string lastDay)
        {
            var reader = TestHost.Create<IStatisticReader>();
            ((ITherapyDaySelectable)reader).SelectTherapyDay(dayDefinition);
            ((IZippedStatistics)reader).Init(TestHost.Archive, TestHost.Password);

            Assert.Equal(DateTime.Parse(firstDay), reader.GetFirstDay());
            Assert.Equal(DateTime.Parse(lastDay), reader.GetLastDay());

            reader.Init(TestHost.Database);

            Assert.Equal(DateTime.Parse(firstDay), reader.GetFirstDay());
            Assert.Equal(DateTime.Parse(lastDay), reader.GetLastDay());
            ((IDisposable)reader).Dispose();
        }
    }
}
