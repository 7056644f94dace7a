namespace GALSAREN.Plugin.Statistic.V2
{
    /// <summary>
    /// Implementations are statistic calculation engines which need a device type;
    /// used for the statistic parameters leak, VTE and IE.
    /// </summary>
    public interface IDeviceTypeSettable
    {
        /// <summary>
        /// Initializes the calculation engine with the device type.
        /// </summary>
        void SetDeviceType(string deviceType);
    }
}
