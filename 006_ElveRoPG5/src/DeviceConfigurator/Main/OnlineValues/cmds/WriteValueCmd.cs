/*
 * Writes the write values already set on the symbols, for example by a register cell edit.
 */
using System.Collections.Generic;
using CyclicComm;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    class WriteValueCmd : AbstractWriteCmd
    {
        internal override void Excecute(List<OnlineSymbol> param1, SymbolManager param2)
        {
            WriteAllSymbols(param1, param2);
        }
    }
}
