/*
 * Base for commands that set the same decimal place on every symbol in a list. The second command
 * argument is not used.
 */
using System.Collections.Generic;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.formatter;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    abstract class AbstractDecPointCmd : AbstractCmd<List<OnlineSymbol>, object>
    {
        protected void SetDecPoint(List<OnlineSymbol> symbols, DecFormatter.DecimalPlace decPlace)
        {
            foreach (OnlineSymbol symbol in symbols)
            {
                symbol.SetDecimalPoint(decPlace);
            }
        }
    }
}
