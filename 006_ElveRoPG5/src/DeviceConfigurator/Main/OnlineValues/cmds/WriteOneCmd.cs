/*
 * Sets the write value of every given symbol to "1", then writes them all through the symbol
 * manager.
 */
using System.Collections.Generic;
using CyclicComm;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    class WriteOneCmd : AbstractWriteCmd
    {
        internal override void Excecute(List<OnlineSymbol> param1, SymbolManager param2)
        {
            foreach (OnlineSymbol symbol in param1)
            {
                symbol.SetWriteValue("1");
            }
            WriteAllSymbols(param1, param2);
        }
    }
}
