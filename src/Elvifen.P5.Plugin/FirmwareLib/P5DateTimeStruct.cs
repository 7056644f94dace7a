/*
 * Native date-time record of six unsigned fields, filled by DateTimeEx.ToLibDateTimeObject.
 */
namespace Elvifen.P5.Plugin.FirmwareLib
{
    public struct P5DateTimeStruct
    {
        public uint year;
        public uint month;
        public uint day;
        public uint hour;
        public uint minute;
        public uint second;

        public override string ToString()
        {
            // Month, day, hour, minute and second are zero-padded to two digits. The year is not
            // padded.
            return $"{year}-{month:00}-{day:00} {hour:00}:{minute:00}:{second:00}";
        }
    }
}
