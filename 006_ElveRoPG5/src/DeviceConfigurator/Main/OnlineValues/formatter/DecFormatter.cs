/*
 * Shows raw integers as decimal text with a fixed number of decimal places by dividing by a scale.
 * Parses dotted text back by multiplying by the same scale.
 */
using System;
using System.Globalization;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.formatter
{
    internal class DecFormatter : IFormatter
    {
        /// <summary>
        /// Each value is the divisor for its number of places: Two = 100 turns a raw 1234 into
        /// 12.34.
        /// </summary>
        internal enum DecimalPlace
        {
            Zero = 1,
            One = 10,
            Two = 100,
            Three = 1000
        }

        internal DecimalPlace DecimalPoint { get; set; }

        internal DecFormatter()
        {
            DecimalPoint = DecimalPlace.Zero;
        }

        public string FormatValue(int value)
        {
            // The division is done in double, so a raw 1234 at place Two gives 12.34 and not 12.
            double doubleValue = (double) value/(int) DecimalPoint;
            switch (DecimalPoint)
            {
                case DecimalPlace.Zero:
                    return string.Format("{0:F0}", value);
                case DecimalPlace.One:
                    // Invariant culture keeps the dot as the separator, which is the character
                    // GetValue looks for.
                    return string.Format(CultureInfo.InvariantCulture, "{0:F1}", doubleValue);
                case DecimalPlace.Two:
                    return string.Format(CultureInfo.InvariantCulture, "{0:F2}", doubleValue);
                case DecimalPlace.Three:
                    return string.Format(CultureInfo.InvariantCulture, "{0:F3}", doubleValue);
                default:
                    // An undefined DecimalPlace value gives empty text.
                    return string.Empty;
            }
        }

        public int GetValue(string valueStr)
        {
            if (valueStr.Contains("."))
            {
                // At place Two, "12.345" becomes 12.345 * 100 = 1234.5, and the cast to int cuts
                // it to 1234.
                return (int)(Convert.ToDecimal(valueStr, CultureInfo.InvariantCulture)*(int) DecimalPoint);
            }

            // Text without a dot is parsed as a whole integer exactly as written.
            return Convert.ToInt32(valueStr);
        }
    }
}
