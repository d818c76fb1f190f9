/*
 * Defines undo and redo records for edits to a single symbol: updating or deleting its name,
 * address, comment or tag, and updating its scope or base address. The abstract base declares one
 * pair of callback types and one field for the changed-symbol record. Every subclass fills that
 * field in its constructor, along with its identifier, modified flag and callbacks. Undo passes
 * the record and the saved modified flag to the undo callback, and Redo passes only the record to
 * the redo callback. Either call is skipped when its callback is null. The delete classes take an
 * extra cut flag that only chooses between two identifiers.
 */
using System;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Abstract action: SymbolDefinition
    /// </summary>
    public abstract class ActionSymbolDefinition : ActionData
    {
        #region delegates
        /// <summary>
        /// Undo callbacks get the symbol record plus the modified flag saved when the action was
        /// built; redo callbacks get the record alone.
        /// </summary>
        public delegate void UndoActionSymbolDefinitionDelegate(SymbolInfo symbolChangedInfo, bool isModified);
        public delegate void RedoActionSymbolDefinitionDelegate(SymbolInfo symbolChangedInfo);
        #endregion

        #region fields
        /// <summary>
        /// Symbol definition changed informations
        /// </summary>
        protected SymbolInfo SymbolChangedInfo;
        #endregion
    }

    /// <summary>
    /// Action: Update symbol name
    /// </summary>
    public class ActionUpdateSymbolName : ActionSymbolDefinition
    {
        #region Undo/Redo delegates
        /// <summary>
        /// These are public fields read at call time, so replacing one after construction changes
        /// what a later Undo or Redo calls.
        /// </summary>
        public UndoActionSymbolDefinitionDelegate UndoUpdateSymbolName;
        public RedoActionSymbolDefinitionDelegate RedoUpdateSymbolName;
        #endregion

        public ActionUpdateSymbolName(SymbolInfo symbolChangedInfo, bool isModified,
                                    UndoActionSymbolDefinitionDelegate undoUpdateSymbolName,
                                    RedoActionSymbolDefinitionDelegate redoUpdateSymbolName)
        {
            // The update classes for name, address, comment, tag, scope and base address differ
            // from each other only in this identifier string and in the names of their callback
            // fields.
            ActionId = "@Device_UpdateSymbolName";
            IsModified = isModified;
            // The record passed in is stored by reference and later given unchanged to both
            // callbacks.
            SymbolChangedInfo = symbolChangedInfo;
            UndoUpdateSymbolName = undoUpdateSymbolName;
            RedoUpdateSymbolName = redoUpdateSymbolName;
        }

        #region Undo
        public override void Undo()
        {
            // With a null undo callback, Undo returns without doing anything.
            if (UndoUpdateSymbolName != null) { UndoUpdateSymbolName(SymbolChangedInfo, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            // Redo does not forward the modified flag; only Undo restores it through its callback.
            if (RedoUpdateSymbolName != null) { RedoUpdateSymbolName(SymbolChangedInfo); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Update symbol address
    /// </summary>
    public class ActionUpdateSymbolAddress : ActionSymbolDefinition
    {
        #region Undo/Redo delegates
        public UndoActionSymbolDefinitionDelegate UndoUpdateSymbolAddress;
        public RedoActionSymbolDefinitionDelegate RedoUpdateSymbolAddress;
        #endregion

        public ActionUpdateSymbolAddress(SymbolInfo symbolChangedInfo, bool isModified,
                                         UndoActionSymbolDefinitionDelegate undoUpdateSymbolAddress,
                                         RedoActionSymbolDefinitionDelegate redoUpdateSymbolAddress)
        {
            // Identifier for address edits; the record, flag and callbacks are stored and
            // forwarded exactly as in the name update.
            ActionId = "@Device_UpdateSymbolAddress";
            IsModified = isModified;
            SymbolChangedInfo = symbolChangedInfo;
            UndoUpdateSymbolAddress = undoUpdateSymbolAddress;
            RedoUpdateSymbolAddress = redoUpdateSymbolAddress;
        }

        #region Undo
        public override void Undo()
        {
            // Undo sends the address record with the saved modified flag; the record itself does
            // not change.
            if (UndoUpdateSymbolAddress != null) { UndoUpdateSymbolAddress(SymbolChangedInfo, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            // Redo sends only the address record, and does nothing if its callback is null.
            if (RedoUpdateSymbolAddress != null) { RedoUpdateSymbolAddress(SymbolChangedInfo); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Update symbol comment
    /// </summary>
    public class ActionUpdateSymbolComment : ActionSymbolDefinition
    {
        #region Undo/Redo delegates
        public UndoActionSymbolDefinitionDelegate UndoUpdateSymbolComment;
        public RedoActionSymbolDefinitionDelegate RedoUpdateSymbolComment;
        #endregion

        public ActionUpdateSymbolComment(SymbolInfo symbolChangedInfo, bool isModified,
                                         UndoActionSymbolDefinitionDelegate undoUpdateSymbolComment,
                                         RedoActionSymbolDefinitionDelegate redoUpdateSymbolComment)
        {
            // Identifier for comment edits; everything else is stored as in the other update
            // actions.
            ActionId = "@Device_UpdateSymbolComment";
            IsModified = isModified;
            SymbolChangedInfo = symbolChangedInfo;
            UndoUpdateSymbolComment = undoUpdateSymbolComment;
            RedoUpdateSymbolComment = redoUpdateSymbolComment;
        }

        #region Undo
        public override void Undo()
        {
            // The comment record and the flag captured at construction go to the undo callback, if
            // one was set.
            if (UndoUpdateSymbolComment != null) { UndoUpdateSymbolComment(SymbolChangedInfo, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            // A missing redo callback makes this call a no-op.
            if (RedoUpdateSymbolComment != null) { RedoUpdateSymbolComment(SymbolChangedInfo); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Update symbol tag
    /// </summary>
    public class ActionUpdateSymbolTag : ActionSymbolDefinition
    {
        #region Undo/Redo delegates
        public UndoActionSymbolDefinitionDelegate UndoUpdateSymbolTag;
        public RedoActionSymbolDefinitionDelegate RedoUpdateSymbolTag;
        #endregion

        public ActionUpdateSymbolTag(SymbolInfo symbolChangedInfo, bool isModified,
                                     UndoActionSymbolDefinitionDelegate undoUpdateSymbolTag,
                                     RedoActionSymbolDefinitionDelegate redoUpdateSymbolTag)
        {
            // Identifier for tag edits; the rest of the constructor matches its sibling classes
            // field for field.
            ActionId = "@Device_UpdateSymbolTag";
            IsModified = isModified;
            SymbolChangedInfo = symbolChangedInfo;
            UndoUpdateSymbolTag = undoUpdateSymbolTag;
            RedoUpdateSymbolTag = redoUpdateSymbolTag;
        }

        #region Undo
        public override void Undo()
        {
            // Undo forwards the tag record and the saved modified flag, or does nothing when no
            // callback was set.
            if (UndoUpdateSymbolTag != null) { UndoUpdateSymbolTag(SymbolChangedInfo, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoUpdateSymbolTag != null) { RedoUpdateSymbolTag(SymbolChangedInfo); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Update symbol scope
    /// </summary>
    public class ActionUpdateSymbolScope : ActionSymbolDefinition
    {
        #region Undo/Redo delegates
        public UndoActionSymbolDefinitionDelegate UndoUpdateSymbolScope;
        public RedoActionSymbolDefinitionDelegate RedoUpdateSymbolScope;
        #endregion

        public ActionUpdateSymbolScope(SymbolInfo symbolChangedInfo, bool isModified,
                                       UndoActionSymbolDefinitionDelegate undoUpdateSymbolScope,
                                       RedoActionSymbolDefinitionDelegate redoUpdateSymbolScope)
        {
            // Identifier for scope edits; the stored record is forwarded to both directions.
            ActionId = "@Device_UpdateSymbolScope";
            IsModified = isModified;
            SymbolChangedInfo = symbolChangedInfo;
            UndoUpdateSymbolScope = undoUpdateSymbolScope;
            RedoUpdateSymbolScope = redoUpdateSymbolScope;
        }

        #region Undo
        public override void Undo()
        {
            // The undo callback receives the scope record and the saved modified flag.
            if (UndoUpdateSymbolScope != null) { UndoUpdateSymbolScope(SymbolChangedInfo, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoUpdateSymbolScope != null) { RedoUpdateSymbolScope(SymbolChangedInfo); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Update symbol base address
    /// </summary>
    public class ActionUpdateSymbolBaseAddress : ActionSymbolDefinition
    {
        #region Undo/Redo delegates
        public UndoActionSymbolDefinitionDelegate UndoUpdateSymbolBaseAddress;
        public RedoActionSymbolDefinitionDelegate RedoUpdateSymbolBaseAddress;
        #endregion

        public ActionUpdateSymbolBaseAddress(SymbolInfo symbolChangedInfo, bool isModified,
                                        UndoActionSymbolDefinitionDelegate undoUpdateSymbolBaseAddress,
                                        RedoActionSymbolDefinitionDelegate redoUpdateSymbolBaseAddress)
        {
            // Identifier for base address edits; no other data beyond the shared record is kept.
            ActionId = "@Device_UpdateSymbolBaseAddress";
            IsModified = isModified;
            SymbolChangedInfo = symbolChangedInfo;
            UndoUpdateSymbolBaseAddress = undoUpdateSymbolBaseAddress;
            RedoUpdateSymbolBaseAddress = redoUpdateSymbolBaseAddress;
        }

        #region Undo
        public override void Undo()
        {
            // Undo forwards the base address record with the saved modified flag, guarded by a
            // null check.
            if (UndoUpdateSymbolBaseAddress != null) { UndoUpdateSymbolBaseAddress(SymbolChangedInfo, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoUpdateSymbolBaseAddress != null) { RedoUpdateSymbolBaseAddress(SymbolChangedInfo); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Delete symbol name
    /// </summary>
    public class ActionDeleteSymbolName : ActionSymbolDefinition
    {
        #region Undo/Redo delegates
        public UndoActionSymbolDefinitionDelegate UndoDeleteSymbolName;
        public RedoActionSymbolDefinitionDelegate RedoDeleteSymbolName;
        #endregion

        /// <summary>
        /// The delete classes take one more argument than the update classes, the cut flag, which
        /// is read only here and is not kept in a field.
        /// </summary>
        public ActionDeleteSymbolName(SymbolInfo symbolChangedInfo, bool isCutAction, bool isModified,
                                     UndoActionSymbolDefinitionDelegate undoDeleteSymbolName,
                                     RedoActionSymbolDefinitionDelegate redoDeleteSymbolName)
        {
            // A true cut flag selects the cut identifier and false selects the delete identifier;
            // apart from that string, cut and delete build identical actions.
            ActionId = isCutAction ? "@Device_CutSymbolName" : "@Device_DeleteSymbolName";
            IsModified = isModified;
            SymbolChangedInfo = symbolChangedInfo;
            UndoDeleteSymbolName = undoDeleteSymbolName;
            RedoDeleteSymbolName = redoDeleteSymbolName;
        }

        #region Undo
        public override void Undo()
        {
            // Undoing a deletion hands the stored name record and the saved modified flag to the
            // callback.
            if (UndoDeleteSymbolName != null) { UndoDeleteSymbolName(SymbolChangedInfo, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            // Redoing a deletion passes the same record again, without the flag.
            if (RedoDeleteSymbolName != null) { RedoDeleteSymbolName(SymbolChangedInfo); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Delete symbol address
    /// </summary>
    public class ActionDeleteSymbolAddress : ActionSymbolDefinition
    {
        #region Undo/Redo delegates
        public UndoActionSymbolDefinitionDelegate UndoDeleteSymbolAddress;
        public RedoActionSymbolDefinitionDelegate RedoDeleteSymbolAddress;
        #endregion

        public ActionDeleteSymbolAddress(SymbolInfo symbolChangedInfo, bool isCutAction, bool isModified,
                                     UndoActionSymbolDefinitionDelegate undoDeleteSymbolAddress,
                                     RedoActionSymbolDefinitionDelegate redoDeleteSymbolAddress)
        {
            // The same cut or delete choice as for names, applied to the address identifier.
            ActionId = isCutAction ? "@Device_CutSymbolAddress" : "@Device_DeleteSymbolAddress";
            IsModified = isModified;
            SymbolChangedInfo = symbolChangedInfo;
            UndoDeleteSymbolAddress = undoDeleteSymbolAddress;
            RedoDeleteSymbolAddress = redoDeleteSymbolAddress;
        }

        #region Undo
        public override void Undo()
        {
            // The address record captured at construction goes back to the undo callback together
            // with the saved flag.
            if (UndoDeleteSymbolAddress != null) { UndoDeleteSymbolAddress(SymbolChangedInfo, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoDeleteSymbolAddress != null) { RedoDeleteSymbolAddress(SymbolChangedInfo); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Delete symbol comment
    /// </summary>
    public class ActionDeleteSymbolComment : ActionSymbolDefinition
    {
        #region Undo/Redo delegates
        public UndoActionSymbolDefinitionDelegate UndoDeleteSymbolComment;
        public RedoActionSymbolDefinitionDelegate RedoDeleteSymbolComment;
        #endregion

        public ActionDeleteSymbolComment(SymbolInfo symbolChangedInfo, bool isCutAction, bool isModified,
                                     UndoActionSymbolDefinitionDelegate undoDeleteSymbolComment,
                                     RedoActionSymbolDefinitionDelegate redoDeleteSymbolComment)
        {
            // Cut or delete choice for the comment identifier; the record and callbacks are stored
            // as in the other classes.
            ActionId = isCutAction ? "@Device_CutSymbolComment" : "@Device_DeleteSymbolComment";
            IsModified = isModified;
            SymbolChangedInfo = symbolChangedInfo;
            UndoDeleteSymbolComment = undoDeleteSymbolComment;
            RedoDeleteSymbolComment = redoDeleteSymbolComment;
        }

        #region Undo
        public override void Undo()
        {
            // The undo callback receives the comment record and the saved modified flag, and is
            // skipped if null.
            if (UndoDeleteSymbolComment != null) { UndoDeleteSymbolComment(SymbolChangedInfo, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoDeleteSymbolComment != null) { RedoDeleteSymbolComment(SymbolChangedInfo); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Delete symbol tag
    /// </summary>
    public class ActionDeleteSymbolTag : ActionSymbolDefinition
    {
        #region Undo/Redo delegates
        public UndoActionSymbolDefinitionDelegate UndoDeleteSymbolTag;
        public RedoActionSymbolDefinitionDelegate RedoDeleteSymbolTag;
        #endregion

        public ActionDeleteSymbolTag(SymbolInfo symbolChangedInfo, bool isCutAction, bool isModified,
                                     UndoActionSymbolDefinitionDelegate undoDeleteSymbolTag,
                                     RedoActionSymbolDefinitionDelegate redoDeleteSymbolTag)
        {
            // Cut or delete choice for the tag identifier, following the same pattern as the other
            // three delete classes.
            ActionId = isCutAction ? "@Device_CutSymbolTag" : "@Device_DeleteSymbolTag";
            IsModified = isModified;
            SymbolChangedInfo = symbolChangedInfo;
            UndoDeleteSymbolTag = undoDeleteSymbolTag;
            RedoDeleteSymbolTag = redoDeleteSymbolTag;
        }

        #region Undo
        public override void Undo()
        {
            // Undo forwards the tag record and the saved flag; Redo below forwards the record
            // alone.
            if (UndoDeleteSymbolTag != null) { UndoDeleteSymbolTag(SymbolChangedInfo, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoDeleteSymbolTag != null) { RedoDeleteSymbolTag(SymbolChangedInfo); }
        }
        #endregion
    }

}
