/*
 * Records moving a module as two device document snapshots. Undo restores the snapshot from before
 * the move and also passes the modified flag saved at construction. Redo reapplies the snapshot
 * from after the move.
 */
using System;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Action: Move module
    /// </summary>
    public class ActionMoveModule : ActionAtDeviceLevel
    {
        #region delegates
        public UndoDelegate UndoMoveModule;
        public RedoDelegate RedoMoveModule;
        #endregion

        public ActionMoveModule(DevDocument oldDevDocument, DevDocument newDevDocument, bool isModified,
                                UndoDelegate undoMoveModule, RedoDelegate redoMoveModule)
        {
            ActionId = "@Device_MoveModule";
            OldDevDocument = oldDevDocument;
            NewDevDocument = newDevDocument;
            IsModified = isModified;

            UndoMoveModule = undoMoveModule;
            RedoMoveModule = redoMoveModule;
        }

        #region Undo
        public override void Undo()
        {
            // If no undo callback is set, Undo does nothing and raises no error; Redo likewise
            // checks its own callback before calling it.
            if (UndoMoveModule != null) { UndoMoveModule(OldDevDocument, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoMoveModule  != null) { RedoMoveModule(NewDevDocument); }
        }
        #endregion
    }
}
