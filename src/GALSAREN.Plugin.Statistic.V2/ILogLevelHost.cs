namespace GALSAREN.Plugin.Statistic.V2
{
    /// <summary>
    /// support log level settings
    /// </summary>
    public interface ILogLevelHost
    {
        /// <summary>
        /// Get/Set current log level
        /// </summary>
        string LogLevel { get; set; }
    }
}
