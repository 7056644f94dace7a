/*
 * A native pointer plus an element count, returned by value from LibIncidents.GetDayOutline.
 */
using System;
using System.Runtime.InteropServices;

namespace Elvifen.P5.Plugin.FirmwareLib
{
    [StructLayout( LayoutKind.Sequential )]
    internal struct DayOutlineArray
    {
        public IntPtr days;
        public uint size;
    }
    
}
