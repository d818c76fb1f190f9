/*
 * Records a label edit as snapshots of the device document from before and after the edit. Undo
 * hands the earlier document and the saved modified flag to its callback, and Redo hands the later
 * document to its callback. If a callback is null, the call does nothing.
 */
using System;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Action: Label edition
    /// </summary>
    public class ActionLabelEdition : ActionAtDeviceLevel
    {
        #region delegates
        public UndoDelegate UndoLabelEdition;
        public RedoDelegate RedoLabelEdition;
        #endregion

        public ActionLabelEdition(DevDocument oldDevDocument, DevDocument newDevDocument, bool isModified,
                                           UndoDelegate undoLabelEdition, RedoDelegate redoLabelEdition)
        {
            ActionId = "@Device_LabelEdition";
            OldDevDocument = oldDevDocument;
            NewDevDocument = newDevDocument;
            IsModified = isModified;

            UndoLabelEdition = undoLabelEdition;
            RedoLabelEdition = redoLabelEdition;
        }

        #region Undo
        public override void Undo()
        {
            if (UndoLabelEdition != null) { UndoLabelEdition(OldDevDocument, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoLabelEdition != null) { RedoLabelEdition(NewDevDocument); }
        }
        #endregion
    }
}
