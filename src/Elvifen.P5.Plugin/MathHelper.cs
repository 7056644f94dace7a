using System;

namespace Elvifen.P5.Plugin
{
    public static class MathHelper
    {
        /// <summary>
        /// Gets the number of decimal places that the value needs, counting from the given number of digits on.
        /// </summary>
        public static int GetDigits(float value, int digits)
        {
            // For example, 2.5f scales to 2.5 at 0 digits and to 25 at 1 digit, so the result is
            // 1.
            var scaled = (decimal)value * (decimal)Math.Pow(10, digits);
            return scaled == decimal.Truncate(scaled) ? digits : GetDigits(value, digits + 1);
        }
    }
}
