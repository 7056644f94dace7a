namespace GALSAREN.Plugin.Statistic.V2
{
    /// <summary>
    /// zipped statistic
    /// </summary>
    public interface IZippedStatistics
    {
        /// <summary>
        /// Inits the zipped statistics calculation
        /// </summary>
        /// <param name="yearFileZip">the zip file in ASCII format</param>
        /// <param name="zipPassword">the password</param>
        void Init(string yearFileZip, string zipPassword);
    }
}
