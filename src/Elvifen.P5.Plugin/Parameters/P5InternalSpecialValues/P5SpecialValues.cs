/*
 * Device-specific value enumerations, each numbered from 0 in declaration order.
 */
using System.Diagnostics.CodeAnalysis;

namespace Elvifen.P5.Plugin.Parameters.P5InternalSpecialValues
{
    [ExcludeFromCodeCoverage]
    public enum AutoF
    {
        /// <summary>
        /// Here Off is 0 and On is 1, which is the reverse of SpecialValue, where On is 1 and Off
        /// is 2.
        /// </summary>
        Off,
        On,
    }
    
    [ExcludeFromCodeCoverage]
    public enum BackgroundPicture
    {
        None,
        IceBear,
        Coala,
        Lion,
        Astronaut,
    }

    [ExcludeFromCodeCoverage]
    public enum DateFormat
    {
        DMY,
        MDY,
    }

    [ExcludeFromCodeCoverage]
    public enum DisplayOrientationControl
    {
        Automatic,
        Horizontal,
        Vertical,
    }

    [ExcludeFromCodeCoverage]
    public enum ExpRamp
    {
        /// <summary>
        /// The underscore names start at 0, so _1 has the value 0 and _4 has the value 3. The same
        /// holds for InspRamp.
        /// </summary>
        _1,
        _2,
        _3,
        _4,
    }

    [ExcludeFromCodeCoverage]
    public enum HoseSystem
    {
        Leakage,
        SingleValve,
        DoubleValve,
    }

    [ExcludeFromCodeCoverage]
    public enum InspRamp
    {
        _1,
        _2,
        _3,
        _4,
    }
}
