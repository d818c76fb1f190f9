/*
 * Records applying default names to a group of symbols so the change can be undone and redone. One
 * list of changed-symbol records is captured and handed unchanged to both callbacks. Undo adds the
 * modified flag saved at construction, while Redo does not.
 */
using System;
using System.Collections.Generic;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Action: Set default symbol name
    /// </summary>
    public class ActionSetDefaultSymbolName : ActionData
    {
        #region delegates
        /// <summary>
        /// Both callbacks receive the same list. The action keeps no separate before and after
        /// data, so reverting depends entirely on the list entries and the undo callback.
        /// </summary>
        public delegate void UndoSetDefaultSymbolNameDelegate(List<SymbolInfo> symbolChangedList, bool isModified);
        public delegate void RedoSetDefaultSymbolNameDelegate(List<SymbolInfo> symbolChangedList);
        #endregion

        #region fields
        /// <summary>
        /// List of symbol changed informations
        /// </summary>
        private readonly List<SymbolInfo> symbolChangedList;
        #endregion

        #region Undo/Redo delegates
        public UndoSetDefaultSymbolNameDelegate UndoSetDefaultSymbolName;
        public RedoSetDefaultSymbolNameDelegate RedoSetDefaultSymbolName;
        #endregion

        public ActionSetDefaultSymbolName(List<SymbolInfo> symbolChangedList, bool isModified,
                                          UndoSetDefaultSymbolNameDelegate undoSetDefaultSymbolName,
                                          RedoSetDefaultSymbolNameDelegate redoSetDefaultSymbolName)
        {
            ActionId = "@Device_SetDefaultSymbolName";
            IsModified = isModified;
            // Stores the caller's list reference, not a copy; the field is readonly, so the
            // reference cannot be replaced after construction, but the list's contents can still
            // change.
            this.symbolChangedList = symbolChangedList;
            UndoSetDefaultSymbolName = undoSetDefaultSymbolName;
            RedoSetDefaultSymbolName = redoSetDefaultSymbolName;
        }

        #region Undo
        public override void Undo()
        {
            // Nothing is called when the undo callback is null; otherwise the callback receives
            // the stored list and the modified flag captured by the constructor.
            if (UndoSetDefaultSymbolName != null) { UndoSetDefaultSymbolName(symbolChangedList, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoSetDefaultSymbolName != null) { RedoSetDefaultSymbolName(symbolChangedList); }
        }
        #endregion

    }
}
