/*
 * Hosts the label editor as an MDI parent with toolbars, a docked property grid and registered
 * Ctrl+Z/Ctrl+Y hotkeys. The constructor stores the device document, file name and flags, and
 * restores window placement from LabelEditor.config. When the form is first shown it works out the
 * device's label types, prompting the user if two are given. It then opens a single LabelsViewForm
 * child, or closes if there are no labels. Toolbar and menu states are recomputed by IsToolEnabled
 * before a shortcut runs and whenever a popup menu opens. Closing writes the settings back and
 * asks the child to save, cancelling the close if that fails.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinToolbars;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.Printing;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlPropertyGrid;

namespace ElveRo.PG5.ModuleLabelEditor
{
    public partial class LabelsEditorMainForm : Form, ILanguage
    {
        /// <summary>
        /// Loaded in the constructor by ReadSettings, so it is never null afterwards; written back
        /// on closing.
        /// </summary>
        private LESettings settings;
        private PrintManager<LabelEditorPrintDocument, LESpecificPrintSettings, LabelEditorSetupDialog> printManager;

        /// <summary>
        /// Stays null until the Shown handler creates it, and also when that handler closes early;
        /// members that read it check for null first.
        /// </summary>
        LabelsViewForm labelViewForm;
        private LanguageManager languageManager;

        public HelpManagement.HelpManager helpManager;

        /// <summary>
        /// Kept only to be passed to the LabelsViewForm built in the Shown handler; the child form
        /// then owns the editing state.
        /// </summary>
        private XmlDocument deviceDocument;
        private XmlTemplateManager.LanverexObjectManager objectManager;
        private string sDeviceFileName;
        private bool bDeviceFileModified;
        private bool bDeviceFileReadOnly;

        #region Hotkeys

        // shortcut keys ids for key handling
        const int iUNDO_HOTKEY_ID = 0;
        /// <summary>
        /// These ids are the values passed to RegisterHotKey and come back as WParam of the hotkey
        /// message in WndProc.
        /// </summary>
        const int iREDO_HOTKEY_ID = 1;   
        [DllImport("user32.dll")]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);
        [DllImport("user32.dll")]
        static extern bool UnregisterHotKey(IntPtr hWnd, int id);
        /// <summary>
        /// Bit values for the fsModifiers argument of RegisterHotKey; they can be OR-ed, for
        /// example Control | Shift = 6.
        /// </summary>
        [Flags]
        private enum KeyModifier
        {
            None = 0,
            Alt = 1,
            Control = 2,
            Shift = 4,
            WinKey = 8,
        };

        #endregion

        public LabelsEditorMainForm(XmlDocument deviceDocument, XmlTemplateManager.LanverexObjectManager objectManager, string sDeviceFileName
            , bool bDeviceFileModified, bool bDeviceFileReadOnly)
        {
            // Reading this.Handle in the next call creates the window handle early, so the hotkeys
            // are bound to this form's handle before it is shown.
            InitializeComponent();

            // register for hotkeys
            LabelsEditorMainForm.RegisterHotKey(this.Handle, iUNDO_HOTKEY_ID,
                     (int)KeyModifier.Control, Keys.Z.GetHashCode());
            LabelsEditorMainForm.RegisterHotKey(this.Handle, iREDO_HOTKEY_ID,
                     (int)KeyModifier.Control, Keys.Y.GetHashCode());

            // Settings must be loaded before the window state, location and size below are taken
            // from them.
            ReadSettings();

            SuspendLayout();
            this.WindowState = settings.MainFormState;
            Location = settings.MainFormLocation;
            Size = settings.MainFormSize;

            printManager = new PrintManager<LabelEditorPrintDocument, LESpecificPrintSettings, LabelEditorSetupDialog>(new LabelEditorPrintDocument(), "LabelEditor");

            this.deviceDocument = deviceDocument;
            this.objectManager = objectManager;
            this.sDeviceFileName = sDeviceFileName;
            this.bDeviceFileModified = bDeviceFileModified;
            this.bDeviceFileReadOnly = bDeviceFileReadOnly;

            // Creates languageManager, which the Shown handler needs for its message boxes.
            SetLanguage();
            ResumeLayout(false);
            // update the UI

            UpdateUI();
        }

        public LabelsViewForm CurrentViewForm
        {
            get { return labelViewForm; }
        }

        #region Settings group

        internal LESettings Settings
        {
            get { return settings; }
        }

        #endregion

        #region HelpManager Combined Get/Set Property

        public HelpManagement.HelpManager HelpManager
        {
            set
            {
                helpManager = value;
            }
        }
        #endregion

        /// <summary>
        /// Every command is blocked while this is true: IsToolEnabled reports false and OnToolClick
        /// ignores clicks.
        /// </summary>
        public bool AllCommandsDisabled { get; private set; }

        /// <summary>
        /// Because SharedProps is shared by every instance of a key, enabling a tool here also
        /// changes the same tool in other toolbars and menus.
        /// </summary>
        private void UpdateUI(ToolsCollection tools)
        {
            foreach (ToolBase tool in tools)
            {
                tool.SharedProps.Enabled = IsToolEnabled(tool);
            }
        }

        /// <summary>
        /// Covers only the tools placed directly on the toolbars; menu items are refreshed by
        /// OnBeforeToolActivate when their popup opens.
        /// </summary>
        private void UpdateUI()
        {
            foreach (UltraToolbar tb in this.ultraToolbarsManager1.Toolbars)
            {
                UpdateUI(tb.Tools);
            }
        }

        private void OnBeforeShortcutKeyProcessed(object sender, BeforeShortcutKeyProcessedEventArgs e)
        {
            // Force an update of the menu states before any shortcuts are processed
            UpdateUI();

            // Looks up the root tool by key so the check below sees the shared enabled state set
            // by UpdateUI.
            ToolBase tool = ultraToolbarsManager1.Tools[e.Tool.Key];

            // Explicitly disable shortcut keys when key conditions are not met. Implicitly prevents
            // shortcut accelerator keystrokes from being executed when tools are disabled.
            if (tool != null && tool.SharedProps.Enabled == false)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Refreshes a popup's items just before it drops down, so Save, Undo and similar commands
        /// match the current state.
        /// </summary>
        private void OnBeforeToolActivate(object sender, CancelableToolEventArgs e)
        {
            PopupMenuTool popupMenu = e.Tool as PopupMenuTool;

            if (popupMenu == null || popupMenu.Tools == null)
            {
                return;
            }

            this.UpdateUI(popupMenu.Tools);
        }

        /// <summary>
        /// Keys with no case below, such as idPrintSetup and idClose, keep the default true.
        /// </summary>
        private bool IsToolEnabled(ToolBase tool)
        {
            if (AllCommandsDisabled)
                return false;
            string key = tool.Key;
            bool state = true;
            switch (key)
            {
                // Save is offered only when a view form exists and reports its working document as
                // modified.
                case "idSave": state = (labelViewForm == null ? false : labelViewForm.WorkingDocumentModified); break;

                case "idPrint":
                case "idPrintPreview": state = labelViewForm != null; break;

                case "idUndo": state = xmlPropertyGrid1.CanUndo; break;
                case "idRedo": state = xmlPropertyGrid1.CanRedo; break;

                // Syncs the check mark with the grid's visibility as a side effect; the tool
                // itself stays enabled.
                case "idViewPropertiesWindow":
                    CheckMenuItem(key, xmlPropertyGrid1.Visible); break;

                case "idFile":
                case "idEdit":
                case "idView":
                case "idHelp":
                case "idHelpContents": break;
            }
            return state;
        }

        private void OnToolClick(object sender, ToolClickEventArgs e)
        {
            if (AllCommandsDisabled)
                return;
            switch (e.Tool.Key)
            {
                case "idSave": barItemSave_Click(sender, EventArgs.Empty); break;
                case "idPrint": barItemPrint_Click(sender, EventArgs.Empty); break;
                case "idPrintPreview": barItemPrintPreview_Click(sender, EventArgs.Empty); break;
                case "idPrintSetup": barItemPrintSetup_Click(sender, EventArgs.Empty); break;
                case "idClose": barItemClose_Click(sender, EventArgs.Empty); break;

                case "idUndo": barItemUndo_Click(sender, EventArgs.Empty); break;
                case "idRedo": barItemRedo_Click(sender, EventArgs.Empty); break;

                case "idViewPropertiesWindow": ToggleDockVisibility(xmlPropertyGrid1); break;

                case "idFile":
                case "idEdit":
                case "idView":
                case "idHelp": break;

                case "idHelpContents": barItemHelpTopics_Click(sender, EventArgs.Empty); break;
            }
        }

        /// <summary>
        /// Value-changed events are switched off while Checked is set, so a programmatic update
        /// does not look like a user toggle; finally turns them back on even if the cast fails
        /// because the key is not a StateButtonTool.
        /// </summary>
        public void CheckMenuItem(string idMenuItem, bool checkState)
        {
            this.ultraToolbarsManager1.EventManager.SetEnabled(ToolbarEventIds.ToolValueChanged, false);
            try
            {
                ((StateButtonTool)this.ultraToolbarsManager1.Tools[idMenuItem]).Checked = checkState;
            }
            finally
            {
                this.ultraToolbarsManager1.EventManager.SetEnabled(ToolbarEventIds.ToolValueChanged, true);
            }
        }

        #region DockVisibility functions

        /// <summary>
        /// Does nothing when the control is not hosted in a dock pane, because PaneFromControl then
        /// returns null.
        /// </summary>
        private void ToggleDockVisibility(Control control)
        {
            DockableControlPane dockControl = ultraDockManager1.PaneFromControl(control);

            if (dockControl == null)
                return;

            SetDockVisibility(control, !dockControl.IsVisible);
        }

        private void SetDockVisibility(Control control, bool visible)
        {
            DockableControlPane dockControl = ultraDockManager1.PaneFromControl(control);

            if (dockControl == null)
                return;

            if (visible)
            {
                // Show makes the pane visible and Activate then gives it focus.
                dockControl.Show();
                dockControl.Activate();
            }
            else
            {
                // Close is called only on a visible pane, so hiding twice has no effect.
                if (dockControl.IsVisible)
                    dockControl.Close();
            }
        }

        #endregion

        #region event handler

        /// <summary>
        /// The help manager is handed on here rather than in the constructor because the
        /// HelpManager setter is used after construction.
        /// </summary>
        private void LabelsEditorMainForm_Load(object sender, EventArgs e)
        {
            this.xmlPropertyGrid1.HelpManager = helpManager;
            this.printManager.HelpManager = helpManager;
        }

        private void LabelsEditorMainForm_Shown(object sender, EventArgs e)
        {
            UpdateUI();

            // The device root must be set before the DevTool getters below are called.
            DevTool.xDeviceRoot = (XmlElement)deviceDocument.SelectSingleNode(@"LanverexObjectData/Object");
            string sLabelTypes = DevTool.GetLabelTypes();
            if (sLabelTypes == "1") // old style device file with default label set, no info specified in device file
            {
                string sDeviceName = DevTool.GetDeviceName();
                // Order matters: "pcd1eline..." would also match the later "pcd1" test, so it is
                // checked with pcd2 first. For example, "pcd3xx" gives "pcd3" and "pcd1xx" gives
                // "pcd1__pcd2".
                if(sDeviceName.StartsWith("pcd3"))
                    sLabelTypes = "pcd3";
                else if(sDeviceName.StartsWith("pcd2") || sDeviceName.StartsWith("pcd1eline"))
                    sLabelTypes = "pcd2";
                else if (sDeviceName.StartsWith("pcd1"))
                {
                    sLabelTypes = "pcd1__pcd2";
                }
                else
                {
                    languageManager.Show(this, "@LabelEditor_NoLabelFound", "@LabelEditor", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Close();
                    return;
                }
            }

            if (String.IsNullOrEmpty(sLabelTypes))
            {
                languageManager.Show(this, "@LabelEditor_NoLabelFound", "@LabelEditor", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Close();
                return;
            }

            char[] splitChar = { ';' };
            // Only a list of exactly two entries, such as "a;b", prompts the user; a single type
            // is passed through unchanged.
            if (sLabelTypes.Split(splitChar).Length == 2)
            {
                LabelTypeSelectionForm lblTypeSelForm = new LabelTypeSelectionForm();
                lblTypeSelForm.HelpManager = helpManager;
                lblTypeSelForm.ShowDialog(this);
                sLabelTypes = lblTypeSelForm.LabelType;
            }
            
            // The child form is built from the chosen type string; if it finds no labels, the
            // editor reports this and closes.
            labelViewForm = new LabelsViewForm(this, deviceDocument, objectManager, sDeviceFileName, bDeviceFileModified, bDeviceFileReadOnly, sLabelTypes);
            if (labelViewForm.LabelCount == 0)
            {
                languageManager.Show(this, "@LabelEditor_NoLabelFound", "@LabelEditor", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Close();
                return;
            }
            // Attached as a maximized MDI child, followed by a second UpdateUI so the commands
            // that depend on labelViewForm become enabled.
            labelViewForm.MdiParent = this;
            labelViewForm.WindowState = FormWindowState.Maximized;
            labelViewForm.Show();

            UpdateUI();
        }

        /// <summary>
        /// Base processing runs first; the hotkey ids then route to the same undo and redo handlers
        /// as the menu.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);

            // The WM_HOTKEY message is stored as 0x312
            if (m.Msg == 0x312)
            {
                switch (m.WParam.ToInt32())
                {
                    case iUNDO_HOTKEY_ID:
                        // handle the event
                        barItemUndo_Click(this, null);
                        break;

                    case iREDO_HOTKEY_ID:
                        // handle the event
                        barItemRedo_Click(this, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Location and size are stored only in the Normal state, so the maximized or minimized
        /// bounds do not replace the restore bounds.
        /// </summary>
        private void LabelsEditorMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            settings.MainFormState = WindowState;
            if (WindowState == FormWindowState.Normal)
            {
                settings.MainFormLocation = Location;
                settings.MainFormSize = Size;
            }
            StoreSettings();

            // If the child's Save returns false, the close is cancelled.
            if ((this.labelViewForm != null) && !this.labelViewForm.Save())
            {
                e.Cancel = true;
            }

            LabelsEditorMainForm.UnregisterHotKey(this.Handle, iUNDO_HOTKEY_ID);
            LabelsEditorMainForm.UnregisterHotKey(this.Handle, iREDO_HOTKEY_ID);
        }

        private void barItemSave_Click(object sender, EventArgs e)
        {
            labelViewForm.Save();
        }

        private void barItemClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The CPU name is the device file name without extension, and the project name is the
        /// folder two levels above it. For a base URI ending in MyProj/Dev/Cpu1.dev, this gives
        /// CpuName "Cpu1" and ProjectName "MyProj".
        /// </summary>
        private void setPrintManagerInfo()
        {
            string cpuName = string.Empty;
            string projectName = string.Empty;
            string baseURI = labelViewForm.OriginalDocument.BaseURI;
            if (!string.IsNullOrEmpty(baseURI))
            {
                string projectFolder = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(baseURI));
                cpuName = System.IO.Path.GetFileNameWithoutExtension(baseURI);
                projectName = System.IO.Path.GetFileNameWithoutExtension(projectFolder);               
            }
            printManager.PrintInfo.FileName = labelViewForm.DeviceDataFileName;
            printManager.PrintInfo.CpuName = cpuName;
            printManager.PrintInfo.ProjectName = projectName;
            System.Text.StringBuilder sbRegisteredUser = new StringBuilder(1024);
            // Uses the name from LanverexLib when the call succeeds and a fixed placeholder text
            // otherwise.
            printManager.PrintInfo.UserName = LanverexLib.SPGGetRegisteredUserName(sbRegisteredUser) ? sbRegisteredUser.ToString() : "UNREGISTERED VERSION";
        }

        /// <summary>
        /// The start position and column from the print settings are copied into the view form
        /// before the preview, so the layout starts where configured.
        /// </summary>
        private void barItemPrintPreview_Click(object sender, EventArgs e)
        {
            printManager.Document.BodyElement = labelViewForm;
            setPrintManagerInfo();
            labelViewForm.PrintStartPositionNumber = printManager.SpecificPrintSettings.StartPosition;
            labelViewForm.PrintStartColumnNumber = printManager.SpecificPrintSettings.ColumnNumber;
            printManager.ShowPrintPreview(this);
        }

        private void barItemPrint_Click(object sender, EventArgs e)
        {
            printManager.Document.BodyElement = labelViewForm;
            setPrintManagerInfo();
            labelViewForm.PrintStartPositionNumber = printManager.SpecificPrintSettings.StartPosition;
            labelViewForm.PrintStartColumnNumber = printManager.SpecificPrintSettings.ColumnNumber;
            printManager.ShowPrintDialog();
        }

        /// <summary>
        /// Tells the setup dialog whether the labels use position or column parameters before it is
        /// shown.
        /// </summary>
        private void barItemPrintSetup_Click(object sender, EventArgs e)
        {
            printManager.SpecificPrintSettings.StartPositionParameterIsUsed = labelViewForm.PositionNumberParameterIsUsedForPrint();
            printManager.SpecificPrintSettings.ColumnNumberParameterIsUsed = labelViewForm.ColumnNumberParameterIsUsedForPrint();
            printManager.ShowPrintSetup();
        }

        private void barItemUndo_Click(object sender, EventArgs e)
        {
            if (xmlPropertyGrid1.CanUndo)
            {
                xmlPropertyGrid1.Undo();
            }
        }

        private void barItemRedo_Click(object sender, EventArgs e)
        {
            if (xmlPropertyGrid1.CanRedo)
            {
                xmlPropertyGrid1.Redo();
            }
        }

        private void barItemHelpTopics_Click(object sender, EventArgs e)
        {
            if (helpManager != null)
            {
                helpManager.ShowTopic(this, "TPC_LabelEditor_General");
            }
        }
        #endregion

        #region Settings functions
        void ReadSettings()
        {
            try
            {
                // The as cast gives null when the file holds some other type, which is handled
                // below in the same way as a read error.
                settings = Serialization.Serializer.Deserialize("LabelEditor.config") as LESettings;
            }
            catch
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : unable to read settings info.");
            }
            // Falls back to defaults when reading failed or produced nothing, so settings is never
            // null.
            if (settings == null)
            {
                settings = new LESettings();
            }
        }

        /// <summary>
        /// Failures are only traced, so closing the form goes ahead even if the config cannot be
        /// written.
        /// </summary>
        void StoreSettings()
        {
            try
            {
                Serialization.Serializer.Serialize("LabelEditor.config", settings);
            }
            catch
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : unable to store settings");
            }
        }
        #endregion

        /// <summary>
        /// Returns false before the view form exists, including when the editor closed because no
        /// labels were found.
        /// </summary>
        public bool IsDeviceDocumentModified()
        {
            if( labelViewForm == null )
                return false;
            
            return labelViewForm.OriginalDocumentModified;
        }

        /// <summary>
        /// Returns null in the same cases, so callers must check before using the result.
        /// </summary>
        public XmlDocument GetXmlDeviceDocument()
        {
            if (labelViewForm == null)
                return null;

            return labelViewForm.OriginalDocument;
        }

        #region ILanguage Members
        /// <summary>
        /// Creates the manager lazily, so later calls reuse the same instance while still
        /// reapplying the texts.
        /// </summary>
        public void SetLanguage()
        {
            if (languageManager == null)
                languageManager = new LanguageManager(this);

            languageManager.SetControlLanguage(this, ultraToolbarsManager1, ultraDockManager1, null);
        }
        #endregion
    }
}
