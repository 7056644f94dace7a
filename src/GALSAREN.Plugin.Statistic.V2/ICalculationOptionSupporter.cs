namespace GALSAREN.Plugin.Statistic.V2
{
    /// <summary>
    /// Implementations are calculation engines that support the "CalculationOption" enum
    /// to extend the default "StatisticValue" and "Select(DateTime,DateTime)" methods.
    /// </summary>
    public interface ICalculationOptionSupporter
    {
        /// <summary>
        /// Supports the "Best Compliance period" algorithm with "CalculationOption"
        /// </summary>
        BestPeriod GetBestCompliancePeriod(int periodLengthInDays, CalculationOption option, uint thresholdDurationInMin);

        /// <summary>
        /// Selects the date interval and "CalculationOption"
        /// </summary>
        void SelectData(System.DateTime firstDay, System.DateTime lastDay, CalculationOption option);

        /// <summary>
        /// Supports "StatisticValue" method with "CalculationOption"
        /// </summary>
        /// <remarks>In this case the parameter "id" is declared as constant.</remarks>
        StatisticValue GetValue(int id,  int complianceLimit, Program programId, CalculationOption calculationOption);
    }
}
