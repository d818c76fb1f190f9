/*
 * Records an upload as device document snapshots from before and after it. Undo passes the earlier
 * document together with the modified flag saved at construction, and Redo passes the later
 * document. A null callback makes either call a no-op.
 */
using System;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Action: Upload
    /// </summary>
    public class ActionUpload : ActionAtDeviceLevel
    {
        #region delegates
        public UndoDelegate UndoUpload;
        public RedoDelegate RedoUpload;
        #endregion

        public ActionUpload(DevDocument oldDevDocument, DevDocument newDevDocument, bool isModified,
                            UndoDelegate undoUpload, RedoDelegate redoUpload)
        {
            ActionId = "@Device_Upload";
            OldDevDocument = oldDevDocument;
            NewDevDocument = newDevDocument;
            IsModified = isModified;

            UndoUpload = undoUpload;
            RedoUpload = redoUpload;
        }

        #region Undo
        public override void Undo()
        {
            if (UndoUpload != null) { UndoUpload(OldDevDocument, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoUpload != null) { RedoUpload(NewDevDocument); }
        }
        #endregion
    }
}
