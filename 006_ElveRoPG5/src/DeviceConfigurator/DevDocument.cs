using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using ElveRo.PG5;
using ElveRo.PG5.Printing;
using ElveRo.PG5.XmlPropertyGrid;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.PropertyScript;
using ElveRo.PG5.DeviceConfigurator.DevDocumentUpdate;
using ElveRo.PG5.DeviceConfigurator.Main.Export;
using ElveRo.PG5.ConfigurationConversion;
using ElveRo.PG5.DeviceConfigurator.ConfigurationConversion.SourceCodeCreator;
using System.Diagnostics;
using ElveRo.PG5.SourceCodeCreater;
using System.Windows.Forms;
using System.Reflection;

namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// Represents a Lanverex device document.
    /// </summary>
    public class DevDocument
    {
        /// <summary>
        /// Event argument for card action.
        /// </summary>
        public class CardActionEventArgs : EventArgs
        {
            public CardActionEventArgs(XmlNode xSlot)
            {
                this.xSlot = xSlot;
            }
            public XmlNode xSlot;
        }
        /// <summary>
        /// Card action event handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        public delegate void CardActionEventHandler(object sender, CardActionEventArgs e);

        /// <summary>
        /// Device trace switch for this class.
        /// </summary>
        public static TraceSwitch DevDocTraceSwitch = new TraceSwitch("DevDocTraceSwitch", "Device document trace switch");

        //operation to do to a file when it's saved or modified
        public delegate void SendFileStatusDelegate(string sFilePath);

        #region Events, delegates
        public enum SaveResult
        {
            SUCCESS = 0,
            IGNORED,
            CANCELED,
            ERROR
        }

        private const string sDEVICE_SLOT = "this.this";
        private const string sSLOT_EXPANSION = "expansion";
        private const string sSLOT_RESERVED = "reserved";
        private const string sSLOTCAT_EXPANSION = "slots";
        private const string sSLOTCAT_ONBOARD = "onboardslots";
        private const string sSLOTCAT_ONBOARDIO = "onboardio";
        public const string sCONTROLLER_CLASSIC = "controller";
        public const string sCONTROLLER_BUES = "controllerbues";
        public const string sCONTROLLER_ETHERNETRIO = "controllerethernetrio";
        public const string sCONTROLLER_SMARTRIO = "controllersmartrio";
        public const string sCONTROLLER_XX7 = "controllerxx7";
        public const string sCONTROLLER_ELINE = "controllereline";
        public const string sCONTROLLER_IRM = "controllerirm";

        public string filePath;		// the file's path
        // The document DOM.
        protected XmlDocument xmlDoc = new XmlDocument();
        // The object manager that manage this device.
        protected LanverexObjectManager objectManager;
        // The device xml node that reference this device in the object manager (unique id).
        protected LanverexObjectData objectData;
        private string sDeviceName;			// the device identifier in the factory (unique id).
        protected bool isModified;		// has file been modified since last save
        public SendFileStatusDelegate SendFileSaved;	// delegate to send the file path for that document when the file is saved
        public SendFileStatusDelegate SendFileModified; // delegate to send the file path for that document when the file is modified
        protected bool isOpen;			// turned false to prevent some view resizing when closing the view
        ViewForm view;
        protected int maxIOs;
        public RenamingSymbolsManager renameSymbols = new RenamingSymbolsManager();

        /// <summary>
        /// Card event handler called after a card is deleted in the configuration.
        /// </summary>
        public event CardActionEventHandler OnCardDeleted;
        /// <summary>
        /// Launch the handler to inform the context (card delete).
        /// </summary>
        /// <param name="Slot"></param>
        protected void DoDeleteCard(System.Xml.XmlNode Slot)
        {
            if (OnCardDeleted != null)
            {
                OnCardDeleted(this, new CardActionEventArgs(Slot));
            }
        }
        /// <summary>
        /// Card event handler called after card is moved in the configuration.
        /// </summary>
        public event CardActionEventHandler OnCardMoved;
        /// <summary>
        /// Launch the handler to inform the context (card move).
        /// </summary>
        /// <param name="Slot"></param>
        public void DoMoveCard(System.Xml.XmlNode Slot)
        {
            if (OnCardMoved != null)
            {
                OnCardMoved(this, new CardActionEventArgs(Slot));
            }
        }
        /// <summary>
        /// Card event handler called after card is added in the configuration.
        /// </summary>
        public event CardActionEventHandler OnCardAdded;
        #endregion

            /// <summary>
            /// Launch the handler to inform the context (card added).
            /// </summary>
            /// <param name="Slot"></param>
            public void DoAddCard(System.Xml.XmlNode Slot)
        {
            if (OnCardAdded != null)
            {
                OnCardAdded(this, new CardActionEventArgs(Slot));
            }
        }

        /// <summary>
        /// Initialize a new instance of the <c>DevDocument</c> class.
        /// </summary>
        /// <param name="objectManager">Specified the object manager where to get the data.</param>
        public DevDocument(LanverexObjectManager objectManager)
        {
            this.objectManager = objectManager;

            PropTool.OnMediaTypeChanged += new PropTool.PropToolEventHandler(OnMediaTypeChange);
            PropTool.OnMediaMappingEnableChanged += new PropTool.PropToolEventHandler(OnMediaMappingEnableChange);
            PropTool.OnIOHandlingEnableChanged += new PropTool.PropToolEventHandler(OnIOHandlingEnableChange);
            PropTool.OnFirmwareVersionChanged += new PropTool.PropToolEventHandler(OnFirmwareVersionChange);
            PropTool.OnBaseAddressChanged += new PropTool.PropToolEventHandler(OnBaseAddressChange);
        }

        /// <summary>
        /// Gets the document file name.
        /// </summary>
        public string FileName { get { return Path.GetFileName(filePath); } }
        /// <summary>
        /// Gets the document complete file path.
        /// </summary>
        public string FilePath { get { return filePath; } }
        /// <summary>
        /// Gets and sets the document Xml definition.
        /// </summary>
        public XmlDocument XmlDoc { get { return xmlDoc; } set { xmlDoc = value; } }

        /// <summary>
        /// Gets the document object manager.
        /// </summary>
        public LanverexObjectManager ObjectManager { get { return objectManager; } }

        /// <summary>
        /// Gets the document data object.
        /// </summary>
        public LanverexObjectData ObjectData { get { return objectData; } }

        /// <summary>
        /// Gets the device object name.
        /// </summary>
        public string DeviceName { get { return sDeviceName; } }

        /// <summary>
        /// Gets the device description.
        /// </summary>
        public string DeviceDescription { get { return objectData.Desc; } }

        /// <summary>
        /// Gets the device category.
        /// </summary>
        public string DeviceCategory
        {
            get
            {
                return GetDeviceCategoryFromDeviceName(sDeviceName);
            }
        }

        private string GetDeviceCategoryFromDeviceName(string sDeviceName)
        {
            // Only names with exactly three dot-separated parts have a category. The middle part
            // is returned, and any other name gives an empty string.
            string[] splitted = sDeviceName.Split('.');
            if (splitted.Length == 3)
            {
                return splitted[1];
            }
            return string.Empty;
        }

        /// <summary>
        /// Get or set the document modified status.
        /// </summary>
        public bool IsModified
        {
            get { return this.isModified; }
            set
            {
                if (isModified != value)
                {
                    // A read-only document never changes its modified state, so it can never
                    // appear dirty.
                    if (ReadOnly == true)
                    {
                        Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : try to modified the read-only file '{0}'.", filePath));
                        return;
                    }

                    // send a notification if the document is modified
                    if (SendFileModified != null) SendFileModified(filePath);

                    isModified = value;
                    //update the title of the window to with a *
                    if (view != null) view.UpdateTitle();
                }
            }
        }
        /// <summary>
        /// Gets the document open status.
        /// </summary>
        public bool IsOpen
        {
            get { return isOpen; }
        }

        /// <summary>
        /// Set the view associated with this document.
        /// </summary>
        public ViewForm View
        {
            set { view = value; }
        }

        /// <summary>
        /// Gets the document's device max. IO number.
        /// </summary>
        public int MaxIOs { get { return maxIOs; } }
        
        /// <summary>
        /// File is marked as R/O
        /// </summary>
        bool bReadOnly;

        /// <summary>
        /// Force the file to save. The file is save to the designate file even if not modified and even if a
        /// temporary file was specified.
        /// </summary>
        public bool bTrySaveWithoutDialog;
        /// <summary>
        /// Design a file that is in temporary state (used for download and debug). If, during save,
        /// the file timestamp is the same and the path is the same, no save will be made.
        /// </summary>
        public bool bUsedInTemporaryFile_NoSave;

        /// <summary>
        /// Get an indication that this document is Read Only.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return bReadOnly;
            }
            set
            {
                bReadOnly = value;
            }
        }

        // Open and read a XML save file
        public bool Open(string sDataFilePath, out string sErrorID)
        {
            sErrorID = string.Empty;

            // Load the document.
            try
            {
                xmlDoc.Load(sDataFilePath);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error: load Xml document '{0}' failed ({1}).", sDataFilePath, e.Message));
                // After a failed load the document field is null. Every later member that uses
                // xmlDoc depends on Open having succeeded.
                xmlDoc = null;
                sErrorID = "@Device_XmlDocLoad";
                return false;
            }

            // Find the device element.
            XmlNode xDeviceNode = xmlDoc.DocumentElement.SelectSingleNode("Object");
            if (xDeviceNode == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error: missing object node in '{0}' device file.", sDataFilePath));
                sErrorID = "@Device_ObjectMissingInXml";
                return false;
            }

            // Get the device type name.
            string sName = GetNameAttribute(xDeviceNode);
            if (sName == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error: missing object name attribute in '{0}' device file.", sDataFilePath));
                sErrorID = "@Device_ObjectNameNotFound";
                return false;
            }

            // Find the device data in the object data manager.
            if (!this.getDeviceData(sName))
            {
                sErrorID = "@Device_TemplateFileNotFound";
                return false;
            }
            this.filePath = sDataFilePath;
            this.isOpen = true;
            bReadOnly = LanverexLib.IsReadOnly(this.filePath);
            return true;
        }

        /// <summary>
        /// Create an new device based on the specified device type.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public bool New(string deviceName)
        {
            // Find the device data in the object data manager.
            if (!this.getDeviceData(deviceName))
            {
                return false;
            }

            // The old DOM is cleared, then replaced by a fresh one, so no nodes carry over from a
            // previous device.
            xmlDoc.RemoveAll();
            xmlDoc = new XmlDocument();

            // Create the Xml document content.
            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);

            XmlElement xObjectData = xmlDoc.CreateElement("LanverexObjectData");

            // Set the root element version.
            objectManager.SetLanverexObjectDataNodeVersions(deviceName, xObjectData);
            xmlDoc.AppendChild(xObjectData);
            xObjectData.AppendChild(xmlDoc.CreateComment(GetAssemblyCopyright()));

            // Create the device object node definition.
            objectManager.CreateObjectNode(deviceName, xObjectData);
            // A new device is numbered from address 0 and IO slot index 0 straight away, so its
            // slots hold valid attributes before the first edit.
            UpdateBaseAddresses(GetDeviceElement(), 0);
            UpdateIOSlotIndex(GetDeviceElement(), 0);

            isOpen = true;

            return true;
        }

        private static string GetAssemblyCopyright()
        {
            string copyright = AssemblyAttributes.Copyright(Assembly.GetExecutingAssembly());

            if (copyright != null)
            {
                return copyright;
            }

            return string.Empty;
        }

        // Get the data file from the data path
        protected bool getDeviceData(string deviceName)
        {
            objectData = objectManager.GetObjectData(deviceName);
            if (objectData == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning: template file missing for the device '{0}'.", deviceName));
                return false;
            }
            sDeviceName = objectData.Name;

            //retrieve the maxios attribute used to prevent misconfiguration
            string maxiostr = objectManager.GetObjectAttribute(deviceName, "maxios");
            // Convert.ToInt32 turns a null attribute into 0. Non-numeric text throws.
            maxIOs = Convert.ToInt32(maxiostr);

            return true;
        }

        /// <summary>
        /// Save the current document. If the document is Read-Only, a SaveAs proc is called.
        /// </summary>
        /// <param name="bForceSave">Force the file to be saved to a new path, regardless if the file was modified or not.</param>
        /// <param name="bQuitAfterSave">Indicate that we are quitting the Pg5 and that a Yes/No/Cancel dialog must be dlg'ed out.</param>
        /// <returns></returns>
        public SaveResult Save(bool bForceSave, bool bQuitAfterSave)
        {
            // A read-only document is always routed through the dialog-based SaveAs, so a new path
            // is chosen.
            if (ReadOnly)
            {
                // Read-Only files can't be saved.
                return SaveAs(bForceSave, bQuitAfterSave);
            }

            return SaveAs(bForceSave, this.filePath, bQuitAfterSave);
        }
        /// <summary>
        /// Save the current SEC file.
        /// </summary>
        /// <param name="bForceSave">Force the file to be saved to a new path, regardless if the file was modified or not.</param>
        /// <param name="bQuitAfterSave">Indicate that we are quitting the Pg5 and that a Yes/No/Cancel dialog must be dlg'ed out.</param>
        /// <returns></returns>
        public SaveResult SaveAs(bool bForceSave, bool bQuitAfterSave)
        {
            return SaveAs(bForceSave, null, true, true, true, bQuitAfterSave);
        }

        /// <summary>
        /// Save the current SEC file into the specified file (use it to create a default hardware config file).
        /// </summary>
        /// <param name="bForceSave">Force the file to be saved to a new path, regardless if the file was modified or not.</param>
        /// <param name="sDataFilePath">File name to save.</param>
        /// <param name="bQuitAfterSave">If true shutdown the editor.</param>
        /// <returns>Result of the save operation.</returns>
        public SaveResult SaveAs(bool bForceSave, string sDataFilePath, bool bQuitAfterSave)
        {
            return SaveAs(bForceSave, sDataFilePath, true, true, true, bQuitAfterSave);
        }

        public bool SaveAsDefault()
        {
            string dataFilePath = LanverexLib.GetDefaultDeviceConfigurationFilePath();
            // The default file is saved with a forced write and its .5hw file, but without source
            // files and without changing the document's path.
            SaveResult result = SaveAs(true, dataFilePath, true, false, false, false);
            return  result == SaveResult.SUCCESS;
        }
        
        /// <summary>
        /// Save the current SEC file.
        /// </summary>
        /// <param name="sDataFilePath">Path where to save the file (important!). Set to NULL to select the current opened file.</param>
        /// <param name="bGeneratesIni">Files will generates the .5hw file.</param>
        /// <param name="bGeneratesSourceFiles">Files will generates the hardware description headers .hh and .hm.</param>
        /// <param name="bStorePathProperty">Specify that the file that is saved should be renamed.</param>
        /// <param name="bQuitAfterSave">If true, the dialog will allow to close the editor or not. In one case, the YesNoCancel will display in place of Cancel/Save.</param>
        /// <param name="bForceSave"></param>
        /// <returns></returns>
        /// <remarks>
        /// The saving work deals with the following cases :
        /// -  Save file where a name was given by the use. The file will be saved, a .hh will be generated if necessary.
        /// -  Save a device file for which no file name was specified. The user is asked to specified one before saving.
        ///     - 5hw file will also be save for compatibility reason.
        /// -  Save a file that was autosaved before. The file is ready-only, and the user is asked to specified a filename before saving.
        ///     - A .hh is generated if necessary.
        /// - Save a new file as, with name specified. The file is saved, a .hh is generated if necessary.
        /// - Save a device file with name is specified and no modification.
        ///     - A .hh is generated if necessary.
        /// </remarks>
        public SaveResult SaveAs(bool bForceSave, string sDataFilePath, bool bGeneratesIni,
            bool bGeneratesSourceFiles, bool bStorePathProperty, bool bQuitAfterSave)
        {
            // Set the cursor shape.
            Cursor lSaveCursor = null;

            ViewForm.DeviceValidationResult validation = ViewForm.DeviceValidationResult.Ok;
            if (view != null)
            {
                // Save the current cursor.
                lSaveCursor = view.Cursor;

                // Set the wait cursor.
                view.Cursor = Cursors.WaitCursor;

                // Save properties.
                view.SaveProperties();

                validation = view.ValidateDeviceConfiguration();
            }

            // An unmodified document is reported as saved unless the save is forced. No files are
            // generated in that case.
            if (!IsModified && !bForceSave)
            {
                // File wasn't modified, and not forced: nothing to save.
                if (view != null)
                {
                    view.Cursor = lSaveCursor;
                }

                return SaveResult.SUCCESS;
            }

            // Saving with no path is only allowed when the path will be stored, because that route
            // asks the user for a name.
            if ((sDataFilePath == null) && (bStorePathProperty == false))
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceError, "Error: save default document but default filename not define.");

                if (view != null)
                {
                    view.Cursor = lSaveCursor;
                }
                return SaveResult.ERROR;
            }

            // When a temporary download copy targets the same path and the stored path is kept,
            // the save is skipped and reported as IGNORED.
            if ((string.Compare(sDataFilePath, filePath, true) == 0) && (bUsedInTemporaryFile_NoSave == true) && (bStorePathProperty == false))
            {
                // A download was made before, so file state doesn't need saving (since SaveState not stored).
                if (view != null)
                {
                    view.Cursor = lSaveCursor;
                }

                return SaveResult.IGNORED;
            }

            List<RenamingSymbolsManager.Symbol> renamingSymbols = new List<RenamingSymbolsManager.Symbol>();

            if (view != null)
            {
                LanguageManagement.LanguageManager languageManager = new LanguageManagement.LanguageManager(view);
                string deviceDescription = view.Text;

                if (isModified)
                {
                    // While the document is modified, the last character of the window title is
                    // dropped, leaving the bare description for the message text.
                    deviceDescription = deviceDescription.Substring(0, deviceDescription.Length - 1).Trim();
                }

                string title = "Lanverex PG5 Device Configurator - " + deviceDescription;

                // Generate a message warning if the configuration is in error or has warning.
                string msg = null;
                MessageBoxIcon msgIcon = MessageBoxIcon.None;

                switch (validation)
                {
                    case ViewForm.DeviceValidationResult.Errors:
                        msg = string.Format(languageManager.GetMessage("Messages", "File_ConfigurationError"), deviceDescription);
                        msgIcon = MessageBoxIcon.Error;
                        break;

                    case ViewForm.DeviceValidationResult.Warnings:
                        msg = string.Format(languageManager.GetMessage("Messages", "File_ConfigurationWarning"), deviceDescription);
                        msgIcon = MessageBoxIcon.Warning;
                        break;
                }

                // The prompt shows when validation produced a message, or when quitting without a
                // forced save. The non-short-circuit | evaluates both sides.
                if ((msg != null) | (bQuitAfterSave && (bTrySaveWithoutDialog == false)))
                {
                    // Restore the cursor.
                    view.Cursor = lSaveCursor;

                    if (msg == null)
                    {
                        msg = string.Format(languageManager.GetMessage("Messages", "File_SaveChanges"), deviceDescription);
                    }
                    else if (bQuitAfterSave)
                    {
                        msg = msg + "\r\n" + string.Format(languageManager.GetMessage("Messages", "File_SaveChangesAndQuit"), deviceDescription);
                    }
                    else
                    {
                        msg = msg + "\r\n" + string.Format(languageManager.GetMessage("Messages", "File_SaveChanges"), deviceDescription);
                    }

                    
                    switch (MessageBox.Show(msg, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
                    {
                        case DialogResult.Cancel:
                            return SaveResult.CANCELED;

                        case DialogResult.No:
                            return SaveResult.IGNORED;

                        default:
                        case DialogResult.Yes:
                            break;
                    }

                    // Set the wait cursor.
                    view.Cursor = Cursors.WaitCursor;
                }

                string renameSymbolOption = LanverexLib.GetSPMOption("RenamePublicSymbols");

                // A save dialog is shown when the rename option is set, the target path is empty,
                // or the path is read-only or not valid. Otherwise a save may prompt for symbol
                // renames.
                if (!(string.IsNullOrEmpty(renameSymbolOption) || renameSymbolOption != "0") || string.IsNullOrEmpty(sDataFilePath) ||
                LanverexLib.IsReadOnly(sDataFilePath) ||
                !LanverexLib.IsValidPath(sDataFilePath, false))
                {
                    // This file is read-only or his name was a default one. Ask for a new name.
                    view.Cursor = lSaveCursor;

                    SaveFileDialog dlg = new SaveFileDialog();
                    
                    dlg.Filter = "Lanverex PG5 Device Configuration Files (*.saiadev)|*.saiadev|All Files (*.*)|*.*||";

                    if (filePath != null)
                    {
                        dlg.InitialDirectory = LanverexLib.GetParentDir(filePath);
                        dlg.FileName = this.filePath;
                    }
                    else
                    {
                        // Make up a default device name.  
                        dlg.FileName = view.Text.TrimEnd(new char[] { '*' }).Trim() + ".saiadev";
                    }
                    if (dlg.ShowDialog(view) != DialogResult.OK)
                    {
                        // Save operation cancelled.
                        return SaveResult.CANCELED;
                    }
                    // Return the data file selection.
                    sDataFilePath = dlg.FileName;
                    view.Cursor = Cursors.WaitCursor;
                }
                else
                {
                    renamingSymbols = view.renamingSymbolsManager.CheckRenamedSymbol(xmlDoc);
                    SaveRenameBox.SaveRenameBoxButtons buttons = SaveRenameBox.SaveRenameBoxButtons.CANCELSAVERENAME;
                    msg = null;
                    title = deviceDescription;
                    msgIcon =  MessageBoxIcon.None;
                    SaveRenameBox box = new SaveRenameBox(msg, title, buttons, msgIcon, renamingSymbols, objectManager);
                    box.HelpManager = (view.MdiParent as MainForm).helpManager;

                    if (box.Count>0)
                    {
                        view.Cursor = lSaveCursor;
                        switch (box.ShowDialog())
                        {
                            case SaveRenameBox.SaveRenameBoxResult.CANCEL:
                                // Save operation cancelled.
                                view.Cursor = lSaveCursor;
                                return SaveResult.CANCELED;
                            case SaveRenameBox.SaveRenameBoxResult.IGNORE:
                                {
                                    // Save operation cancelled.
                                    view.Cursor = lSaveCursor;
                                    return SaveResult.IGNORED;
                                }
                            case SaveRenameBox.SaveRenameBoxResult.RENAME:
                                {
                                    renamingSymbols.Clear();
                                    // Keep only the symbols selected for renaming
                                    for (int i=0; i<box.Count; i++)
                                    {
                                        if (box.isRenamingSymbolsSelected(i))
                                        {
                                            renamingSymbols.Add(box.GetRenamingSymbolAt(i));
                                        }
                                    }
                                    break;
                                }
                            case SaveRenameBox.SaveRenameBoxResult.SAVE:
                                {
                                    renamingSymbols.Clear();
                                    break;
                                }
                        }
                        // Set the wait cursor.
                        view.Cursor = Cursors.WaitCursor;
                    }
                    else
                    {
                        renamingSymbols.Clear();
                    }
                }
            }

            try
            {
                xmlDoc.Save(sDataFilePath);
            }
            catch (Exception e)
            {
                string strError = string.Format("Error: Failed to save Xml document:\n'{0}'.\n\n{1}", sDataFilePath, e.Message);
                Trace.WriteLine(strError);
                // If this did not work (permissions, etc), then the file is readonly.
                System.Windows.Forms.MessageBox.Show(strError, "Save Failed", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                if (view != null)
                {
                    view.Cursor = lSaveCursor;
                }
                return SaveResult.ERROR;
            }

            FileInfo fileToSymbol = new FileInfo(sDataFilePath);
            // Renamed symbols are recorded in a fixed file under a Sym folder next to the saved
            // file.
            fileToSymbol = new FileInfo(fileToSymbol.Directory.FullName + @"\Sym\__saiadev.saiachg");

            RenamingSymbolsManager.RenamingSymbolsSaveFile(renamingSymbols, fileToSymbol, sDataFilePath);

            if (view != null)
            {
                // The current symbols become the new baseline, so the next save reports only
                // renames made after this one.
                view.renamingSymbolsManager.SetOriginalSymbols(xmlDoc);
            }

            if (bStorePathProperty)
            {
                // The document path changes only when the caller stores it. Default and helper
                // saves write elsewhere without moving the document.
                if (filePath == null || sDataFilePath != filePath)
                {
                    filePath = sDataFilePath;
                }
            }

            ControllerCategory category = GetControllerCategory(GetDeviceElement());
            // The derived files depend on the controller category. XX7 writes no .5hw file, and a
            // category that is not defined gets no derived files at all.
            switch (category)
            {
                case ControllerCategory.Classic:
                case ControllerCategory.BuES:
                    if (bGeneratesIni)
                    {
                        // Get the hardware configuration file for eclisse.
                        string outfile = LanverexLib.ChangeFileExtension(sDataFilePath, ".5hw");

                        LanverexXmlToSPM5hw converter = new LanverexXmlToSPM5hw(objectManager);
                        converter.XmlToIni(sDataFilePath, outfile);
                    }
                    if (bGeneratesSourceFiles)
                    {
                        ClassicCpuFilesGenerator generator = new ClassicCpuFilesGenerator();
                        generator.GenerateFiles(sDataFilePath, GetDeviceElement(), objectManager);
                        INIFilesGenerator iniFilesGenerator = new INIFilesGenerator();
                        iniFilesGenerator.GenerateFiles(sDataFilePath, GetDeviceElement(), objectManager);
                    }
                    break;
                case ControllerCategory.EthernetRIO:
                    if (bGeneratesIni)
                    {
                        // Get the hardware configuration file for eclisse.
                        string outfile = LanverexLib.ChangeFileExtension(sDataFilePath, ".5hw");

                        LanverexXmlToSPM5hw converter = new LanverexXmlToSPM5hw(objectManager);
                        converter.XmlToIni(sDataFilePath, outfile);
                    }
                    if (bGeneratesSourceFiles)
                    {
                        EthernetRIOCpuFilesGenerator generator = new EthernetRIOCpuFilesGenerator();
                        generator.GenerateFiles(sDataFilePath, GetDeviceElement(), objectManager);
                    }
                    break;
                case ControllerCategory.SmartRIO:
                    if (bGeneratesIni)
                    {
                        // Get the hardware configuration file for eclisse.
                        string outfile = LanverexLib.ChangeFileExtension(sDataFilePath, ".5hw");

                        LanverexXmlToSPM5hw converter = new LanverexXmlToSPM5hw(objectManager);
                        converter.XmlToIni(sDataFilePath, outfile);
                    }
                    if (bGeneratesSourceFiles)
                    {
                        ClassicCpuFilesGenerator generator = new ClassicCpuFilesGenerator();
                        generator.GenerateFiles(sDataFilePath, GetDeviceElement(), objectManager);
                    }
                    break;
                case ControllerCategory.XX7:
                    if (bGeneratesSourceFiles)
                    {
                        XX7CpuFilesGenerator generator = new XX7CpuFilesGenerator();
                        generator.GenerateFiles(sDataFilePath, GetDeviceElement(), objectManager);
                        INIFilesGenerator iniFilesGenerator = new INIFilesGenerator();
                        iniFilesGenerator.GenerateFiles(sDataFilePath, GetDeviceElement(), objectManager);

                    }
                    break;
                case ControllerCategory.Eline:
                    if (bGeneratesIni)
                    {
                        // Get the hardware configuration file for eclisse.
                        string outfile = LanverexLib.ChangeFileExtension(sDataFilePath, ".5hw");

                        LanverexXmlToSPM5hw converter = new LanverexXmlToSPM5hw(objectManager);
                        converter.XmlToIni(sDataFilePath, outfile);
                    }
                    if (bGeneratesSourceFiles)
                    {
                        ElineCpuFilesGenerator generator = new ElineCpuFilesGenerator();
                        generator.GenerateFiles(sDataFilePath, GetDeviceElement(), objectManager);
                    }
                    break;
                case ControllerCategory.Irm:
                    IrmFileGenerator generatorIrm = new IrmFileGenerator(GetDeviceElement());
                    if (bGeneratesIni)
                    {
                        // Get the hardware configuration file for eclisse.
                        string outfile = LanverexLib.ChangeFileExtension(sDataFilePath, ".5hw");

                        LanverexXmlToSPM5hw converter = new LanverexXmlToSPM5hw(objectManager);
                        converter.XmlToIni(sDataFilePath, outfile);
                    }
                    if (bGeneratesSourceFiles)
                    {
                        IrmCpuFilesGenerator generator = new IrmCpuFilesGenerator();
                        generator.GenerateFiles(sDataFilePath, GetDeviceElement(), objectManager);
                    }
                    break;
            }

            if (bStorePathProperty)
            {
                // Modified is cleared only on a save that stores the path, so a helper save such
                // as SaveAsDefault leaves the document marked dirty.
                IsModified = false;

                // If the current document is downloaded into the
                // debug environment, it need to be sent the new path
                if (SendFileSaved != null)
                {
                    SendFileSaved(filePath);

                    // update the .lanverex5pc file if the rename is done for a 5pc cpu
                    if (DeviceName == "pcd3.controller.pcd3m6880" || DeviceName == "pcd3.controller.pcd3m6880_cpu1")
                    {
                        string lanverex5pcFullName = Path.ChangeExtension(FilePath, ".lanverex5pc");
                        ((MainForm)view.MdiParent).commWithSPM.SendUpdateSCFG(lanverex5pcFullName);
                    }
                }

                // Deactivate one save mechanism.
                bUsedInTemporaryFile_NoSave = false;
            }

            // Restore the cursor.
            if (view != null)
            {
                view.Cursor = lSaveCursor;
            }

            return SaveResult.SUCCESS;
        }

        /// <summary>
        /// Save the current uploaded document.
        /// </summary>
        /// <param name="bReadOnly"></param>
        /// <param name="sDataFilePath"></param>
        public bool SaveGeneratedDeviceAs(string sDataFilePath, bool bReadOnly)
        {
            try
            {
                xmlDoc.Save(sDataFilePath);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error: save Xml document '{0}' failed ({1}).", sDataFilePath, e.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Free the current LanverexDoc, indicating that it is unused anymore.
        /// </summary>
        public void Close()
        {
            // The static property events are unsubscribed here. A document that is never closed
            // stays referenced by those events.
            PropTool.OnMediaTypeChanged -= new PropTool.PropToolEventHandler(OnMediaTypeChange);
            PropTool.OnMediaMappingEnableChanged -= new PropTool.PropToolEventHandler(OnMediaMappingEnableChange);
            PropTool.OnIOHandlingEnableChanged -= new PropTool.PropToolEventHandler(OnIOHandlingEnableChange);
            PropTool.OnFirmwareVersionChanged -= new PropTool.PropToolEventHandler(OnFirmwareVersionChange);
            PropTool.OnBaseAddressChanged -= new PropTool.PropToolEventHandler(OnBaseAddressChange);
            xmlDoc.RemoveAll();
            isOpen = false;
        }

        /// <summary>
        /// Verify if this document can be closed.
        /// </summary>
        /// <returns></returns>
        public bool CanClose()
        {
           // Only unsaved changes block closing. Read-only or temporary state does not.
           return !isModified;
        }

        #region Printing

        // For outline, this is the text in the treeview.
        private string FormatNamedNode(XmlNode node)
        {
            string strOutline = string.Empty;
            XmlNode xName = node.Attributes.GetNamedItem("name");
            if (xName != null)
            {
                strOutline = string.Format("{0} : {1}", xName.Name, xName.Value);
                if (node.HasChildNodes == true)
                {
                    foreach (XmlNode item in node.ChildNodes)
                    {
                        if (item.NodeType == XmlNodeType.Text)
                        {
                            strOutline = strOutline + string.Format(" = {0}", item.Value.Trim());
                            break;
                        }
                    }
                }
            }

            return strOutline;
        }

        /// <summary>
        /// Generate the printout tree.
        /// </summary>
        /// <param name="pElements"></param>
        /// <param name="specificPrintSettings"></param>
        public bool FormatPrintout(List<PrimitiveTreeRow> pElements, DevConfSpecificPrintSettings specificPrintSettings)
        {
            PrintFormatter formatter = new PrintFormatter(pElements, this, specificPrintSettings);
            formatter.Run(XmlDoc.DocumentElement.SelectSingleNode("Object"));


            return true;
        }

        public void FormatExport(List<string[]> tableData, ExportOptions options)
        {
            ExcelFormatter formatter = new ExcelFormatter(this, options);
            if (XmlDoc.DocumentElement == null)
            {
                return;
            }
            formatter.FillTable(tableData, XmlDoc.DocumentElement.SelectSingleNode("Object"));
        }

        public string GetExportDefaultName()
        {
            ExcelFormatter formatter = new ExcelFormatter(this, new ExportOptions());
            return formatter.GetDefaultFilePath();
        }
        #endregion

        #region Devive config tools

        /// <summary>
        /// Retreive the first object node of a device configuration document.
        /// </summary>
        /// <returns></returns>
        public XmlElement GetDeviceElement()
        {
            XmlNode xDeviceElement = xmlDoc.SelectSingleNode("/LanverexObjectData/Object");

            if (xDeviceElement == null)
            {
                // When no device Object exists, a detached element is returned instead of null.
                // Callers then find no slots rather than failing on null.
                return xmlDoc.CreateElement(null);
            }

            return xDeviceElement as XmlElement;
        }

        public string GetNameAttribute(XmlNode node)
        {
            if (!((XmlElement)node).HasAttribute("name"))
            {
                return null;
            }

            return node.Attributes["name"].Value;
        }

        public static XmlNodeList GetSlotCategories(XmlNode objectNode)
        {
            string strSlots = "SlotList/Category";

            return objectNode.SelectNodes(strSlots);
        }

        public static XmlNode GetSlotCategoryNode(XmlNode objectNode, string slotCategoryName)
        {
            string strSelect = string.Format("SlotList/Category[@name='{0}']", slotCategoryName);

            return objectNode.SelectSingleNode(strSelect);
        }

        public static XmlNode GetSlotNode(XmlNode slotCategoryNode, string slotName)
        {
            // The slot name must contain a dot, because the part after the first dot is used as
            // the slot. A name without a dot throws.
            string[] sSlot = slotName.Split('.');

            // Slot node : SlotList/Category/Slot[@name='slot']/Object
            string strSelect = string.Format("Slot[@name='{0}']", sSlot[1]);

            return slotCategoryNode.SelectSingleNode(strSelect);
        }
        /// <summary>
        /// Build the contents of a column based on the contents string for a specific row of a specific data node.
        /// </summary>
        /// <param name="objectName">the object name in the Saiadocument.</param>
        /// <param name="slotNode">the node in the DevicesDocument.</param>
        /// <param name="slotData">the data in the DevicesDocument.</param>
        /// <param name="contents">The contents string.Format {Object|Slot}.[category.]prop."</param>
        /// <param name="sLanguage"></param>
        /// <returns></returns>
        public string GetSlotColumnText(string objectName, XmlNode slotNode, LanverexObjectData slotData, string contents, string sLanguage)
        {
            string id;

            XmlNode xDataPropNode;
            XmlNode xDataSlotNode;
            XmlNode xDataLabelNode;

            // Get the XML contents for device slots.
            bool bNodeNull = !GetSlotContents(slotNode, out id, out xDataPropNode, out xDataSlotNode, out xDataLabelNode);

            string strSelect = null;
            XmlNode xNodeToUse = null;
            if (contents.IndexOf('.') == -1)
            {
                return string.Empty;
            }

            string[] splitted = contents.Split('.');

            if (splitted.Length == 2)
            {
                if (contents.StartsWith("Object."))
                {
                    if (bNodeNull)
                    {
                        return string.Empty;
                    }

                    // A reserved placeholder has no template. Only its Desc column gets a marker,
                    // and all other columns are blank.
                    if (id == sSLOT_RESERVED)
                    {
                        if (splitted[1] == "Desc")
                        {
                            return "<reserved>";

                        }
                        else
                        {
                            return "";
                        }
                    }

                    // The language-specific template text is tried first, then text with no
                    // language attribute.
                    xNodeToUse = objectManager.GetTemplateNode(id, splitted[1] + string.Format("[@lang='{0}']", sLanguage));

                    if (xNodeToUse == null)
                    {
                        xNodeToUse = objectManager.GetTemplateNode(id, splitted[1]);
                    }

                    if (xNodeToUse == null)
                    {
                        return string.Empty;
                    }

                    if (splitted[1] == "Desc")
                    {
                        // Desc text is cut at the first comma, keeping only the short part before
                        // any note. A comma at position 0 keeps the full text.
                        int iPosBeforeNoteDesc = xNodeToUse.InnerText.IndexOf(',');
                        if (iPosBeforeNoteDesc > 0)
                        {
                            return xNodeToUse.InnerText.Substring(0, iPosBeforeNoteDesc);
                        }
                    }

                    return xNodeToUse.InnerText;
                }
                else if (contents.StartsWith("Slot."))
                {
                    // .Description , .Note
                    string[] names = slotData.Name.Split('.');
                    strSelect = string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']/{2}[@lang='{3}']", names[0], names[1], splitted[1], sLanguage);
                    xNodeToUse = objectManager.GetTemplateNode(objectName, strSelect);

                    if (xNodeToUse == null)
                    {
                        strSelect = string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']/{2}", names[0], names[1], splitted[1]);
                        xNodeToUse = objectManager.GetTemplateNode(objectName, strSelect);

                        if (xNodeToUse == null)
                        {
                            return string.Empty;
                        }

                    }

                    return xNodeToUse.InnerText;
                }
            }

            // Property.[category].prop.item
            if (splitted.Length == 4)
            {
                if (bNodeNull)
                {
                    return string.Empty;
                }

                if (xDataPropNode != null)
                {
                    strSelect = string.Format("Category[@name='{0}']/Item[@name='{1}']", splitted[2], splitted[3]);
                    xNodeToUse = xDataPropNode.SelectSingleNode(strSelect);
                }

                strSelect = string.Format("PropertyList/Category[@name='{0}']/Item[@name='{1}']", splitted[2], splitted[3]);
                XmlNode xProperty = objectManager.GetTemplateNode(id, strSelect);
                if (xProperty == null)
                {
                    if (xNodeToUse != null)
                    {
                        return xNodeToUse.InnerText;
                    }
                    return string.Empty;
                }

                if (!((XmlElement)xProperty).HasAttribute("type"))
                {
                    return string.Empty;
                }

                // For a stringlist property the stored value is mapped to its StringItem entry. An
                // unknown value gives an empty column.
                if (xNodeToUse != null && xProperty.Attributes["type"].Value == "stringlist")
                {
                    strSelect = string.Format("StringItem[@value='{0}']", xNodeToUse.InnerText);
                    xNodeToUse = xProperty.SelectSingleNode(strSelect);
                    if (xNodeToUse == null)
                    {
                        return string.Empty;
                    }
                }


                // When the slot holds no stored value, the template's Default text is shown.
                if (xNodeToUse == null)
                {
                    xNodeToUse = xProperty.SelectSingleNode("Default");
                }

                if (xNodeToUse != null)
                {
                    return xNodeToUse.InnerText;
                }


                return string.Empty;
            }

            Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning: column text invalid ({0}).", contents));
            return string.Empty;
        }

        public UpDownloadOptions CanUpDownloadSettings()
        {
            DevTool.xDeviceRoot = GetDeviceElement();

            // An unknown or missing setting allows both upload and download.
            if (DevTool.IsPropertyDefined("this", "this", "system", "downloadsettingsenabled"))
            {
                switch (DevTool.GetStringProperty("this", "this", "system", "downloadsettingsenabled"))
                {
                    default:
                        return UpDownloadOptions.UploadAndDownload;

                    case "no":
                    case "0":
                        return UpDownloadOptions.NoAccess;

                    case "1":
                    case "upanddown":
                        return UpDownloadOptions.UploadAndDownload;

                    case "up":
                        return UpDownloadOptions.UploadOnly;

                    case "down":
                        return UpDownloadOptions.DownloadOnly;
                }
            }

            // Allo by default.
            return UpDownloadOptions.UploadAndDownload;
        }

        /// <summary>
        /// Extract the object container node, the slot node of the specified slot path for this document.
        /// </summary>
        /// <param name="sFullSlotPath">Complete slot path (i.e. onboardslots.slot0).</param>
        /// <param name="xObjectContainerNode">Node that is container of the slot.</param>
        /// <param name="xSlotNode">Node representing the slot searched.</param>
        /// <param name="sObjectContainerName">Object name (i.e. this.this) of the container node.</param>
        /// <param name="sSlotCategory">Slot category (i.e. expansion) of the slot.</param>
        /// <param name="sSlot">Slot (i.e. slot0) of the slot. Same as sFullSlotPath, except if expansion is used.</param>
        /// <returns>
        /// true if the call succeeded (all nodes found), false otherwise.
        /// </returns>
        public bool ExtractContainerObjectAndSlotNodes(string sFullSlotPath, out XmlNode xObjectContainerNode, out XmlNode xSlotNode, out string sObjectContainerName, out string sSlotCategory, out string sSlot)
        {
            xObjectContainerNode = null;
            xSlotNode = null;
            sObjectContainerName = string.Empty;
            sSlotCategory = string.Empty;
            sSlot = string.Empty;

            XmlElement xDevice = GetDeviceElement();
            string[] sSlots = sFullSlotPath.Split('.');
            int iNbPath = sSlots.Length;

            // Test the min. path (0 = [slot category name] / 1 = [slot name])
            if (iNbPath < 2)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : complete slot path not valid : the minimum path is 'onboardslots.slotx.");
                return false;
            }

            // A two-part path such as "onboardslots.slot0" addresses a slot on the device itself,
            // so the container is the device.
            if (iNbPath == 2)
            {
                xObjectContainerNode = xDevice;
                sSlotCategory = sSlots[0];
                sSlot = sSlots[1];

                DevTool.xDeviceRoot = xDevice;
                xSlotNode = DevTool.GetSlotObject(sSlotCategory, sSlot);
                if (xSlotNode == null)
                {
                    Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, string.Format("Info : slot node '{0}' not found.", sFullSlotPath));
                    return false;
                }

                sObjectContainerName = DevTool.GetFullDeviceName();
                if (string.IsNullOrEmpty(sObjectContainerName))
                {
                    Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : device name not found.");
                    return false;
                }

                return true;
            }

            // Test the path combination
            if (iNbPath % 2 != 0)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : complete slot path not valid : the path has always 'slotcategory.slot' combinations.");
                return false;
            }

            // Extract the slot node.
            sSlotCategory = sSlots[iNbPath - 2];
            sSlot = sSlots[iNbPath - 1];

            string strQuerySlot = string.Empty;
            string strQueryObjectContainer = string.Empty;

            for (int i = 0; i < iNbPath; i += 2)
            {
                if (i == 0)
                {
                    strQuerySlot = string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']", sSlots[i], sSlots[i + 1]);
                }
                else
                {
                    // Each further pair goes through the Object inside the previous slot. The
                    // container is the Object just above the last slot.
                    strQuerySlot = strQuerySlot + "/Object";
                    strQueryObjectContainer = strQuerySlot;
                    strQuerySlot = strQuerySlot + string.Format("/SlotList/Category[@name='{0}']/Slot[@name='{1}']", sSlots[i], sSlots[i + 1]);
                }
            }

            xSlotNode = xDevice.SelectSingleNode(strQuerySlot);
            if (xSlotNode == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, string.Format("Info : unable to find the specified slot node '{0}'.", sFullSlotPath));
                return false;
            }

            // Extract the object node container.
            xObjectContainerNode = xDevice.SelectSingleNode(strQueryObjectContainer);
            if (xObjectContainerNode == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, string.Format("Info : unable to find object node that contain the slot node '{0}'.", sFullSlotPath));
                return false;
            }

            // Extract the object name.
            sObjectContainerName = string.Empty;
            if (!((XmlElement)xObjectContainerNode).HasAttribute("name"))
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, string.Format("Info : unable to find object name that contain the slot node '{0}'.", sFullSlotPath));
                return false;
            }

            sObjectContainerName = xObjectContainerNode.Attributes["name"].Value;

            return true;
        }

        /// <summary>
        /// Find the object inside the specified slot.
        /// </summary>
        /// <param name="xDevice">Device node.</param>
        /// <param name="sCategoryName">Category name.</param>
        /// <param name="sSlotName">Slot name.</param>
        /// <returns></returns>
        public static XmlNode GetObjectInSlot(XmlNode xDevice, string sCategoryName, string sSlotName)
        {
            string query=string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']/Object", sCategoryName, sSlotName);

            return xDevice.SelectSingleNode(query);
        }
        /// <summary>
        /// Retreive the content of a slot node.
        /// </summary>
        /// <param name="slotNode"></param>
        /// <param name="objectName"></param>
        /// <param name="dataPropNode">Points to the PropertyList node.</param>
        /// <param name="dataSlotNode">Points to the SlotList node.</param>
        /// <param name="dataLabelNode">Points to the Label node.</param>
        /// <returns>True if call succeeded, false otherwise.</returns>
        public bool GetSlotContents(XmlNode slotNode, out string objectName, out XmlNode dataPropNode, out XmlNode dataSlotNode, out XmlNode dataLabelNode)
        {
            objectName = null;
            dataPropNode = null;
            dataSlotNode = null;
            dataLabelNode = null;

            XmlNode objectNode = slotNode.SelectSingleNode("Object");
            if (objectNode == null) return false;

            objectName = GetNameAttribute(objectNode);
            if (objectName == null || objectName.Length == 0)
            {
                return false;
            }

            if (objectManager.GetObjectData(objectName) == null)
            {
                return false;
            }

            dataPropNode = objectNode.SelectSingleNode("PropertyList");
            dataSlotNode = objectNode.SelectSingleNode("SlotList");

            dataLabelNode = objectNode.SelectSingleNode("Label");

            return true;
        }

        /// <summary>
        /// Set the contents of an existing slot in the device configuration.
        /// </summary>
        /// <param name="objectToInsert">XML definition of the object to insert in the slot.</param>
        /// <param name="sSlotFullPath">Slot path search : category.slot</param>
        /// <param name="sDataPropNodeText">Text content to set for the property list node.</param>
        /// <param name="sDataSlotNodeText">Text content to set for the slot list node.</param>
        /// <param name="sDataLabelNodeText">Text content to set for the label list node.</param>
        /// <param name="bUpdateBaseAddress">True to update the base ad.dress attributes, false to not update.</param>
        /// <param name="ObjectID">unique number for move and copy</param>
        public System.Xml.XmlNode SetSlotContents(LanverexObjectData objectToInsert, string sSlotFullPath, 
            string sDataPropNodeText, string sDataSlotNodeText, string sDataLabelNodeText, bool bUpdateBaseAddress, string ObjectID)
        {
            DevTool.xDeviceRoot = GetDeviceElement();
            XmlNode slotNode = DevTool.GetSlotObject(sSlotFullPath);

            return SetSlotContents(slotNode, objectToInsert, sDataPropNodeText, sDataSlotNodeText, sDataLabelNodeText, bUpdateBaseAddress, ObjectID);
        }

        /// <summary>
        /// Set the contents of an existing slot node in the device configuration.
        /// </summary>
        /// <param name="slotNode"></param>
        /// <param name="objectData">Definition of the object to insert in the slot.</param>
        /// <param name="sDataPropNodeText">Text content to set for the property list node.</param>
        /// <param name="sDataSlotNodeText">Text content to set for the slot list node.</param>
        /// <param name="sDataLabelNodeText">Text content to set for the label node.</param>
        /// <param name="bUpdateBaseAddress">True to update the base ad.dress attributes, false to not update.</param>
        /// <param name="ObjectID">unique number for move and copy</param>
        public XmlNode SetSlotContents(XmlNode slotNode,  LanverexObjectData objectData,
            string sDataPropNodeText, string sDataSlotNodeText, string sDataLabelNodeText, bool bUpdateBaseAddress, string ObjectID)
        {
            XmlNode xObjectNode = slotNode.SelectSingleNode("Object");

            // RemoveAll also drops the attributes, so the name is set again straight after.
            xObjectNode.RemoveAll();

            ((XmlElement)xObjectNode).SetAttribute("name", objectData.Name);

            // Retrieve the properties list default node.
            XmlNode xDataPropCategNode = null;


            // Set the properties list contents.
            if (sDataPropNodeText != null)
            {
                xDataPropCategNode = slotNode.OwnerDocument.CreateElement("PropertyList");
                xDataPropCategNode.InnerXml = sDataPropNodeText;
                xObjectNode.AppendChild(xDataPropCategNode);
            }
            else
            {
                // Set the default properties list.
                xDataPropCategNode = objectManager.CreatePropertyListNode(objectData.Name, xObjectNode);
            }

            if (sDataLabelNodeText != null)
            {
                // Set the label list contents.
                XmlNode xDataLabelCategNode = xObjectNode.OwnerDocument.CreateElement("Label");
                xDataLabelCategNode.InnerXml = sDataLabelNodeText;
                xObjectNode.AppendChild(xDataLabelCategNode);
            }
            else
            {
                if (objectManager.HasLabel(objectData.Name) == true)
                {
                    XmlElement xDataLabelCategNode = xObjectNode.OwnerDocument.CreateElement("Label");
                    xObjectNode.AppendChild(xDataLabelCategNode);
                    // Set the label properties contents..
                    objectManager.CreateLabelPropertyListNode(objectData.Name, xObjectNode);
                }
            }

            // Set the slot list contents.
            if (sDataSlotNodeText != null)
            {
                XmlNode xDataSlotCategNode = slotNode.OwnerDocument.CreateElement("SlotList");
                xDataSlotCategNode.InnerXml = sDataSlotNodeText;

                // Before hardware slots inside object definition
                // Compare with exists objects of devices configuration to get a new ID
                string quer = ".//Object[@idobject]";
                // Copied slot contents may carry object ids that already exist in this document.
                // Any clash gets a fresh id so ids stay unique across the document.
                XmlNodeList nodeList = xDataSlotCategNode.SelectNodes(quer);
                XmlNode objectNode = xObjectNode.OwnerDocument["LanverexObjectData"];
                foreach (XmlNode node in nodeList)
                {
                    if (DevTool.GetObjectFromObjectId(objectNode, node.Attributes["idobject"].Value) != null)
                    {
                        DevTool.SetObjectId(null, node, DevTool.GetNextObjectID(objectNode));
                    }
                }
                xObjectNode.AppendChild(xDataSlotCategNode);
            }
            else
            {
                // Set the default properties list.
                objectManager.CreateSlotListNode(objectData.Name, xObjectNode);
            }

            // A non-empty id marks an insert or a move. Only then is the card-added event raised,
            // after addresses are renumbered.
            bool bIsInsertingOrMoveCard = !string.IsNullOrEmpty (ObjectID);
            if (bIsInsertingOrMoveCard)
            {
                // Set Object ID for Moving or insert
                DevTool.SetObjectId(null, slotNode.FirstChild , ObjectID);
            }
            int nNumberOfSlots = objectManager.GetNumberOfSlots(objectData.Name);
            if (nNumberOfSlots > 1)
            {
                // Block some slot if slot held by the card
                XmlNode xTempSlotBlock = slotNode;
                // A card that spans n slots marks the following n-1 sibling slots as reserved. If
                // fewer siblings exist, the missing ones are skipped without error.
                for (int indexSlot = 1; indexSlot < nNumberOfSlots; indexSlot++)
                {
                    xTempSlotBlock = xTempSlotBlock.NextSibling;
                    if (xTempSlotBlock != null)
                    {
                        // Block the next slot
                        XmlNode xBlockObject = xTempSlotBlock.SelectSingleNode("Object");
                        // Clearing the object before naming it reserved drops any module that was
                        // held in the blocked slot.
                        xBlockObject.RemoveAll();
                        ((XmlElement)xBlockObject).SetAttribute("name", sSLOT_RESERVED);
                    }
                }
            }
            
            if (bUpdateBaseAddress == true)
            {
                // Renumbering always starts again from the device's top Object at address 0,
                // whatever slot changed.
                UpdateBaseAddresses(xmlDoc.DocumentElement.SelectSingleNode("Object"), 0);
            }
            UpdateIOSlotIndex(xmlDoc.DocumentElement.SelectSingleNode("Object"), 0);

            if (bIsInsertingOrMoveCard)
            {
                DoAddCard(slotNode);
            }

            return xObjectNode;
        }

        /// <summary>
        /// Update the iomodule slot index starting from the specified node.
        /// </summary>
        /// <param name="objectNode">Where to start searching io modules.</param>
        /// <param name="iIOSlotIndex">The first slot index to set.</param>
        /// <returns>New start slot index.</returns>
        public int UpdateIOSlotIndex(XmlNode objectNode, int iIOSlotIndex)
        {
            string objectName = GetNameAttribute(objectNode);

            foreach (XmlNode xSlotCategoryNode in objectNode.SelectNodes("SlotList/Category"))
            {
                string slotCategory = GetNameAttribute(xSlotCategoryNode);

                // Kept the same as the exclusion list in UpdateBaseAddresses, so both numberings
                // skip the same categories.
                if ((slotCategory == "this")
                    || (slotCategory == "memoryslots")
                    || (slotCategory == "energyfunction")
                    || (slotCategory == "inifileconfig"))
                {
                    continue;
                }

                foreach (XmlNode xSlot in xSlotCategoryNode.SelectNodes("Slot"))
                {
                    // Update the IO slot index.
                    XmlAttribute xAttr = xSlot.Attributes["ioslotindex"];
                    if (xAttr != null)
                    {
                        // Only slots that already carry an ioslotindex attribute take a number.
                        // Other slots leave the counter unchanged but are still searched for
                        // nested modules.
                        xAttr.Value = iIOSlotIndex.ToString();
                        iIOSlotIndex++;
                    }

                    // Update the IO slot index of the modules in the slot.
                    XmlNode xModuleNode = xSlot.SelectSingleNode("Object");
                    if (xModuleNode != null)
                    {
                        string moduleName = GetNameAttribute(xModuleNode);

                        if (objectManager.HasSlots(moduleName) == true)
                        {
                            // The counter is passed through the nested module, so indexes stay
                            // unique and increase across the whole tree.
                            iIOSlotIndex = UpdateIOSlotIndex(xModuleNode, iIOSlotIndex);
                        }
                    }
                }
            }

            return iIOSlotIndex;
        }

        /// <summary>
        /// Update the base addresses of all IO slot modules found from the specified document node.
        /// </summary>
        /// <param name="objectNode">The node where to start the update.</param>
        /// <param name="baseAdds">The current base address.</param>
        /// <returns>The new current base address.</returns>
        public int UpdateBaseAddresses(XmlNode objectNode, int baseAdds)
        {
            string objectName = GetNameAttribute(objectNode);
            if (string.IsNullOrEmpty(objectName))
            {
                return baseAdds;
            }

            foreach (XmlNode xSlotCategoryNode in objectNode.SelectNodes("SlotList/Category"))
            {
                string slotCategory = GetNameAttribute(xSlotCategoryNode);

                // These slot categories hold no IO, so they never take a base address or consume a
                // range.
                if ((slotCategory == "this")
                    || (slotCategory == "memoryslots")
                    || (slotCategory == "energyfunction")
                    || (slotCategory == "inifileconfig"))
                {
                    continue;
                }

                foreach (XmlNode xSlotNode in xSlotCategoryNode.SelectNodes("Slot"))
                {
                    string slotName = slotCategory + "." + GetNameAttribute(xSlotNode);
                    int numIOs = objectManager.GetNumberOfIOs(objectName, slotName);

                    // Update the base address.
                    XmlAttribute xAttr = xSlotNode.Attributes["baseaddress"];
                    if (xAttr != null)
                    {
                        xAttr.Value = baseAdds.ToString();
                    }

                    // Update the base address of the module in the slot.
                    XmlNode xModuleNode = xSlotNode.SelectSingleNode("Object");
                    if (xModuleNode != null)
                    {
                        // Get the number of sub slots.
                        string moduleName = GetNameAttribute(xModuleNode);

                        // Update the base address property.
                        XmlNode xBaseAddressNode = xModuleNode.SelectSingleNode("PropertyList/Category/Item[@name='baseaddress']");
                        if (xBaseAddressNode != null)
                        {
                            xBaseAddressNode.InnerText = baseAdds.ToString();
                        }

                        // Update Symbols
                        UpdateIOHandlingSymbolName(xSlotNode, baseAdds);

                        // Update IO labels base address
                        UpdateLabelsTexts(xModuleNode, baseAdds);

                        // Get the number of sub slots.
                        if (objectManager.HasSlots(moduleName) == true)
                        {
                            // The recursion returns the running base address, so numbering carries
                            // on through nested slot lists in document order.
                            baseAdds = UpdateBaseAddresses(xModuleNode, baseAdds);
                        }
                    }
                    // The slot's IO count is added after any nested modules were numbered, so a
                    // module's sub-slots share its own base range. For example, a slot at 0
                    // holding 16 IOs puts the next slot at 16.
                    baseAdds += numIOs;
                }
            }

            return baseAdds;
        }

        /// <summary>
        /// Update symbols if snmp module
        /// </summary>
        /// <param name="xSlotNode"></param>
        /// <param name="iBaseAddress"></param>
        private void UpdateIOHandlingSymbolName(XmlNode xSlotNode, int iBaseAddress)
        {
            // Update symbol configuration only if a property controller install a symbols configuration
            if (DevTool.IsPropertyDefinedInSlot(xSlotNode, "registersymbols0") || DevTool.IsPropertyDefinedInSlot(xSlotNode, "flagsymbols0"))
            {
                // The symbol index is the base address divided by 16 with integer division. For
                // example, base 32 gives 2 and base 40 also gives 2.
                DevTool.UpdateIOSymbolNames(xSlotNode, iBaseAddress / 16);
            }
        }

        /// <summary>
        /// Update labels texts with new base address
        /// </summary>
        /// <param name="objectNode"></param>
        /// <param name="iBaseAddress"></param>
        private void UpdateLabelsTexts(XmlNode objectNode, int iBaseAddress)
        {
            // Check if exists a private label
            string selectLabelString = "Label";
            XmlNode xLabel = objectNode.SelectSingleNode(selectLabelString);
            if (xLabel == null)
            {
                return;
            }

            LabelTool.xLabel = (XmlElement)xLabel;
            LabelTool.UpdateLabelText(iBaseAddress);
        }

        /// <summary>
        /// Save the properties of a slot/object to the a specific document.
        /// </summary>
        /// <param name="slotNode"></param>
        /// <param name="objectName"></param>
        /// <param name="fullPropNode"></param>
        /// <returns></returns>
        public XmlNode SaveSlotProperties(XmlNode slotNode, string objectName, XmlNode fullPropNode)
        {
            string strSelect = string.Format("Object[@name='{0}']", objectName);
            // move to the object node
            XmlNode xObjectNode = slotNode.SelectSingleNode(strSelect);
            if (xObjectNode == null) return null;

            XmlNode propListNode = xObjectNode.SelectSingleNode("PropertyList");
            if (propListNode == null) return null;


            XmlNode partialPropNode = objectManager.SplitPropertiesAndData(xmlDoc, objectName, fullPropNode);

            // When the node comes from another document, most likely because the object was
            // deleted, the stored list is left unchanged.
            if (partialPropNode.OwnerDocument == propListNode.OwnerDocument)
            {// Should not be true if user call this method after object deletion
                xObjectNode.ReplaceChild(partialPropNode, propListNode);
            }

            return partialPropNode;
        }

        /// <summary>
        /// Delete a card in a specific slot.
        /// </summary>
        /// <param name="slotNode"></param>
        public void DeleteSlotContents(XmlNode slotNode)
        {
            XmlNode xObjectNode = slotNode.SelectSingleNode("Object");

            (xObjectNode as XmlElement).SetAttribute("name", "");
            xObjectNode.Attributes.RemoveNamedItem("idobject");

            // The XPath starts with //, so it searches the whole document and not just this slot.
            // The event fires if any object anywhere has a PropertyList.
            if (slotNode.SelectSingleNode("//Object[PropertyList]") != null)
            {
                // Do AFTER name and id are removed to execute vaguely with no bad side effect.
                DoDeleteCard(slotNode);
            }

            XmlNode xNode = xObjectNode.SelectSingleNode("PropertyList");
            if (xNode != null)
            {
                xObjectNode.RemoveChild(xNode);
            }

            xNode = xObjectNode.SelectSingleNode("Label");
            if (xNode != null)
            {
                xObjectNode.RemoveChild(xNode);
            }

            xNode = xObjectNode.SelectSingleNode("SlotList");
            if (xNode != null)
            {
                xObjectNode.RemoveChild(xNode);
            }

            // Update the base addresses
            UpdateBaseAddresses(xmlDoc.DocumentElement.SelectSingleNode("Object"), 0);
        }

        /// <summary>
        /// Check if a expansion slot is filled. The slot that is pointed by xSlotNode must be a slot node, else return false.
        /// </summary>
        /// <param name="xSlotNode">Expansion slot node.</param>
        /// <param name="xExpansionObjectNode">Output expansion object node if an object was found in the slot.</param>
        /// <returns>True if an expansion object is found, false otherwise.</returns>
        public bool IsExpansionSlotFilled(XmlNode xSlotNode, out XmlNode xExpansionObjectNode)
        {
            string sExpansionNode = "Category[@name='slots']/Slot[@name='expansion']/Object";

            // The caller must pass a SlotList-level node. A node without a matching expansion
            // object returns false.
            xExpansionObjectNode = xSlotNode.SelectSingleNode(sExpansionNode);
            if (xExpansionObjectNode == null)
            {
                return false;
            }

            string sName;
            try
            {
                // Can fails here because 'isn't a slot node as parameter. In this case just return false.
                sName = xExpansionObjectNode.Attributes["name"].Value;
            }
            catch
            {
                xExpansionObjectNode = null;
                return false;
            }
            if (string.IsNullOrEmpty(sName))
            {
                xExpansionObjectNode = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Update the properties of all devices modules.
        /// </summary>
        public void UpdateNewDeviceType(DevDocument oldDeviceDocument, bool disgardNonFixedSlots = false)
        {
            Trace.WriteLineIf(DevDocTraceSwitch.TraceVerbose, "Verbose : UpdateNewDeviceType : =>");

            // Carries the old document's next-object-id counter over, so ids issued later do not
            // clash with imported objects.
            if (oldDeviceDocument.xmlDoc["LanverexObjectData"].Attributes["idnextobject"] != null)
            {
                XmlAttribute xmlId = xmlDoc["LanverexObjectData"].Attributes["idnextobject"];
                if(xmlId==null)
                {
                    xmlId= xmlDoc["LanverexObjectData"].Attributes.Append(xmlDoc.CreateAttribute("idnextobject"));
                }
                xmlId.Value = oldDeviceDocument.xmlDoc["LanverexObjectData"].Attributes["idnextobject"].Value;
            }
            XmlElement xDevice = GetDeviceElement();

            XmlNodeList slotCategories = GetSlotCategories(xDevice);
            if (slotCategories == null)
            {
                return;
            }

            foreach (XmlNode xSlotCategory in slotCategories)
            {
                string SlotCategoryName = GetNameAttribute(xSlotCategory);
                if (string.IsNullOrEmpty(SlotCategoryName))
                {
                    continue;
                }

                string slotQuery = "Slot";
                XmlNodeList xSlots = xSlotCategory.SelectNodes(slotQuery);
                if (xSlots == null)
                {
                    continue;
                }

                foreach (XmlNode xSlot in xSlots)
                {
                    string slotName = GetNameAttribute(xSlot);
                    if (string.IsNullOrEmpty(slotName))
                    {
                        continue;
                    }

                    if (slotName == "this")
                    {
                        UpdateDeviceSlotSettings(xSlot, oldDeviceDocument);
                        continue;
                    }

                    XmlNode xObject = xSlot.SelectSingleNode("Object");
                    if (xObject == null)
                    {
                        continue;
                    }

                    string currentObjectName = GetNameAttribute(xObject);
                    string oldObjectName;
                    XmlNode xOldObject;

                    // When fixed module just import the old object
                    if (objectManager.IsFixedSlot(DeviceName, SlotCategoryName + "." + slotName) == true)
                    {
                        xOldObject = DevDocument.GetObjectInSlot(oldDeviceDocument.GetDeviceElement(), SlotCategoryName, slotName);
                        if (xOldObject == null)
                        {
                            // Skip
                            continue;
                        }
                        oldObjectName = GetNameAttribute(xOldObject);
                        if (string.IsNullOrEmpty(oldObjectName))
                        {
                            // Skip
                            continue;
                        }

                        if (currentObjectName != oldObjectName)
                        {
                            // Check if one is 'ethernet' (sBm00.ethernet)
                            if ((currentObjectName.EndsWith("ethernet")) && (oldObjectName.EndsWith("ethernet")))
                            {
                                UpdateEthernetSettings(xSlot, oldDeviceDocument);
                            }
                            continue;
                        }
                    }
                    else
                    {
                        // A non-fixed slot is filled from the old document only when it is empty
                        // here and the caller has not asked to drop non-fixed slots.
                        if (disgardNonFixedSlots || !string.IsNullOrEmpty(currentObjectName))
                        {
                            continue;
                        }

                        xOldObject = DevDocument.GetObjectInSlot(oldDeviceDocument.GetDeviceElement(), SlotCategoryName, slotName);
                        if (xOldObject == null)
                        {
                            // Skip
                            continue;
                        }
                        oldObjectName = GetNameAttribute(xOldObject);
                        // Reserved placeholders are never imported. The card that owns them
                        // reserves them again when it is installed.
                        if (string.IsNullOrEmpty(oldObjectName) || (oldObjectName == sSLOT_RESERVED))
                        {
                            // Skip
                            continue;
                        }
                        // Check if the object is still allowed in this.this
                        if (!ObjectManager.IsAllowedInSlot(DeviceName, SlotCategoryName + "." + slotName, SlotCategoryName+"."+slotName, oldObjectName, xDevice, xOldObject as XmlElement))
                        {
                            continue;
                        }
                    }

                    // The old object is imported as a deep copy into this document, so the old
                    // document is left untouched.
                    XmlNode xConvObject = ImportObject(oldDeviceDocument.xmlDoc, SlotCategoryName, slotName, oldObjectName);
                    XmlNode xTempSlot = xSlot;
                    // Install object
                    int iNbSlotNeeded = objectManager.GetNumberOfSlots(oldObjectName);
                    bool bBlockNextSlot = (iNbSlotNeeded > 1);
                    bool bHasSlot = objectManager.HasSlots(oldObjectName);
                    if (bBlockNextSlot == true)
                    {
                        // Some cards need a spceial slot, check that each slot is availaible to slot card
                        bool bCanChangeObject = true;
                        // Checks the n-1 following slots before replacing anything. A slot that is
                        // empty or reserved is free. A missing sibling is only traced and does not
                        // block the import.
                        for (int i = iNbSlotNeeded - 1; i > 0; i--)
                        {
                            xTempSlot = xTempSlot.NextSibling;
                            if (xTempSlot == null)
                            {
                                Trace.WriteLineIf(DevDocTraceSwitch.TraceError, "Error : Next slot is not defined.");
                            }
                            else
                            {
                                XmlNode node = xTempSlot.SelectSingleNode("Object");
                                if (node != null)
                                {
                                    currentObjectName = GetNameAttribute(node);
                                    if (!string.IsNullOrEmpty(currentObjectName))
                                    {// Exists card, check if this card is slot card
                                        if (currentObjectName != sSLOT_RESERVED)
                                        {
                                            bCanChangeObject = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (bCanChangeObject == false)
                        {
                            continue;
                        }
                    }
                    xSlot.ReplaceChild(xConvObject, xObject);

                    if (bBlockNextSlot == true)
                    {
                        // Block the next slot
                        XmlNode xTempSlot2 = xSlot;
                        // Marks the same n-1 following slots as reserved once the imported object
                        // is in place.
                        for (int i = iNbSlotNeeded; i > 1; i--)
                        {
                            xTempSlot2 = xTempSlot2.NextSibling;
                            if (xTempSlot2 == null)
                            {
                                break;
                            }
                            XmlNode xBlockObject = xTempSlot2.SelectSingleNode("Object");
                            ((XmlElement)xBlockObject).SetAttribute("name", sSLOT_RESERVED);
                        }
                    }

                    // Only modules that have their own slots trigger renumbering of the whole
                    // device here. UpdateAllPropertiesOfDevice runs afterwards for every module.
                    if (bHasSlot == true)
                    {
                        UpdateBaseAddresses(xDevice, 0);
                        UpdateIOSlotIndex(xDevice, 0);
                    }
                }
            }

            UpdateAllPropertiesOfDevice(xDevice);
            Trace.WriteLineIf(DevDocTraceSwitch.TraceVerbose, "Verbose : UpdateNewDeviceType : <=");
        }

        /// <summary>
        /// Create a new document that contains the exact content of the specified object.
        /// </summary>
        /// <param name="xOldDoc">Document where the object is defined.</param>
        /// <param name="sSlotCat">Name of the slot category.</param>
        /// <param name="sSlot">Name of the slot.</param>
        /// <param name="sObjectName">Name of the object to export.</param>
        /// <returns></returns>
        private XmlNode ImportObject(XmlDocument xOldDoc, string sSlotCat, string sSlot, string sObjectName)
        {
            string sQuery = string.Format("LanverexObjectData/Object/SlotList/Category[@name='{0}']/Slot[@name='{1}']/Object[@name='{2}']", sSlotCat, sSlot, sObjectName);
            XmlNode xObjectToImport = xOldDoc.SelectSingleNode(sQuery);

            XmlNode xImportedObject = this.xmlDoc.ImportNode(xObjectToImport, true);

            return xImportedObject;
        }

        /// <summary>
        /// Update the properties that are in the this.this category.
        /// </summary>
        /// <param name="xSlot"></param>
        /// <param name="oldDoc"></param>
        private void UpdateDeviceSlotSettings(XmlNode xSlot, DevDocument oldDoc)
        {
            // Properties to import.
            UpdatePropertiesOfCategory(xSlot, oldDoc, "this", "this", "options", null);
            UpdatePropertiesOfCategory(xSlot, oldDoc, "this", "this", "sbus", null);
            UpdatePropertiesOfCategory(xSlot, oldDoc, "this", "this", "password", null);
            UpdatePropertiesOfCategory(xSlot, oldDoc, "this", "this", "serverfileaccess", null);
            UpdatePropertiesOfCategory(xSlot, oldDoc, "this", "this", "serverhwconfig", null);
            UpdatePropertiesOfCategory(xSlot, oldDoc, "this", "this", "sbusweb", null);
            
            // Special properties.
            UpdateFirwareVersion(xSlot, oldDoc);
            UpdatePCDProgramRestoreProperty(xSlot, oldDoc);
            UpdateIOHandlingCategory(xSlot, oldDoc);
        }

        private void UpdatePropertiesOfCategory(XmlNode xSlot, DevDocument oldDoc, string sSlotCategory, string sSlot, string sPropertyCategory, List<string> propertiesToExclude = null)
        {
            string sQuery = string.Format("LanverexObjectData/Object/SlotList/Category[@name='{0}']/Slot[@name='{1}']/Object/PropertyList/Category[@name='{2}']/Item", sSlotCategory, sSlot, sPropertyCategory);
            foreach(XmlNode xProp in oldDoc.XmlDoc.SelectNodes(sQuery))
            {
                // Get property node from old device document.
                try
                {
                    string sPropToImport = xProp.Attributes["name"].Value;
                    if (sPropToImport == null)
                    {
                        // Skip
                        continue;
                    }

                    // The exclusion list is matched against the property name exactly.
                    if (propertiesToExclude != null && propertiesToExclude.Contains(sPropToImport))
                    {
                        continue;
                    }

                    string sPropValue = xProp.InnerXml;
                    if (sPropValue == null)
                    {
                        // Skip
                        continue;
                    }

                    // Is the port settings is active in the new device ?
                    if (DevTool.IsPropertyDefinedInSlot(xSlot, sPropToImport))
                    {
                        // Update the new value.
                        DevTool.SetPropertyValueStringOfSlot(xSlot, sPropToImport, sPropValue);
                    }
                }
                catch
                {
                }
            }
        }

        private void UpdateFirwareVersion(XmlNode xSlot, DevDocument oldDoc)
        {
            // Is the firmware version setting active in the new device ?
            if (!DevTool.IsPropertyDefinedInSlot(xSlot, "firmwareversion"))
            {
                return;
            }

            // Get the old device firmware version value.
            string sQuery = "LanverexObjectData/Object/SlotList/Category[@name='this']/Slot[@name='this']/Object/PropertyList/Category/Item[@name='firmwareversion']";
            XmlNode xProp = oldDoc.XmlDoc.SelectSingleNode(sQuery);
            if (xProp == null)
            {
                return;
            }

            string sFirmwareVersion;
            try
            {
                sFirmwareVersion = xProp.InnerXml;
            }
            catch
            {
                return;
            }
            if (string.IsNullOrEmpty(sFirmwareVersion))
            {
                return;
            }

            // Get the firmware list of the new device.
            string sObjectName = DevTool.GetObjectNameFromSlot(xSlot);

            List<string> listFirmwareVersion;
            if (!objectManager.GetFirmwareList(sObjectName, out listFirmwareVersion))
            {
                return;
            }

            // Does the new device contains the older firmware version ?
            if (listFirmwareVersion.Contains(sFirmwareVersion))
            {
                // Update the new value.
                DevTool.SetPropertyValueStringOfSlot(xSlot, "firmwareversion", sFirmwareVersion);
            }
        }

        private static void UpdatePCDProgramRestoreProperty(XmlNode xSlot, DevDocument oldDoc)
        {
            // Is the program restore setting active in the new device ?
            if (!DevTool.IsPropertyDefinedInSlot(xSlot, "pcdprogramrestore"))
            {
                return;
            }

            // Get the old device program restore value.
            string sQuery = "LanverexObjectData/Object/SlotList/Category[@name='this']/Slot[@name='this']/Object/PropertyList/Category/Item[@name='pcdprogramrestore']";
            XmlNode xProp = oldDoc.XmlDoc.SelectSingleNode(sQuery);
            if (xProp == null)
            {
                return;
            }

            string sProgramRestore = xProp.InnerXml;
            if (sProgramRestore == null)
            {
                return;
            }

            // Update the new value.
            DevTool.SetPropertyValueStringOfSlot(xSlot, "pcdprogramrestore", sProgramRestore);
        }

        private void UpdateIOHandlingCategory(XmlNode xSlot, DevDocument oldDoc)
        {
            // Is the iohandlingsupported property exists ?
            if (!DevTool.GetPropertyValueBoolFromSlot(xSlot, "iohandlingsupported"))
            {
                return;
            } 

            // Get the old device iohandlingsupported propertie value.
            string sQuery = "LanverexObjectData/Object/SlotList/Category[@name='this']/Slot[@name='this']/Object/PropertyList/Category/Item[@name='iohandlingsupported']";
            XmlNode xProp = oldDoc.XmlDoc.SelectSingleNode(sQuery);
            if (xProp == null)
            {
                return;
            }

            string sIOHandlingSupported = xProp.InnerXml;
            if (sIOHandlingSupported == null)
            {
                return;
            }

            // Yes, so check it's value.
            if (sIOHandlingSupported != "1")
            {
                return;
            }

            // Has the new device the ioHandling setting enabled by default ? -> not to use the old value.
            string sProgramName = DevTool.GetObjectNameFromSlot(xSlot);
             // A device whose IO handling is always on keeps its own value and never takes the old
             // enabled flag.
             if (objectManager.IsIOHandlingAlwaysEnabled(sProgramName))
            {
                return;
            }

            // Get the iohandling enabled propertie from the old device and set it to the new device.
            sQuery = "LanverexObjectData/Object/SlotList/Category[@name='this']/Slot[@name='this']/Object/PropertyList/Category/Item[@name='iohandlingenabled']";
            XmlNode xProp2 = oldDoc.XmlDoc.SelectSingleNode(sQuery);
            if (xProp2 == null)
            {
                return;
            }

            string sIOHandlingEnabled = xProp2.InnerXml;

            DevTool.SetPropertyValueStringOfSlot(xSlot, "iohandlingenabled", sIOHandlingEnabled);
        }

        private void UpdateEthernetSettings(XmlNode xSlot, DevDocument oldDoc)
        {
            // The channel property is excluded from the TCP/IP copy, so the new module keeps its
            // own channel.
            UpdatePropertiesOfCategory(xSlot, oldDoc, "onboardcomms", "ethernet", "tcpip", new List<string>(new string[] { "channel" }));
            UpdatePropertiesOfCategory(xSlot, oldDoc, "onboardcomms", "ethernet", "dhcp", null);
            UpdatePropertiesOfCategory(xSlot, oldDoc, "onboardcomms", "ethernet", "ethersbus", null);
            UpdatePropertiesOfCategory(xSlot, oldDoc, "onboardcomms", "ethernet", "gatewaytcpip", null);

            // Update the 'Enable TCP/IP' if the property is read-only.
            string sObjectName = DevTool.GetObjectNameFromSlot(xSlot);
            if (string.IsNullOrEmpty(sObjectName))
            {
                return;
            }
            
            // The enabled flag is forced to 1 only when the new template makes it read-only with a
            // default of "1". Otherwise the copied value stands.
            if (!objectManager.IsPropertyReadOnly(sObjectName, "tcpip", "enabledtcpip"))
            {
                return;
            }
            
            string propValue = objectManager.GetDefaultPropertyValue(sObjectName, "tcpip", "enabledtcpip");
            if (propValue == null)
            {
                return;
            }
            if (propValue != "1")
            {
                return;
            }

            DevTool.SetPropertyValueStringOfSlot(xSlot, "enabledtcpip", "1");
        }

        private void UpdateAllPropertiesOfDevice(XmlElement xDevice)
        {
            DevTool.xDeviceRoot = xDevice;
            XmlNodeList slotCategories = GetSlotCategories(xDevice);
            if (slotCategories == null)
            {
                return;
            }

            foreach (XmlNode xSlotCategory in slotCategories)
            {
                string SlotCategoryName = GetNameAttribute(xSlotCategory);
                if (string.IsNullOrEmpty(SlotCategoryName))
                {
                    continue;
                }

                string slotQuery = "Slot";
                XmlNodeList xSlots = xSlotCategory.SelectNodes(slotQuery);
                if (xSlots == null)
                {
                    continue;
                }

                foreach (XmlNode xSlot in xSlots)
                {
                    string slotName = GetNameAttribute(xSlot);
                    if (string.IsNullOrEmpty(slotName))
                    {
                        continue;
                    }

                    string sModuleName = DevTool.GetObjectNameFromSlot(xSlot);
                    if (string.IsNullOrEmpty(sModuleName))
                    {
                        continue;
                    }

                    string sFullSlotPath = string.Format("{0}.{1}", SlotCategoryName, slotName);
                    UpdateObjectProperties(xDevice, sModuleName, sFullSlotPath, xSlot);

                    // The device slot itself is not searched for an expansion, even if its module
                    // has slots.
                    if ((sFullSlotPath != sDEVICE_SLOT) && (objectManager.HasSlots(sModuleName) == true))
                    {
                        UpdateAllPropertiesInExpansion(xDevice, sFullSlotPath);
                    }
                }
            }
        }

        public string UpdateProjectVersion(bool force)
        {
            //inspired from IDE100013110::CDConfMfcDevDoc::UpdateprojectVersion
            //information is kept in the XmlElemnt devConfXmlElement as attributes with 2 changeable values 
            //Version struct and Version content both are a in the form "major.minor.build"
            //Version struct and version content are NOT the same concept. see CDevice::GetDefaultObjectVersionStructExt() and GetDefaultObjectVersionContentExt
            VersionEx xVersionStruct = new VersionEx(2, 0, 0); ;
            VersionEx xVersionContent = new VersionEx(2, 0, 0);
            
            VersionEx xStructVersionInfoInFile = new VersionEx(2, 0, 0);
            VersionEx xContentVersionInfoInFile = new VersionEx(2, 0, 0);

            XmlNode xsaiaObjectData = xmlDoc.DocumentElement;
            //if attributes are not defined, add them with the default values. DOCVersionFileStructure.g_SpecVersion and DOCVersionFileContent.g_SpecVersion
            XmlAttribute attribute;
            // A missing or empty version attribute is created with 2.0.0 and marks the document as
            // modified.
            attribute = xsaiaObjectData.Attributes["VersionStruct"];
            if (attribute == null)
            {
                attribute = xmlDoc.CreateAttribute("VersionStruct");
                attribute.Value = xVersionStruct.ToString('.');
                xsaiaObjectData.Attributes.Append(attribute);
                IsModified = true;
            }
            else
            {
                if (string.IsNullOrEmpty(attribute.Value))
                {
                    attribute.Value = xVersionStruct.ToString('.');
                    IsModified = true;
                }
                else
                {
                    xVersionStruct = VersionEx.Parse(attribute.Value, '.');
                }
            }

            attribute = xsaiaObjectData.Attributes["VersionContent"];
            if (attribute == null)
            {
                attribute = xmlDoc.CreateAttribute("VersionContent");
                attribute.Value = xVersionContent.ToString('.');
                xsaiaObjectData.Attributes.Append(attribute);
                IsModified = true;
            }
            else
            {
                if (string.IsNullOrEmpty(attribute.Value))
                {// Should be declared for each file
                    attribute.Value = xVersionContent.ToString('.');
                    IsModified = true;
                }
                else
                {
                    xVersionContent = VersionEx.Parse(attribute.Value, '.');
                }
            }
            //model Version stoked inside object manager. The device Xml representation is the name
            xStructVersionInfoInFile = VersionEx.Parse(objectManager.GetObjectVersionStructure(sDeviceName),'.');
            xContentVersionInfoInFile = VersionEx.Parse(objectManager.GetObjectVersionContent(sDeviceName), '.');
            // Model Version catch from XMLManager
            VersionEx xModelVersionInfoInFileStruct = xStructVersionInfoInFile.Clone() as VersionEx;
            VersionEx xDeviceVersionInfoInFileStruct = xVersionStruct.Clone() as VersionEx;
            VersionEx xModelVersionInfoInFileContent = xContentVersionInfoInFile.Clone() as VersionEx;
            VersionEx xDeviceVersionInfoInFileContent = xVersionContent.Clone() as VersionEx;
            // Set Release version number to -1, because release number used for PII version
            xModelVersionInfoInFileStruct.Build = -1;
            xDeviceVersionInfoInFileStruct.Build = -1;
            xModelVersionInfoInFileContent.Revision = -1;
            xDeviceVersionInfoInFileContent.Revision = -1;
            
            string returnString = UpdateStruct.UpdateStructVersion(xDeviceVersionInfoInFileStruct, xModelVersionInfoInFileStruct, this);
            if (!string.IsNullOrEmpty(returnString))
            {
                return returnString;
            }
            attribute = xsaiaObjectData.Attributes["VersionStruct"];
            // The struct version is written from the template's version only after
            // UpdateStructVersion returned no message.
            attribute.Value = xStructVersionInfoInFile.ToString('.');

            returnString = UpdateContent.UpdateContentVersion(xDeviceVersionInfoInFileContent, xModelVersionInfoInFileContent, this, force);
            if (string.IsNullOrEmpty(returnString) || returnString == "@File_MinorUpdate" || returnString == "@File_MajorUpdate")
            {// Update done and overwrite DEVCONF_VERSIONCONTENT
                attribute = xsaiaObjectData.Attributes["VersionContent"];
                attribute.Value = xContentVersionInfoInFile.ToString('.');
            }
            return returnString;
        }

        /// <summary>
        /// Update all objects properties within an expansion node.
        /// </summary>
        /// <param name="xDevice">Xml node that define the device.</param>
        /// <param name="sSlotFullPath">Full slot path of the search (i.e. slots for a normal rack or slots.expansion.slots for expansion rack).</param>
        private void UpdateAllPropertiesInExpansion(XmlElement xDevice, string sSlotFullPath)
        {
            DevTool.xDeviceRoot = xDevice;

            // Nested modules are reached through the "slots" category under the given path. For
            // example, slots.slot2 becomes slots.slot2.slots.
            string slotsPath = string.Format("{0}.{1}", sSlotFullPath, sSLOTCAT_EXPANSION);

            XmlNodeList xSlots = DevTool.GetSlotList(slotsPath);

            foreach (XmlNode xSlot in xSlots)
            {
                string slotName = GetNameAttribute(xSlot);
                if (string.IsNullOrEmpty(slotName))
                {
                    continue;
                }

                string sModuleName = DevTool.GetObjectNameFromSlot(xSlot);
                if (string.IsNullOrEmpty(sModuleName))
                {
                    continue;
                }

                string sNewFullSlotPath = string.Format("{0}.{1}", slotsPath, slotName);

                // Process the properties of the module.
                UpdateObjectProperties(xDevice, sModuleName, sNewFullSlotPath, xSlot);

                // Process all slots in object state module.
                if (objectManager.HasSlots(sModuleName))
                {
                    UpdateAllPropertiesInExpansion(xDevice, sNewFullSlotPath);
                }
            }
        }

        /// <summary>
        /// Check if the uploaded device can be updated with the IO modules of the old device.
        /// </summary>
        /// <param name="oldDeviceDocument">Old device document.</param>
        /// <param name="bIOHandlingUpdated">True if the IO handling was already updated.</param>
        /// <returns></returns>
        public bool UploadedDeviceCanBeUpdatedWithIOModules(DevDocument oldDeviceDocument, bool bIOHandlingUpdated)
        {
            if (bIOHandlingUpdated)
            {
                return false;
            }

            DevTool.xDeviceRoot = oldDeviceDocument.GetDeviceElement();
            if (!DevTool.DeviceHasIOOjectDefined())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Import the onboard IO modules of the old device into this device.
        /// </summary>
        /// <param name="oldDeviceDocument">Old device document.</param>
        public void UpdateWithCurrentIOConfig(DevDocument oldDeviceDocument)
        {
            Trace.WriteLineIf(DevDocTraceSwitch.TraceVerbose, "Verbose : UpdateWithCurrentIOConfig : =>");

            XmlElement xDevice = GetDeviceElement();

            XmlNodeList slotCategories = GetSlotCategories(xDevice);
            if (slotCategories == null)
            {
                return;
            }

            foreach (XmlNode xSlotCategory in slotCategories)
            {
                string SlotCategoryName = GetNameAttribute(xSlotCategory);
                if (string.IsNullOrEmpty(SlotCategoryName))
                {
                    continue;
                }

                if ((SlotCategoryName != sSLOTCAT_ONBOARD) && (SlotCategoryName != sSLOTCAT_ONBOARDIO))
                {
                    continue;
                }

                string slotQuery = "Slot";
                XmlNodeList xSlots = xSlotCategory.SelectNodes(slotQuery);
                if (xSlots == null)
                {
                    continue;
                }

                foreach (XmlNode xSlot in xSlots)
                {
                    string slotName = GetNameAttribute(xSlot);
                    if (string.IsNullOrEmpty(slotName))
                    {
                        continue;
                    }

                    XmlNode xObject = xSlot.SelectSingleNode("Object");
                    if (xObject == null)
                    {
                        continue;
                    }

                    string currentObjectName = GetNameAttribute(xObject);
                    string oldObjectName;
                    XmlNode xOldObject;

                    if (objectManager.IsFixedSlot(DeviceName, SlotCategoryName + "." + slotName) == true)
                    {
                        xOldObject = DevDocument.GetObjectInSlot(oldDeviceDocument.GetDeviceElement(), SlotCategoryName, slotName);
                        if (xOldObject == null)
                        {
                            // Skip
                            continue;
                        }
                        oldObjectName = GetNameAttribute(xOldObject);
                        if (string.IsNullOrEmpty(oldObjectName))
                        {
                            // Skip
                            continue;
                        }

                        if (currentObjectName != oldObjectName)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(currentObjectName))
                        {
                            continue;
                        }

                        xOldObject = DevDocument.GetObjectInSlot(oldDeviceDocument.GetDeviceElement(), SlotCategoryName, slotName);
                        if (xOldObject == null)
                        {
                            // Skip
                            continue;
                        }
                        oldObjectName = GetNameAttribute(xOldObject);
                        if (string.IsNullOrEmpty(oldObjectName) || (oldObjectName == sSLOT_RESERVED))
                        {
                            // Skip
                            continue;
                        }
                        // Check if the object is still allowed in this slot
                        if (!ObjectManager.IsAllowedInSlot(DeviceName, SlotCategoryName + "." + slotName, SlotCategoryName + "." + slotName, oldObjectName, xDevice, xOldObject as XmlElement))
                        {
                            continue;
                        }
                    }

                    Trace.WriteLineIf(DevDocTraceSwitch.TraceVerbose, string.Format("Verbose : Import object : '{0}'", oldObjectName));
                    XmlNode xConvObject = ImportObject(oldDeviceDocument.xmlDoc, SlotCategoryName, slotName, oldObjectName);
                    XmlNode xTempSlot = xSlot;
                    // Install object
                    int iNbSlotNeeded = objectManager.GetNumberOfSlots(oldObjectName);
                    bool bBlockNextSlot = (iNbSlotNeeded > 1);
                    if (bBlockNextSlot == true)
                    {
                        // Some cards need a spceial slot, check that each slot is availaible to slot card
                        bool bCanChangeObject = true;
                        for (int i = iNbSlotNeeded - 1; i > 0; i--)
                        {
                            xTempSlot = xTempSlot.NextSibling;
                            if (xTempSlot == null)
                            {
                                Trace.WriteLineIf(DevDocTraceSwitch.TraceError, "Error : Next slot is not defined.");
                            }
                            else
                            {
                                XmlNode node = xTempSlot.SelectSingleNode("Object");
                                if (node != null)
                                {
                                    currentObjectName = GetNameAttribute(node);
                                    if (!string.IsNullOrEmpty(currentObjectName) && currentObjectName != sSLOT_RESERVED)
                                    {
                                        bCanChangeObject = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (bCanChangeObject == false)
                        {
                            continue;
                        }
                    }
                    xSlot.ReplaceChild(xConvObject, xObject);

                    if (bBlockNextSlot == true)
                    {
                        // Block the next slot
                        XmlNode xTempSlot2 = xSlot;
                        for (int i = iNbSlotNeeded; i > 1; i--)
                        {
                            xTempSlot2 = xTempSlot2.NextSibling;
                            if (xTempSlot2 == null)
                            {
                                break;
                            }
                            XmlNode xBlockObject = xTempSlot2.SelectSingleNode("Object");
                            ((XmlElement)xBlockObject).SetAttribute("name", sSLOT_RESERVED);
                        }
                    }
                }
            }

            Trace.WriteLineIf(DevDocTraceSwitch.TraceVerbose, "Verbose : UpdateNewDeviceType : <=");
        }
        #endregion

        #region Device localisation

        /// <summary>
        /// Check if the device document provided has the same type name as this document.
        /// </summary>
        /// <param name="sDeviceTypeToCompare">The device type to compare to this document.</param>
        /// <returns>True if it has the same type, false otherwise.</returns>
        internal bool IsSameTypeAs(string sDeviceTypeToCompare)
        {
            return (this.DeviceName == sDeviceTypeToCompare);
        }

        /// <summary>
        /// Check if the device document provided has the same type family as this document.
        /// </summary>
        /// <param name="sDeviceTypeToCompare">The device type to compare to this document.</param>
        /// <returns>True if it has the same type family, false otherwise.</returns>
        internal bool IsFromSameFamily(string sDeviceTypeToCompare)
        {
            // The family is the first of the three dot-separated parts. A name with any other part
            // count is never treated as the same family.
            string[] sDeviceTypeSplitted = this.DeviceName.Split('.');
            string[] sDeviceToCompareTypeSplitted = sDeviceTypeToCompare.Split('.');
            if (sDeviceTypeSplitted.Length != 3)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Current device type not valid ('{0}')", DeviceName));
                return false;
            }

            if (sDeviceToCompareTypeSplitted.Length != 3)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Device type to compare not valid ('{0}')", sDeviceTypeToCompare));
                return false;
            }

            return (sDeviceTypeSplitted[0] == sDeviceToCompareTypeSplitted[0]);
        }
        #endregion

        #region Drag-and-drop tools

        /// <summary>
        /// Retreive an object node in a device configuration.
        /// </summary>
        /// <param name="sObjectName">Name of the object to retreive.</param>
        /// <param name="sDataPropNodeText">Properties information formatted into text.</param>
        /// <param name="sDataSlotNodeText">Slots information formatted into text.</param>
        /// <returns></returns>
        public XmlNode GetXmlObjectNode(string sObjectName, string sDataPropNodeText, string sDataSlotNodeText)
        {
            if (string.IsNullOrEmpty(sObjectName))
            {
                return null;
            }

            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml("<Object></Object>");
         
            XmlNode xObjectNode = xDoc.SelectSingleNode("Object");
            (xObjectNode as XmlElement).SetAttribute("name", sObjectName);

            XmlNode xPropCategoryNode = null;

            // Set the properties list contents.
            if (!string.IsNullOrEmpty(sDataPropNodeText))
            {
                xPropCategoryNode = xObjectNode.OwnerDocument.CreateElement("PropertyList");
                xPropCategoryNode.InnerXml = sDataPropNodeText;
                xObjectNode.AppendChild(xPropCategoryNode);
            }
            else
            {
                // Set the default properties list.
                xPropCategoryNode = objectManager.CreatePropertyListNode(sObjectName, xObjectNode);
            }

            // Set the slot list contents.
            if (!string.IsNullOrEmpty(sDataSlotNodeText))
            {
                XmlNode xDataSlotCategNode = xObjectNode.OwnerDocument.CreateElement("SlotList");
                xDataSlotCategNode.InnerXml = sDataSlotNodeText;
                xObjectNode.AppendChild(xDataSlotCategNode);
            }
            else
            {
                // Set the default properties list.
                objectManager.CreateSlotListNode(sObjectName, xObjectNode);
            }

            return xObjectNode;
        }

        /// <summary>
        /// Get the number of IO of an object.
        /// </summary>
        /// <param name="sObjectNode">Name of the object.</param>
        /// <param name="xObjectNode">Object node.</param>
        /// <returns>Number of IO.</returns>
        public int GetNumberOfIO(string sObjectNode, XmlNode xObjectNode)
        {
            if (objectManager.HasSlots(sObjectNode) == false)
            {
                // Object has no slot, no IOs defined.
                return 0;
            }

            // The module's own IO count is added to the IO count of every expansion module found
            // beneath it.
            int iNbIO = objectManager.GetNumberOfIOs(sObjectNode, null);

            ArrayList listOfExpansionNode = new ArrayList();
            DevTool.GetExpansionInExpansion(xObjectNode, ref listOfExpansionNode);

            if (listOfExpansionNode.Count == 0)
            {
                return iNbIO;
            }

            foreach (string sNameOfNode in listOfExpansionNode)
            {
                iNbIO += objectManager.GetNumberOfIOs(sNameOfNode, null);
            }

            return iNbIO;
        }
        #endregion

        #region Move card in slot
        /// <summary>
        /// Check if this slot is movable and if we can move up the module contained in sindicated slot.
        /// </summary>
        /// <param name="sSlotFullPath"></param>
        /// <param name="sSlotCategory"></param>
        /// <returns></returns>
        public bool CanMoveUp(string sSlotFullPath, string sSlotCategory)
        {
            string sDestFreeSlotPath;
            return CanMoveUp(sSlotFullPath, sSlotCategory, out sDestFreeSlotPath);
        }

        /// <summary>
        /// Check if this slot is movable and if we can move up the module contained in specified slot.  
        /// </summary>
        /// <param name="sSlotFullPath"></param>
        /// <param name="sSlotCategory"></param>
        /// <param name="sDestinationSlotFullPath"></param>
        /// <returns></returns>
        public bool CanMoveUp(string sSlotFullPath, string sSlotCategory, out string sDestinationSlotFullPath)
        {
            sDestinationSlotFullPath = string.Empty;

            XmlElement xDevice = this.GetDeviceElement();

            // For example, "slots.expansion.slots.slot3" splits into the category path
            // "slots.expansion.slots" and the slot "slot3".
            string sSlotCategoryFullPath = sSlotFullPath.Remove(sSlotFullPath.LastIndexOf('.'));
            string sSlotName = sSlotFullPath.Remove(0, sSlotFullPath.LastIndexOf('.') + 1);

            DevTool.xDeviceRoot = xDevice;

            XmlNodeList xSlotList = DevTool.GetSlotList(sSlotCategoryFullPath);

            bool bLastModuleFound = false;
            string sLastFoundModuleName = string.Empty;
            string sNameOfObjectContainer = string.Empty;

            // The slots are scanned backwards from the end. Once the selected slot is found, each
            // earlier slot must accept the module that would shift into it. The first empty slot
            // ends the move.
            for (int i = xSlotList.Count - 1; i >= 0; i--)
            {
                XmlNode xCurrentSlot = xSlotList[i];

                if (xCurrentSlot == null)
                {
                    //SHOULD NOT HAPPEN
                    return false;
                }

                if (bLastModuleFound == false)
                {
                    if (sSlotName == DevTool.GetSlotNameFromSlot(xCurrentSlot))
                    {
                        // Movable slot has been found.
                        sLastFoundModuleName = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                        sNameOfObjectContainer = DevTool.GetObjectThatContainsSlotFromSlot(xCurrentSlot);

                        bLastModuleFound = true;
                    }
                }
                else
                {
                    string strSlotName = DevTool.GetSlotNameFromSlot(xCurrentSlot);

                    // Check to not move up the expansion 'card'.
                    if (strSlotName == sSLOT_EXPANSION)
                    {
                        return false;
                    }

                    string sNewSlotFullPath = sSlotCategoryFullPath + "." + strSlotName;

                    // Check validity.
                    if (sLastFoundModuleName != sSLOT_RESERVED)
                    {
                        string sObjectSearchSlotPath = sSlotCategory + "." + strSlotName;

                        bool bAllowed = objectManager.IsAllowedInSlot(sNameOfObjectContainer, sObjectSearchSlotPath, sNewSlotFullPath,
                            sLastFoundModuleName, xDevice, null);
                        if (bAllowed == false)
                        {
                            return false;
                        }
                    }
                    sLastFoundModuleName = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                    if (string.IsNullOrEmpty(sLastFoundModuleName))
                    {
                        sDestinationSlotFullPath = sNewSlotFullPath;
                        return true;
                    }
                }
            }

            if (bLastModuleFound == false)
            {
                // No movable slot found.
                return false;
            }

            // If no empty slot is found in this list, the search continues in the parent slot
            // list.
            return CanMoveUpInParentSlots(xDevice, sSlotCategoryFullPath, sLastFoundModuleName, out sDestinationSlotFullPath);
        }

        /// <summary>
        /// Check if the module can be moved up into the parent slots.
        /// </summary>
        /// <param name="xDevice"></param>
        /// <param name="sSlotCategory"></param>
        /// <param name="sObjectInSlot"></param>
        /// <param name="sDestinationSlotFullPath"></param>
        /// <returns></returns>
        private bool CanMoveUpInParentSlots(XmlElement xDevice, string sSlotCategory, string sObjectInSlot, out string sDestinationSlotFullPath)
        {
            sDestinationSlotFullPath = string.Empty;

            // Check exit conditions.
            if (sSlotCategory == sSLOTCAT_ONBOARD)
            {
                return false;
            }

            // Find the parent slot category.
            string sParentSlotCategory = sSlotCategory.Substring(0, sSlotCategory.LastIndexOf('.'));
            sParentSlotCategory = sParentSlotCategory.Substring(0, sParentSlotCategory.LastIndexOf('.'));
            // This is the last segment of the parent category path. It is the relative category
            // the container uses to check whether a module is allowed.
            string sSlotCatPathBeforeExpansion = sParentSlotCategory.Substring(sParentSlotCategory.LastIndexOf('.') + 1);

            XmlNodeList xSlotList = DevTool.GetSlotList(sParentSlotCategory);
            if (xSlotList == null || xSlotList.Count == 0)
            {
                // No slots, no card movable...
                return false;
            }

            XmlNode xCurrentSlot = xSlotList[0];

            string sNameOfObjectContainer = DevTool.GetObjectThatContainsSlotFromSlot(xCurrentSlot);

            // Check validity.
            for (int i = xSlotList.Count - 2; i >= 0; i--)
            {
                xCurrentSlot = xSlotList[i];

                if (xCurrentSlot == null)
                {
                    return false;
                }

                string sCurrentSlotName = DevTool.GetSlotNameFromSlot(xCurrentSlot);

                // Check to not move up the expansion 'card'.
                if (sCurrentSlotName == sSLOT_EXPANSION)
                {
                    return false;
                }

                string sNewParentSlotPath = sParentSlotCategory + "." + sCurrentSlotName;
                // CHeck for cards between expansion
                string sParentSlotCategory2 = sSlotCatPathBeforeExpansion + "." + sCurrentSlotName;
				if (sObjectInSlot != sSLOT_RESERVED)
				{
                    //if slot is empty, card was the last slot card, continue to try to go up
					//Not allowed or blocked but Reserved.
					bool bAllowed = objectManager.IsAllowedInSlot(sNameOfObjectContainer, sParentSlotCategory2, sNewParentSlotPath,
                        sObjectInSlot, xDevice, null);
					if (bAllowed == false)
					{
						return false;
					}
                }
                sObjectInSlot = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                if (string.IsNullOrEmpty(sObjectInSlot))
                {
                    sDestinationSlotFullPath = sNewParentSlotPath;
                    return true;
                }
            }
            return CanMoveUpInParentSlots(xDevice, sParentSlotCategory, sObjectInSlot, out sDestinationSlotFullPath);
        }

        /// <summary>
        /// Move up one slot the specified slot.
        /// </summary>
        /// <param name="sSlotFullPath">Slot path.</param>
        /// <param name="sSlotCategory">Category of the slot.</param>
        /// <returns>The new slot path.</returns>
        public string MoveUp(string sSlotFullPath, string sSlotCategory)
        {
            string sDestinationSlotFullPath;
            if (!CanMoveUp(sSlotFullPath, sSlotCategory, out sDestinationSlotFullPath))
            {
                return null;
            }

            // Reset to null so the first slot written becomes the destination. The value from
            // CanMoveUp is only used as a gate.
            sDestinationSlotFullPath = null;

            XmlElement xDevice = GetDeviceElement();

            string sSlotCategoryFullPath = sSlotFullPath.Remove(sSlotFullPath.LastIndexOf('.'));
            string sSlotName = sSlotFullPath.Remove(0, sSlotFullPath.LastIndexOf('.') + 1);

            DevTool.xDeviceRoot = xDevice;

            XmlNodeList xSlotList = DevTool.GetSlotList(sSlotCategoryFullPath);

            bool bLastModuleFound = false;
            string sLastFoundModuleName = string.Empty;
            XmlNode xLastFoundModule;
            XmlNode xPrevLastFoundModule = null;
            bool bEndLoop = false;

            // Move the first module node in the selected slot node.
            for (int i = xSlotList.Count - 1; i >= 0; i--)
            {
                XmlNode xCurrentSlot = xSlotList[i];
                if (!bLastModuleFound)
                {
                    // Try to find the first occurence of module node.
                    if (sSlotName == DevTool.GetSlotNameFromSlot(xCurrentSlot))
                    {
                        // Move up the slot node : set it empty.
                        sLastFoundModuleName = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                        xLastFoundModule = DevTool.GetObjectFromSlot(xCurrentSlot);
                        // A copy is kept because the original node is emptied or replaced in place
                        // before it is written one slot up.
                        xPrevLastFoundModule = xLastFoundModule.Clone();
                        bEndLoop = true;

                        // Check if the module will be slot the next module available to move.
                        int numSlot = ObjectManager.GetNumberOfSlots(sLastFoundModuleName);
                        // A module spanning n slots cannot leave its slot empty. The object from
                        // the last slot it covers, i + n - 1, moves into this slot instead, and
                        // that last slot is cleared.
                        if (numSlot > 1)
                        {
                            // Cannot set to empty because the module is hold several slot.
                            // Move the module up.
                            XmlNode xNode1 = DevTool.GetObjectFromSlot(xSlotList[i + numSlot - 1]);
                            XmlNode xNode = xNode1.Clone();
                            xNode1.RemoveAll();
                            ((XmlElement)xNode1).SetAttribute("name", string.Empty);
                            xCurrentSlot.ReplaceChild(xNode, xLastFoundModule);
                        }
                        else
                        {
                            // Can be set empty.
                            xLastFoundModule.RemoveAll();
                            (xLastFoundModule as XmlElement).SetAttribute("name", string.Empty);
                        }
                        bLastModuleFound = true;
                    }
                    else
                    {
                        // Continue the search.
                    }
                }
                else
                {
                    // Move up current module.

                    string strSlotName = DevTool.GetSlotNameFromSlot(xCurrentSlot);

                    // Check to not move up the expansion 'card'.
                    if (strSlotName == sSLOT_EXPANSION)
                    {
                        return null;
                    }

                    if (sDestinationSlotFullPath == null)
                    {
                        // If destination is null warranty that this field is about the destination
                        // of the complete. The theroic file handled doesn't contain 'expansion' definition...
                        sDestinationSlotFullPath = string.Format("{0}.{1}", sSlotCategoryFullPath, strSlotName);
                    }

                    string strCurrentModuleName = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                    XmlNode xCurrentModuleNode = DevTool.GetObjectFromSlot(xCurrentSlot);
                    XmlNode xNextPrevModule = xCurrentModuleNode.Clone();
                    // Each step writes the carried module into this slot and picks up the module
                    // that was here. The shift stops at the first slot that was empty.
                    xCurrentSlot.ReplaceChild(xPrevLastFoundModule, xCurrentModuleNode);

                    // Update the properties of object in the updated slot.
                    UpdateObjectProperties(xDevice, sLastFoundModuleName, sSlotCategory, strSlotName, sSlotFullPath, xCurrentSlot);

                    sLastFoundModuleName = strCurrentModuleName;
                    xPrevLastFoundModule = xNextPrevModule;
                    bEndLoop = !string.IsNullOrEmpty(strCurrentModuleName);
                    if (!bEndLoop)
                    {
                        break;
                    }
                }
            }

            if (!bLastModuleFound)
            {
                // No module found to move up...
                return null;
            }

            // If the loop ends without reaching an empty slot, the last module picked up is
            // carried on into the parent slot list.
            if (bEndLoop)
            {
                // Go to the parent slots to move the last occurrence of module found...
                string movedDestinationSlotFullPath = MoveUpInParentSlots(xDevice, sSlotCategoryFullPath, sLastFoundModuleName, xPrevLastFoundModule);
                if (movedDestinationSlotFullPath == null)
                {
                    return null;
                }

                if (sDestinationSlotFullPath == null)
                {
                    sDestinationSlotFullPath = movedDestinationSlotFullPath;
                }
            }

            // Update the Slot Index
            UpdateBaseAddresses(xDevice, 0);

            return sDestinationSlotFullPath;
        }

        private string MoveUpInParentSlots(XmlElement xDevice, string sSlotCatFullPath, string sObjectToCopyInNextSlot, XmlNode xObjectToCopyInNextSlot)
        {
            string sDestinationSlotFullPath = null;

            // Reaching onboard with a module still carried returns null. In that case MoveUp
            // returns null without rolling back the slots already shifted.
            if (sSlotCatFullPath == sSLOTCAT_ONBOARD)
            {
                // Reach the end...
                return null;
            }

            string sPathWithoutCurrentSlotCategory = sSlotCatFullPath.Substring(0, sSlotCatFullPath.LastIndexOf('.'));
            sPathWithoutCurrentSlotCategory = sPathWithoutCurrentSlotCategory.Substring(0, sPathWithoutCurrentSlotCategory.LastIndexOf('.'));
            string sSlotCatBeforeExpansion = sPathWithoutCurrentSlotCategory.Substring(sPathWithoutCurrentSlotCategory.LastIndexOf('.') + 1);

            XmlNodeList xSlotList = DevTool.GetSlotList(sPathWithoutCurrentSlotCategory);
            if (xSlotList == null || xSlotList.Count == 0)
            {
                return null;
            }

            for (int i = xSlotList.Count - 2; i >= 0; i--)
            {
                XmlNode xCurrentSlot = xSlotList[i];
                string strSlotName = DevTool.GetSlotNameFromSlot(xCurrentSlot);

                // Check to not move up the expansion 'card'.
                if (strSlotName == sSLOT_EXPANSION)
                {
                    // The parent doesn't contain expansion, so just don't move it.
                    return null;
                }

                if (sDestinationSlotFullPath == null)
                {
                    // Save the new destination slot path.
                    sDestinationSlotFullPath = string.Format("{0}.{1}", sPathWithoutCurrentSlotCategory, strSlotName);
                }

                string strCurrentModuleName = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                XmlNode xCurrentModuleNode = DevTool.GetObjectFromSlot(xCurrentSlot);
                XmlNode xNextPrevModule = xCurrentModuleNode.Clone();
                xCurrentSlot.ReplaceChild(xObjectToCopyInNextSlot, xCurrentModuleNode);

                string sSlotFullPath = sPathWithoutCurrentSlotCategory + "." + strSlotName;
                UpdateObjectProperties(xDevice, sObjectToCopyInNextSlot, sSlotCatBeforeExpansion, strSlotName, sSlotFullPath, xCurrentSlot);

                if (string.IsNullOrEmpty(strCurrentModuleName))
                {
                    // Reach the end.
                    return sDestinationSlotFullPath;
                }

                sObjectToCopyInNextSlot = strCurrentModuleName;
                xObjectToCopyInNextSlot = xNextPrevModule;
            }

            // Call this method with the 'sPathWithoutCurrentSlotCategory'
            return MoveUpInParentSlots(xDevice, sPathWithoutCurrentSlotCategory, sObjectToCopyInNextSlot, xObjectToCopyInNextSlot);
        }

        /// <summary>
        /// Check if this slot is movable and if we can move down the module contained in specified slot.
        /// </summary>
        /// <param name="sSlotFullPath"></param>
        /// <param name="sSlotCategory"></param>
        /// <returns></returns>
        public bool CanMoveDown(string sSlotFullPath, string sSlotCategory)
        {
            string sDestinationSlotFullPath;
            return CanMoveDown(sSlotFullPath, sSlotCategory, out sDestinationSlotFullPath);
        }

        /// <summary>
        /// Check if this slot is movable and if we can move down the module contained in specified slot.
        /// </summary>
        /// <param name="sSlotFullPath"></param>
        /// <param name="sSlotCategory"></param>
        /// <param name="sDestinationSlotFullPath"></param>
        /// <returns></returns>
        public bool CanMoveDown(string sSlotFullPath, string sSlotCategory, out string sDestinationSlotFullPath)
        {
            sDestinationSlotFullPath = string.Empty;

            XmlElement xDevice = GetDeviceElement();

            string sSlotCategoryFullPath = sSlotFullPath.Remove(sSlotFullPath.LastIndexOf('.'));
            string sSlotName = sSlotFullPath.Remove(0, sSlotFullPath.LastIndexOf('.') + 1);

            DevTool.xDeviceRoot = xDevice;

            XmlNodeList xSlotList = DevTool.GetSlotList(sSlotCategoryFullPath);

            bool bFirstModuleFound = false;
            string sObjectName = string.Empty;
            string sNameOfObjectContainer = string.Empty;

            // Scans forward. After the selected slot, each following slot must accept the module
            // that would shift into it. The first empty slot is the destination.
            foreach (XmlNode xCurrentSlot in xSlotList)
            {
                if (bFirstModuleFound == false)
                {
                    // Try to find the first occurence of module node.
                    if (sSlotName == DevTool.GetSlotNameFromSlot(xCurrentSlot))
                    {
                        // Get the module card.
                        sObjectName = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                        sNameOfObjectContainer = DevTool.GetObjectThatContainsSlotFromSlot(xCurrentSlot);

                        bFirstModuleFound = true;
                    }
                    else
                    {
                        // Continue the search.
                    }
                }
                else
                {
                    // Test validity...

                    string slotName = DevTool.GetSlotNameFromSlot(xCurrentSlot);

                    if (slotName != sSLOT_EXPANSION)
                    {
                        // If it's not an expansion slot, just get the slot path.
                        string sNewSlotFullPath = sSlotCategoryFullPath + "." + slotName;

                        if (sObjectName != sSLOT_RESERVED)
                        {
                            string sObjectSearchSlotPath = sSlotCategory + "." + slotName;

                            bool bAllowed = objectManager.IsAllowedInSlot(sNameOfObjectContainer, sObjectSearchSlotPath, sNewSlotFullPath,
                                sObjectName, xDevice, null);
                            if (bAllowed == false)
                            {
                                return false;
                            }
                        }
                        sObjectName = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                        if (string.IsNullOrEmpty(sObjectName))
                        {
                            sDestinationSlotFullPath = sNewSlotFullPath;
                            return true;
                        }
                    }
                    else
                    {
                        // This slot has expansion.

                        if (sObjectName == sSLOT_RESERVED)
                        {
                            // Can't move down because the card hold the expansion slot.
                            return false;
                        }

                        // Check if an expansion card is defined inside the slot.
                        if (string.IsNullOrEmpty(DevTool.GetObjectNameFromSlot(xCurrentSlot)))
                        {
                            // Can't move down unless an expansion is defined inside the slot.
                            return false;
                        }

                        string sNewSlotPath = sSlotCategoryFullPath + "." + slotName;

                        // We can move down the card only if all slots in expansion are ture.
                        return CanMoveDownInExpansion(xDevice, xCurrentSlot, sNewSlotPath, sObjectName, out sDestinationSlotFullPath);
                    }
                }
            }
            return false;
        }

        private bool CanMoveDownInExpansion(XmlElement xDevice, XmlNode xExpansionSlot, string sExpansionSlotFullPath, string sObjectToMove, out string sDestinationSlotFullPath)
        {
            sDestinationSlotFullPath = string.Empty;

            // An expansion connector's own slots are under its "slots" category. For example,
            // slots.expansion becomes slots.expansion.slots.
            string sNewSlotCategoryFullPath = sExpansionSlotFullPath + ".slots";

            string sNameOfObjectContainer = DevTool.GetObjectNameFromSlot(xExpansionSlot);

            XmlNodeList xSlotList = DevTool.GetSlotList(sNewSlotCategoryFullPath);

            string sSearchedCardOrigin = sObjectToMove;

            foreach (XmlNode xCurrentSlot in xSlotList)
            {
                string sSlotName = DevTool.GetSlotNameFromSlot(xCurrentSlot);

                if (sSlotName != sSLOT_EXPANSION)
                {
                    string sNewRelativeSlotPath = "slots." + sSlotName;
                    string sNewParentSlotPath = sNewSlotCategoryFullPath + "." + sSlotName;

                    // Permission is asked of the connector module, using a path relative to it
                    // such as "slots.slot0".
                    bool bAllowed = objectManager.IsAllowedInSlot(sNameOfObjectContainer, sNewRelativeSlotPath, sNewParentSlotPath,
                        sSearchedCardOrigin, xDevice, null);
                    if (bAllowed == false)
                    {
                        // Not allowed.
                        return false;
                    }

                    sSearchedCardOrigin = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                    if (string.IsNullOrEmpty(sSearchedCardOrigin))
                    {
                        // Free slot found.
                        sDestinationSlotFullPath = sNewParentSlotPath;
                        return true;
                    }
                }
                else
                {
                    // Recursive call.

                    if (string.IsNullOrEmpty(DevTool.GetObjectNameFromSlot(xCurrentSlot)))
                    {
                        // Can't move down unless an expansion is defined inside the slot.
                        return false;
                    }

                    string strNewParentSlotPath = sNewSlotCategoryFullPath + "." + sSlotName;
                    return CanMoveDownInExpansion(xDevice, xCurrentSlot, strNewParentSlotPath, sSearchedCardOrigin, out sDestinationSlotFullPath);
                }
            }

            return false;
        }

        /// <summary>
        /// Move down one slot the specified slot.
        /// </summary>
        /// <param name="sSlotFullPath">Slot path.</param>
        /// <param name="sSlotCategory">Category of the slot.</param>
        /// <returns>The new slot path.</returns>
        public string MoveDown(string sSlotFullPath, string sSlotCategory)
        {
            string sDestinationSlotFullPath;
            if (!CanMoveDown(sSlotFullPath, sSlotCategory, out sDestinationSlotFullPath))
            {
                return null;
            }

            sDestinationSlotFullPath = null;

            XmlElement xDevice = GetDeviceElement();

            string sSlotCategoryFullPath = sSlotFullPath.Remove(sSlotFullPath.LastIndexOf('.'));
            string sSlotName = sSlotFullPath.Remove(0, sSlotFullPath.LastIndexOf('.') + 1);

            DevTool.xDeviceRoot = xDevice;

            XmlNodeList xSlotList = DevTool.GetSlotList(sSlotCategoryFullPath);

            bool bFirstModuleFound = false;
            string sFirstFoundModuleName = string.Empty;
            XmlNode xFirstFoundModule = null;

            foreach (XmlNode xCurrentSlot in xSlotList)
            {
                if (bFirstModuleFound == false)
                {
                    // Try to search the first occurrence of module node.
                    if (sSlotName == DevTool.GetSlotNameFromSlot(xCurrentSlot))
                    {
                        sFirstFoundModuleName = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                        XmlNode xModule = DevTool.GetObjectFromSlot(xCurrentSlot);
                        xFirstFoundModule = xModule.Clone();

                        // The source slot is emptied first. Its copy is then carried forward and
                        // written into the next slot.
                        xModule.RemoveAll();
                        (xModule as XmlElement).SetAttribute("name", string.Empty);

                        bFirstModuleFound = true;
                    }
                    else
                    {
                        // Continue the search.
                    }
                }
                else
                {
                    // Move Down current module.

                    string strSlotName = DevTool.GetSlotNameFromSlot(xCurrentSlot);
                    if (strSlotName != sSLOT_EXPANSION)
                    {
                        if (sDestinationSlotFullPath == null)
                        {
                            // If destination is null warranty that this field is about the destination
                            // of the complete. The theroic file handled doesn't contain 'expansion' definition...
                            sDestinationSlotFullPath = string.Format("{0}.{1}", sSlotCategoryFullPath, strSlotName);
                        }

                        string strCurrentModuleName = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                        XmlNode xCurrentModuleNode = DevTool.GetObjectFromSlot(xCurrentSlot);
                        XmlNode xNextFirstModule = xCurrentModuleNode.Clone();

                        // Writes the carried module here and carries on with the module that was
                        // displaced, until a slot that was empty takes the last one.
                        xCurrentSlot.ReplaceChild(xFirstFoundModule, xCurrentModuleNode);

                        // Update the properties of object in the updated slot.
                        UpdateObjectProperties(xDevice, sFirstFoundModuleName, sSlotCategory, strSlotName, sSlotFullPath, xCurrentSlot);

                        if (string.IsNullOrEmpty(strCurrentModuleName))
                        {
                            // Stop loop.
                            break;
                        }

                        sFirstFoundModuleName = strCurrentModuleName;
                        xFirstFoundModule = xNextFirstModule;
                    }
                    else
                    {
                        // Move down the expansion card.

                        // Check if an expansion card is defined inside the slot.
                        string strNameOfContainedCardInSlot = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                        if (string.IsNullOrEmpty(strNameOfContainedCardInSlot))
                        {
                            return null;
                        }

                        string sNewSlotPath = sSlotCategoryFullPath + "." + strSlotName;
                        // Everything still carried goes into the expansion rack, and nothing after
                        // the expansion slot in this list is touched.
                        string sDestTemp = MoveDownInExpansion(xDevice, xCurrentSlot, sNewSlotPath, sFirstFoundModuleName, xFirstFoundModule);

                        if (sDestinationSlotFullPath == null)
                        {
                            sDestinationSlotFullPath = sDestTemp;
                        }
                        break;
                    }
                }
            }

            if (!bFirstModuleFound)
            {
                // No module found to move down...
                return null;
            }

            // Update the Slot Index
            UpdateBaseAddresses(xDevice, 0);

            return sDestinationSlotFullPath;
        }

        private string MoveDownInExpansion(XmlElement xDevice, XmlNode xExpansionSlot, string sExpansionSlotFullPath, string sObjectToCopyInNextSlot, XmlNode xObjectToCopyInNextSlot)
        {
            string sNewSlotCategoryFullPath = sExpansionSlotFullPath + ".slots";
            string sDestinationSlotFullPath = null;

            // Load the slot list of the expansion.
            XmlNodeList xSlotList = DevTool.GetSlotList(sNewSlotCategoryFullPath);

            foreach (XmlNode xCurrentSlot in xSlotList)
            {
                string strSlotName = DevTool.GetSlotNameFromSlot(xCurrentSlot);

                if (strSlotName != sSLOT_EXPANSION)
                {
                    string strNewSlotFullPath = sNewSlotCategoryFullPath + "." + strSlotName;
                    string strCurrentModuleName = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                    if (sDestinationSlotFullPath == null)
                    {
                        sDestinationSlotFullPath = strNewSlotFullPath;
                    }

                    XmlNode xCurrentModuleNode = DevTool.GetObjectFromSlot(xCurrentSlot);
                    XmlNode xNextFirstModule = xCurrentModuleNode.Clone();

                    xCurrentSlot.ReplaceChild(xObjectToCopyInNextSlot, xCurrentModuleNode);

                    // Modules inside an expansion are re-evaluated under the "slots" category
                    // constant, not their full path category.
                    UpdateObjectProperties(xDevice, sObjectToCopyInNextSlot, sSLOTCAT_EXPANSION, strSlotName, strNewSlotFullPath, xCurrentSlot);
                    if (string.IsNullOrEmpty(strCurrentModuleName))
                    {
                        return sDestinationSlotFullPath;
                    }

                    sObjectToCopyInNextSlot = strCurrentModuleName;
                    xObjectToCopyInNextSlot = xNextFirstModule;
                }
                else
                {
                    // Move down the expansion card...

                    // Check if an expansion card is defined inside the slot.
                    string strNameOfContainedCardInSlot = DevTool.GetObjectNameFromSlot(xCurrentSlot);
                    if (string.IsNullOrEmpty(strNameOfContainedCardInSlot))
                    {
                        return null;
                    }

                    string sNewSlotPath = sNewSlotCategoryFullPath + "." + strSlotName;
                    string sDestinationSlotFullPathTemp = MoveDownInExpansion(xDevice, xCurrentSlot, sNewSlotPath, sObjectToCopyInNextSlot, xObjectToCopyInNextSlot);

                    if (sDestinationSlotFullPath == null)
                    {
                        sDestinationSlotFullPath = sDestinationSlotFullPathTemp;
                    }

                    return sDestinationSlotFullPath;
                }
            }
            return null;
        }

        /// <summary>
        /// Delete an expansion connector card, removing also the cards in this expansion.
        /// </summary>
        /// <param name="sSlotFullPath">Slot path where the expansion connector card is located.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public bool DeleteExpansion(string sSlotFullPath)
        {
            XmlElement xDevice = GetDeviceElement();
            DevTool.xDeviceRoot = xDevice;

            // Get the expansion node.
            XmlNode xExpansionSlot = DevTool.GetSlotObject(sSlotFullPath + ".slots.expansion");
            if (xExpansionSlot == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Expansion slot not found '(0)'.", sSlotFullPath + ".slots.expansion"));
                return false;
            }

            // Get the expansion node name.
            string sExpansionName = DevTool.GetObjectNameFromSlot(xExpansionSlot);
            if (string.IsNullOrEmpty(sExpansionName))
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Expansion object name not found in slot '(0)'.", sSlotFullPath + ".slots.expansion"));
                return false;
            }

            // Get the contents of the expansion connector.
            string sExpansionDocDefinition;
            XmlNode xPropDefNode;
            XmlNode xSlotDefNode;
            XmlNode xLabelDefNode;
            GetSlotContents(xExpansionSlot, out sExpansionDocDefinition, out xPropDefNode, out xSlotDefNode, out xLabelDefNode);

            XmlNode xExpansion = DevTool.GetObjectFromSlot(xExpansionSlot);
            if (xExpansion == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, "Warning : Expansion not found in expansion slot");
                return false;
            }

            XmlNode xExpansionClone = xExpansion.Clone();

            // Get the slot node to delete.
            XmlNode xSlotToDelete = DevTool.GetSlotObject(sSlotFullPath);
            if (xSlotToDelete == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Expansion slot to delete not found '(0)'.", sSlotFullPath));
                return false;
            }

            // Delete the expansion connector.
            XmlNode xObject = DevTool.GetObjectFromSlot(xSlotToDelete);
            if (xObject == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Expansion object to delete not found '(0)'.", sSlotFullPath));
                return false;
            }

            xObject.RemoveAll();
            (xObject as XmlElement).SetAttribute("name", string.Empty);

            // Set the expansion data.
            LanverexObjectData objectData = objectManager.GetObjectData(sExpansionName);
            // Reads the connector's id before the slot contents are rewritten, so the rebuilt slot
            // keeps that id.
            string sObjectID = DevTool.GetObjectId(null, xSlotDefNode.ParentNode, true);
            // The connector's properties and nested slots are written into the deleted slot. The
            // connector's child modules end up at this level, and addresses are renumbered.
            SetSlotContents(xSlotToDelete, objectData, xPropDefNode.InnerXml, xSlotDefNode.InnerXml, string.Empty, true, sObjectID);

            // And put the XmlId of the Expansion connector inside the moved slot for safe O.C.OnDelete notification.
            UpdateObjectsPropertiesOfSlotCategory(xDevice, sSlotFullPath + ".slots");
            // The cleared object node is detached from the document by then, so the id is set on
            // that orphaned node.
            DevTool.SetObjectId(null, xObject, DevTool.GetObjectId(null, xExpansion, true));

            return true;
        }

        /// <summary>
        /// Update the properties of specified object.
        /// </summary>
        /// <param name="xDevice"></param>
        /// <param name="sObjectName"></param>
        /// <param name="sSlotFullPath"></param>
        /// <param name="xSlotNode"></param>
        public void UpdateObjectProperties(XmlElement xDevice, string sObjectName, string sSlotFullPath, XmlNode xSlotNode)
        {
            // Update the object properties of a slot (i.e. onboardio.slot0 : we need slot an category slot).
            string sSlotCategory = DevTool.GetSlotCategoryFromSlotFullPath(sSlotFullPath);
            if (string.IsNullOrEmpty(sSlotCategory))
            {
                return;
            }

            string sSlot = DevTool.GetSlotFromSlotFullPath(sSlotFullPath);
            if (string.IsNullOrEmpty(sSlot))
            {
                return;
            }

            UpdateObjectProperties(xDevice, sObjectName, sSlotCategory, sSlot, sSlotFullPath, xSlotNode);
        }

        private void UpdateObjectProperties(XmlElement xDevice, string sObjectName, string sSlotCategory, string sSlot, string sSlotFullPath, XmlNode xSlotNode)
        {
            // Update the slot root device.
            DevTool.xDeviceRoot = xDevice;

            if (xSlotNode == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : slot node not set !");
                return;
            }

            if (string.IsNullOrEmpty(sObjectName))
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : object name not found in slot node !");
                return;
            }

            XmlNode xPropListNode = DevTool.GetPropertyListFromSlot(xSlotNode);

            if (xPropListNode == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : property list not found in slot node !");
                return;
            }

            // The stored property list holds only data. It is merged with the template so the
            // notification script sees full definitions, and split back afterwards.
            XmlNode xFullPropNode = objectManager.MergePropertiesAndData(sObjectName, xPropListNode);
            if (xFullPropNode == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : full property list not found in object manager !");
                return;
            }

            PropertyScriptManager pScriptMng = new PropertyScriptManager();
            pScriptMng.SetScript(xFullPropNode as XmlElement);
            pScriptMng.RunNotification(xFullPropNode as XmlElement, string.Empty, xDevice, sSlotCategory, sSlot, sSlotFullPath);

            XmlNode xPartialPropNode = objectManager.SplitPropertiesAndData(xmlDoc, sObjectName, xFullPropNode);
            // The split result replaces the old list node in place, so later readers see the
            // script's changes.
            xSlotNode.SelectSingleNode("Object").ReplaceChild(xPartialPropNode, xPropListNode);
        }

        /// <summary>
        /// Update all objects properties of a slot category.
        /// </summary>
        /// <param name="xDevice"></param>
        /// <param name="sSlotCategoryFullPath"></param>
        public void UpdateObjectsPropertiesOfSlotCategory(XmlElement xDevice, string sSlotCategoryFullPath)
        {
            DevTool.xDeviceRoot = xDevice;

            XmlNodeList xSlotList = DevTool.GetSlotList(sSlotCategoryFullPath);
            if (xSlotList == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceWarning, string.Format("Warning : Slot list not found in '{0}'", sSlotCategoryFullPath));
                return;
            }

            foreach (XmlNode xSlotNode in xSlotList)
            {
                string strObjectName = DevTool.GetObjectNameFromSlot(xSlotNode);
                if (string.IsNullOrEmpty(strObjectName))
                {
                    continue;
                }

                string strSlotCategory = sSLOTCAT_EXPANSION;
                string strCurrentSlotName = DevTool.GetSlotNameFromSlot(xSlotNode);
                string sNewSlotFullPath = sSlotCategoryFullPath + "." + strCurrentSlotName;

                UpdateObjectProperties(xDevice, strObjectName, strSlotCategory, strCurrentSlotName, sNewSlotFullPath, xSlotNode);

                if (strCurrentSlotName == sSLOT_EXPANSION)
                {
                    // Recursive call.
                    UpdateObjectsPropertiesOfSlotCategory(xDevice, sNewSlotFullPath + ".slots");
                }
            }
        }
        #endregion

        #region Run notifications properties

		/// <summary>
		/// Run specified notification script if exists, from a slot node.
		/// </summary>
		/// <param name="xSlotNode"></param>
		/// <returns></returns>
		public bool RunNotificationScriptForUpdatingObjectProperties(XmlNode xSlotNode, string sSlotCategory, string sSlot, string sModifiedPropertyName)
		{
			// The shared static device root is saved on entry and restored on every exit path.
			// Callers may rely on it pointing to another document.
			XmlElement xPreviousDeviceRoot = DevTool.xDeviceRoot;

			XmlElement xDevice = GetDeviceElement();
			DevTool.xDeviceRoot = xDevice;

			if (xSlotNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : slot node not set !");
				DevTool.xDeviceRoot = xPreviousDeviceRoot;
				return false;
			}

			string sObjectName = DevTool.GetObjectNameFromSlot(xSlotNode);
			if (string.IsNullOrEmpty(sObjectName))
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : object name not found in slot node !");
				DevTool.xDeviceRoot = xPreviousDeviceRoot;
				return false;
			}

			XmlNode xPropListNode = DevTool.GetPropertyListFromSlot(xSlotNode);
			if (xPropListNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : property list not found in slot node !");
				DevTool.xDeviceRoot = xPreviousDeviceRoot;
				return false;
			}

			XmlNode xFullPropNode = objectManager.MergePropertiesAndData(sObjectName, xPropListNode);
			if (xFullPropNode == null)
			{
				Trace.WriteLineIf(DevDocTraceSwitch.TraceInfo, "Info : full property list not found in object manager !");
				DevTool.xDeviceRoot = xPreviousDeviceRoot;
				return false;
			}

			XmlElement xPreviousPropertiesRoot = PropTool.xPropertiesRoot;

			PropertyScriptManager pScriptMng = new PropertyScriptManager();
			pScriptMng.SetScript(xFullPropNode as XmlElement);

			string sSlotFullPath = DevTool.GetSlotFullPathFromSlotNode(xSlotNode);
			pScriptMng.RunNotification(xFullPropNode as XmlElement, sModifiedPropertyName, xDevice, sSlotCategory, sSlot, sSlotFullPath);

			// Restore the previous property root to not screw with the current configuration.
			PropTool.xPropertiesRoot = xPreviousPropertiesRoot;

			XmlNode xPartialPropNode = objectManager.SplitPropertiesAndData(this.XmlDoc, sObjectName, xFullPropNode);

			xSlotNode.SelectSingleNode("Object").ReplaceChild(xPartialPropNode, xPropListNode);

			DevTool.xDeviceRoot = xPreviousDeviceRoot;
			return true;
		}
        #endregion

        #region OnFirmwareVersionChange
        public event PropTool.PropToolEventHandler OnFirmwareVersionChanged;

        protected void OnFirmwareVersionChange(object obj, PropTool.PropToolEventArgs e)
        {
            // The property events are static and shared by every open document. Each document
            // forwards only events that come from its own XML document.
            if (xmlDoc != DevTool.xDeviceRoot.OwnerDocument)
            {
                return;
            }
            if (xmlDoc != e.xDeviceRoot.OwnerDocument)
            {
                return;
            }

            if (OnFirmwareVersionChanged != null)
            {
                OnFirmwareVersionChanged(obj, e);
            }
        }
        #endregion

        #region OnIOHandlingEnableChange
        /// <summary>
        /// Event when IOHandling is enabled.
        /// </summary>
        public event PropTool.PropToolEventHandler OnIOHandlingEnableChanged;

        protected void OnIOHandlingEnableChange(object obj, PropTool.PropToolEventArgs e)
        {
            if (xmlDoc != DevTool.xDeviceRoot.OwnerDocument)
            {
                return;
            }
            if (xmlDoc != e.xDeviceRoot.OwnerDocument)
            {
                return;
            }

            if (OnIOHandlingEnableChanged != null)
            {
                OnIOHandlingEnableChanged(obj, e);
            }
        }
        #endregion

        #region OnMediaTypeChange
        /// <summary>
        /// Event when Media Type is set.
        /// </summary>
        public event PropTool.PropToolEventHandler OnMediaTypeChanged;

        /// <summary>
        /// MediaType has been selected.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        protected void OnMediaTypeChange(object obj, PropTool.PropToolEventArgs e)
        {
            if (xmlDoc != DevTool.xDeviceRoot.OwnerDocument)
            {
                return;
            }
            if (xmlDoc != e.xDeviceRoot.OwnerDocument)
            {
                return;
            }

            if (OnMediaTypeChanged != null)
            {
                OnMediaTypeChanged(obj, e);
            }
        }
        #endregion

        #region OnBaseAddressChange

        public event PropTool.PropToolEventHandler OnBaseAddressChanged;
        protected void OnBaseAddressChange(object obj, PropTool.PropToolEventArgs e)
        {
            if (this.xmlDoc != DevTool.xDeviceRoot.OwnerDocument
                || this.xmlDoc != e.xDeviceRoot.OwnerDocument)
            {
                return;
            }

            if (OnBaseAddressChanged != null)
            {
                OnBaseAddressChanged(obj, e);
            }
        }
        #endregion

        #region OnMediaMappingEnableChange

        /// <summary>
        /// Event when media mapping is enabled.
        /// </summary>
        public event PropTool.PropToolEventHandler OnMediaMappingEnableChanged;
        protected void OnMediaMappingEnableChange(object obj, PropTool.PropToolEventArgs e)
        {
            // Unlike the other handlers, this one checks only the event's device root and not the
            // shared static root.
            if (xmlDoc != e.xDeviceRoot.OwnerDocument)
            {
                return;
            }

            // {0} takes the direction word ("input" or "output") and {1} takes the mapping index.
            // For example, "address{0}peripheral{1}" becomes "addressinputperipheral2".
            string[] names = { "address{0}peripheral{1}", "enabledmediamapping{1}" };
            CopyFromPropertyGridToDocument(e, names);

            if (OnMediaMappingEnableChanged != null)
            {
                OnMediaMappingEnableChanged(obj, e);
            }
        }

        private void CopyFromPropertyGridToDocument(PropTool.PropToolEventArgs e, string[] propertyNames)
        {
            XmlNode xSlot = DevTool.GetSlotObject(e.sCurrentSlotFullPath);
            String s = (e.eventSpecific as XmlElement).Attributes["name"].Value;
            // The mapping index is the last character of the category name, so only indexes 0 to 9
            // fit.
            s = s.Substring(s.Length - 1);
            string sDirectionmediamapping = "directionmediamapping" + s;
            string direction = PropTool.GetPropertyValueString(sDirectionmediamapping);
            // Any direction other than "peripheraltomedia", including an empty value, is treated
            // as output.
            if (direction == "peripheraltomedia")
            {
                direction = "input";
            }
            else
            {
                direction = "output";
            }
            foreach (String st in propertyNames)
            {
                sDirectionmediamapping = string.Format(st, direction, s);
                DevTool.SetPropertyValueStringOfSlot(xSlot, sDirectionmediamapping, PropTool.GetPropertyValueString(sDirectionmediamapping));
            }
        }

        #endregion

        #region DoUpdateMediaMappingSpec

		/// <summary>
		/// Perform a media mapping spec update.
		/// </summary>
		public event EventHandler OnUpdateMediaMappingSpec;

		/// <summary>
		/// Perform a media mapping spec update.
		/// </summary>
		public void DoUpdateMediaMappingSpec()
		{
			if (OnUpdateMediaMappingSpec != null)
			{
				OnUpdateMediaMappingSpec(this, new EventArgs());
			}
		}

        #endregion
        

        public static ControllerCategory GetControllerCategory(XmlElement xDevice)
        {
            if (xDevice == null)
            {
                Trace.WriteLineIf(DevDocTraceSwitch.TraceError, "Error : Xml device element is null.");
                return ControllerCategory.NotDefined;
            }

            // The shared static device root is changed to this element and not restored
            // afterwards.
            DevTool.xDeviceRoot = xDevice;

            string sDeviceCategory = DevTool.GetDeviceCategory();

            switch (sDeviceCategory)
            {
                case sCONTROLLER_CLASSIC:
                    return ControllerCategory.Classic;

                case sCONTROLLER_BUES:
                    return ControllerCategory.BuES;

                case sCONTROLLER_SMARTRIO:
                    return ControllerCategory.SmartRIO;

                case sCONTROLLER_ETHERNETRIO:
                    return ControllerCategory.EthernetRIO;

                case sCONTROLLER_XX7:
                    return ControllerCategory.XX7;

                case sCONTROLLER_ELINE:
                    return ControllerCategory.Eline;

                case sCONTROLLER_IRM:
                    return ControllerCategory.Irm;

                default:
                    Trace.WriteLineIf(DevDocTraceSwitch.TraceError, string.Format("Error : Controller category not supported : '{0}'.", sDeviceCategory));
                    return ControllerCategory.NotDefined;
            }
        }

        /// <summary>
        /// Replace all symbols in CPU definition if one of the symbols defined in *.saiachg has changed
        /// </summary>
        /// <param name="projectFile">Pg5 projet file (for define relative path)</param>
        /// <param name="renameFile">rename.saiachg file (File define changed symbols)</param>
        /// <param name="xPropManager">Property Manager (must be updated)</param>
        public void RenameSymbolDefinition(string projectFile, string renameFile, XMLPropertiesManager xPropManager)
        {
            Dictionary<string, string> tableRenamed = RenamingSymbolsManager.CreateDicoToRenamingSymbols(projectFile, renameFile);
            if (tableRenamed.Count == 0)
            {// No Info
                return;
            }

            // Get Mediamapping node
            StringBuilder strQuery = new StringBuilder("//SlotList/Category[@name='onboardio' or @name='onboardslots']//Slot/Object/PropertyList/Category[");
            // Builds a predicate matching mediamapping0 to mediamapping3. For example, i = 1
            // appends " or @name='mediamapping1'".
            for (int i = 0; i < 4; i++)
            {
                if (i != 0)
                {
                    strQuery.Append(" or ");
                }
                strQuery.AppendFormat("@name='mediamapping{0}'", i.ToString());
            }
            strQuery.Append("]");
            string strSearch = strQuery.ToString();

            // All slots with configuration for peripheral mapping
            XmlNodeList nodeListOfMediaMapping = xmlDoc.SelectNodes(strSearch);
            bool bAddressSymbolChanges = false;
            for(int i = 0; i < nodeListOfMediaMapping.Count; i++)
            {
                XmlNode xNodeMediaMapping = nodeListOfMediaMapping[i];

                // Check if current slot modified
                string strSlotFullPath = DevTool.GetSlotFullPathFromSlotNode(xNodeMediaMapping.ParentNode.ParentNode.ParentNode);
                bool bCurrentSlot = (xPropManager != null) && (xPropManager.CurrentSlotFullPath == strSlotFullPath); 

                // Media address Input[0-9] or Output[0-9]
                string strIndex = xNodeMediaMapping.Attributes["name"].Value;
                // As with the property grid, the index is the last character of the category name.
                strIndex = strIndex.Substring(strIndex.Length - 1);

                bool bChangment = false;

                // Rename media address if address is a symbol
                XmlNode xNodeToRename = xNodeMediaMapping.SelectSingleNode(string.Format("Item[@name='addressmedia{0}']", strIndex));
                if (xNodeToRename != null && xNodeToRename.FirstChild != null)
                {
                    string sValueToRename = xNodeToRename.FirstChild.Value;
                    if (RenamingSymbolsManager.RenameSymbolsIntoExpression(ref sValueToRename, ref tableRenamed))
                    {
                        bChangment = true;

                        xNodeToRename.FirstChild.Value = sValueToRename;

                        // When this slot is shown in the property grid, its separate copy is
                        // renamed too, so a later save does not write the old symbol back.
                        if (bCurrentSlot)
                        {// Current Property view open and selected (refresh the value)
                            xNodeToRename = xPropManager.GetPropertyFromSlotFullPath(strSlotFullPath).SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']/Item[@name='addressmedia{0}']/Value", strIndex));
                            sValueToRename = xNodeToRename.FirstChild.Value;
                            RenamingSymbolsManager.RenameSymbolsIntoExpression(ref sValueToRename, ref tableRenamed);
                            xNodeToRename.FirstChild.Value = sValueToRename;
                            view.PropertiesModified = true;
                        }
                    }
                }

                // Rename symbol node if symbol is a symbol
                XmlNode xNodeRegisterToRename = xNodeMediaMapping.SelectSingleNode(string.Format("Item[@name='registersymbols{0}']", strIndex));
                if (xNodeRegisterToRename != null)
                {
                    XmlNode xNodeRegisterAddressToRename = xNodeMediaMapping.SelectSingleNode(string.Format("Item[@name='registeraddress{0}']", strIndex));
                    if (RenamingSymbolsManager.RenameSymbolsToSymbols(ref xNodeRegisterToRename, ref xNodeRegisterAddressToRename, ref tableRenamed))
                    {
                        bChangment = true;
                        if (bCurrentSlot)
                        {// Current Property view open and selected (refresh the value)
                            XmlNode xProp = xPropManager.GetPropertyFromSlotFullPath(strSlotFullPath);
                            xNodeRegisterToRename = xProp.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']/Item[@name='registersymbols{0}']/Value", strIndex));
                            xNodeRegisterAddressToRename = xProp.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']/Item[@name='registeraddress{0}']/Value", strIndex));
                            RenamingSymbolsManager.RenameSymbolsToSymbols(ref xNodeRegisterToRename, ref xNodeRegisterAddressToRename, ref tableRenamed);
                            view.PropertiesModified = true;
                        }
                    }
                }

                // Rename flag node if flag is a symbol
                xNodeRegisterToRename = xNodeMediaMapping.SelectSingleNode(string.Format("Item[@name='flagsymbols{0}']", strIndex));
                if (xNodeRegisterToRename != null)
                {
                    XmlNode xNodeRegisterAddressToRename = xNodeMediaMapping.SelectSingleNode(string.Format("Item[@name='flagaddress{0}']", strIndex));
                    if (RenamingSymbolsManager.RenameSymbolsToSymbols(ref xNodeRegisterToRename, ref xNodeRegisterAddressToRename, ref tableRenamed))
                    {
                        bChangment = true;
                        if (bCurrentSlot)
                        {// Current Property view open and selected (refresh the value)
                            XmlNode xProp = xPropManager.GetPropertyFromSlotFullPath(strSlotFullPath);
                            xNodeRegisterToRename = xProp.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']/Item[@name='flagsymbols{0}']/Value", strIndex));
                            xNodeRegisterAddressToRename = xProp.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']/Item[@name='flagaddress{0}']/Value", strIndex));
                            RenamingSymbolsManager.RenameSymbolsToSymbols(ref xNodeRegisterToRename, ref xNodeRegisterAddressToRename, ref tableRenamed);
                            view.PropertiesModified = true;
                        }
                    }
                }

                // Update symbol logicial name
                bAddressSymbolChanges |= bChangment;
            }
            if (bAddressSymbolChanges)
            {
                DoUpdateMediaMappingSpec();
                // The project file is written directly only when the document has no unsaved
                // edits, so pending user changes are not mixed into this write.
                if (!isModified)
                {
                    xmlDoc.Save(projectFile);
                }
            }
        }
    }
}
