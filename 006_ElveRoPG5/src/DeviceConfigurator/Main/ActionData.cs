/*
 * Undo/redo records for the device configurator. Each ActionData subclass stores, at construction,
 * the slot paths, XML nodes, data texts and two callbacks that belong to one edit. Its Undo and
 * Redo only pass those stored values to the matching callback, so the class that builds the action
 * must supply delegates that do the real document work. A null delegate turns the matching call
 * into a silent no-op. ActionId holds the edit's caption id, and IsModified, where a subclass sets
 * it, is passed only to the undo callback.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    /// <summary>
    /// Base for every undoable edit. A subclass sets ActionId in its constructor and implements
    /// Undo and Redo by calling its own delegate fields with the values it captured there.
    /// </summary>
    public abstract class ActionData
    {
        #region Fields (2)
        public string ActionId; // Caption

        /// <summary>
        /// Modified state captured when the action is built. Every subclass that sets it passes it
        /// to its undo callback and never to redo. ActionUpdateProperty never sets it, so there it
        /// stays false.
        /// </summary>
        protected bool IsModified;

        #endregion Fields

        /// <summary>
        /// Reverts the edit by passing the stored before-state to the subclass's undo delegate.
        /// </summary>
        public abstract void Undo();

        /// <summary>
        /// Reapplies the edit through the redo delegate. The arguments can differ from Undo's: for
        /// example, ActionMove gives redo the destination node and undo the source node.
        /// </summary>
        public abstract void Redo();
    }

    #region UpdateProperty

    /// <summary>
    /// Records a property change on one object as two complete properties roots. Undo receives the
    /// old root and redo the new root, each with the same slot path, object name and property name.
    /// </summary>
    public class ActionUpdateProperty : ActionData
    {
        /// <summary>
        ///     TreeNode's virtual node path
        /// </summary>
        private readonly string slotFullPath;

        private readonly string propertyName; // Only for text

        private readonly string objectName;
        /// <summary>
        ///     Previous properties' root from Config.xml
        /// </summary>
        private readonly XmlElement xOldPropertiesRoot;

        /// <summary>
        /// After-state root, passed only to RedoUpdateProperty.
        /// </summary>
        private readonly XmlElement xNewPropertiesRoot;

        /// <summary>
        /// Public and assignable after construction. If it is null, Undo does nothing.
        /// </summary>
        public UndoUpdatePropertyDelegate UndoUpdateProperty;

        public RedoUpdatePropertyDelegate RedoUpdateProperty;

        /// <summary>
        /// The constructor takes propertyName before objectName, but both delegates take objectName
        /// before propertyName. Undo and Redo reorder them, so keep that mapping when changing
        /// either signature.
        /// </summary>
        public ActionUpdateProperty(XmlElement xOldPropertiesRoot, XmlElement xNewPropertiesRoot, string slotFullPath,
            string propertyName, string objectName,
            UndoUpdatePropertyDelegate undoUpdateProperty, RedoUpdatePropertyDelegate redoUpdateProperty)
        {
            ActionId = "@Device_UpdateProperty"; // Caption

            this.xOldPropertiesRoot = xOldPropertiesRoot;
            this.xNewPropertiesRoot = xNewPropertiesRoot;

            this.slotFullPath = slotFullPath;
            this.propertyName = propertyName;
            this.objectName = objectName;
            this.UndoUpdateProperty = undoUpdateProperty;
            this.RedoUpdateProperty = redoUpdateProperty;
        }

        public override void Undo()
        {
            if (UndoUpdateProperty != null)
            {
                UndoUpdateProperty(xOldPropertiesRoot, slotFullPath, objectName, propertyName);
            }
        }

        public override void Redo()
        {
            if (RedoUpdateProperty != null)
            {
                RedoUpdateProperty(xNewPropertiesRoot, slotFullPath, objectName, propertyName);
            }
        }

        public delegate void UndoUpdatePropertyDelegate(XmlElement xOldPropertyRoot, string slotFullPath,
            string objectName,
            string propertyName);

        public delegate void RedoUpdatePropertyDelegate(XmlElement xNewPropertyRoot, string slotFullPath,
            string objectName,
            string propertyName);
    }

    #endregion UpdateProperty

    #region Insert

    /// <summary>
    /// Records one insertion. Undo receives the slot path, the object name and the captured
    /// modified flag. Redo receives the slot path, the object name and the object id.
    /// </summary>
    public class ActionInsert : ActionData
    {
        #region Delegates (2)

        public delegate void UndoInsertDelegate(string slotFullPath, string objectName, bool isModified);

        public delegate void RedoInsertDelegate(string slotFullPath, string objectName, string objectId);

        #endregion Delegates

        /// <summary>
        ///     TreeNode's virtual node path
        /// </summary>
        private readonly string slotFullPath;

        private readonly string objectName;

        private readonly string objectId;

        public UndoInsertDelegate UndoInsert;

        public RedoInsertDelegate RedoInsert;

        /// <summary>
        /// isModified goes into the base field and reaches only UndoInsert. objectId reaches only
        /// RedoInsert.
        /// </summary>
        public ActionInsert(string slotFullPath, string objectName, bool isModified, string objectId,
            UndoInsertDelegate undoInsert, RedoInsertDelegate redoInsert)
        {
            ActionId = "@Device_Insert"; // Caption
            this.slotFullPath = slotFullPath;
            this.objectName = objectName;
            this.objectId = objectId;

            this.IsModified = isModified;

            this.UndoInsert = undoInsert;
            this.RedoInsert = redoInsert;
        }

        public override void Undo()
        {
            if (UndoInsert != null)
            {
                UndoInsert(slotFullPath, objectName, IsModified);
            }
        }

        public override void Redo()
        {
            if (RedoInsert != null)
            {
                RedoInsert(slotFullPath, objectName, objectId);
            }
        }
    }

    #endregion Insert

    #region Delete

    /// <summary>
    /// Records a deletion together with the slot XML node and the prop, slot and label data texts.
    /// Undo passes all of these plus IsModified, while Redo passes only the slot path and object
    /// name.
    /// </summary>
    public class ActionDelete : ActionData
    {
        #region Delegates (2)

        public delegate void UndoDeleteDelegate(string slotFullPath, XmlNode xSlotNode, string objectName,
            string objectId, string dataPropNodeText, string dataSlotNodeText, string dataLabelNodeText, bool isModified);

        public delegate void RedoDeleteDelegate(string slotFullPath, string objectName);

        #endregion Delegates
        /// <summary>
        ///     TreeNode's virtual node path
        /// </summary>
        public readonly string SlotFullPath;

        private readonly XmlNode xSlotNode;

        private readonly string objectName;

        private readonly string objectId;

        private readonly string dataPropNodeText;

        private readonly string dataSlotNodeText;

        private readonly string dataLabelNodeText;

        public UndoDeleteDelegate UndoDelete;

        public RedoDeleteDelegate RedoDelete;

        /// <summary>
        /// Unlike the other actions, the slot path is kept in a public field, SlotFullPath, so code
        /// outside the class can read it.
        /// </summary>
        public ActionDelete(string slotFullPath, XmlNode xSlotNode,
            string objectName, string objectId,
            string dataPropNodeText, string dataSlotNodeText, string dataLabelNodeText, bool isModified,
            UndoDeleteDelegate undoDelete, RedoDeleteDelegate redoDelete)
        {
            ActionId = "@Device_Delete"; // Caption

            this.SlotFullPath = slotFullPath;
            this.xSlotNode = xSlotNode;
            this.objectName = objectName;
            this.objectId = objectId;
            this.dataPropNodeText = dataPropNodeText;
            this.dataSlotNodeText = dataSlotNodeText;
            this.dataLabelNodeText = dataLabelNodeText;

            this.IsModified = isModified;

            this.UndoDelete = undoDelete;
            this.RedoDelete = redoDelete;
        }

        public override void Undo()
        {
            if (UndoDelete != null)
            {
                // Argument order here must match UndoDeleteDelegate exactly. The three data texts
                // are all strings, so swapping any two of them would still compile.
                UndoDelete(SlotFullPath, xSlotNode, objectName, objectId,
                    dataPropNodeText, dataSlotNodeText, dataLabelNodeText, IsModified);
            }
        }

        public override void Redo()
        {
            if (RedoDelete != null)
            {
                RedoDelete(SlotFullPath, objectName);
            }
        }
    }

    #endregion Delete

    #region Move

    /// <summary>
    /// Records a move from a source slot to a destination slot. Both callbacks get both paths, the
    /// object name, the id and the three data texts. Only undo gets the source node and IsModified,
    /// and only redo gets the destination node.
    /// </summary>
    public class ActionMove : ActionData
    {
        #region Delegates (2)

        /// <summary>
        /// The source node and the destination path come before the object data. RedoMoveDelegate
        /// orders its parameters differently, so check each call against its own delegate.
        /// </summary>
        public delegate void UndoMoveDelegate(string slotFullPath, XmlNode xSlotNode, string destSlotFullPath,
            string objectName, string objectId,
            string dataPropNodeText, string dataSlotNodeText, string dataLabelNodeText, bool isModified);

        public delegate void RedoMoveDelegate(string slotFullPath, string destSlotFullPath, XmlNode xDestSlotNode,
            string objectName, string objectId,
            string dataPropNodeText, string dataSlotNodeText, string dataLabelNodeText);

        #endregion Delegates

        private readonly string slotFullPath;

        private readonly XmlNode xSlotNode;

        private readonly string destSlotFullPath;

        private readonly XmlNode xDestSlotNode;

        private readonly string objectName;

        private readonly string objectId;

        private readonly string dataPropNodeText;

        private readonly string dataSlotNodeText;

        private readonly string dataLabelNodeText;

        public UndoMoveDelegate UndoMove;

        public RedoMoveDelegate RedoMove;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public ActionMove(string slotFullPath, XmlNode xSlotNode, string destSlotFullPath, XmlNode xDestSlotNode,
            string objectName, string objectId,
            string dataPropNodeText, string dataSlotNodeText, string dataLabelNodeText, bool isModified,
            UndoMoveDelegate undoMove, RedoMoveDelegate redoMove)
        {
            ActionId = "@Device_Move"; // Caption
            this.slotFullPath = slotFullPath;
            this.xSlotNode = xSlotNode;
            this.destSlotFullPath = destSlotFullPath;
            this.xDestSlotNode = xDestSlotNode;
            this.objectName = objectName;
            this.objectId = objectId;
            this.dataPropNodeText = dataPropNodeText;
            this.dataSlotNodeText = dataSlotNodeText;
            this.dataLabelNodeText = dataLabelNodeText;

            this.IsModified = isModified;

            this.UndoMove = undoMove;
            this.RedoMove = redoMove;
        }

        public override void Undo()
        {
            if (UndoMove != null)
            {
                // xSlotNode is the source node captured at construction. xDestSlotNode is never
                // passed on the undo path.
                UndoMove(slotFullPath, xSlotNode, destSlotFullPath, objectName, objectId,
                    dataPropNodeText, dataSlotNodeText, dataLabelNodeText, IsModified);
            }
        }

        public override void Redo()
        {
            if (RedoMove != null)
            {
                // Only redo receives xDestSlotNode, and it gets no modified flag.
                RedoMove(slotFullPath, destSlotFullPath, xDestSlotNode, objectName, objectId,
                    dataPropNodeText, dataSlotNodeText, dataLabelNodeText);
            }
        }
    }

    #endregion Move

    #region Paste

    /// <summary>
    /// Records a paste into one slot. Redo passes all three data texts, while undo passes only the
    /// property text and IsModified.
    /// </summary>
    public class ActionPaste : ActionData
    {
        #region Delegates (2)

        public delegate void UndoPasteDelegate(string slotFullPath, string objectName, string objectId,
            string dataPropNodeText, bool isModified);

        public delegate void RedoPasteDelegate(string slotFullPath, string objectName, string objectId,
            string dataPropNodeText, string dataSlotNodeText, string dataLabelNodeText);

        #endregion Delegates

        private readonly string slotFullPath;

        private readonly string objectName;

        private readonly string objectId;

        private readonly string dataPropNodeText;

        private readonly string dataSlotNodeText;

        private readonly string dataLabelNodeText;

        public UndoPasteDelegate UndoPaste;

        public RedoPasteDelegate RedoPaste;

        public ActionPaste(string slotFullPath, string objectName, string objectId,
            string dataPropNodeText, string dataSlotNodeText, string dataLabelNodeText, bool isModified,
            UndoPasteDelegate undoPaste, RedoPasteDelegate redoPaste)
        {
            ActionId = "@Device_Paste"; // Caption
            this.slotFullPath = slotFullPath;
            this.objectName = objectName;
            this.objectId = objectId;
            this.dataPropNodeText = dataPropNodeText;
            this.dataSlotNodeText = dataSlotNodeText;
            this.dataLabelNodeText = dataLabelNodeText;

            this.IsModified = isModified;

            this.UndoPaste = undoPaste;
            this.RedoPaste = redoPaste;
        }

        public override void Undo()
        {
            if (UndoPaste != null)
            {
                // The slot and label texts are stored but not passed here; only dataPropNodeText
                // goes to the undo callback.
                UndoPaste(slotFullPath, objectName, objectId, dataPropNodeText, IsModified);
            }
        }

        public override void Redo()
        {
            if (RedoPaste != null)
            {
                RedoPaste(slotFullPath, objectName, objectId, dataPropNodeText, dataSlotNodeText,
                    dataLabelNodeText);
            }
        }
    }

    #endregion Paste

    #region Cut

    /// <summary>
    /// Stores the same data as ActionPaste, but the other way round: undo receives all three data
    /// texts and IsModified, while redo receives only the slot path, object name and id.
    /// </summary>
    public class ActionCut : ActionData
    {
        #region Delegates (2)

        public delegate void UndoCutDelegate(string slotFullPath, string objectName, string objectId,
            string dataPropNodeText, string dataSlotNodeText, string dataLabelNodeText, bool isModified);

        public delegate void RedoCutDelegate(string slotFullPath, string objectName, string objectId);

        #endregion Delegates

        private readonly string slotFullPath;

        private readonly string objectName;

        private readonly string objectId;

        private readonly string dataPropNodeText;

        private readonly string dataSlotNodeText;

        private readonly string dataLabelNodeText;

        public UndoCutDelegate UndoCut;

        public RedoCutDelegate RedoCut;

        public ActionCut(string slotFullPath, string objectName, string objectId,
            string dataPropNodeText, string dataSlotNodeText, string dataLabelNodeText, bool isModified,
            UndoCutDelegate undoCut, RedoCutDelegate redoCut)
        {
            ActionId = "@Device_Cut"; // Caption
            this.slotFullPath = slotFullPath;
            this.objectName = objectName;
            this.objectId = objectId;
            this.dataPropNodeText = dataPropNodeText;
            this.dataSlotNodeText = dataSlotNodeText;
            this.dataLabelNodeText = dataLabelNodeText;

            this.IsModified = isModified;

            this.UndoCut = undoCut;
            this.RedoCut = redoCut;
        }

        public override void Undo()
        {
            if (UndoCut != null)
            {
                UndoCut(slotFullPath, objectName, objectId, dataPropNodeText,
                    dataSlotNodeText, dataLabelNodeText, IsModified);
            }
        }

        public override void Redo()
        {
            if (RedoCut != null)
            {
                // Redo gets no data texts, so the redo callback works from the path, name and id
                // alone.
                RedoCut(slotFullPath, objectName, objectId);
            }
        }
    }

    #endregion Cut

    #region Device

    /// <summary>
    ///     Represents an action at device level, i.e. which is about the document.
    ///     E.g. "change device type".
    /// </summary>
    public abstract class ActionAtDeviceLevel : ActionData
    {
        #region Delegates and Events (2)

        // Delegates (2) 

        public delegate void UndoDelegate(DevDocument oldDeviceDocument, bool isModified);

        /// <summary>
        /// ActionChangeDeviceType passes NewDevDocument through this parameter on redo.
        /// </summary>
        public delegate void RedoDelegate(DevDocument oldDeviceDocument);

        #endregion Delegates and Events

        #region Fields (2)

        /// <summary>
        /// Document before the change, set by the subclass constructor and handed to the undo
        /// callback.
        /// </summary>
        protected DevDocument OldDevDocument;

        /// <summary>
        /// Document after the change, handed to the redo callback.
        /// </summary>
        protected DevDocument NewDevDocument;

        #endregion Fields
    }

    #endregion Device
    #region Change device type

    /// <summary>
    ///     Represents an action where we are changing the device type.
    /// </summary>
    public class ActionChangeDeviceType : ActionAtDeviceLevel
    {
        #region Fields (2)
        public UndoDelegate UndoChangeDeviceType;

        public RedoDelegate RedoChangeDeviceType;

        #endregion Fields

        /// <summary>
        /// Keeps both whole documents. Undo hands back the old one together with IsModified, and
        /// redo hands over the new one.
        /// </summary>
        public ActionChangeDeviceType(DevDocument oldDevDocument, DevDocument newDevDocument, bool isModified,
            UndoDelegate undoChangeDeviceType, RedoDelegate redoChangeDeviceType)
        {
            ActionId = "@Device_ChangeType";
            OldDevDocument = oldDevDocument;
            NewDevDocument = newDevDocument;
            IsModified = isModified;
            UndoChangeDeviceType = undoChangeDeviceType;
            RedoChangeDeviceType = redoChangeDeviceType;
        }

        public override void Undo()
        {
            if (UndoChangeDeviceType != null)
            {
                UndoChangeDeviceType(OldDevDocument, IsModified);
            }
        }

        public override void Redo()
        {
            if (RedoChangeDeviceType != null)
            {
                RedoChangeDeviceType(NewDevDocument);
            }
        }
    }

    #endregion Change device type
}
