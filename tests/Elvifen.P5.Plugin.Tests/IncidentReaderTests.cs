/*
 * Checks the plug-in's IIncidentReader, opened from the test archive with its password, on the
 * data of early March 2026. Each query gives a window as its start in nanoseconds since the Unix
 * epoch plus a length.
 */
using System;
using System.Linq;
using GALSAREN.Plugin.Statistic.V2;
using Xunit;

namespace Elvifen.P5.Plugin.Tests
{
    public class IncidentReaderTests
    {
        private static readonly DateTime March1 = new DateTime(2026, 3, 1);

        /// <summary>
        /// Ticks since 1970-01-01 times 100, the same scaling as TypeConverter.ToNanoSeconds.
        /// </summary>
        private static readonly long March1InNanoSeconds = (March1 - new DateTime(1970, 1, 1)).Ticks * 100;

        [Fact]
        public void PairsRespiratoryEventsThatStartAndEndInTheWindow()
        {
            // Six hours from midnight hold exactly events 1 and 2, and event 1 runs from 01:00 to
            // 01:00:20.
            var events = Open().GetRespiratoryEvents(March1InNanoSeconds, TimeSpan.FromHours(6));

            Assert.Equal(new[] { 1, 2 }, events.Select(e => e.Id));
            Assert.Equal("Apnea", events[0].Name);
            Assert.Equal(March1.AddHours(1), events[0].Start);
            Assert.Equal(March1.AddHours(1).AddSeconds(20), events[0].End);
        }

        [Fact]
        public void GetsAlarmsOfTheWindowAndNoDeviceEvents()
        {
            var reader = Open();

            // One day holds exactly one alarm and a week holds two, while no device events occur
            // in the week.
            var alarm = reader.GetAlarms(March1InNanoSeconds, TimeSpan.FromDays(1)).Single();

            Assert.Equal("PressureHigh", alarm.Name);
            Assert.Equal(March1.AddHours(3), alarm.Start);
            Assert.Equal(March1.AddHours(3).AddSeconds(40), alarm.End);
            Assert.Empty(reader.GetDeviceEvents(March1InNanoSeconds, TimeSpan.FromDays(7)));
        }

        [Fact]
        public void CreatesFreshReaderAndFreesTheHandleOnDispose()
        {
            var reader = Open();

            // A reader from CreateInstance has had no Init, so it finds nothing while the first
            // reader still finds both alarms; after Dispose the first reader gives an empty list
            // instead of throwing.
            Assert.Empty(reader.CreateInstance().GetAlarms(March1InNanoSeconds, TimeSpan.FromDays(7)));
            Assert.Equal(2, reader.GetAlarms(March1InNanoSeconds, TimeSpan.FromDays(7)).Count);
            reader.Dispose();
            Assert.Empty(reader.GetAlarms(March1InNanoSeconds, TimeSpan.FromDays(7)));
        }

        private static IIncidentReader Open()
        {
            var reader = TestHost.Create<IIncidentReader>();
            reader.Init(TestHost.Archive, TestHost.Password);
            return reader;
        }
    }
}
