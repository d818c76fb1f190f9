/*
 * Keeps two bounded, most-recent-first lists of ActionData for undo and redo, each holding at most
 * maxundolevel entries with the newest at index 0. AddAction records a new action and discards the
 * redo history. Undo and Redo move the top entry from one list to the other and then invoke its
 * Undo or Redo. CanUndo and CanRedo expose the top entry's ActionId without changing either list.
 */
using System.Collections;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// HistoryStack class.
    /// </summary>
    public class HistoryStack
    {
        private const int maxundolevel = 10;
        private readonly ArrayList undoActionList;
        private readonly ArrayList redoActionList;

        /// <summary>
        /// HistoryStack instance constructor.
        /// </summary>
        public HistoryStack()
        {
            undoActionList = new ArrayList(maxundolevel);
            redoActionList = new ArrayList(maxundolevel);
        }

        public void AddAction(ActionData actionData)
        {
            // A fresh action invalidates everything that was undone, so the redo history is
            // dropped.
            redoActionList.Clear();
            if (undoActionList.Count == maxundolevel)
            {
                // Index 9 is the oldest entry when the list holds maxundolevel (10) actions; for
                // example, the 11th AddAction drops the first action that was added.
                undoActionList.RemoveAt(9);
            }
            undoActionList.Insert(0, actionData);
        }

        public void Undo()
        {
            // unable to undo if no action was there in undolist
            if (undoActionList.Count == 0)
            {
                return;
            }
            ActionData ad = (ActionData)undoActionList[0];
            undoActionList.RemoveAt(0);
            if (redoActionList.Count == maxundolevel)
            {
                redoActionList.RemoveAt(9);
            }
            // The action is moved to the redo list before its Undo runs, so it already sits there
            // even if the handler does not return normally.
            redoActionList.Insert(0, ad);
            ad.Undo();
        }

        /// <summary>
        /// Redo method.
        /// </summary>
        public void Redo()
        {
            // unable to redo if no action was there in redolist
            if (redoActionList.Count == 0)
            {
                return;
            }
            ActionData ad = (ActionData)redoActionList[0];
            redoActionList.RemoveAt(0);
            if (undoActionList.Count == maxundolevel)
            {
                undoActionList.RemoveAt(9);
            }
            undoActionList.Insert(0, ad);
            ad.Redo();
        }

        /// <summary>
        /// CanUndo.
        /// </summary>
        public bool CanUndo(out string undoAction)
        {
            if (undoActionList.Count == 0)
            {
                undoAction = null;
                return false;
            }
            ActionData ad = (ActionData)undoActionList[0];
            // Only the identifier is read; the entry stays on top of the list.
            undoAction = ad.ActionId;
            return true;
        }

        /// <summary>
        /// CanRedo.
        /// </summary>
        public bool CanRedo(out string redoAction)
        {
            if (redoActionList.Count == 0)
            {
                redoAction = null;
                return false;
            }
            ActionData ad = (ActionData)redoActionList[0];
            redoAction = ad.ActionId;
            return true;
        }

        /// <summary>
        /// Clear.
        /// </summary>
        public void Clear()
        {
            undoActionList.Clear();
            redoActionList.Clear();
        }
    }

}
