/*
 * Checks the plug-in's IParameterVectorV5 on vectors obtained from TestHost and then made for a
 * device type by name. Each test begins with a new vector that holds the device's default values,
 * so numbers such as ipap 180 and frequency 15 are starting values. The untyped int API works in
 * scaled integers, while the generic API takes and returns each parameter in its own type. Events,
 * programs and the exchange-format JSON are checked through the same vector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALSAREN.Plugin.ParameterSet;
using GALSAREN.Plugin.V5.Constants;
using GALSAREN.Plugin.V5.ParameterSet;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Elvifen.P5.Plugin.Tests
{
    public class ParameterVectorTests
    {
        /// <summary>
        /// Names match regardless of case ("amadeus" gives Amadeus, 4), and an unknown name such as
        /// "Elisa" falls back to Luisa, 1.
        /// </summary>
        [Theory]
        [InlineData("LuisaHft", 2, "LuisaHft")]
        [InlineData("amadeus", 4, "Amadeus")]
        [InlineData("Elisa", 1, "Luisa")]
        public void CreatesForDeviceTypeWithLuisaAsFallback(string type, int deviceType, string deviceTypeName)
        {
            var vector = Create(type);

            Assert.Equal(deviceType, vector.GetDeviceType());
            Assert.Equal(deviceTypeName, vector.GetDeviceTypeAsString());
        }

        [Fact]
        public void ListsParameterIdsNamesAndTypes()
        {
            var vector = Create("Luisa");

            Assert.Contains("ipap", vector.GetAllAvailableParameters());
            Assert.True(vector.ParameterExists("ipap"));
            Assert.False(vector.ParameterExists("nonsense"));
            Assert.False(vector.IsReadonly("ipap"));
            // Numeric ids are looked up by names in Pascal case, while availability uses
            // camel-case ids; ActiveProgram has id 0, and a name survives the round trip through
            // its id.
            Assert.Equal(0, vector.GetParameterId("ActiveProgram"));
            Assert.Equal("TherapyMode", vector.GetParameterName(vector.GetParameterId("TherapyMode")));
            Assert.Equal(typeof(float), vector.GetParameterType("ipap"));
            Assert.Equal(typeof(uint), vector.GetParameterType("softStartTime"));
            Assert.Equal(typeof(bool), vector.GetParameterType("softStartEnabled"));
            Assert.Equal(typeof(string), vector.GetParameterType("programName"));
            Assert.Equal(typeof(int), vector.GetParameterType("therapyMode"));
        }

        [Fact]
        public void ReadsAndWritesScaledFloatsBoolsUIntsAndStrings()
        {
            var vector = Create("Luisa");

            // Scale 10 means the int API works in tenths: 180 is 18.0 and 205 is 20.5. The value
            // 20.7 (207) is refused with InvalidValue, and ipap stays at 20.5.
            Assert.Equal(10, vector.GetScale("ipap"));
            Assert.Equal(180, vector.GetParameterValue("ipap"));
            Assert.Equal(ParameterResult.Success, vector.SetParameterValue<int>("ipap", 205));
            Assert.Equal(205, vector.GetParameterValue<int>("ipap"));
            Assert.Equal(ParameterResult.InvalidValue, vector.SetParameterValue<int>("ipap", 207));
            Assert.Equal(205, vector.GetParameterValue("ipap"));

            // A bool and a uint read back through the int API as 1 and 15.
            vector.SetParameterValue("softStartEnabled", 1);
            vector.SetParameterValue("softStartTime", 15);
            Assert.Equal(1, vector.GetParameterValue("softStartEnabled"));
            Assert.Equal(15, vector.GetParameterValue("softStartTime"));

            Assert.Equal(ParameterResult.Success, vector.SetParameterValue("programName", "Night"));
            Assert.Equal("Night", vector.GetParameterValue<string>("programName"));
        }

        [Fact]
        public void StepsAnInt32ParameterWithinItsRange()
        {
            var vector = Create("Luisa");

            // Frequency starts at 15 and moves in steps of 1 between 5 and 40; Enumerable.Range(5,
            // 36) lists exactly those 36 values.
            Assert.Equal(5, vector.GetMinimumValue("frequency"));
            Assert.Equal(40, vector.GetMaximumValue("frequency"));
            Assert.Equal(14, vector.GetNextLowerValue("frequency"));
            Assert.Equal(16, vector.GetNextUpperValue("frequency"));
            Assert.Equal(Enumerable.Range(5, 36), vector.GetAllAvailableValuesForParam("frequency"));

            // At either bound the matching Can method is false, and TryStep leaves the value
            // unchanged instead of throwing, while the other direction stays open.
            vector.TryStepUp("frequency");
            Assert.Equal(16, vector.GetParameterValue("frequency"));
            vector.SetParameterValue("frequency", 40);
            Assert.False(vector.CanStepUp("frequency"));
            vector.TryStepUp("frequency");
            Assert.Equal(40, vector.GetParameterValue("frequency"));
            Assert.True(vector.CanStepDown("frequency"));

            vector.SetParameterValue("frequency", 5);
            Assert.False(vector.CanStepDown("frequency"));
            vector.TryStepDown("frequency");
            Assert.Equal(5, vector.GetParameterValue("frequency"));
            Assert.True(vector.CanStepUp("frequency"));
        }

        [Fact]
        public void ListsModesAndGetsTheModeSet()
        {
            var vector = Create("Luisa");

            // The modes come sorted by name, and therapyMode 2 selects S.
            Assert.Equal(new[] { "CPAP", "HFT", "S", "ST", "T" }, vector.GetAvailableModes());
            vector.SetParameterValue("therapyMode", 2);
            Assert.Equal("S", vector.GetModeVariantCombination());
        }

        [Fact]
        public void NamesSpecialValuesAndTheirUnits()
        {
            var vector = Create("Luisa");

            // A special value is named as a prefix, an underscore and the value's name, and the
            // prefix need not be the parameter id (guiLanguagePrimary gives Language_de_DE). The
            // special value 0 has no unit, while the ordinary value 20 reports unit 6.
            Assert.True(vector.IsSpecialValue("alarmLimitApnea", 0));
            Assert.Equal("alarmLimitApnea_Off", vector.GetSpecialValue("alarmLimitApnea", 0));
            Assert.False(vector.IsSpecialValue("alarmLimitApnea", 20));
            Assert.Equal((int)Unit.Non_Unit, vector.GetParameterUnit("alarmLimitApnea", 0));
            Assert.Equal(6, vector.GetParameterUnit("alarmLimitApnea", 20));
            Assert.Equal("TherapyMode_S", vector.GetSpecialValue("therapyMode", 2));
            Assert.Equal("Language_de_DE", vector.GetSpecialValue("guiLanguagePrimary", 3));
            Assert.True(vector.HasSpecialValues("alarmLimitApnea"));
            Assert.False(vector.HasSpecialValues("frequency"));
        }

        [Fact]
        public void NamesAndSwitchesProgramsAndRaisesTheEvents()
        {
            var vector = Create("Luisa");
            var events = new List<string>();
            vector.ModeChanged += (s, e) => events.Add("ModeChanged");
            vector.ParametersChanged += (s, e) => events.Add("ParametersChanged");

            // Only program 0 is enabled at first. GetProgramName gives "Program n+1" for index n,
            // even for a disabled program, and does not enable it.
            Assert.Equal(new[] { 0 }, vector.GetAvailablePrograms());
            Assert.Equal("Program 1", vector.GetProgramName(0));
            Assert.Equal("Program 3", vector.GetProgramName(2));
            Assert.Equal(new[] { 0 }, vector.GetAvailablePrograms());

            // Switching to the disabled program 1 is refused, and program 0 stays current. The
            // events list holds what all calls since subscribing raised: two ModeChanged and one
            // ParametersChanged, even though the switch failed.
            Assert.False(vector.SetCurrentProgram(1));
            Assert.Equal(0, vector.GetCurrentProgram());
            Assert.Equal(new[] { "ModeChanged", "ModeChanged", "ParametersChanged" }, events);

            var exchange = JObject.Parse(vector.GetExchangeFormat());
            // programEnabled holds one entry per program index. Setting entry 1 and importing the
            // JSON enables program 1, after which the switch succeeds and its default name
            // appears.
            exchange["values"]["programEnabled"][1] = 1;
            vector.ImportExchangeFormat(exchange.ToString());
            Assert.True(vector.SetCurrentProgram(1));
            Assert.Equal(1, vector.GetCurrentProgram());
            Assert.Equal(new[] { 0, 1 }, vector.GetAvailablePrograms());
            Assert.Equal("Program 2", vector.GetParameterValue<string>("programName"));
        }

        [Fact]
        public void ExchangesParametersWithANewVectorAndAClone()
        {
            var vector = Create("LuisaHft");
            vector.SetParameterValue("ipap", 205);
            vector.SetParameterValue("programName", "Night");
            // This vector is not made for a device; the import brings in both the values and the
            // device type LuisaHft.
            var imported = TestHost.Create<IParameterVectorV5>();

            Assert.Equal(ImportResult.Success, imported.ImportExchangeFormat(vector.GetExchangeFormat()));

            Assert.Equal(205, imported.GetParameterValue("ipap"));
            Assert.Equal("Night", imported.GetParameterValue<string>("programName"));
            Assert.Equal("LuisaHft", imported.GetDeviceTypeAsString());
            Assert.Equal(vector.GetExchangeFormat(), vector.Clone().GetExchangeFormat());
            // For this vector the obligatory-only format equals the full one, and a clone exports
            // the same text.
            Assert.Equal(vector.GetExchangeFormat(), vector.GetExchangeFormatObligatoriesOnly());
        }

        [Fact]
        public void RejectsInvalidExchangeFormatAndKeepsTheValues()
        {
            var vector = Create("Luisa");
            var exchange = JObject.Parse(vector.GetExchangeFormat());
            exchange["values"]["ipap"][0] = 20.7;

            // Text that is not JSON and an ipap of 20.7, which the int API also refuses, both give
            // InvalidInput, and ipap keeps its 180.
            Assert.Equal(ImportResult.InvalidInput, vector.ImportExchangeFormat("no json"));
            Assert.Equal(ImportResult.InvalidInput, vector.ImportExchangeFormat(exchange.ToString()));
            Assert.Equal(180, vector.GetParameterValue("ipap"));
        }

        [Fact]
        public void GroupsTherapyInfoByModeForLuisa()
        {
            var vector = Create("Luisa");

            var groups = vector.GetTherapyInfoParameterGroups();
            // The groups follow the current therapy mode: the default mode gives ipap, epap,
            // frequency and ti in that order, and mode 0 gives only cpap.
            Assert.Equal(new[] { "ipap", "epap", "frequency", "ti" }, groups.Single(g => g.Id == "Therapy").ParameterIds);
            Assert.Contains("hoseSystem", groups.Single(g => g.Id == "Comfort").ParameterIds);

            vector.SetParameterValue("therapyMode", 0);
            Assert.Equal(new[] { "cpap" }, vector.GetTherapyInfoParameterGroups().Single(g => g.Id == "Therapy").ParameterIds);
            // LuisaUs has no therapy-info groups and throws NotImplementedException.
            Assert.Throws<NotImplementedException>(() => Create("LuisaUs").GetTherapyInfoParameterGroups());
        }

        [Fact]
        public void ReportsTheDeviceLibraryVersion()
        {
            var vector = Create("Luisa");

            // The module version 0.1.0 and the revision string carry the same numbers.
            Assert.Equal(new Version(0, 1, 0), vector.GetModuleVersion());
            Assert.Equal("0.1.0", vector.GetRevision());
        }

        private static IParameterVectorV5 Create(string deviceType)
        {
            // The cast is needed because CreateForDevice(string) is declared to return
            // IParameterVectorV2.
            return (IParameterVectorV5)TestHost.Create<IParameterVectorV5>().CreateForDevice(deviceType);
        }
    }
}
