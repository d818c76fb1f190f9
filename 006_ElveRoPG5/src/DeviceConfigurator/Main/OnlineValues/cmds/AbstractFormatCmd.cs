/*
 * Base for commands that give every symbol in a list one shared formatter instance, so they all
 * switch display format together.
 */
using System.Collections.Generic;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.formatter;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    abstract class AbstractFormatCmd : AbstractCmd<List<OnlineSymbol>, object>
    {
        protected void SetFormatter(List<OnlineSymbol> symbols, IFormatter formatter)
        {
            foreach (OnlineSymbol symbol in symbols)
            {
                symbol.Formatter = formatter;
            }
        }
    }
}
