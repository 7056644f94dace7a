using System.Diagnostics.CodeAnalysis;

namespace Elvifen.P5.Plugin.Parameters.Constants
{
    /// <summary>
    /// Enumeration of parameters for which the device does not support special values (auto, on, off ...)
    /// </summary>
    [ExcludeFromCodeCoverage]
    public enum ParameterWithoutSpecialValue
    {
        /// <summary>
        /// Members are alphabetical and in camelCase, unlike the other enums here. Renaming one
        /// changes its name string as well as its implicit value.
        /// </summary>
        alarmLimitVolumeLowMpvvEnabled,
        autoF,
        cpap,
        epapMax,
        epapMin,
        expRamp,
        frequencySimv,
        ipapMaxVtc,
        pinsp,
        pinspMaxVtc,
        ps,
        rateVtc,
        softStartDeltaPinspSoft,
        softStartEnabled,
        softStartEpap,
        softStartEpapMin,
        softStartTime,
        softStartTimeMax,
        softStopEnabled,
        softStopTime,
        softStopTimeMax,
        targetFlowHft,
        targetVolume,
        targetVolumeVtc,
        ti,
        tiMax,
        tiMin,
        tiTimed,
        vtcEnabled,
    }
}
