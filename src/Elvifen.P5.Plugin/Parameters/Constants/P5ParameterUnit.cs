/*
 * Units returned by LibParam.config_unit and carried in ResultVariant.ParameterUnitValue. Members
 * are numbered from 0 in order, so reordering them changes the numbers exchanged with the native
 * library.
 */
using System.Diagnostics.CodeAnalysis;

namespace Elvifen.P5.Plugin.Parameters.Constants
{
    [ExcludeFromCodeCoverage]
    public enum P5ParameterUnit
    {
        None,
        mbar__hPa__cmH2O,
        l,
        ml,
        _min,
        l_min,
        s,
        degC,
        V,
        A,
        ml_mbar__hPa__cmH2O,
        m_s2,
        rpm,
        Hz,
        percent,
        bpm,
        min,
        hPa,
        hPa_mV,
        hour,
        day,
        week,
        month,
        year,
        min_day,
    }
}
