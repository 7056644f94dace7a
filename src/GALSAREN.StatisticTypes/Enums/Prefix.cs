/*
 * Lists comparison prefixes 0 to 8; each Increment variant is its plain comparison plus 4, so Less
 * (1) pairs with LessAndIncrement (5) and GreaterOrEqual (4) with GreaterOrEqualAndIncrement (8).
 */
namespace GALSAREN.StatisticTypes.Enums
{
    public enum Prefix
    {
        None = 0, // x
        Less = 1, // <
        LessOrEqual = 2, // <=
        Greater = 3, // >
        GreaterOrEqual = 4, // >=

        LessAndIncrement = 5, // <1
        LessOrEqualAndIncrement = 6, // <=1
        GreaterAndIncrement = 7, // >1
        GreaterOrEqualAndIncrement = 8 // >=1
    }

    
}
