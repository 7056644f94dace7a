/*
 * Sequential record of an 11-element char array followed by an unsigned incident count.
 */
using System.Runtime.InteropServices;

namespace Elvifen.P5.Plugin.FirmwareLib
{
    [StructLayout( LayoutKind.Sequential )]
    internal struct DayOutline
    {
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 11 )]
        public char[] date;
        public uint numIncidents;
    }
}
