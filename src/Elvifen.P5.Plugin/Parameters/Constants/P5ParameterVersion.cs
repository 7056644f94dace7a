/*
 * Returned by value from LibDll.version, with two bytes followed by a ushort in declaration order.
 */
namespace Elvifen.P5.Plugin.Parameters.Constants
{
    public struct P5ParameterVersion
    {
        public byte Major;
        public byte Minor;
        public ushort Patch;
    }
}
