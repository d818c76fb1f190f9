/*
 * Records a deletion or cut of one or more symbol definitions so it can be undone and redone
 * through callbacks supplied by the caller. The constructor captures the removed definitions, a
 * list of integer pairs for media mapping groups and media, the modified flag and the two
 * callbacks. Undo and Redo only forward what was captured. Undo hands back the definitions with
 * the saved flag, while Redo passes the definitions together with the pairs.
 */
using System;
using System.Collections.Generic;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Action: Delete symbol definition
    /// </summary>
    public class ActionDeleteSymbolDefinitions : ActionData
    {
        #region delegates
        /// <summary>
        /// Undo callbacks get the removed definitions and the modified flag saved when the action
        /// was built, so the receiver has both to restore.
        /// </summary>
        public delegate void UndoActionDeleteSymbolDefinitionDelegate(List<SymbolDefinitionInfo> symbolDeletedInfo, bool isModified);
        /// <summary>
        /// Redo callbacks get the integer pairs in addition to the definitions, but no modified
        /// flag.
        /// </summary>
        public delegate void RedoActionDeleteSymbolDefinitionDelegate(List<SymbolDefinitionInfo> symbolDeletedInfo, List<KeyValuePair<int,int>> entireMediaMappingList);
        #endregion

        #region fields
        /// <summary>
        /// Keeps the reference passed to the constructor, not a copy, so any later change to that
        /// list by its owner is seen by both Undo and Redo.
        /// </summary>
        private List<SymbolDefinitionInfo> symbolDefinitions;
        /// <summary>
        /// It contains all MediaMapping Group and associated Media which are already used for partial symbol definition(like name, comment, tag, an address with no base address, ...))
        /// </summary>
        private readonly List<KeyValuePair<int, int>> mediaMappingGroupsWithPartialSymbolDefinition;
        #endregion


        #region Undo/Redo delegates
        public UndoActionDeleteSymbolDefinitionDelegate UndoActionDeleteSymbolDefinition;
        public RedoActionDeleteSymbolDefinitionDelegate RedoActionDeleteSymbolDefinition;
        #endregion

        public ActionDeleteSymbolDefinitions(List<SymbolDefinitionInfo> symbolDefinitions, List<KeyValuePair<int, int>> mediaMappingGroupsWithPartialSymbolDefinition,
                                    bool isCutAction, bool isModified,
                                    UndoActionDeleteSymbolDefinitionDelegate undoActionDeleteSymbolDefinition,
                                    RedoActionDeleteSymbolDefinitionDelegate redoActionDeleteSymbolDefinition)
        {
            // Cut and delete build the same action; the cut flag only chooses which of the two
            // identifiers is stored.
            ActionId = isCutAction ? "@Device_CutSymbolDefinition" : "@Device_DeleteSymbolDefinition";
            this.symbolDefinitions = symbolDefinitions;
            this.mediaMappingGroupsWithPartialSymbolDefinition = mediaMappingGroupsWithPartialSymbolDefinition;
            IsModified = isModified;
            UndoActionDeleteSymbolDefinition = undoActionDeleteSymbolDefinition;
            RedoActionDeleteSymbolDefinition = redoActionDeleteSymbolDefinition;
        }

        #region Undo
        public override void Undo()
        {
            // If no undo callback was given, Undo does nothing; Redo checks its own callback the
            // same way.
            if (UndoActionDeleteSymbolDefinition != null) { UndoActionDeleteSymbolDefinition(symbolDefinitions, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoActionDeleteSymbolDefinition != null) { RedoActionDeleteSymbolDefinition(symbolDefinitions, mediaMappingGroupsWithPartialSymbolDefinition); }
        }
        #endregion
    }
}
