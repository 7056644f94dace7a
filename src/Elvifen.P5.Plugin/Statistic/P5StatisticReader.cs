/*
 * Reads therapy statistics out of a recording database through a native library handle and serves
 * them to the plugin host. Init loads a plain file or a password-protected 7-Zip archive into
 * memory, replaces the native handle, reapplies the stored device type, loads the database and
 * reads the recording period, shifted to the chosen therapy-day definition. SelectData narrows the
 * period that later value, usage-day, therapy-period and configuration queries run against, and
 * their JSON text results are parsed with Newtonsoft. The handle, device type, therapy-day
 * definition, selection and calculation option are shared instance state. SelectTherapyDay has to
 * come before Init to affect the first and last day, and Init resets the calculation option to
 * All.
 */
namespace Elvifen.P5.Plugin.Statistic
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using ExtensionMethods;
    using FirmwareLib;
    using GALSAREN.Plugin;
    using GALSAREN.Plugin.Statistic;
    using GALSAREN.Plugin.Statistic.V2;
    using Newtonsoft.Json.Linq;
    using Parameters;
    using SevenZip;
    using GALSAREN.StatisticTypes.Enums;
    using Parameters.Constants;
    using DeviceProductType = Parameters.Constants.DeviceProductType;
    using CalculationOption = GALSAREN.Plugin.Statistic.V2.CalculationOption;
    using ValueState = GALSAREN.StatisticTypes.Enums.ValueState;

    /// <summary>
    /// Lets MEF import this class under each interface it implements except IDisposable.
    /// </summary>
    [PluginMetadata(Version="1.0.1", InterfaceVersion=1, AcceptanceVersion="1.2")]
    [Export(typeof(IStatisticReader))]
    [Export(typeof(IDeviceTypeSettable))]
    [Export(typeof(IZippedStatistics))]
    [Export(typeof(ICalculationOptionSupporter))]
    [Export(typeof(ILogLevelHost))]
    [Export(typeof(ITherapyDaySelectable))]
    public class P5StatisticReader : IStatisticReader, IDisposable, IDeviceTypeSettable, IZippedStatistics, ICalculationOptionSupporter, ILogLevelHost, ITherapyDaySelectable
    {
        /// <summary>
        /// Starting capacity in characters for the text buffers that the native calls fill; when a
        /// call reports that it needs more, the buffer is reallocated at that size and the call is
        /// repeated.
        /// </summary>
        private const int BufferSize = 10000;

        /// <summary>
        /// Native handle owned by this instance; IntPtr.Zero means there is none yet or it has been
        /// freed.
        /// </summary>
        private IntPtr _handle;
        /// <summary>
        /// Kept so that a device type set before Init can be applied to each newly created handle.
        /// </summary>
        private string _deviceType;
        /// <summary>
        /// Both dates are filled by ReadStartAndEndDate and stay null until a recording period has
        /// been read.
        /// </summary>
        private DateTime? _startDate;
        private DateTime? _endDate;
        /// <summary>
        /// Default option for the GetValue overloads without an explicit option and for
        /// GetDaysWithIndex.
        /// </summary>
        private CalculationOption _calculationOption;
        /// <summary>
        /// Only TherapyDay.From0To24 is tested for; every other value is treated as a day running
        /// from noon to noon.
        /// </summary>
        private TherapyDay _dayDefinition;
        /// <summary>
        /// The last period passed to SelectData; while it is null, GetTherapyRecords first selects
        /// the whole recording range.
        /// </summary>
        private BestPeriod _currentSelection;

        public void Dispose()
        {
            // Without a handle there is nothing to release, so disposing twice is harmless.
            if (_handle == IntPtr.Zero) return;

            try
            {
                LogFwOutput("Dispose: free handle!");
                LibDll.freeHandle(_handle);
                // Cleared only after freeHandle returns; if it throws, the handle value stays set
                // and is logged.
                _handle = IntPtr.Zero;
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle}] freeHandle failed!", e, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] freeHandle failed! Non-convertible C++ exception...", true);
            }
        }

        #region Init
        public string GetRevision()
        {
            // Full four-part assembly version, whereas GetLastParameters reports only three parts.
            return GetModuleVersion().ToString();
        }

        public void Init(string yearFileZip, string zipPassword)
        {
            // Has to run before SevenZipExtractor is created.
            SevenZipBaseInitializer.Init();
            using (var stream = new MemoryStream())
            {
                using (var file = new SevenZipExtractor(yearFileZip, zipPassword))
                {
                    // Only the entry named database.sqlite is extracted, and it goes into memory;
                    // the archive itself is not unpacked to disk.
                    file.ExtractFile("database.sqlite", stream);
                    InitInternal(stream);
                }
            }
            LogFwOutput("Init: initialized with [ZIP] " + yearFileZip);
        }

        public void Init(string yearFile)
        {
            // The whole file is read into memory because the native loader is given a byte array
            // and its length.
            using (var fileStream = new MemoryStream(File.ReadAllBytes(yearFile)))
            {
                InitInternal(fileStream);
            }
            LogFwOutput("Init: initialized with " + yearFile);
        }

        /// <summary>
        /// The handle is freed and recreated on every Init, so a reader can be loaded again without
        /// leaking the previous native state.
        /// </summary>
        private void InitInternal(MemoryStream statisticFileStream)
        {
            /* Free previous handle */
            try
            {
                if (_handle != IntPtr.Zero)
                    LibDll.freeHandle(_handle);
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} freeHandle failed!", e, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] freeHandle failed! Non-convertible C++ exception...", true);
            }

            /* Create new handle */
            try
            {
                _handle = LibDll.createHandle();
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} createHandle failed!", e, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] createHandle failed! Non-convertible C++ exception...", true);
            }

            /* Set device type or use existing handle */
            if (_deviceType != null) SetDeviceType(_deviceType);

            // per call, by newer plugings
            _calculationOption = CalculationOption.All;

            var buffer = statisticFileStream.ToArray();

            try
            {
                if (!LibDll.loadDb(_handle, buffer, buffer.Length))
                    LogFwOutput("Could not load database");
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} loadDb failed!", e, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] loadDb failed!! Non-convertible C++ exception...", true);
            }
            // Runs after loadDb, so the dates describe the database that was just loaded, adjusted
            // with the current _dayDefinition.
            ReadStartAndEndDate();
        }

        private void ReadStartAndEndDate()
        {
            var start = new P5DateTimeStruct();
            var end = new P5DateTimeStruct();
            try
            {
                // On a false result the method returns early and _startDate and _endDate keep
                // their previous values.
                if (!LibStat.statistic_recordingPeriod(_handle, ref start, ref end))
                {
                    LogFwOutput(" could not read start and end date!");
                    return;
                }
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} statistic_recordingPeriod failed!", e, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] statistic_recordingPeriod failed! Non-convertible C++ exception...", true);
            }

            // Both dates are reduced to calendar days after the therapy-day shift, so for
            // noon-to-noon days a recording that starts at 08:30 on day D gives D-1, and one that
            // starts at 12:xx gives D.
            _startDate = AdjustStartTherapyDay(TypeConverter.ToDateTime(start)).Value.Date;
            _endDate = AdjustToEndTherapyDay(TypeConverter.ToDateTime(end)).Value.Date;

            Logger.Debug($"[{_handle}] {start}=>{_startDate}, {end}=>{_endDate}", true);
        }

        /// <summary>
        /// For noon-to-noon days, any start not in the 12 o'clock hour moves to noon of the day
        /// before, so an early-morning start counts toward the therapy day that began the previous
        /// noon.
        /// </summary>
        private DateTime? AdjustStartTherapyDay(DateTime date)
        {
            if (_dayDefinition == TherapyDay.From0To24)
            {
                return date.Date;
            }

            // It's a therapy day... => subtract 12 hours (to catch the evening therapy)
            return date.Hour != 12 ? date.Date.AddHours(-12) : date;
        }

        /// <summary>
        /// Once the caller takes .Date, every branch gives the calendar day before the recording
        /// end; for example, an end at 12:xx on D gives D-1 at 00:xx, and an end at 09:00 on D
        /// gives D-1 at 12:00, so the last, possibly incomplete day is left out.
        /// </summary>
        private DateTime? AdjustToEndTherapyDay(DateTime date)
        {
            if (_dayDefinition == TherapyDay.From0To24)
            {
                return date.Hour == 12 ? date.Date.AddHours(-12) : date.Date.AddDays(-1);
            }

            // It's a therapy day => adjust last day => not complete last day => last day - 1day
            return date.Hour == 12 ? date.AddDays(-1) : date.Date.AddHours(-12);
        }

        /// <summary>
        /// Keeps the time of day and moves only records that start before noon to the previous day,
        /// so with noon-to-noon days a record starting at 03:00 on D is dated D-1 and one starting
        /// at 15:00 stays on D.
        /// </summary>
        private DateTime AdjustOnlyDay(DateTime date)
        {
            if (_dayDefinition == TherapyDay.From0To24)
            {
                return date;
            }

            return date.Hour < 12 ? date.AddDays(-1) : date;
        }

        /// <summary>
        /// Every message goes to both the logger at info level and the console, prefixed with the
        /// current handle.
        /// </summary>
        private void LogFwOutput(string log)
        {
            Logger.Info($"[{_handle}] {log}", false);
            Console.WriteLine($"[{_handle}] {log}");
        }

        public void Init(List<string> statisticFileContents)
        {
        }

        public void Append(string statisticFileContent)
        {
        }

        /// <summary>
        /// Uses the first and last list entries, not the minimum and maximum, so the list has to be
        /// in ascending order; an empty list leaves the selection unchanged.
        /// </summary>
        public void SelectData(List<DateTime> dateRange, string mode, int complianceLimit)
        {
            if (!dateRange.Any()) return;
            SelectData(dateRange.First(), dateRange.Last());
        }

        /// <summary>
        /// Counts back from the last recorded day. For lastNDays 7 the range runs from end-7 to
        /// end, and because SelectData adds a day to the last date, that is eight therapy days.
        /// </summary>
        public void SelectData(int lastNDays, string mode, int complianceLimit)
        {
            // Without a recording period there is no anchor date, so nothing is selected.
            if (!_endDate.HasValue) return;

            var dateRange = new List<DateTime>
                {
                    _endDate.Value.AddDays(-1*lastNDays),
                    _endDate.Value
                };

            SelectData(dateRange, mode, complianceLimit);
        }
        #endregion

        #region Get Values
        public StatisticValue GetValue(int id)
        {
            // Passing -1 as the compliance limit turns into a threshold of 0 in the full overload.
            return GetValue(id, -1, Program.Unspecified);
        }

        public StatisticValue GetValue(int id, Program programId)
        {
            return GetValue(id, -1, programId);
        }

        public StatisticValue GetValue(int id, int complianceLimit)
        {
            return GetValue(id, complianceLimit, Program.Unspecified);
        }

        public StatisticValue GetValue(int id, int complianceLimit, Program programId)
        {
            return GetValue(id, complianceLimit, programId, _calculationOption);
        }

        public StatisticValue GetValue(int id, int complianceLimit, Program programId, CalculationOption calculationOption)
        {
            // The integer id is cast straight to the native StatisticId enumeration without a
            // range check.
            var stat = (StatisticId)id;

            // Non-positive limits become 0 so that the unsigned cast never wraps; for example, -1
            // gives 0 and 30 gives 30.
            var threshold = (UInt32)(complianceLimit <= 0 ? 0 : complianceLimit);

            var result = new Constants.ResultVariant();

            try
            {
                Logger.Debug($"[{_handle} statistic_value( {stat}, {programId}, {calculationOption} {threshold} out ref )", true);
                var success = LibStat.statistic_value(_handle, stat, programId, calculationOption, threshold, ref result);
                // A false result is reported with NotAvailable in both State and Value, so callers
                // can recognise it without reading the result variant.
                if (!success) return new StatisticValue { State = (int)ValueState.NotAvailable, Value = (int)ValueState.NotAvailable };
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} statistic_value failed!", e, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] statistic_value failed! Non-convertible C++ exception...", true);
            }

            return TypeConverter.ToStatisticValue(result);
        }

        public StatisticValue GetValue(int id, int complianceLimit, DateTime day, string mode, Program programId)
        {
            return new StatisticValue { State = (int)ValueState.NotImplemented, Value = (int)ValueState.NotImplemented };
        }

        public List<DateTime> GetDaysWithIndex(int id, int limitForId, int compareMethod, double valueToCompare, string mode, Program programId)
        {
            var buffer = new StringBuilder(BufferSize);

            // The threshold is one above the truncated compare value; for example, 30.7 becomes 30
            // and then 31.
            var threshold = (UInt32)valueToCompare + 1;

            try
            {
                // The native call returns the number of characters it needs, which decides whether
                // the buffer is large enough.
                var maxNumberOfDays = LibStat.statistic_usageDays(_handle, (StatisticId)id, programId, _calculationOption, threshold, buffer, BufferSize);

                if (maxNumberOfDays > BufferSize)
                {
                    buffer = new StringBuilder(maxNumberOfDays);
                    LibStat.statistic_usageDays(_handle, (StatisticId)id, programId, _calculationOption, threshold, buffer, maxNumberOfDays);
                }

                // A count of zero means no days, so an empty list is returned and no JSON is
                // parsed.
                if (maxNumberOfDays == 0)
                {
                    Logger.Warn($"[{_handle}] statistic_usageDays returned 0!", true);
                    return new List<DateTime>();
                }
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} statistic_usageDays failed!", e, true);
                return new List<DateTime>();
            }
            catch
            {
                Logger.Warn($"[{_handle}] statistic_usageDays failed! Non-convertible C++ exception...", true);
                return new List<DateTime>();
            }

            // The buffer holds a JSON array of date strings, and each is parsed with
            // DateTime.Parse under the current culture.
            var json = JArray.Parse(buffer.ToString());
            var dates = json.Select(r => DateTime.Parse(r.ToString())).ToList();
            return dates;
        }

        public List<string> GetAvailableModes(List<DateTime> dateRange)
        {
            // Always the single unspecified mode; programs are reported through
            // GetAvailablePrograms.
            return new List<string> { GALSAREN.StatisticTypes.Constants.ModeUnspecified };
        }

        public List<string> GetAvailablePrograms(List<DateTime> dateRange, string mode)
        {
            var therapyRecords = GetTherapyRecords();
            // Matches exact calendar dates of the day-adjusted record starts, so dateRange has to
            // list every wanted day, not just the ends of a range.
            var matching = therapyRecords.Where(r => dateRange.Contains(r.Start.Date));
            // Returns the distinct program labels, which carry the P prefix, in ordinal-sorted
            // order.
            return matching.Select(r => r.Mode).Distinct().OrderBy(o => o).ToList();
        }

        public List<StatisticModeUsage> GetModeUsages(List<DateTime> dateRange)
        {
            return new List<StatisticModeUsage>();
        }

        /// <summary>
        /// Maps a statistic id to the unit code the host expects; any id not listed gets 0.
        /// </summary>
        public int GetUnit(int id)
        {
            var statisticId = (StatisticId)id;

            switch (statisticId)
            {
                case StatisticId.DE_StimulationTime:
                case StatisticId.DE_PausedTime:
                case StatisticId.DE_ComplianceTime:
                case StatisticId.DE_CC_ComplianceTime:
                case StatisticId.CC_AverageComplianceTimePerDay:
                case StatisticId.CC_AverageComplianceTimePerDayUsed:
                case StatisticId.CC_AverageDisruptionTimePerDayUsed:
                case StatisticId.CC_AverageStimulationTimePerDayUsed:
                case StatisticId.DP_StimulationMaxHeight:
                case StatisticId.DP_CC_ComplianceMaxHeight:
                case StatisticId.SR_StimulationTimePerDayMean:
                case StatisticId.SR_ComplianceTimePerDayMean:
                case StatisticId.GRAPH_DaysUsed:
                case StatisticId.GRAPH_ImpedanceHalfDaysCount:
                case StatisticId.Sweep_Speed:
                    return 5; // Counter_MinutePerDay

                case StatisticId.SC_PercentageMeasurementsOverAll:
                case StatisticId.SC_PercentageMeasurementsOverUsed:
                case StatisticId.SC_PercentageMeasurementsInTarget:
                case StatisticId.SR_StimulationPercentageMean:
                case StatisticId.SR_CompliancePercentageMean:
                case StatisticId.SC_PercentageMeasurementsInTargetIfOccurred:
                case StatisticId.CC_AvgRemainingTimeForCompliance:
                case StatisticId.CC_PercentageIncrementCompliance:
                case StatisticId.CC_PercentageIncrementComplianceForCompleteApplication:
                case StatisticId.CC_PercentageIncrementComplianceForPartialApplication:
                case StatisticId.SR_UsagePercentageMean:
                case StatisticId.CC_PercentageDaysCompliant:
                case StatisticId.CC_PercentageDaysUsed:
                    return 7; // Percent

                case StatisticId.GRAPH_SumImpedanceValues:
                case StatisticId.GRAPH_SumImpedanceSeconds:
                    return 6;

                case StatisticId.Electrode_EstimatedMedian:
                    return 8;

                case StatisticId.DE_NumberOfBursts:
                case StatisticId.DE_NumberOfLongBreaks:
                    return 2; // Counter_Burst

                case StatisticId.DE_NumberOfPulses:
                case StatisticId.DE_NumberOfCrosstalks:
                case StatisticId.DP_NumberOfPatientInitiatedActivations:
                    return 4; // Counter_Occurrence
                case StatisticId.CurrentMax:
                case StatisticId.CurrentMean:
                case StatisticId.Current_Max_Exist:
                case StatisticId.Current_Max_Allowed:
                case StatisticId.Current_Min_Allowed:
                case StatisticId.ExitReason:
                    return 1; // Counter_mA

                default:
                    return 0;
            }
        }

        public int GetState(int id, double value, int threshold)
        {
            return 0;
        }

        public DateTime? GetFirstDay()
        {
            return _startDate;
        }

        public DateTime? GetLastDay()
        {
            return _endDate;
        }

        public List<DateTime> GetUsedDays()
        {
            var therapyRecords = GetTherapyRecords();
            // Distinct calendar days of the day-adjusted record starts, so with noon-to-noon days
            // a record before noon counts for the previous day.
            return therapyRecords.Select(r => r.Start.Date).Distinct().ToList();
        }

        /// <summary>
        /// dateRange has to be non-empty, because Max is called on it outside the try block and
        /// would throw on an empty list.
        /// </summary>
        public StatisticParameterSet GetLastParameters(List<DateTime> dateRange, string mode)
        {
            var buffer = new StringBuilder(BufferSize);

            Logger.Debug($"[{_handle} calling history_config_json({DeviceTypeMapper.Map(_deviceType, DeviceProductType.Luisa)}, [buffer], {BufferSize})", true);
            try
            {
                // Returns the configuration as text in the buffer, along with the length it needs,
                // for the mapped product type of the stored device type.
                var maxNumberOfElements = LibHistory.statistic_config(_handle, 
                    DeviceTypeMapper.Map(_deviceType, DeviceProductType.Luisa), buffer, BufferSize);

                if (maxNumberOfElements > BufferSize)
                {
                    buffer = new StringBuilder(maxNumberOfElements);
                    maxNumberOfElements = LibHistory.statistic_config(_handle, 
                    DeviceTypeMapper.Map(_deviceType, DeviceProductType.Luisa), buffer, maxNumberOfElements);
                }

                if (maxNumberOfElements == 0)
                {
                    Logger.Warn($"[{_handle}] statistic_config returned 0!", true);
                    // Zero length and native failures both produce the default parameter set, so
                    // callers cannot tell them apart.
                    return default(StatisticParameterSet);
                }
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} statistic_config failed!", e, true);
                return default(StatisticParameterSet);
            }
            catch
            {
                Logger.Warn($"[{_handle}] statistic_config failed! Non-convertible C++ exception...", true);
                return default(StatisticParameterSet);
            }

            var parameterSet = new StatisticParameterSet
            {
                Parameters = buffer.ToString(),
                DcmVersion = GetModuleVersion().ToString(3),

                DeviceType = _deviceType,
                StartDate = dateRange.Max(),
                EndDate = dateRange.Max()
            };

            return parameterSet;
        }

        public DateTime? GetCreationDate()
        {
            // Reports the current local date on each call, not a value read from the database.
            return DateTime.Today;
        }

        public Version GetModuleVersion()
        {
            // Version of the assembly containing this reader, used both as the revision and in
            // parameter sets.
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

        public bool IsSufficient()
        {
            return true;
        }

        public int GetValuePrefix(int id, double value)
        {
            return 0;
        }

        public Dictionary<DayOfWeek, StatisticValue> GetWeekDayHistogram(int id, int threshold = 0)
        {
            return new Dictionary<DayOfWeek, StatisticValue>();
        }

        public List<TherapyRecord> GetTherapyRecords()
        {
            var buffer = new StringBuilder(BufferSize);

            try
            {
                // Selects the whole recording period when nothing is selected yet. If no period
                // was read, Value throws InvalidOperationException, which the catch below turns
                // into an empty list.
                if (_currentSelection == null) SelectData(GetFirstDay().Value, GetLastDay().Value);
                // Periods come from the currently selected range only.
                var maxNumberOfElements = LibStat.statistic_therapyPeriods(_handle, buffer, BufferSize);

                if (maxNumberOfElements > BufferSize)
                {
                    buffer = new StringBuilder(maxNumberOfElements);
                    maxNumberOfElements = LibStat.statistic_therapyPeriods(_handle, buffer, maxNumberOfElements);
                }

                if (maxNumberOfElements == 0)
                {
                    Logger.Warn($"[{_handle}] statistic_therapyPeriods returned 0!", true);
                    return new List<TherapyRecord>();
                }
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} statistic_therapyPeriods failed!", e, true);
                return new List<TherapyRecord>();
            }
            catch
            {
                Logger.Warn($"[{_handle}] statistic_therapyPeriods failed! Non-convertible C++ exception...", true);
                return new List<TherapyRecord>();
            }

            // Each element needs program, begin and duration fields; duration is taken as whole
            // seconds, so 5400 becomes 1:30:00.
            var json = JArray.Parse(buffer.ToString());
            var therapyRecords = json.Select(r => new TherapyRecord
                {
                    Mode = "P" + r["program"].ToObject<string>(),
                    Start = AdjustOnlyDay(r["begin"].ToObject<DateTime>()),
                    Duration = new TimeSpan(0, 0, r["duration"].ToObject<int>())
                })
                .OrderBy(o => o.Start)
                .ToList();

            Logger.Debug($"[{_handle}] returning {therapyRecords.Count} records", true);
            return therapyRecords;
        }

        public List<TherapyRecord> GetTherapyRecords(DateTime therapyDay)
        {
            // The day argument is ignored; the records of the whole current selection are
            // returned.
            return GetTherapyRecords();
        }

        public List<TherapyRecord> GetTherapyRecords(List<DateTime> therapyDays)
        {
            // The list of days is ignored as well; filtering by day is left to the caller.
            return GetTherapyRecords();
        }

        public Histogram GetHistorgram(int id)
        {
            return new Histogram();
        }
        #endregion

        #region Ctor
        public IStatisticReader CreateInstance()
        {
            // Each call returns a separate reader with its own native handle and state.
            return new P5StatisticReader();
        }
        #endregion

        #region IDeviceTypeSettable
        public void SetDeviceType(string deviceType)
        {
            // Null or empty input keeps the previously stored device type.
            if (string.IsNullOrEmpty(deviceType)) return;

            var productType = DeviceTypeMapper.Map(deviceType, DeviceProductType.Luisa);
            Logger.Debug($"[{_handle} set device type from '{_deviceType}' to '{deviceType}' [{productType}]", true);
            _deviceType = deviceType;

            try
            {
                // Without a handle the type is only stored; InitInternal applies it once a handle
                // has been created.
                if (_handle == IntPtr.Zero) return;
                LibParam.config_setDeviceProductType(_handle, productType);
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} config_setDeviceProductType failed!", e, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] config_setDeviceProductType failed! Non-convertible C++ exception...", true);
            }
        }
        #endregion

        #region IZippedStatistics
        /// <summary>
        /// There are three different outcomes: null when the native search returns 0, an empty
        /// BestPeriod when the native call throws, and a filled period on success.
        /// </summary>
        public BestPeriod GetBestCompliancePeriod(int periodLength, CalculationOption option, uint threshold)
        {
            var firstDay = new P5DateTimeStruct();
            var lastDay = new P5DateTimeStruct();

            try
            {
                Logger.Debug($"[{_handle} statistic_bestCompliancePeriod( {periodLength}, {option}, {threshold} )", true);
                var result = LibStat.statistic_bestCompliancePeriod(_handle, periodLength, option, threshold, 
                    ref firstDay, ref lastDay);

                // A zero result means the library found no matching period.
                if (result == 0) return null;
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} statistic_bestCompliancePeriod failed!", e, true);
                return new BestPeriod();
            }
            catch
            {
                Logger.Warn($"[{_handle}] statistic_bestCompliancePeriod failed! Non-convertible C++ exception...", true);
                return new BestPeriod();
            }

            return new BestPeriod
                {
                    FirstDay = TypeConverter.ToDateTime(firstDay),
                    LastDay = TypeConverter.ToDateTime(lastDay)
                };
        }

        public void SelectData(DateTime firstDay, DateTime lastDay, CalculationOption option)
        {
            // The option is stored after the period is selected, and it applies to later GetValue
            // calls that take no option of their own.
            SelectData(firstDay, lastDay);
            _calculationOption = option;
        }

        private void SelectData(DateTime firstDay, DateTime lastDay)
        {
            // Stores the caller's unaligned dates; the native call receives the aligned ones.
            _currentSelection = new BestPeriod { FirstDay = firstDay, LastDay = lastDay };

            var firstDayAligned = AlignDate(firstDay);
            var lastDayAligned = AlignDate(lastDay);

            var first = TypeConverter.MarshalP5DateTimeStruct(firstDayAligned.ToLibDateTimeObject());
            // The end passed on is one day after the aligned last day, so the last day is included
            // in full; with noon-to-noon days, D to D+2 becomes D at 12:00 to D+3 at 12:00.
            var last = TypeConverter.MarshalP5DateTimeStruct(lastDayAligned.AddDays(1).ToLibDateTimeObject());
            try
            {
                Logger.Debug($"[{_handle} statistic_selectPeriod( {firstDay}=>{firstDayAligned}, {lastDay}=>{lastDayAligned} )", true);
                LibStat.statistic_selectPeriod(_handle, first, last);
            }
            catch (Exception e)
            {
                Logger.Warn($"[{_handle} statistic_selectPeriod failed!", e, true);
            }
            catch
            {
                Logger.Warn($"[{_handle}] statistic_selectPeriod failed! Non-convertible C++ exception...", true);
            }
            finally
            {
                // Freed in finally so that both marshalled structures are released whether or not
                // the native call throws.
                Marshal.FreeHGlobal(first);
                Marshal.FreeHGlobal(last);
            }
        }

        /// <summary>
        /// Moves a date to the start of its therapy day: midnight for 0-24 days and noon of the
        /// same calendar day otherwise.
        /// </summary>
        private DateTime AlignDate(DateTime date)
        {
            if (_dayDefinition == TherapyDay.From0To24) return date.Date;
            return date.Date.AddHours(12);
        }
        #endregion

        #region ILogLevelHost Members
        /// <summary>
        /// Forwards to the shared Logger, so a change here affects every user of that logger.
        /// </summary>
        public string LogLevel
        {
            get { return Logger.LogLevel; }
            set { Logger.LogLevel = value; }
        }
        #endregion

        #region ITherapyDaySelectable Members
        public void SelectTherapyDay(TherapyDay dayDefinition)
        {
            // Only stored here. It affects date adjustment from the next Init and period selection
            // from the next SelectData, and start and end dates already read are not recalculated.
            _dayDefinition = dayDefinition;
        }
        #endregion
    }
}
