/*
 * Records removing an expansion as the device document from before and after the removal. Undo
 * passes the earlier document together with the modified flag captured at construction, so the
 * receiver can restore that flag as well. Redo passes only the later document.
 */
using System;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Action: Remove expansion
    /// </summary>
    public class ActionRemoveExpansion : ActionAtDeviceLevel
    {
        #region delegates
        public UndoDelegate UndoRemoveExpansion;
        public RedoDelegate RedoRemoveExpansion;
        #endregion

        public ActionRemoveExpansion(DevDocument oldDevDocument, DevDocument newDevDocument, bool isModified,
                                     UndoDelegate undoRemoveExpansion, RedoDelegate redoRemoveExpansion)
        {
            ActionId = "@Device_RemoveExpansion";
            OldDevDocument = oldDevDocument;
            NewDevDocument = newDevDocument;
            IsModified = isModified;

            UndoRemoveExpansion = undoRemoveExpansion;
            RedoRemoveExpansion = redoRemoveExpansion;
        }

        #region Undo
        public override void Undo()
        {
            // Undo is skipped silently when the undo callback is null; Redo does the same for its
            // callback.
            if (UndoRemoveExpansion != null) { UndoRemoveExpansion(OldDevDocument, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoRemoveExpansion != null) { RedoRemoveExpansion(NewDevDocument); }
        }
        #endregion
    }
}
