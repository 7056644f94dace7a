/*
 * Special-value kinds used by config_specialValueFromValue and config_is, where None is 0, On is
 * 1, Off is 2 and Auto is 3.
 */
using System.Diagnostics.CodeAnalysis;

namespace Elvifen.P5.Plugin.Parameters.Constants
{
    [ExcludeFromCodeCoverage]
    public enum SpecialValue
    {
        None,
        On,
        Off,
        Auto
    }
}
