/*
 * Enumerations shared with the native parameter library. ParameterId lists parameters, ValueState
 * and ValueFlags describe the state of an index, and the remaining enums cover branding, product
 * types and modes. None of them sets explicit values, so every member's number is its position,
 * starting at 0.
 */
using System.Diagnostics.CodeAnalysis;
using Elvifen.P5.Plugin.Parameters.P5InternalSpecialValues;

namespace Elvifen.P5.Plugin.Parameters.Constants
{
    /// <summary>
    /// activeProgram is 0 and vtcEnabled is the last member. Inserting a member shifts the number
    /// of every member after it.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public enum ParameterId
    {
        activeProgram,
        alarmLimitApnea,
        alarmLimitCO2High,
        alarmLimitCO2Low,
        alarmLimitFiO2High,
        alarmLimitFiO2Low,
        alarmLimitFrequencyHigh,
        alarmLimitFrequencyLow,
        alarmLimitLeakageHigh,
        alarmLimitMinuteVolumeHigh,
        alarmLimitMinuteVolumeLow,
        alarmLimitPressureHigh,
        alarmLimitPressureLow,
        alarmLimitPulseHigh,
        alarmLimitPulseLow,
        alarmLimitSpO2High,
        alarmLimitSpO2Low,
        alarmLimitVolumeHigh,
        alarmLimitVolumeLow,
        alarmLimitVolumeLowMpvvEnabled,
        alarmVentilationSwitchedOffEnabled,
        audioLevelAlarm,
        audioLevelAlarmExpert,
        autoLockExpertAccess,
        autoLockTouch,
        autoF,
        bluetoothEnabled,
        cpap,
        displayBrightness,
        displayOrientationControl,
        epap,
        epapMax,
        epapMin,
        expRamp,
        expTriggerSensitivity,
        frequency,
        frequencySimv,
        guiBackgroundPicture,
        guiDateFormat,
        guiLanguagePrimary,
        guiLanguageSecondary,
        guiTimeFormat,
        hoseSystem,
        inspRamp,
        inspTriggerLockoutTime,
        inspTriggerSensitivity,
        ipap,
        ipapMaxVtc,
        o2CellControl,
        programEnabled,
        patientType,
        pinsp,
        pinspMaxVtc,
        pressureUnit,
        programName,
        offlineMode,
        ps,
        rateVtc,
        reminderFilterChangeInterval,
        reminderMaintenanceInterval,
        softStartDeltaPinspSoft,
        softStartEnabled,
        softStartEpap,
        softStartEpapMin,
        softStartTime,
        softStartTimeMax,
        softStopEnabled,
        softStopTime,
        softStopTimeMax,
        systemInterfaceClient,
        targetFlowHft,
        targetVolume,
        targetVolumeVtc,
        therapyMode,
        ti,
        tiMax,
        tiMin,
        tiTimed,
        vtcEnabled,
    }

    [ExcludeFromCodeCoverage]
    public enum SubGroupId
    {
        Ventilation
    }

    /// <summary>
    /// Wraps one ValueFlags field, which is the shape returned by config_stateOfIndex.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public struct ValueState
    {
        public ValueFlags flag;
    }

    /// <summary>
    /// Invalid is 0, so a default ValueState reads as Invalid.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public enum ValueFlags
    {
        Invalid,
        Valid,
        InvalidIndex,
        Constraint,
    }

    [ExcludeFromCodeCoverage]
    public enum DeviceBranding
    {
        Invalid,
        Elvifen,
        Linde,
        Welravan,
        Aldavex,
        USA,
    }

    /// <summary>
    /// Used by config_deviceProductType, config_setDeviceProductType and statistic_config. Invalid
    /// is 0, Luisa is 1 and Marco is 5.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public enum DeviceProductType
    {
        Invalid,
        Luisa,
        LuisaHft,
        LuisaUs,
        Amadeus,
        Marco,
    }

    /// <summary>
    /// The order sets each number: CPAP is 0 and TTV_VAPS_AE is 15.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public enum ModeId
    {
        CPAP,
        HFT,
        S,
        ST,
        T,
        autoST,
        PSV,
        aPCV,
        PCV,
        aVCV,
        VCV,
        P_SIMV,
        V_SIMV,
        MPVp,
        MPVv,
        TTV_VAPS_AE,
    }
}
