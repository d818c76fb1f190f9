/*
 * Base for commands that convert a symbol list to the manager's symbol collection and write each
 * symbol's write value through the manager.
 */
using System.Collections.Generic;
using CyclicComm;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.helper;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    abstract class AbstractWriteCmd : AbstractCmd<List<OnlineSymbol>, SymbolManager>
    {
        protected void WriteAllSymbols(List<OnlineSymbol> symobls, SymbolManager symMgr)
        {
            // If the list or the manager is null, nothing is written.
            if (symMgr == null || symobls == null)
                return;
            var translator = new SymbolTranslator();
            var pcdSymbols = translator.ToSymbolCollection(symobls);
            symMgr.Write(pcdSymbols);
        }
    }
}
