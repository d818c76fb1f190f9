/*
 * Writes the inverse of each symbol's current value: any nonzero value, such as 5, writes "0", and
 * zero writes "1". Flag rows launch it from their toggle button.
 */
using System.Collections.Generic;
using CyclicComm;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    class WriteToggleCmd : AbstractWriteCmd
    {
        internal override void Excecute(List<OnlineSymbol> param1, SymbolManager param2)
        {
            foreach (OnlineSymbol symbol in param1)
            {
                symbol.SetWriteValue(symbol.Value != 0 ? "0" : "1");
            }
            WriteAllSymbols(param1, param2);
        }
    }
}
