/*
 * P/Invoke bindings for the handle lifecycle of libpts.dll, using the cdecl convention.
 * IncidentReader calls createHandle, then loadDb with the database bytes, and finally freeHandle.
 * Every other handle-taking import expects a handle that has gone through this sequence.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Elvifen.P5.Plugin.Parameters.Constants;

namespace Elvifen.P5.Plugin.FirmwareLib
{
    [ExcludeFromCodeCoverage]
    public static class LibDll
    {
        private const string LibName = "libpts.dll";

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void set_logger(LoggerDelegate callback);

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern P5ParameterVersion version();

        /// <summary>
        /// Returns an opaque pointer. IntPtr.Zero is what IncidentReader treats as no handle.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr createHandle();

        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void freeHandle(IntPtr handle);

        /// <summary>
        /// Takes the whole database as a byte array plus its length. The bool return is marshaled
        /// as a four-byte BOOL by default.
        /// </summary>
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool loadDb(IntPtr handle, [In] byte[] buffer, int size);
        
        [DllImport(LibName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool set_option(IntPtr handle, string option, string value);

        #region Delegates

        /// <summary>
        /// Receives each log line from the native library as a string.
        /// </summary>
        public delegate void LoggerDelegate( string log );

        #endregion Delegates
    }
}
