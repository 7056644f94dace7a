/*
 * Four levels, 0 to 3; Level0 is the enum default, so an unassigned StatisticState reads as
 * Level0.
 */
namespace GALSAREN.StatisticTypes.Enums
{
    public enum StatisticState
    {
        Level0 = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3
    }

    
}
