/*
 * Valid is 0 and each failure state is negative, -1 to -6, so value < 0 tells a failure from
 * Valid; the enum default is Valid.
 */
namespace GALSAREN.StatisticTypes.Enums
{
    public enum ValueState
    {
        Valid = 0,
        NotImplemented = -1,
        NotEnoughDaysWithUsage = -2,
        InsufficentData = -3,
        InvalidParameter = -4,
        InvalidData = -5,
        NotAvailable = -6
    }

    
}
