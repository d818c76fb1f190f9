/*
 * Records switching IO handling on or off for undo and redo. The abstract base declares the two
 * callback types and a flag. Each subclass fixes that flag in its constructor, true for enable and
 * false for disable. Undo calls back with the negated flag plus the saved modified flag, and Redo
 * calls back with the flag itself. Because of this, both subclasses share one logic and differ
 * only in the starting value.
 */
using System;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Abstract action: IoHandling
    /// </summary>
    public abstract class ActionIoHandling : ActionData
    {
        #region delegates
        public delegate void UndoIoHandlingDelegate(bool enableIoHandling, bool isModified);
        public delegate void RedoIoHandlingDelegate(bool enableIoHandling);
        #endregion

        #region fields
        /// <summary>
        /// Holds the state the action switches to, not the state it replaced; Undo works out the
        /// earlier state by negating this value.
        /// </summary>
        protected bool EnableIoHandling;
        #endregion
    }


    /// <summary>
    /// Action: Enable IoHandling
    /// </summary>
    public class ActionEnableIoHandling : ActionIoHandling
    {
        #region delegates
        public UndoIoHandlingDelegate UndoEnableIoHandling;
        public RedoIoHandlingDelegate RedoEnableIoHandling;
        #endregion

        public ActionEnableIoHandling(bool isModified,
                                      UndoIoHandlingDelegate undoEnableIoHandling, RedoIoHandlingDelegate redoEnableIoHandling)
        {
            ActionId = "@Device_EnableIOHanling";
            IsModified = isModified;
            EnableIoHandling = true;
            UndoEnableIoHandling = undoEnableIoHandling;
            RedoEnableIoHandling = redoEnableIoHandling;
        }

        #region Undo
        public override void Undo()
        {
            // The enable action stores true, so Undo passes false here to switch handling back
            // off, and Redo passes true.
            if (UndoEnableIoHandling != null) { UndoEnableIoHandling(!EnableIoHandling, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoEnableIoHandling != null) { RedoEnableIoHandling(EnableIoHandling); }
        }
        #endregion
    }

    /// <summary>
    /// Action: Disable IoHandling
    /// </summary>
    public class ActionDisableIoHandling : ActionIoHandling
    {
        #region delegates
        public UndoIoHandlingDelegate UndoDisableIoHandling;
        public RedoIoHandlingDelegate RedoDisableIoHandling;
        #endregion

        public ActionDisableIoHandling(bool isModified, 
                                       UndoIoHandlingDelegate undoDisableIoHandling, RedoIoHandlingDelegate redoDisableIoHandling)
        {
            ActionId = "@Device_DisableIOHanling";
            IsModified = isModified;
            EnableIoHandling = false;
            UndoDisableIoHandling = undoDisableIoHandling;
            RedoDisableIoHandling = redoDisableIoHandling;
        }

        #region Undo
        public override void Undo()
        {
            // The disable action mirrors the enable one: the stored value is false, so Undo passes
            // true and Redo passes false.
            if (UndoDisableIoHandling != null) { UndoDisableIoHandling(!EnableIoHandling, IsModified); }
        }
        #endregion

        #region Redo
        public override void Redo()
        {
            if (RedoDisableIoHandling != null) { RedoDisableIoHandling(EnableIoHandling); }
        }
        #endregion
    }
}
