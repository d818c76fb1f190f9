/*
 * Records a module insertion as two device document snapshots. Undo passes the document from
 * before the insertion and the saved modified flag to the undo callback. Redo passes the document
 * from after it to the redo callback.
 */
using System;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Action: Insert module
    /// </summary>
    public class ActionInsertModule : ActionAtDeviceLevel
    {
        #region delegates
        public UndoDelegate UndoInsertModule;
        public RedoDelegate RedoInsertModule;
        #endregion

        public ActionInsertModule(DevDocument oldDevDocument, DevDocument newDevDocument, bool isModified,
                                    UndoDelegate undoInsertModule, RedoDelegate redoInsertModule)
        {
            ActionId = "@Device_InsertModule";
            OldDevDocument = oldDevDocument;
            NewDevDocument = newDevDocument;
            IsModified = isModified;

            UndoInsertModule = undoInsertModule;
            RedoInsertModule = redoInsertModule;
        }

        #region Undo
        public override void Undo()
        {
            // A null callback turns Undo into a no-op, and Redo follows the same rule for its own
            // callback.
            if (UndoInsertModule != null) { UndoInsertModule(OldDevDocument, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoInsertModule != null) { RedoInsertModule(NewDevDocument); }
        }
        #endregion
    }
}
