/*
 * Records enabling or disabling media mapping, together with a table that maps integer keys to
 * lists of integers, for undo and redo. The abstract base holds the table and the on/off flag. The
 * enable subclass fixes the flag to true and the disable subclass fixes it to false. Both
 * subclasses pass the same table to both callbacks. Only the flag differs between the two calls:
 * it is negated for Undo and passed unchanged for Redo, and Undo also adds the saved modified
 * flag.
 */
using System;
using System.Collections.Generic;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Abstract action: MediaMapping
    /// </summary>
    public abstract class ActionMediaMapping : ActionData
    {
        #region delegates
        public delegate void UndoMediaMappingDelegate(Dictionary<int, List<int>> mediaMappings, bool enableMediaMapping, bool isModified);
        public delegate void RedoMediaMappingDelegate(Dictionary<int, List<int>> mediaMappings, bool enableMediaMapping);
        #endregion

        #region fields
        /// <summary>
        /// Stored by reference from the constructor, so the same dictionary instance reaches every
        /// Undo and Redo call, and any change made to it after construction shows up in those
        /// calls.
        /// </summary>
        protected  Dictionary<int, List<int>> MediaMappings;
        /// <summary>
        /// Holds the state the action sets; Undo derives the opposite state from it.
        /// </summary>
        protected bool EnableMediaMapping;
        #endregion
    }


    /// <summary>
    /// Action: Enable MediaMapping
    /// </summary>
    public class ActionEnableMediaMapping : ActionMediaMapping
    {
        #region delegates
        public UndoMediaMappingDelegate UndoEnableMediaMapping;
        public RedoMediaMappingDelegate RedoEnableMediaMapping;
        #endregion

        public ActionEnableMediaMapping(Dictionary<int, List<int>> mediaMappings, bool isModified,
                                      UndoMediaMappingDelegate undoMediaMapping, RedoMediaMappingDelegate redoMediaMapping)
        {
            ActionId = "@Device_EnableMediaMapping";
            IsModified = isModified;
            MediaMappings = mediaMappings;
            EnableMediaMapping = true;
            UndoEnableMediaMapping = undoMediaMapping;
            RedoEnableMediaMapping = redoMediaMapping;
        }

        #region Undo
        public override void Undo()
        {
            // The flag is true for this class, so Undo asks its callback for the disabled state
            // and passes the same table that Redo passes.
            if (UndoEnableMediaMapping != null) { UndoEnableMediaMapping(MediaMappings, !EnableMediaMapping, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoEnableMediaMapping != null) { RedoEnableMediaMapping(MediaMappings, EnableMediaMapping); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Disable MediaMapping
    /// </summary>
    public class ActionDisableMediaMapping : ActionMediaMapping
    {
        #region delegates
        public UndoMediaMappingDelegate UndoDisableMediaMapping;
        public RedoMediaMappingDelegate RedoDisableMediaMapping;
        #endregion

        public ActionDisableMediaMapping(Dictionary<int, List<int>> mediaMappings, bool isModified,
                                       UndoMediaMappingDelegate undoMediaMapping, RedoMediaMappingDelegate redoMediaMapping)
        {
            ActionId = "@Device_DisableMediaMapping";
            IsModified = isModified;
            MediaMappings = mediaMappings;
            EnableMediaMapping = false;
            UndoDisableMediaMapping = undoMediaMapping;
            RedoDisableMediaMapping = redoMediaMapping;
        }

        #region Undo
        public override void Undo()
        {
            // The flag is false here, so Undo passes true to turn mapping back on, along with the
            // captured table.
            if (UndoDisableMediaMapping != null) { UndoDisableMediaMapping(MediaMappings, !EnableMediaMapping, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoDisableMediaMapping != null) { RedoDisableMediaMapping(MediaMappings, EnableMediaMapping); }
        }
        #endregion
    }
}
