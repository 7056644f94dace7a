using System;
using Elvifen.P5.Plugin.Parameters.Constants;

namespace Elvifen.P5.Plugin.Parameters
{
    public static class DeviceTypeMapper
    {
        /// <summary>
        /// Gets the device product type named by the string (case ignored), else the fallback.
        /// </summary>
        public static DeviceProductType Map(this string deviceType, DeviceProductType fallback)
        {
            // IsDefined rejects numeric strings such as "42". TryParse accepts those even when no
            // member matches.
            return Enum.TryParse(deviceType, true, out DeviceProductType productType)
                && Enum.IsDefined(typeof(DeviceProductType), productType)
                ? productType
                : fallback;
        }
    }
}
