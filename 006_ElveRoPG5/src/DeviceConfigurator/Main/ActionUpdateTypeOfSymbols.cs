/*
 * Records switching the type of symbols between flag and register across a set of media mappings,
 * for undo and redo. The constructor picks one of two identifiers from the target type and stores
 * the mapping table, the target type, the modified flag and the two callbacks. Unlike the IO
 * handling and media mapping actions, Undo passes the target type unchanged. The undo callback
 * therefore receives the type being switched to, not the one to restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Action: Change type of all symbols from Flag to Register or the opposite
    /// </summary>
    public class ActionUpdateTypeOfSymbols : ActionData
    {
        #region delegates
        public delegate void UndoActionChangeTypeOfSymbolsDelegate(Dictionary<int, List<int>> mediaMappingList, bool bNewTypeIsRegister, bool isModified);
        public delegate void RedoActionChangeTypeOfSymbolsDelegate(Dictionary<int, List<int>> mediaMappingList, bool bNewTypeIsRegister);
        #endregion

        #region fields
        private readonly Dictionary<int, List<int>> mediaMappingList;
        /// <summary>
        /// True means the symbols are switched to register and false means they are switched to
        /// flag; this value is passed unchanged in both directions.
        /// </summary>
        private readonly bool newTypeIsRegister;
        #endregion

        #region Undo/Redo delegates
        public UndoActionChangeTypeOfSymbolsDelegate UndoActionChangeTypeOfSymbols;
        public RedoActionChangeTypeOfSymbolsDelegate RedoActionChangeTypeOfSymbols;
        #endregion


        public ActionUpdateTypeOfSymbols(Dictionary<int, List<int>> mediaMappingList, bool newTypeIsRegister, bool isModified,
                                         UndoActionChangeTypeOfSymbolsDelegate undoUpdateSymbolScope,
                                         RedoActionChangeTypeOfSymbolsDelegate redoActionChangeTypeOfSymbols)
        {
            // The register identifier is the default and is replaced only when the target type is
            // false; for example, a target type of false leaves the flag identifier in place.
            ActionId = "@Device_UpdateTypeOfSymbolsToRegister";
            if (newTypeIsRegister == false)
            {
                ActionId = "@Device_UpdateTypeOfSymbolsToFlag";
            }

            IsModified = isModified;
            this.mediaMappingList = mediaMappingList; 
            this.newTypeIsRegister = newTypeIsRegister;
            UndoActionChangeTypeOfSymbols = undoUpdateSymbolScope;
            RedoActionChangeTypeOfSymbols = redoActionChangeTypeOfSymbols;
        }

        #region Undo
        public override void Undo()
        {
            // Both directions get the same dictionary and the same boolean; only Undo adds the
            // modified flag, and a null callback makes the call do nothing.
            if (UndoActionChangeTypeOfSymbols != null) { UndoActionChangeTypeOfSymbols(mediaMappingList, newTypeIsRegister, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoActionChangeTypeOfSymbols != null) { RedoActionChangeTypeOfSymbols(mediaMappingList, newTypeIsRegister); }
        }
        #endregion
    }
}
