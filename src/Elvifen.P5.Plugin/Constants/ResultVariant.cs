/*
 * ResultVariant is a tagged value passed by reference to the native parameter calls in LibParam.
 * TypeValue says which of the value fields holds the data, and the caller reads only that field.
 * The basic types are numbered 0 to 6 (Invalid to UInt32). The named kinds start at 100, so
 * TriggerSensitivityInsp works out to 114.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Elvifen.P5.Plugin.Parameters.Constants;

namespace Elvifen.P5.Plugin.Constants
{
    [ExcludeFromCodeCoverage]
    public enum ResultVariantType
    {
        Invalid,
        Bool,
        Float,
        Double,
        Int32,
        String,
        UInt32,
        /// <summary>
        /// Fixing this member at 100 numbers every member after it upward from 101, so inserting a
        /// member here shifts the number of each one that follows.
        /// </summary>
        BackgroundPicture = 100,
        DateFormat,
        DisplayOrientationControl,
        ExpRamp,
        HoseSystem,
        InspRamp,
        Language,
        PatientType,
        PressureUnit,
        RateVtc,
        StatusControl,
        SystemInterfaceClient,
        TherapyMode,
        TimeFormat,
        TriggerSensitivityInsp
    }

    public struct ResultVariant
    {
        public ResultVariantType TypeValue;

        public P5ParameterUnit ParameterUnitValue;
        public float FloatValue;
        public double DoubleValue;

        /// <summary>
        /// Marshaled as a single byte, so the native side sees one byte here, not a four-byte
        /// boolean.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte BoolValue;

        public int IntValue;
        public uint UIntValue;

        /// <summary>
        /// Inline fixed buffer of 32 characters, which includes the terminator, so longer text is
        /// cut off when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string StringValue;
    }
}
