/*
 * Declares a parser that turns a named file into one P2_8StatisticYear, next to two shared string
 * constants.
 */
using GALSAREN.StatisticTypes.DTOs;


namespace GALSAREN.StatisticTypes
{
    public static class Constants
  {
    public const string ProgramUnspecified = "program_unspecified";
    public const string ModeUnspecified = "mode_unspecified";
  }

    public interface IP2_8StatisticParser
    {
        P2_8StatisticYear Parse(string fileName);
    }
}
