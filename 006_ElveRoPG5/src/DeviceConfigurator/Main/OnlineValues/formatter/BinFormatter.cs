/*
 * Formats raw values as base-2 text and parses them back, so 5 gives "101" and "101" gives 5.
 */
using System;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.formatter
{
    internal class BinFormatter : IFormatter
    {
        public string FormatValue(int value)
        {
            return Convert.ToString(value, 2);
        }

        public int GetValue(string valueStr)
        {
            return Convert.ToInt32(valueStr, 2);
        }
    }
}
