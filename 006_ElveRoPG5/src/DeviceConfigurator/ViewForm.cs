using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator.Main;
using ElveRo.PG5.XmlPropertyGrid;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// The window of one device document: its slots, by category, with the modules they hold
    /// (nested for a module with slots of its own). The selected slot's properties are shown in
    /// the main window's property grid; each change is kept in the history for undo and redo.
    /// </summary>
    public class ViewForm : Form
    {
        public enum DeviceValidationResult
        {
            Ok,
            Errors,
            Warnings
        }

        private readonly MainForm mainForm;
        private readonly DevDocument document;
        private readonly HistoryStack historyStack = new HistoryStack();
        private TreeView treeViewSlots;

        /// <summary>
        /// The public symbols as last saved, to tell which were renamed.
        /// </summary>
        public RenamingSymbolsManager renamingSymbolsManager = new RenamingSymbolsManager();

        /// <summary>
        /// The property list shown in the grid (edited apart from the document), its slot and
        /// object, and a copy of it as it was before the last edit.
        /// </summary>
        private XmlNode xShownProperties;
        private XmlNode xShownPropertiesBefore;
        private string sShownSlotFullPath;
        private string sShownObjectName;

        /// <summary>
        /// The grid's property list holds changes the document does not have yet (SaveProperties).
        /// </summary>
        public bool PropertiesModified { get; set; }

        public ViewForm(MainForm mainForm, DevDocument document)
        {
            this.mainForm = mainForm;
            this.document = document;
            InitializeComponent();
            document.View = this;
            renamingSymbolsManager.SetOriginalSymbols(document.XmlDoc);
            mainForm.xmlPropertyGrid1.PropertyValueChanged += xmlPropertyGrid1_PropertyValueChanged;
            FillTree();
            UpdateTitle();
        }

        public DevDocument Document
        {
            get { return document; }
        }

        public HistoryStack HistoryStack
        {
            get { return historyStack; }
        }

        private LanverexObjectManager ObjectManager
        {
            get { return document.ObjectManager; }
        }

        #region Slots tree

        /// <summary>
        /// The path of the selected slot ("onboardslots.slot1"), null when no slot is selected.
        /// </summary>
        public string SelectedSlotFullPath
        {
            get { return treeViewSlots.SelectedNode == null ? null : treeViewSlots.SelectedNode.Tag as string; }
            set
            {
                TreeNode node = FindNode(treeViewSlots.Nodes, value);
                if (node != null)
                {
                    treeViewSlots.SelectedNode = node;
                }
            }
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, string sSlotFullPath)
        {
            foreach (TreeNode node in nodes)
            {
                if ((node.Tag as string) == sSlotFullPath)
                {
                    return node;
                }
                TreeNode found = FindNode(node.Nodes, sSlotFullPath);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private void FillTree()
        {
            string sSelected = SelectedSlotFullPath;
            treeViewSlots.BeginUpdate();
            treeViewSlots.Nodes.Clear();
            AddSlots(treeViewSlots.Nodes, document.GetDeviceElement(), string.Empty);
            treeViewSlots.ExpandAll();
            treeViewSlots.EndUpdate();
            SelectedSlotFullPath = sSelected;
        }

        /// <summary>
        /// Adds a node per slot category of the object, holding a node per slot whose text is the
        /// category's columns (Slot.Description and Object.Desc when it names none).
        /// </summary>
        private void AddSlots(TreeNodeCollection nodes, XmlNode xObject, string sPathPrefix)
        {
            string sObjectName = document.GetNameAttribute(xObject);
            int iCategory = 0;
            foreach (XmlNode xCategory in DevDocument.GetSlotCategories(xObject))
            {
                string sCategory = document.GetNameAttribute(xCategory);
                LanverexObjectData categoryData = ObjectManager.GetSlotData(sObjectName, iCategory);
                TreeNode categoryNode = nodes.Add(categoryData == null ? sCategory : categoryData.Desc);
                SlotColumnData columnData = ObjectManager.GetSlotColumnData(sObjectName, sCategory);
                IEnumerable<string> columns = columnData == null ? new string[] { "Slot.Description", "Object.Desc" } : columnData.Contents.Cast<string>();
                int iSlot = 0;
                foreach (XmlNode xSlot in xCategory.SelectNodes("Slot"))
                {
                    string sPath = sPathPrefix + sCategory + "." + document.GetNameAttribute(xSlot);
                    LanverexObjectData slotData = ObjectManager.GetSlotData(sObjectName, iCategory, iSlot++);
                    string sText = slotData == null ? sPath : string.Join(" - ", columns.Select(c => document.GetSlotColumnText(sObjectName, xSlot, slotData, c, mainForm.languageManager.CurrentLanguage)).Where(s => s.Length > 0));
                    TreeNode slotNode = categoryNode.Nodes.Add(sText);
                    slotNode.Tag = sPath;
                    XmlNode xModule = xSlot.SelectSingleNode("Object[SlotList]");
                    if (xModule != null)
                    {
                        AddSlots(slotNode.Nodes, xModule, sPath + ".");
                    }
                }
                iCategory++;
            }
        }

        private void treeViewSlots_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowSelectedSlotProperties();
        }

        private void treeViewSlots_DragOver(object sender, DragEventArgs e)
        {
            TreeNode node = treeViewSlots.GetNodeAt(treeViewSlots.PointToClient(new Point(e.X, e.Y)));
            e.Effect = node != null && node.Tag is string && e.Data.GetDataPresent(typeof(LanverexObjectData)) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void treeViewSlots_DragDrop(object sender, DragEventArgs e)
        {
            TreeNode node = treeViewSlots.GetNodeAt(treeViewSlots.PointToClient(new Point(e.X, e.Y)));
            LanverexObjectData data = e.Data.GetData(typeof(LanverexObjectData)) as LanverexObjectData;
            if (node != null && data != null)
            {
                treeViewSlots.SelectedNode = node;
                InsertModule(data.Name);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Shows the properties of the selected slot's module in the property grid (none for an
        /// empty slot), after the changes of the list shown before are saved.
        /// </summary>
        public void ShowSelectedSlotProperties()
        {
            SaveProperties();
            xShownProperties = null;
            sShownSlotFullPath = SelectedSlotFullPath;
            DevTool.xDeviceRoot = document.GetDeviceElement();
            XmlNode xSlot = sShownSlotFullPath == null ? null : DevTool.GetSlotObject(sShownSlotFullPath);
            sShownObjectName = DevTool.GetObjectNameFromSlot(xSlot);
            LanverexObjectData data = ObjectManager.GetObjectData(sShownObjectName);
            if (data != null)
            {
                xShownProperties = ObjectManager.MergePropertiesAndData(sShownObjectName, DevTool.GetPropertyListFromSlot(xSlot));
            }
            xShownPropertiesBefore = xShownProperties == null ? null : xShownProperties.Clone();
            mainForm.xmlPropertyGrid1.SetProperties(data == null ? string.Empty : data.Desc, sShownSlotFullPath ?? string.Empty, xShownProperties, document.GetDeviceElement(), document.FilePath, document.ReadOnly);
        }

        /// <summary>
        /// Writes the property list of the grid into the document when it holds changes.
        /// </summary>
        public void SaveProperties()
        {
            if (!PropertiesModified || xShownProperties == null)
            {
                return;
            }
            PropertiesModified = false;
            DevTool.xDeviceRoot = document.GetDeviceElement();
            XmlNode xSlot = DevTool.GetSlotObject(sShownSlotFullPath);
            if (xSlot != null && document.SaveSlotProperties(xSlot, sShownObjectName, xShownProperties) != null)
            {
                document.IsModified = true;
            }
        }

        private void xmlPropertyGrid1_PropertyValueChanged(object sender, XmlPropertyChangedEventArgs e)
        {
            if (mainForm.ActiveView != this || e.Properties != xShownProperties)
            {
                return;
            }
            XmlElement xNew = (XmlElement)xShownProperties.Clone();
            historyStack.AddAction(new ActionUpdateProperty((XmlElement)xShownPropertiesBefore, xNew, sShownSlotFullPath, e.PropertyName, sShownObjectName, UndoRedoUpdateProperty, UndoRedoUpdateProperty));
            xShownPropertiesBefore = xNew.Clone();
            PropertiesModified = true;
            SaveProperties();
            RefreshSlotTexts();
        }

        /// <summary>
        /// Puts a property list (as it was before or after an edit) back into the document.
        /// </summary>
        private void UndoRedoUpdateProperty(XmlElement xProperties, string sSlotFullPath, string sObjectName, string sPropertyName)
        {
            PropertiesModified = false;
            DevTool.xDeviceRoot = document.GetDeviceElement();
            document.SaveSlotProperties(DevTool.GetSlotObject(sSlotFullPath), sObjectName, xProperties);
            document.IsModified = true;
            AfterDocumentChange();
        }

        /// <summary>
        /// Shows again the slots and the properties after the document's properties were changed
        /// outside the grid, which modified the document.
        /// </summary>
        public void UpdateAfterPropertiesChange()
        {
            PropertiesModified = false;
            document.IsModified = true;
            AfterDocumentChange();
        }

        private void RefreshSlotTexts()
        {
            treeViewSlots.AfterSelect -= treeViewSlots_AfterSelect;
            FillTree();
            treeViewSlots.AfterSelect += treeViewSlots_AfterSelect;
        }

        /// <summary>
        /// Shows the document again after it changed as a whole: slots, properties, media mapping.
        /// </summary>
        private void AfterDocumentChange()
        {
            PropertiesModified = false;
            RefreshSlotTexts();
            if (mainForm.ActiveView == this)
            {
                ShowSelectedSlotProperties();
            }
            document.DoUpdateMediaMappingSpec();
            UpdateTitle();
        }

        #endregion

        #region Module commands

        /// <summary>
        /// A copy of the document, kept by an undo record.
        /// </summary>
        private DevDocument Snapshot(DevDocument source)
        {
            DevDocument copy = new DevDocument(ObjectManager);
            copy.New(source.DeviceName);
            copy.Close();
            copy.XmlDoc = (XmlDocument)source.XmlDoc.Clone();
            return copy;
        }

        /// <summary>
        /// Gives the document the content (and type) of a copy.
        /// </summary>
        private void Restore(DevDocument snapshot, bool isModified)
        {
            document.New(snapshot.DeviceName);
            document.XmlDoc = (XmlDocument)snapshot.XmlDoc.Clone();
            document.IsModified = isModified;
            mainForm.FillSelector(document.DeviceName);
            AfterDocumentChange();
        }

        private void UndoDeviceAction(DevDocument oldDocument, bool isModified)
        {
            Restore(oldDocument, isModified);
        }

        private void RedoDeviceAction(DevDocument newDocument)
        {
            Restore(newDocument, true);
        }

        /// <summary>
        /// Puts a new module into the selected slot, if it is empty and takes that module.
        /// </summary>
        /// <returns>true when the module was inserted</returns>
        public bool InsertModule(string sObjectName)
        {
            SaveProperties();
            string sPath = SelectedSlotFullPath;
            XmlNode xContainer, xSlot;
            string sContainerName, sCategory, sSlot;
            if (sPath == null || !document.ExtractContainerObjectAndSlotNodes(sPath, out xContainer, out xSlot, out sContainerName, out sCategory, out sSlot)
                || DevTool.GetObjectNameFromSlot(xSlot).Length > 0
                || !ObjectManager.IsAllowedInSlot(sContainerName, sCategory + "." + sSlot, sPath, sObjectName, document.GetDeviceElement(), null))
            {
                mainForm.SetStatusBarMessage(mainForm.GetMessage("@Device_InsertNotAllowed", "The module can't go into this slot."), true);
                return false;
            }
            DevDocument before = Snapshot(document);
            bool bWasModified = document.IsModified;
            document.SetSlotContents(ObjectManager.GetObjectData(sObjectName), sPath, null, null, null, true, DevTool.GetNextObjectID(document.XmlDoc));
            historyStack.AddAction(new ActionInsertModule(before, Snapshot(document), bWasModified, UndoDeviceAction, RedoDeviceAction));
            document.IsModified = true;
            AfterDocumentChange();
            mainForm.SetStatusBarMessage(null, false);
            return true;
        }

        /// <summary>
        /// Takes the module out of the selected slot, unless the slot is fixed.
        /// </summary>
        /// <returns>true when a module was deleted</returns>
        public bool DeleteModule()
        {
            SaveProperties();
            string sPath = SelectedSlotFullPath;
            XmlNode xContainer, xSlot;
            string sContainerName, sCategory, sSlot;
            if (sPath == null || !document.ExtractContainerObjectAndSlotNodes(sPath, out xContainer, out xSlot, out sContainerName, out sCategory, out sSlot)
                || ObjectManager.IsFixedSlot(sContainerName, sCategory + "." + sSlot))
            {
                return false;
            }
            XmlNode xObject = xSlot.SelectSingleNode("Object");
            string sObjectName = document.GetNameAttribute(xObject);
            if (string.IsNullOrEmpty(sObjectName) || ObjectManager.GetObjectData(sObjectName) == null)
            {
                return false;
            }
            XmlNode xProperties = xObject.SelectSingleNode("PropertyList");
            XmlNode xSlots = xObject.SelectSingleNode("SlotList");
            XmlNode xLabel = xObject.SelectSingleNode("Label");
            historyStack.AddAction(new ActionDelete(sPath, xSlot.Clone(), sObjectName, DevTool.GetObjectId(null, xObject, false),
                xProperties == null ? null : xProperties.InnerXml, xSlots == null ? null : xSlots.InnerXml, xLabel == null ? null : xLabel.InnerXml,
                document.IsModified, UndoDelete, RedoDelete));
            RedoDelete(sPath, sObjectName);
            return true;
        }

        private void UndoDelete(string sSlotFullPath, XmlNode xSlotNode, string sObjectName, string sObjectId,
            string sDataPropNodeText, string sDataSlotNodeText, string sDataLabelNodeText, bool isModified)
        {
            document.SetSlotContents(ObjectManager.GetObjectData(sObjectName), sSlotFullPath, sDataPropNodeText, sDataSlotNodeText, sDataLabelNodeText, true, sObjectId);
            document.IsModified = isModified;
            AfterDocumentChange();
        }

        private void RedoDelete(string sSlotFullPath, string sObjectName)
        {
            DevTool.xDeviceRoot = document.GetDeviceElement();
            document.DeleteSlotContents(DevTool.GetSlotObject(sSlotFullPath));
            document.IsModified = true;
            AfterDocumentChange();
        }

        /// <summary>
        /// Moves the module of the selected slot one slot up or down; the modules in its way move
        /// on to the next free slot.
        /// </summary>
        /// <returns>true when the module was moved; it is then selected in its new slot</returns>
        public bool MoveModule(bool bUp)
        {
            SaveProperties();
            string sPath = SelectedSlotFullPath;
            if (sPath == null)
            {
                return false;
            }
            string sCategory = DevTool.GetSlotCategoryFromSlotFullPath(sPath);
            if (!(bUp ? document.CanMoveUp(sPath, sCategory) : document.CanMoveDown(sPath, sCategory)))
            {
                return false;
            }
            DevDocument before = Snapshot(document);
            bool bWasModified = document.IsModified;
            string sDestination = bUp ? document.MoveUp(sPath, sCategory) : document.MoveDown(sPath, sCategory);
            if (sDestination == null)
            {
                Restore(before, bWasModified);
                return false;
            }
            historyStack.AddAction(new ActionMoveModule(before, Snapshot(document), bWasModified, UndoDeviceAction, RedoDeviceAction));
            document.IsModified = true;
            SelectedSlotFullPath = sDestination;
            AfterDocumentChange();
            return true;
        }

        /// <summary>
        /// Removes the expansion connector of the selected slot: the expansion behind it takes its
        /// place.
        /// </summary>
        public bool RemoveExpansion()
        {
            SaveProperties();
            string sPath = SelectedSlotFullPath;
            if (sPath == null)
            {
                return false;
            }
            DevDocument before = Snapshot(document);
            bool bWasModified = document.IsModified;
            if (!document.DeleteExpansion(sPath))
            {
                return false;
            }
            historyStack.AddAction(new ActionRemoveExpansion(before, Snapshot(document), bWasModified, UndoDeviceAction, RedoDeviceAction));
            document.IsModified = true;
            AfterDocumentChange();
            return true;
        }

        /// <summary>
        /// Makes the device one of another type, keeping what of its modules and settings the new
        /// type takes (DevDocument.UpdateNewDeviceType).
        /// </summary>
        public bool ChangeDeviceType(string sDeviceType)
        {
            SaveProperties();
            DevDocument newDocument = new DevDocument(ObjectManager);
            if (!newDocument.New(sDeviceType))
            {
                return false;
            }
            newDocument.UpdateNewDeviceType(document);
            DevDocument after = Snapshot(newDocument);
            newDocument.Close();
            DevDocument before = Snapshot(document);
            bool bWasModified = document.IsModified;
            historyStack.AddAction(new ActionChangeDeviceType(before, after, bWasModified, UndoDeviceAction, RedoDeviceAction));
            Restore(after, true);
            return true;
        }

        /// <summary>
        /// Uploads the controller's settings into a new document that takes this one's place
        /// (UploadForm), the one before kept by an undo record.
        /// </summary>
        /// <param name="sIniFile">the device's settings file (.5hw), which names the connection</param>
        /// <returns>true when the settings were uploaded</returns>
        public bool Upload(string sIniFile)
        {
            SaveProperties();
            string sDir = Path.GetDirectoryName(sIniFile);
            using (UploadForm form = new UploadForm(sIniFile, document, Path.Combine(sDir, "PCD.SCFG"), Path.Combine(sDir, "OnboardSysInfo.ini"), ObjectManager))
            {
                form.HelpManager = mainForm.helpManager;
                if (form.ShowDialog(mainForm) != DialogResult.OK)
                {
                    return false;
                }
                DevDocument after = Snapshot(form.DeviceDocument);
                form.DeviceDocument.Close();
                historyStack.AddAction(new ActionUpload(Snapshot(document), after, document.IsModified, UndoDeviceAction, RedoDeviceAction));
                Restore(after, true);
            }
            return true;
        }

        /// The device's IO handling is on: the settings of its IO modules are downloaded with its
        /// program.
        /// </summary>
        public bool IOHandlingEnabled
        {
            get
            {
                DevTool.xDeviceRoot = document.GetDeviceElement();
                return DevTool.GetBoolProperty("this", "this", "iohandling", "iohandlingenabled");
            }
        }

        /// <summary>
        /// Turns the IO handling of the device on or off, where it supports it and may turn it off.
        /// </summary>
        /// <returns>true when it changed</returns>
        public bool SetIOHandlingEnable(bool bEnable)
        {
            SaveProperties();
            DevTool.xDeviceRoot = document.GetDeviceElement();
            if (!DevTool.GetBoolProperty("this", "this", "iohandling", "iohandlingsupported") || IOHandlingEnabled == bEnable
                || ObjectManager.IsIOHandlingAlwaysEnabled(DevTool.GetObjectNameFromSlot(DevTool.GetSlotObject("this.this"))))
            {
                return false;
            }
            bool bWasModified = document.IsModified;
            historyStack.AddAction(bEnable ? (ActionData)new ActionEnableIoHandling(bWasModified, UndoIoHandling, RedoIoHandling) : new ActionDisableIoHandling(bWasModified, UndoIoHandling, RedoIoHandling));
            RedoIoHandling(bEnable);
            return true;
        }

        private void UndoIoHandling(bool bEnable, bool isModified)
        {
            RedoIoHandling(bEnable);
            document.IsModified = isModified;
        }

        private void RedoIoHandling(bool bEnable)
        {
            DevTool.xDeviceRoot = document.GetDeviceElement();
            DevTool.SetPropertyValueStringOfSlot(DevTool.GetSlotObject("this.this"), "iohandlingenabled", bEnable ? "1" : "0");
            document.IsModified = true;
            AfterDocumentChange();
        }

        #endregion

        #region Title, validation, closing

        /// <summary>
        /// The file name, or the short description of a new device, followed by " *" while the
        /// document holds unsaved changes.
        /// </summary>
        public void UpdateTitle()
        {
            string sName = document.FilePath != null ? Path.GetFileName(document.FilePath) : document.DeviceDescription.Split(',')[0];
            Text = document.IsModified ? sName + " *" : sName;
        }

        /// <summary>
        /// The configuration is in error when the IO modules take more IOs than the device has
        /// (template attribute maxios).
        /// </summary>
        public DeviceValidationResult ValidateDeviceConfiguration()
        {
            int iLastIO = GetLastIO(document);
            return document.MaxIOs > 0 && iLastIO - 1 > document.MaxIOs ? DeviceValidationResult.Errors : DeviceValidationResult.Ok;
        }

        /// <returns>the IO after the last one the IO modules of the device take</returns>
        public static int GetLastIO(DevDocument document)
        {
            int iLastIO = 0;
            foreach (XmlElement xSlot in document.GetDeviceElement().SelectNodes(".//Slot[@baseaddress and Object[@name!='' and @name!='reserved']]"))
            {
                string sContainer = document.GetNameAttribute(xSlot.ParentNode.ParentNode.ParentNode);
                string sSlotPath = document.GetNameAttribute(xSlot.ParentNode) + "." + xSlot.GetAttribute("name");
                int iBase;
                int.TryParse(xSlot.GetAttribute("baseaddress"), out iBase);
                iLastIO = Math.Max(iLastIO, iBase + document.ObjectManager.GetNumberOfIOs(sContainer, sSlotPath));
            }
            return iLastIO;
        }

        private void ViewForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (document.IsModified && document.Save(false, true) == DevDocument.SaveResult.CANCELED)
            {
                e.Cancel = true;
            }
        }

        private void ViewForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            mainForm.xmlPropertyGrid1.PropertyValueChanged -= xmlPropertyGrid1_PropertyValueChanged;
            if (mainForm.xmlPropertyGrid1.xPropManager.CurrentProperties == xShownProperties)
            {
                mainForm.xmlPropertyGrid1.SetProperties(string.Empty, string.Empty, null, null, string.Empty, true);
            }
            document.Close();
        }

        #endregion

        private void InitializeComponent()
        {
            treeViewSlots = new TreeView();
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("Move Up", null, (s, e) => MoveModule(true));
            menu.Items.Add("Move Down", null, (s, e) => MoveModule(false));
            menu.Items.Add("Delete Module", null, (s, e) => DeleteModule());
            menu.Items.Add("Remove Expansion", null, (s, e) => RemoveExpansion());
            SuspendLayout();
            treeViewSlots.Dock = DockStyle.Fill;
            treeViewSlots.HideSelection = false;
            treeViewSlots.AllowDrop = true;
            treeViewSlots.ContextMenuStrip = menu;
            treeViewSlots.Name = "treeViewSlots";
            treeViewSlots.AfterSelect += treeViewSlots_AfterSelect;
            treeViewSlots.DragOver += treeViewSlots_DragOver;
            treeViewSlots.DragDrop += treeViewSlots_DragDrop;
            treeViewSlots.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) treeViewSlots.SelectedNode = e.Node; };
            ClientSize = new Size(600, 400);
            Controls.Add(treeViewSlots);
            Name = "ViewForm";
            FormClosing += ViewForm_FormClosing;
            FormClosed += ViewForm_FormClosed;
            ResumeLayout(false);
        }
    }
}
