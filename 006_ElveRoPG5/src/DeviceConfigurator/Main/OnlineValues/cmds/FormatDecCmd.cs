/*
 * Gives all the given symbols one new decimal formatter, which starts at zero decimal places.
 */
using System.Collections.Generic;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.formatter;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    class FormatDecCmd : AbstractFormatCmd
    {
        internal override void Excecute(List<OnlineSymbol> param1, object param2)
        {
            SetFormatter(param1, new DecFormatter());
        }
    }
}
