/*
 * Converts the given symbols and registers them for reading with the symbol manager. The slot rows
 * launch it when a slot expands or collapses. If the list or the manager is null, it does nothing.
 */
using System.Collections.Generic;
using CyclicComm;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.helper;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    class VisibleSymbolsChangedCmd : AbstractCmd<List<OnlineSymbol>, SymbolManager>
    {
        internal override void Excecute(List<OnlineSymbol> symbols, SymbolManager symMgr)
        {
            if (symMgr == null || symbols == null)
                return;

            var translator = new SymbolTranslator();
            var pcdSymbols = translator.ToSymbolCollection(symbols);
            symMgr.RegisterRead( pcdSymbols );
        }
    }
}
