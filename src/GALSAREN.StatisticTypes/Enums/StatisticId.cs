/*
 * Assigns each statistic a fixed integer id, grouped in blocks of one hundred by kind: events from
 * 1, single values from 100, portions from 200, percentiles from 300, day counts from 400,
 * durations from 500, pressures from 600, maxima from 700, per-hour and System2 values in the 800
 * block, histograms from 900 and other device families from 1000. Because every member has an
 * explicit value, reordering or inserting members leaves existing ids unchanged, while renumbering
 * one changes what every integer conversion of it yields.
 */
namespace GALSAREN.StatisticTypes.Enums
{
    /// <summary>
    /// Unknown is 0, which is the default value of the enum, so a StatisticId field or array
    /// element that is never assigned reads as Unknown rather than as any real statistic.
    /// </summary>
    public enum StatisticId
    {
        Unknown = 0,

        // System1 - Events

        AHI = 1,
        /// <summary>
        /// Event ids run from 1 to 35 with two holes: 11 and 15 are unassigned, so casting 11 to
        /// StatisticId gives an unnamed value for which Enum.IsDefined returns false and ToString
        /// returns "11".
        /// </summary>
        oAHI = 2,
        cAHI = 3,
        Rera = 4,
        AI = 5,
        oAI = 6,
        cAI = 7,
        HI = 8,
        oHI = 9,
        cHI = 10,

        /// <summary>
        /// Members 12 to 14 and 16 to 18 pair up by their trailing condition, each partner 4
        /// higher: 12 with 16, 13 with 17, 14 with 18.
        /// </summary>
        EventsUnclassifiedOfLeackage = 12,
        EventsUnclassifiedOfPressureHigh = 13,
        EventsUnclassifiedOfPdiffLow = 14,

        AhiAtHighLeakage = 16,
        AiAtPressureHigh = 17,
        AiAtPdiffLow = 18,

        PhysiologicAlarms = 19,
        InterfaceAlarms = 20,

        Desaturations = 21,
        Odi = 22,
        Hypoxemias = 23,
        AmbientTemperature = 24,
        RSBI = 25,
        uAHI = 26,
        uAI = 27,
        uHI = 28,
        AHI_incl_cH = 29,
        cAHI_incl_cH = 30,
        LeakageEndsIndex = 31,  // System 1
        BreathStability = 32,   // System 1
        IneffectiveEfforts = 33,   // System 1
        ShortTriggerDelays = 34,   // System 1
        /// <summary>
        /// The event block ends at 35 and the single-value block starts at 100, so 36 to 99 remain
        /// unassigned and new event ids can go there without shifting any other block.
        /// </summary>
        PrematureCyclings = 35,    // System 1

        // System1 - single

        AvgUsage = 100,
        /// <summary>
        /// Single values fill 100 to 115 with no gaps, so every integer in that range maps to a
        /// named member.
        /// </summary>
        AvgUsageUsedDaysOnly = 101,
        AvgHumidifierUsage = 102,
        BreathingFrequency = 103,
        Interruptions = 104,
        TotalInterruptions = 105,
        TotalAvgUsage = 106,
        TotalOperationDuration = 107,
        TotalAvgHumidifierUsage = 108,
        AvgHumidifierUsageUsedDaysOnly = 109,
        TotalTherapyDuration = 110,
        TotalHumidifierUsage = 111,
        AvgSoftstartUsage = 112,
        AvgSoftstopUsage = 113,
        TotalBlowerOperationDuration = 114,
        TotalDeviceOperationDuration = 115,

        // System1 - portions

        PortionCyclicBreathing = 200,
        /// <summary>
        /// Portions fill 200 to 237 without gaps; 238 to 299 are unassigned.
        /// </summary>
        PortionLeakage = 201,
        PortionSnore = 202,
        PortionFlattening = 203,
        PortionDaysForAvgUsage = 204,
        PortionDaysForAvgUsageUsedDaysOnly = 205,
        PortionDaysForAvgHumidifierUsage = 206,
        PortionBreathsWithCpapMax = 207,
        PortionBreathsWithCpapMin = 208,
        PortionBreathsWithEepapMax = 209,
        PortionBreathsWithEepapMin = 210,
        PortionBreathsWithPdiffMax = 211,
        PortionBreathsWithPdiffNorm = 212,
        PortionTimedBreaths = 213,
        PortionDurationForAvgHumidifierUsage = 214,
        PortionLeakageHigh = 215,
        PortionPhysiologicAlarms = 216,
        PortionInterfaceAlarms = 217,
        PortionBreathsAtIpapMax = 218,
        PortionBreathsAtIpapMin = 219,
        PortionDurationSpO2Available = 220,
        PortionDurationSpO2BelowLimit = 221,
        PortionDurationHeartRateAboveLimit = 222,
        PortionDurationHeartRateBelowLimit = 223,
        PortionDaysWithChipOxUsage = 224,
        PortionDurationHypoxemia = 225,
        PortionDurationDesaturation = 226,
        PortionDurationForAvgSoftstartUsage = 227,
        PortionDurationForAvgSoftstopUsage = 228,
        PortionDaysForAvgSoftstartUsage = 229,
        PortionDaysForAvgSoftstopUsage = 230,
        PortionAirTrapControlledBreaths = 231,
        PortionDurationDeepSleep = 232,
        PortionTiMinInspirations = 233,
        PortionTiMaxInspirations = 234,
        PortionTimedExspirations = 235,
        PortionSpontanousExspirations = 236,
        PortionOverallUsage = 237,

        // System1 - percentile

        Percentile_Start = 300,
        /// <summary>
        /// Named percentiles run from 301 to 380, strictly between Percentile_Start (300) and
        /// Percentile_End (399), so a comparison such as id &gt; Percentile_Start &amp;&amp; id
        /// &lt; Percentile_End on the underlying values includes every one of them; 322, 328 and
        /// 338 are unassigned holes inside that range.
        /// </summary>
        Percentile_Cpap = 301,
        Percentile_Pdiff = 302,
        Percentile_Ipap = 303,
        Percentile_Epap = 304,
        Percentile_Eepap = 305,
        Percentile_Ahi = 306,
        Percentile_oAhi = 307,
        Percentile_cAhi = 308,
        Percentile_Ai = 309,
        Percentile_oAi = 310,
        Percentile_cAi = 311,
        Percentile_Hi = 312,
        Percentile_oHi = 313,
        Percentile_cHi = 314,
        Percentile_Rera = 315,
        Percentile_DurationSnore = 316,
        Percentile_PortionSnore = 317,
        Percentile_DurationFlattening = 318,
        Percentile_PortionFlattening = 319,
        Percentile_DurationCyclicBreathing = 320,
        Percentile_PortionCyclicBreathing = 321,

        /// <summary>
        /// These three sit at 323 to 325, and their partners with the same trailing condition sit
        /// 16 higher at 339 to 341, so 323 pairs with 339, 324 with 340 and 325 with 341.
        /// </summary>
        Percentile_EventsUnclassifiedOfLeackage = 323,
        Percentile_EventsUnclassifiedOfPressureHigh = 324,
        Percentile_EventsUnclassifiedOfPdiffLow = 325,

        Percentile_PortionTimedBreaths = 326,

        Percentile_Leakage = 327,
        Percentile_DurationLeakageHigh = 329,
        Percentile_WmLeakage = 330,

        Percentile_BreathingFrequency = 331,
        Percentile_PortionBreathsWithCpapMin = 332,
        Percentile_PortionBreathsWithCpapMax = 333,
        Percentile_PortionBreathsWithEepapMin = 334,
        Percentile_PortionBreathsWithEepapMax = 335,
        Percentile_PortionBreathsWithPdiffNorm = 336,
        Percentile_PortionBreathsWithPdiffMax = 337,

        Percentile_AhiAtHighLeakage = 339,
        Percentile_AiAtPressureHigh = 340,
        Percentile_AiAtPdiffLow = 341,

        Percentile_Tit = 342,
        Percentile_Vt = 343,
        Percentile_Amv = 344,

        Percentile_BreathingFrequencyTimed = 345,
        Percentile_BreathingFrequencySpontanous = 346,
        Percentile_PortionBreathsBelowTargetVolume = 347,

        Percentile_DurationPhysiologicAlarms = 348,
        Percentile_DurationInterfaceAlarms = 349,
        Percentile_PortionPhysiologicAlarms = 350,
        Percentile_PortionInterfaceAlarms = 351,
        Percentile_PhysiologicAlarms = 352,
        Percentile_InterfaceAlarms = 353,

        Percentile_Desaturations = 354,
        Percentile_Odi = 355,
        Percentile_SpO2 = 356,
        Percentile_HeartRate = 357,
        Percentile_Hypoxemias = 358,
        Percentile_DurationHeartRateAboveLimit90 = 359,
        Percentile_PortionDurationHeartRateAboveLimit90 = 360,
        Percentile_DurationHeartRateBelowLimit40 = 361,
        Percentile_PortionDurationHeartRateBelowLimit40 = 362,
        Percentile_PortionDurationHypoxemia = 363,
        Percentile_DurationHypoxemia = 364,

        Percentile_AmbientTemperature = 365,
        Percentile_Ti = 366,
        Percentile_Te = 367,
        Percentile_PortionAirTrapControlledBreaths = 368,
        Percentile_uAhi = 369,
        Percentile_uAi = 370,
        Percentile_uHi = 371,
        Percentile_PortionTiMaxInspirations = 372,
        Percentile_PortionTiMinInspirations = 373,
        Percentile_PortionTimedExspirations = 374,
        Percentile_PortionSpontanousExspirations = 375,

        Percentile_Ahi_incl_cH = 376,
        Percentile_cAhi_incl_cH = 377,
        Percentile_LeakageEndsIndex = 378,
        Percentile_BreathStability = 379,
        Percentile_Rsbi = 380,

        /// <summary>
        /// Percentile_End is 399 rather than the value right after the last member, so 381 to 398
        /// stay unassigned inside the bounds, and a range test picks up any member later placed
        /// there.
        /// </summary>
        Percentile_End = 399,

        // System1 - day statistic

        DaysForAvgUsage = 400,
        /// <summary>
        /// Day counts fill 400 to 407 contiguously.
        /// </summary>
        DaysForAvgUsageUsedDaysOnly = 401,
        DaysForAvgHumidifierUsage = 402,
        DaysForTotalUsage = 403,
        DaysForTotalUsageUsedDaysOnly = 404,
        DaysWithChipOxUsage = 405,
        DaysForAvgSoftstartUsage = 406,
        DaysForAvgSoftstopUsage = 407,

        // System1 - duration

        DurationCyclicBreathing = 500,
        DurationLeakage = 501,
        DurationSnore = 502,
        DurationFlattening = 503,
        DurationUsage = 504,
        DurationHumidifierUsage = 505,
        DurationTotalUsage = 506,
        DurationLeakageHigh = 507,
        DurationPhysiologicAlarms = 508,
        DurationInterfaceAlarms = 509,
        DurationSpO2Available = 510,
        DurationSpO2BelowLimit = 511,
        DurationHeartRateAboveLimit = 512,
        DurationHeartRateBelowLimit = 513,
        DurationHypoxemia = 514,
        DurationDesaturation = 515,
        AvgDurationSpO2Available = 516,
        DurationSoftstartUsage = 517,
        DurationSoftstopUsage = 518,
        DurationDeepSleep = 519,

        // System1 - pressure

        PressureCpapMax = 600,
        /// <summary>
        /// Pressures fill 600 to 609, mostly as Max/Min or Max/Norm pairs on adjacent values.
        /// </summary>
        PressureCpapMin = 601,
        PressureEepapMax = 602,
        PressureEepapMin = 603,
        PressureEpapMax = 604,
        PressureEpapMin = 605,
        PressureIpapMax = 606,
        PressureIpapMin = 607,
        PressurePdiffMax = 608,
        PressurePdiffNorm = 609,

        // System1 - maximum

        Max_Tit = 700,
        /// <summary>
        /// The 700 block runs from 700 to 709 and also holds Min_SpO2 at 703, so a test on the
        /// hundreds digit catches that minimum together with the maxima.
        /// </summary>
        Max_Vt = 701,
        Max_Amv = 702,
        Min_SpO2 = 703,
        Max_AHI = 704,
        Max_oAHI = 705,
        Max_cAHI = 706,
        Max_FlatteningPerHour = 707,
        Max_SnorePerHour = 708,
        Max_PortionLeakageHigh = 709,


        // System1 - per hour

        SnorePerHour = 800,
        /// <summary>
        /// The per-hour block holds only 800 and 801; the System2 members continue in the same
        /// hundred from 802 to 806 instead of opening a block of their own, so the hundreds digit
        /// alone does not separate the two groups.
        /// </summary>
        FlatteningPerHour = 801,

        // System2

        WcDaysForAvgUsage = 802,
        WcPortionDaysForAvgUsage = 803,
        WcAvgUsage = 804,
        WcAvgHumidifierUsage = 805,
        WcDurationUsage = 806,

        // Histogramm

        HistogramLeakage = 900,
        /// <summary>
        /// Histograms fill 900 to 908.
        /// </summary>
        HistogramHourlyUsage = 901,
        HistogramPressure = 902,
        HistogramIpap = 903,
        HistogramEpap = 904,
        HistogramTidalVolume = 905,
        HistogramBreathFreq = 906,
        HistogramSpO2 = 907,
        HistogramHeartRate = 908,

        // Other device families (units in the plug-ins' GetUnit)

        DE_StimulationTime = 1000,
        /// <summary>
        /// Ids from 1000 to 1041 are contiguous; their prefixes before the underscore group members
        /// by family, and ExitReason at 1041 is the highest value in the enum.
        /// </summary>
        DE_PausedTime = 1001,
        DE_ComplianceTime = 1002,
        DE_CC_ComplianceTime = 1003,
        CC_AverageComplianceTimePerDay = 1004,
        CC_AverageComplianceTimePerDayUsed = 1005,
        CC_AverageDisruptionTimePerDayUsed = 1006,
        CC_AverageStimulationTimePerDayUsed = 1007,
        DP_StimulationMaxHeight = 1008,
        DP_CC_ComplianceMaxHeight = 1009,
        SR_StimulationTimePerDayMean = 1010,
        SR_ComplianceTimePerDayMean = 1011,
        GRAPH_DaysUsed = 1012,
        GRAPH_ImpedanceHalfDaysCount = 1013,
        Sweep_Speed = 1014,
        SC_PercentageMeasurementsOverAll = 1015,
        SC_PercentageMeasurementsOverUsed = 1016,
        SC_PercentageMeasurementsInTarget = 1017,
        SR_StimulationPercentageMean = 1018,
        SR_CompliancePercentageMean = 1019,
        SC_PercentageMeasurementsInTargetIfOccurred = 1020,
        CC_AvgRemainingTimeForCompliance = 1021,
        CC_PercentageIncrementCompliance = 1022,
        CC_PercentageIncrementComplianceForCompleteApplication = 1023,
        CC_PercentageIncrementComplianceForPartialApplication = 1024,
        SR_UsagePercentageMean = 1025,
        CC_PercentageDaysCompliant = 1026,
        CC_PercentageDaysUsed = 1027,
        GRAPH_SumImpedanceValues = 1028,
        GRAPH_SumImpedanceSeconds = 1029,
        Electrode_EstimatedMedian = 1030,
        DE_NumberOfBursts = 1031,
        DE_NumberOfLongBreaks = 1032,
        DE_NumberOfPulses = 1033,
        DE_NumberOfCrosstalks = 1034,
        DP_NumberOfPatientInitiatedActivations = 1035,
        CurrentMax = 1036,
        CurrentMean = 1037,
        Current_Max_Exist = 1038,
        Current_Max_Allowed = 1039,
        Current_Min_Allowed = 1040,
        ExitReason = 1041

    }
}
