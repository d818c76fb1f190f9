/*
 * Switches every given symbol to two decimal places. Under the decimal formatter a raw 1234 then
 * shows as 12.34.
 */
using System.Collections.Generic;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.formatter;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    class DecPointTwoCmd : AbstractDecPointCmd
    {
        internal override void Excecute(List<OnlineSymbol> param1, object param2)
        {
            SetDecPoint(param1, DecFormatter.DecimalPlace.Two);
        }
    }
}
