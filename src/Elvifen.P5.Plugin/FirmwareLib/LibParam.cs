/*
 * Configuration-parameter bindings for libpts.dll. Most calls take a handle plus a parameter id
 * given as a string, which is marshaled as ANSI by default. Values travel in a ResultVariant
 * passed by ref, and units, states and special values come back as enums marshaled by their
 * integer value. JSON export and checksum calls write into a caller-sized StringBuilder.
 * config_parameterIds and config_checksum need no handle.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using Elvifen.P5.Plugin.Constants;
using Elvifen.P5.Plugin.Parameters.Constants;

namespace Elvifen.P5.Plugin.FirmwareLib
{
    [ExcludeFromCodeCoverage]
    public static class LibParam
    {
        private const string LibName = "libpts.dll";

        /// <summary>
        /// Needs no handle. It writes the id list into the buffer, up to size characters.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int config_parameterIds(StringBuilder buffer, int size);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern DeviceProductType config_deviceProductType(IntPtr handle);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void config_setDeviceProductType(IntPtr handle, DeviceProductType productType);

        /// <summary>
        /// Returns nothing, so there is no success result for an index that is out of range.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void config_viewProgram(IntPtr handle, int index);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void config_viewActiveProgram(IntPtr handle);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int config_index(IntPtr handle, string parameterId);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int config_indexCount(IntPtr handle, string parameterId);

        /// <summary>
        /// Index-based access uses an int per parameter id. config_index, config_indexCount and
        /// config_defaultIndex all return ints in the same scheme.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool config_setIndex(IntPtr handle, string parameterId, int index);

        /// <summary>
        /// The struct is marshaled in and copied back. After a true result, read the field named by
        /// TypeValue.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool config_value(IntPtr handle, string parameterId, ref ResultVariant result);

        /// <summary>
        /// Here the caller fills TypeValue and the matching field before the call.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool config_setValue(IntPtr handle, string parameterId, ref ResultVariant result);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool config_valueOfIndex(IntPtr handle, string parameterId, int index,
            ref ResultVariant result);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern P5ParameterUnit config_unit(IntPtr handle, string parameterId);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool config_isEnabled(IntPtr handle, string parameterId);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool config_isAvailable(IntPtr handle, string parameterId);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool config_isProgramParameter(IntPtr handle, string parameterId);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int config_defaultIndex(IntPtr handle, string parameterId);

        /// <summary>
        /// Returns a ValueState struct by value, whose single field flag carries the ValueFlags
        /// result.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern ValueState config_stateOfIndex(IntPtr handle, string parameterId, int index);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern SpecialValue config_specialValueFromValue(IntPtr handle, string parameterId,
            ref ResultVariant value);

        /// <summary>
        /// The SpecialValue argument is passed by ref, so the native side receives its address
        /// rather than a copy of the number.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool config_is(IntPtr handle, string parameterId, ref SpecialValue specialValue);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int config_saveToJson(IntPtr handle, StringBuilder buffer, int size);

        /// <summary>
        /// Takes the JSON as a string together with an explicit size.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool config_loadFromJson(IntPtr handle, string buffer, int size);

        /// <summary>
        /// Computes a checksum from JSON text without a handle and writes the result into the
        /// buffer.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int config_checksum(string jsonString, StringBuilder buffer, int size);
    }
}
