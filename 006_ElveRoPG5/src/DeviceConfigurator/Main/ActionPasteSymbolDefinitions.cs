/*
 * Wraps one paste of symbol definitions as an undoable action. It keeps the list of modification
 * infos and the modified flag given at construction, and replays them through two caller-supplied
 * delegates when Undo or Redo is called, as HistoryStack does. HistoryStack also reports this
 * action's ActionId when asked what can be undone.
 */
using System;
using System.Collections.Generic;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// ActionPasteSymbolDefinitions class.
    /// </summary>
    public class ActionPasteSymbolDefinitions :ActionData
    {
        /// <summary>
        /// Stored by reference, so the same list the caller built is handed back on every undo and
        /// redo.
        /// </summary>
        private List<SymbolDefinitionModificationInfo> symbolDefinitionModificationInfosList;
        public UndoActionPasteSymbolDefinitionDelegate UndoActionPasteSymbolDefinition;
        public RedoActionPasteSymbolDefinitionDelegate RedoActionPasteSymbolDefinition;

        /// <summary>
        /// Undo receives the modified flag captured at construction along with the list, so the
        /// handler can restore it; redo receives only the list.
        /// </summary>
        public delegate void UndoActionPasteSymbolDefinitionDelegate(List<SymbolDefinitionModificationInfo> symbolDefinitionModificationInfosList, bool isModified);
        public delegate void RedoActionPasteSymbolDefinitionDelegate(List<SymbolDefinitionModificationInfo> symbolDefinitionModificationInfosList);

        /// <summary>
        /// Action instance constructor.
        /// </summary>
        public ActionPasteSymbolDefinitions(List<SymbolDefinitionModificationInfo> symbolDefinitionModificationInfosList, bool isModified, UndoActionPasteSymbolDefinitionDelegate undoActionPasteSymbolDefinition, RedoActionPasteSymbolDefinitionDelegate redoActionPasteSymbolDefinition)
        {
            ActionId = "@Device_PasteSymbolDefinition";
            this.symbolDefinitionModificationInfosList = symbolDefinitionModificationInfosList;
            IsModified = isModified;
            UndoActionPasteSymbolDefinition = undoActionPasteSymbolDefinition;
            RedoActionPasteSymbolDefinition = redoActionPasteSymbolDefinition;
        }

        /// <summary>
        /// Overriding Undo.
        /// </summary>
        public override void Undo()
        {
            // A null delegate makes Undo a no-op; Redo below behaves the same way.
            if (UndoActionPasteSymbolDefinition != null)
            {
                UndoActionPasteSymbolDefinition(symbolDefinitionModificationInfosList, IsModified);
            }
        }

        /// <summary>
        /// Overriding Redo.
        /// </summary>
        public override void Redo()
        {
            if (RedoActionPasteSymbolDefinition != null)
            {
                RedoActionPasteSymbolDefinition(symbolDefinitionModificationInfosList);
            }
        }
    }

}
