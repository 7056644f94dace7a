namespace GALSAREN.Plugin.Statistic.V2
{
    /// <summary>
    /// calculation option for High Flow Therapy
    /// </summary>
    public enum CalculationOption : uint
    {
        /// <summary>
        /// all data
        /// </summary>
        All = 0,

        /// <summary>
        /// ignore data of high flow therapy
        /// </summary>
        AllButHft = 1,

        /// <summary>
        /// only data of high flow therapy
        /// </summary>
        HftOnly = 2,
    }
}
