namespace GALSAREN.Plugin.Statistic.V2
{
    /// <summary>
    /// configuration for selecting therapy day
    /// </summary>
    public enum TherapyDay
    {
        /// <summary>
        /// 12:00 am to 12:00 pm
        /// </summary>
        From12To12 = 0,

        /// <summary>
        /// 00:00 to 24:00
        /// </summary>
        From0To24 = 1,
    }

    /// <summary>
    /// implementations are calculation engines that can select a therapy day definition
    /// </summary>
    public interface ITherapyDaySelectable
    {
        /// <summary>
        /// Chooses the TherapyDay definition that fixes where each therapy day begins and ends for
        /// this engine.
        /// </summary>
        void SelectTherapyDay(TherapyDay dayDefinition);
    }
}
