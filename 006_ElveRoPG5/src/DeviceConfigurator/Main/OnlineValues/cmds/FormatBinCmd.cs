/*
 * Gives all the given symbols one shared binary formatter, so a raw 5 is shown as 101.
 */
using System.Collections.Generic;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.formatter;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    class FormatBinCmd : AbstractFormatCmd
    {
        internal override void Excecute(List<OnlineSymbol> param1, object param2)
        {
            SetFormatter(param1, new BinFormatter());
        }
    }
}
