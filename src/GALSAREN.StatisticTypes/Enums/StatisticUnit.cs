/*
 * Units a statistic value can be given in; None is 0 and therefore the default, so an unset unit
 * reads as None.
 */
namespace GALSAREN.StatisticTypes.Enums
{


    public enum StatisticUnit {

      None = 0,
      HectoPascal = 1,
      LitrePerMinute = 2,
      PerHour = 3,
      PerMinute = 4,
      Percent = 5,
      Seconds = 6,
      Minutes = 7,
      ml = 8,
      Celcius = 9,
      bpmPerLitre = 10
    }

}
