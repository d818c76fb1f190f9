/*
 * Hosts the configurator's window and routes work between device views and shared panes. Each new
 * or opened DevDocument gets a ViewForm as an MDI child, and activating a child refills the module
 * selector for its family and shows its selected slot's properties. Menu commands reach ActiveView
 * through OnView, or through handlers that check it themselves. Project-manager requests arrive
 * through CommunicationWndWithSPM and are moved onto the window's thread with Invoke or
 * BeginInvoke. One PrintManager is pointed at a view just before each print, and online values
 * open a separate window tied to a controller connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.CommunicationWithSPM;
using ElveRo.PG5.DeviceConfigurator.Main;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues;
using ElveRo.PG5.DeviceConfigurator.Main.Export;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.Printing;
using ElveRo.PG5.SNetConfigUpdater;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.SCommWrapper;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ElveRo.Tests")]

namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// The main window: the MDI parent of the device views (ViewForm), with the modules that fit
    /// the active device on the left, the property grid of the selected slot on the right, the
    /// media mapping of the active device below, the menu and the status bar.
    /// </summary>
    public class MainForm : Form, ILanguage
    {
        /// <summary>
        /// Serves as both the window caption and the title of every message box raised here.
        /// </summary>
        private const string sTITLE = "Lanverex PG5 Device Configurator";
        /// <summary>
        /// Topic opened by Help &gt; Contents.
        /// </summary>
        private const string sHELPTOPIC = "TPC_MainForm";

        /// <summary>
        /// Created on the first SetLanguage call, which the constructor makes, so it is set for
        /// every later member.
        /// </summary>
        public LanguageManager languageManager;
        public HelpManager helpManager = new HelpManager();
        /// <summary>
        /// Used without a null check by NewFile, OpenFile, ChooseDeviceType, FillSelector and
        /// OpenFile's document, so it must be set before any device is created, opened or chosen.
        /// </summary>
        public LanverexObjectManager objectManager;
        /// <summary>
        /// The window the project manager talks to; null until it is created.
        /// </summary>
        public CommunicationWndWithSPM commWithSPM;

        public XmlPropertyGrid.XmlPropertyGrid xmlPropertyGrid1;
        public ViewFormMediaMapping viewFormMediaMapping1;
        public SelectorWindow.SelectorWindow selectorWindow1;

        private MenuStrip menuStrip1;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripMenuItem menuEditUndo;
        private ToolStripMenuItem menuEditRedo;
        /// <summary>
        /// Joined family list the selector currently shows; FillSelector compares against it to
        /// skip rebuilding the tree.
        /// </summary>
        private string sSelectorFamily;
        /// <summary>
        /// One instance serves every view; SetPrintView retargets its document and header before
        /// each preview or print.
        /// </summary>
        private PrintManager<DevConfPrintDocument, DevConfSpecificPrintSettings, DevConfSetupDialog> printManager;

        public MainForm()
        {
            // Controls must exist before SetLanguage translates them and before the lines below
            // wire them together.
            InitializeComponent();
            SetLanguage();
            viewFormMediaMapping1.mainForm = this;
            xmlPropertyGrid1.HelpManager = helpManager;
            printManager = new PrintManager<DevConfPrintDocument, DevConfSpecificPrintSettings, DevConfSetupDialog>(new DevConfPrintDocument(), "DevConf");
            printManager.HelpManager = helpManager;
            // Handlers run in subscription order, so the media mapping pane follows the new child
            // before MainForm_MdiChildActivate refills the selector and property grid.
            MdiChildActivate += new EventHandler(viewFormMediaMapping1.MainForm_MdiChildActivate);
            MdiChildActivate += new EventHandler(MainForm_MdiChildActivate);
            // Needs languageManager from SetLanguage, because a null message is replaced by the
            // translated ready text.
            SetStatusBarMessage(null, false);
        }

        /// <summary>
        /// The program's name, the title of its messages.
        /// </summary>
        public string Title
        {
            get { return sTITLE; }
        }

        /// <summary>
        /// The device view that is active, null when none is open.
        /// </summary>
        public ViewForm ActiveView
        {
            // Also null when the active child is some other kind of form.
            get { return ActiveMdiChild as ViewForm; }
        }

        public IEnumerable<ViewForm> Views
        {
            // Evaluated afresh on each enumeration, so it reflects children opened or closed since
            // the last call.
            get { return MdiChildren.OfType<ViewForm>(); }
        }

        #region Files

        /// <summary>
        /// Opens a new device: a copy of the reference, which is a device file or the type of a
        /// device in the templates, to be saved as sDevicePath (null: its name is asked on save).
        /// </summary>
        /// <returns>the view of the new device, null when the reference is unknown</returns>
        public ViewForm NewFile(string sReference, string sDevicePath)
        {
            DevDocument document = new DevDocument(objectManager);
            // The default only matters for New, because Open overwrites sErrorID through its out
            // parameter.
            string sErrorID = "@Device_TemplateFileNotFound";
            // An existing file path is copied; any other text is taken as a template device type.
            bool bDone = File.Exists(sReference) ? document.Open(sReference, out sErrorID) : document.New(sReference);
            if (!bDone)
            {
                languageManager.Show(this, sErrorID, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            document.filePath = sDevicePath;
            // The copy is editable whatever the reference's own read-only state.
            document.ReadOnly = false;
            ViewForm view = ShowDocument(document);
            // Marking it modified makes the new device count in CommWithSPM_AnyChangedFiles and
            // CommWithSPM_SaveModifiedFiles.
            document.IsModified = true;
            return view;
        }

        public ViewForm OpenFile(string sFilePath)
        {
            return OpenFile(sFilePath, false);
        }

        /// <summary>
        /// Opens a device file, brought up to the templates' version. A file already open is only
        /// activated, unless bReload asks to read it again.
        /// </summary>
        /// <returns>the view of the file, null when it can't be opened</returns>
        public ViewForm OpenFile(string sFilePath, bool bReload)
        {
            // Paths are compared fully resolved and case-insensitively, so "dir\..\A.saiadev"
            // matches an open "a.saiadev" in the same folder; views with no path yet never match.
            ViewForm open = Views.FirstOrDefault(v => v.Document.FilePath != null && string.Compare(Path.GetFullPath(v.Document.FilePath), Path.GetFullPath(sFilePath), true) == 0);
            if (open != null)
            {
                if (!bReload)
                {
                    open.Activate();
                    return open;
                }
                // Cleared before Close so the view closes as unchanged, and the file is then read
                // again from disk below.
                open.Document.IsModified = false;
                open.Close();
            }

            DevDocument document = new DevDocument(objectManager);
            string sErrorID;
            if (!document.Open(sFilePath, out sErrorID))
            {
                languageManager.Show(this, sErrorID, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // Only these two ids are treated as failures; any other non-null result is an update
            // notice shown in the status bar once the view is open.
            string sUpdate = document.UpdateProjectVersion(false);
            if (sUpdate == "@File_FailedToUpdateProject" || sUpdate == "@File_FailedProjectVerToRecent")
            {
                languageManager.Show(this, sUpdate, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // No view takes this document, so it is closed here.
                document.Close();
                return null;
            }
            ViewForm view = ShowDocument(document);
            if (sUpdate != null)
            {
                SetStatusBarMessage(languageManager.GetMessage(sUpdate), false);
            }
            return view;
        }

        private ViewForm ShowDocument(DevDocument document)
        {
            // Only documents shown after InitCommunicationWithSPM get the project-manager
            // callbacks; earlier ones keep whatever they had.
            if (commWithSPM != null)
            {
                document.SendFileModified = commWithSPM.SendFileModified;
                document.SendFileSaved = commWithSPM.SendFileSaved;
            }
            ViewForm view = new ViewForm(this, document);
            view.MdiParent = this;
            view.WindowState = FormWindowState.Maximized;
            view.Show();
            return view;
        }

        private void menuFileNew_Click(object sender, EventArgs e)
        {
            string sType = ChooseDeviceType(null);
            if (sType != null)
            {
                NewFile(sType, null);
            }
        }

        /// <returns>the device type chosen among the templates' devices, null when cancelled</returns>
        private string ChooseDeviceType(string sPreselected)
        {
            using (Form form = new Form())
            {
                SelectorWindow.SelectorWindow selector = new SelectorWindow.SelectorWindow();
                selector.Dock = DockStyle.Fill;
                selector.BeginUpdate();
                // The devices of these seven controller categories are listed, grouped by family.
                foreach (string sCategory in new string[] { DevDocument.sCONTROLLER_CLASSIC, DevDocument.sCONTROLLER_BUES, DevDocument.sCONTROLLER_ETHERNETRIO, DevDocument.sCONTROLLER_SMARTRIO, DevDocument.sCONTROLLER_XX7, DevDocument.sCONTROLLER_ELINE, DevDocument.sCONTROLLER_IRM })
                {
                    foreach (LanverexObjectData device in objectManager.GetMultipleObjectsData(null, sCategory))
                    {
                        // The family is the name's first dot-separated part: "A.B.C" gives "A".
                        string sFamily = device.Name.Split('.')[0];
                        // When the templates hold no entry for the family, a new one named after
                        // it is used as the group.
                        LanverexObjectData family = objectManager.GetObjectData(sFamily) ?? new LanverexObjectData(sFamily, sFamily);
                        // GetCategory is checked first so each family gets a single group however
                        // many of its devices follow.
                        selector.AddObject(selector.GetCategory(family) ?? selector.AddCategory(family), device);
                    }
                }
                selector.menuItemExpand_Click(null, null);
                selector.EndUpdate();
                // Preselection shows the current type when changing a device's type.
                if (sPreselected != null)
                {
                    selector.SelectObject(sPreselected);
                }
                // The choice is taken while the dialog is open: once closed, Mono's tree reports its
                // first selection again.
                LanverexObjectData selected = null;
                // Double-clicks on a group carry no object data and are ignored; an object closes
                // the dialog with OK at once.
                selector.DoubleClickEvent += (s, e) => { if (e.ObjectData != null) { selected = e.ObjectData; form.DialogResult = DialogResult.OK; } };
                Button buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                // The selection is read at click time; OK with nothing selected leaves selected
                // null, which is returned as null.
                buttonOK.Click += (s, e) => selected = selector.GetSelectedObject();
                form.Controls.Add(selector);
                form.Controls.Add(buttonOK);
                form.AcceptButton = buttonOK;
                form.Text = GetMessage("@DeviceSelection", "Device selection");
                form.ClientSize = new Size(360, 400);
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowInTaskbar = false;
                // Cancel or closing the window returns null without looking at selected.
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }
                return selected == null ? null : selected.Name;
            }
        }

        private void menuFileOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Lanverex PG5 Device Configuration Files (*.saiadev)|*.saiadev|All Files (*.*)|*.*";
                // Starts in the PG5 projects folder.
                dlg.InitialDirectory = LanverexLib.GetLanverexPG5ProjectsDirectory();
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    OpenFile(dlg.FileName);
                }
            }
        }

        private void menuFileSave_Click(object sender, EventArgs e)
        {
            if (ActiveView != null)
            {
                ActiveView.Document.Save(false, false);
            }
        }

        private void menuFileSaveAs_Click(object sender, EventArgs e)
        {
            if (ActiveView != null)
            {
                ActiveView.Document.SaveAs(true, false);
            }
        }

        #endregion

        #region Edit and device commands

        private void menuEdit_DropDownOpening(object sender, EventArgs e)
        {
            string sUndo = null, sRedo = null;
            // The enabled state and the described action are computed on each opening, so they
            // match the active view's history at that moment.
            menuEditUndo.Enabled = ActiveView != null && ActiveView.HistoryStack.CanUndo(out sUndo);
            // The out id is translated and appended, giving e.g. "&Undo " plus the action's text;
            // a disabled item keeps the bare label.
            menuEditUndo.Text = menuEditUndo.Enabled ? "&Undo " + languageManager.GetMessage(sUndo) : "&Undo";
            menuEditRedo.Enabled = ActiveView != null && ActiveView.HistoryStack.CanRedo(out sRedo);
            menuEditRedo.Text = menuEditRedo.Enabled ? "&Redo " + languageManager.GetMessage(sRedo) : "&Redo";
        }

        /// <summary>
        /// Runs a command of the active view, if there is one.
        /// </summary>
        private EventHandler OnView(Action<ViewForm> command)
        {
            // ActiveView is read when the item is clicked, not when the menu is built, so one
            // handler follows whichever view is active.
            return (sender, e) =>
            {
                if (ActiveView != null)
                {
                    command(ActiveView);
                }
            };
        }

        /// <summary>
        /// Prints the view's device next; the header names its file, project and CPU (the file
        /// two levels below the project folder).
        /// </summary>
        private void SetPrintView(ViewForm view)
        {
            printManager.Document.ViewForm = view;
            // An unsaved device gives an empty path, and with it an empty CPU and project name.
            string sPath = view.Document.FilePath == null ? string.Empty : Path.GetFullPath(view.Document.FilePath);
            printManager.PrintInfo.FileName = sPath;
            printManager.PrintInfo.CpuName = Path.GetFileNameWithoutExtension(sPath);
            // For "C:\Projects\Plant\CPU1\CPU1.saiadev", CpuName is "CPU1" and ProjectName is
            // "Plant", the folder two levels up.
            printManager.PrintInfo.ProjectName = sPath.Length == 0 ? string.Empty : Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(sPath)));
            StringBuilder sbRegisteredUser = new StringBuilder(1024);
            // Fills the buffer with the registered user's name; on failure the header shows
            // "UNREGISTERED VERSION".
            printManager.PrintInfo.UserName = LanverexLib.SPGGetRegisteredUserName(sbRegisteredUser) ? sbRegisteredUser.ToString() : "UNREGISTERED VERSION";
        }

        private void menuDeviceChangeType_Click(object sender, EventArgs e)
        {
            ViewForm view = ActiveView;
            if (view == null)
            {
                return;
            }
            string sType = ChooseDeviceType(view.Document.DeviceName);
            // Nothing happens when the dialog is cancelled or the same type is chosen again.
            if (sType != null && sType != view.Document.DeviceName)
            {
                view.ChangeDeviceType(sType);
            }
        }

        private void menuDeviceLabels_Click(object sender, EventArgs e)
        {
            if (ActiveView != null)
            {
                ActiveView.EditLabels();
            }
        }

        private void menuDeviceRenumber_Click(object sender, EventArgs e)
        {
            // Acts on the media mapping pane's active list, not on ActiveView.
            if (viewFormMediaMapping1.activeTreeListView != null)
            {
                viewFormMediaMapping1.activeTreeListView.RenumberAddresses();
            }
        }

        /// <summary>
        /// The settings file (.5hw) of the view's device, which names the connection to its
        /// controller, unless its settings may not be moved that way (a message says so). The
        /// device is saved first when bSave asks, or when it has no settings file yet.
        /// </summary>
        /// <returns>the settings file, null when refused or not saved</returns>
        private string SettingsFile(ViewForm view, UpDownloadOptions refused, string sRefusedId, bool bSave)
        {
            // refused names the one direction that blocks this action: downloading refuses
            // UploadOnly, uploading refuses DownloadOnly; NoAccess blocks both.
            UpDownloadOptions allowed = view.Document.CanUpDownloadSettings();
            if (allowed == UpDownloadOptions.NoAccess || allowed == refused)
            {
                languageManager.Show(this, sRefusedId, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            string sIniFile = view.Document.FilePath == null ? null : LanverexLib.ChangeFileExtension(view.Document.FilePath, ".5hw");
            // Download always saves first; upload saves only when there is no path or no settings
            // file yet.
            if (bSave || sIniFile == null || !File.Exists(sIniFile))
            {
                // The view's properties are stored into the document before it is saved.
                view.SaveProperties();
                // A save that fails, or that still leaves no path, ends the request without a
                // message here.
                if (view.Document.Save(false, false) != DevDocument.SaveResult.SUCCESS || view.Document.FilePath == null)
                {
                    return null;
                }
            }
            // Recomputed because a save may have given the device its first path.
            return LanverexLib.ChangeFileExtension(view.Document.FilePath, ".5hw");
        }

        private void menuDeviceDownload_Click(object sender, EventArgs e)
        {
            ViewForm view = ActiveView;
            string sIniFile = view == null ? null : SettingsFile(view, UpDownloadOptions.UploadOnly, "@Download_NotAllowed", true);
            if (sIniFile != null)
            {
                ShowDownloadForm(this, helpManager, view.Document, sIniFile);
            }
        }

        /// <summary>
        /// Downloads the settings of a saved device to its controller: E-line and IRM controllers
        /// take their configuration files (ElineDownloadForm), the others the settings chosen
        /// (DownloadForm).
        /// </summary>
        internal static void ShowDownloadForm(IWin32Window owner, HelpManager helpManager, DevDocument document, string sIniFile)
        {
            ControllerCategory category = DevDocument.GetControllerCategory(document.GetDeviceElement());
            Form form;
            // E-line and IRM share one form, told apart by the compatible type passed in.
            if (category == ControllerCategory.Eline || category == ControllerCategory.Irm)
            {
                form = new Main.ElineDownloadForm(helpManager, sIniFile, category == ControllerCategory.Eline ? Main.ElineDownloadForm.ElineCompatibleType.Eline : Main.ElineDownloadForm.ElineCompatibleType.Irm);
            }
            else
            {
                form = new DownloadForm(document.FilePath, sIniFile, document.GetDeviceElement()) { HelpManager = helpManager };
            }
            // Disposes whichever form was built once the dialog closes.
            using (form)
            {
                form.ShowDialog(owner);
            }
        }

        private void menuDeviceUpload_Click(object sender, EventArgs e)
        {
            ViewForm view = ActiveView;
            string sIniFile = view == null ? null : SettingsFile(view, UpDownloadOptions.DownloadOnly, "@Upload_NotAllowed", false);
            if (sIniFile != null)
            {
                view.Upload(sIniFile);
            }
        }

        private void MainForm_MdiChildActivate(object sender, EventArgs e)
        {
            ViewForm view = ActiveView;
            if (view == null)
            {
                // With no view the property grid is emptied; the selector keeps its last content.
                xmlPropertyGrid1.SetProperties(string.Empty, string.Empty, null, null, string.Empty, true);
                return;
            }
            FillSelector(view.Document.DeviceName);
            view.ShowSelectedSlotProperties();
        }

        /// <summary>
        /// Lists the modules of the device's family, by category, to be put into the slots.
        /// </summary>
        internal void FillSelector(string sDeviceName)
        {
            // the device's family, and those of the modules its slots also take
            List<string> families = new List<string> { sDeviceName.Split('.')[0] };
            XmlNode xDevice = objectManager.GetTemplateNode(sDeviceName, ".");
            if (xDevice != null)
            {
                foreach (XmlNode xAllowed in xDevice.SelectNodes("SlotList/Category/Slot/@allowed"))
                {
                    // Each allowed attribute is a semicolon list such as "X.1;Y.2;X.3", reduced to
                    // new families [X, Y]; ToList runs the lazy Except before AddRange changes the
                    // list it reads.
                    families.AddRange(xAllowed.Value.Split(';').Select(sPrefix => sPrefix.Split('.')[0]).Except(families).ToList());
                }
            }
            // Yields a key such as "D;X;Y" that identifies the selector's content.
            string sFamily = string.Join(";", families);
            if (sFamily == sSelectorFamily)
            {
                return;
            }
            sSelectorFamily = sFamily;
            selectorWindow1.BeginUpdate();
            selectorWindow1.Clear();
            // Modules and communication objects of all listed families; a category with no objects
            // gets no group.
            foreach (string sCategory in new string[] { "module", "comm" })
            {
                ArrayList objects = new ArrayList();
                foreach (string sName in families)
                {
                    objects.AddRange(objectManager.GetMultipleObjectsData(sName, sCategory));
                }
                if (objects.Count == 0)
                {
                    continue;
                }
                // The group's label is translated under this form's Name, with the category as its
                // key.
                TreeNode category = selectorWindow1.AddCategory(new LanverexObjectData(sCategory, languageManager.GetMessage(Name, sCategory)));
                foreach (LanverexObjectData data in objects)
                {
                    selectorWindow1.AddObject(category, data);
                }
            }
            selectorWindow1.menuItemExpand_Click(null, null);
            selectorWindow1.EndUpdate();
        }

        private void selectorWindow1_DoubleClickEvent(object sender, SelectorWindow.SelectorEventArgs e)
        {
            // Ignored when a group is double-clicked or no view is open.
            if (e.ObjectData != null && ActiveView != null)
            {
                ActiveView.InsertModule(e.ObjectData.Name);
            }
        }

        #endregion

        /// <summary>
        /// Shows the flags and registers of the device's media mapping as the controller holds them,
        /// in a window of its own: the device goes online through the loader with the [GoOnline]
        /// settings of its .5hw file, and the symbols of its expanded slots are read about once a
        /// second. Closing the window stops the reading and goes offline.
        /// </summary>
        /// <returns>the window, null when the device can't go online</returns>
        public Form ShowOnlineValues(ViewForm view)
        {
            // The .5hw path is derived from the device file, so the device needs a saved path.
            string sCpuPath = LanverexLib.ChangeFileExtension(view.Document.FilePath, ".5hw");
            uint conn = 0;
            tagPCDOPENDATA openData = new tagPCDOPENDATA();
            tagPCDINTERNALDATA internalData = new tagPCDINTERNALDATA();
            // conn is filled by the call and captured for PcdGoOffline; any non-zero result is
            // shown as the error number.
            int n = SloadWrapper.PcdGoOnline(ref conn, sCpuPath, Handle, (uint)SloadWrapper.PcdGoOnlineFlg.None, ref openData, ref internalData);
            if (n != 0)
            {
                SetStatusBarMessage(string.Format(GetMessage("@Online_Failed", "The device can't go online (error {0})."), n), true);
                return null;
            }

            OnlineValueView valueView = new OnlineValueView { Dock = DockStyle.Fill };
            valueView.SetLanguage();
            OnlineSymbolPresenter presenter = new OnlineSymbolPresenter(valueView, view.Document);
            // An interruption only shows a red status message; the window stays open.
            presenter.ConnectionInterrupted += (s, e) => SetStatusBarMessage(GetMessage("@Online_Interrupted", "The connection to the controller is interrupted."), true);
            Form form = new Form { Text = Path.GetFileName(view.Document.FilePath) + " - Online Values", ClientSize = new Size(520, 400), ShowInTaskbar = false };
            form.Controls.Add(valueView);
            // Cycling stops before the symbols are cleared and the connection is closed, so no
            // read runs on a dropped connection.
            form.FormClosed += (s, e) =>
            {
                presenter.StopCycling();
                presenter.ClearSymbols();
                SloadWrapper.PcdGoOffline(ref conn, sCpuPath, Handle, 0);
            };
            // Symbols are loaded before cycling starts and the window is shown.
            presenter.LoadSymbols();
            presenter.StartCycling();
            form.Show(this);
            return form;
        }

        #region Messages and status bar

        /// <returns>the text of a message id ("@Upload_Updating"), sDefault when there is none</returns>
        public string GetMessage(string sId, string sDefault)
        {
            // The leading '@' is dropped for the lookup: "@Ready" is looked up as "Ready" in the
            // "Messages" section.
            return languageManager.GetString("Messages", sId.TrimStart('@')) ?? sDefault;
        }

        /// <summary>
        /// Shows a message in the status bar, in red for an error; null shows the ready text.
        /// </summary>
        public void SetStatusBarMessage(string sMessage, bool bError)
        {
            toolStripStatusLabel1.Text = sMessage ?? GetMessage("@Ready", "Ready");
            toolStripStatusLabel1.ForeColor = bError ? Color.Red : SystemColors.ControlText;
            // Repaints at once, so the text appears even while the UI thread stays busy
            // afterwards.
            statusStrip1.Refresh();
        }

        public void SetLanguage()
        {
            if (languageManager == null)
            {
                languageManager = new LanguageManager(this);
            }
            languageManager.SetControlLanguage(this);
        }

        #endregion

        #region Project manager requests (CommunicationWndWithSPM)

        /// <summary>
        /// Opens the window the project manager talks to, which also serves the command lines of
        /// later starts of the program.
        /// </summary>
        public void InitCommunicationWithSPM()
        {
            // Registers the three request handlers; no request is served before this runs.
            commWithSPM = new CommunicationWndWithSPM(this);
            commWithSPM.IsDeviceOpenRequestEvent += commWithSPM_IsDeviceOpenRequestEvent;
            commWithSPM.OpenDeviceRequestEvent += commWithSPM_OpenDeviceRequestEvent;
            commWithSPM.UpdateSNetConfigRequestEvent += commWithSPM_UpdateSNetConfigRequestEvent;
        }

        // The requests come on the remoting thread: they are handled on the window's.
        private WindowMessageResult commWithSPM_IsDeviceOpenRequestEvent(object sender, MessageFromSPMEventArg args)
        {
            // Invoke blocks the calling thread until the answer is computed on the window's
            // thread: NO when not open, MODIFIED with unsaved changes, otherwise YES.
            return (WindowMessageResult)Invoke(new Func<WindowMessageResult>(() =>
            {
                ViewForm view = FindView(args.Message);
                return view == null ? WindowMessageResult.NO : view.Document.IsModified ? WindowMessageResult.MODIFIED : WindowMessageResult.YES;
            }));
        }

        private WindowMessageResult commWithSPM_OpenDeviceRequestEvent(object sender, MessageFromSPMEventArg args)
        {
            // BeginInvoke returns OK at once; whether the file then opens is not reported back.
            BeginInvoke(new Action(() => OpenFile(args.Message)));
            return WindowMessageResult.OK;
        }

        private WindowMessageResult commWithSPM_UpdateSNetConfigRequestEvent(object sender, MessageFromSPMEventArg args)
        {
            // Open views are passed along so the update can act on them, the rest on their files.
            BeginInvoke(new Action(() => new UpdateSNetCommandManager().UpdateInViewOrFiles(args.Message, MdiChildren)));
            return WindowMessageResult.OK;
        }

        private ViewForm FindView(string sFilePath)
        {
            // Unlike OpenFile, raw paths are compared without resolving them, ignoring case only;
            // a relative or differently written path finds no view.
            return Views.FirstOrDefault(v => v.Document.FilePath != null && string.Compare(v.Document.FilePath, sFilePath, true) == 0);
        }

        /// <returns>1 when the device file is open, else 0</returns>
        public int CommWithSPM_IsFileOpen(string sFilePath)
        {
            return FindView(sFilePath) != null ? 1 : 0;
        }

        /// <returns>1 when an open device has unsaved changes, else 0</returns>
        public int CommWithSPM_AnyChangedFiles()
        {
            return Views.Any(v => v.Document.IsModified) ? 1 : 0;
        }

        /// <summary>
        /// Asks to save each changed device.
        /// </summary>
        /// <returns>1 when each was saved or its changes dropped, 0 when cancelled</returns>
        public int CommWithSPM_SaveModifiedFiles()
        {
            // The list is copied first; the first cancel stops the loop, leaving later devices
            // unasked and earlier saves in place.
            foreach (ViewForm view in Views.Where(v => v.Document.IsModified).ToList())
            {
                if (view.Document.Save(false, true) == DevDocument.SaveResult.CANCELED)
                {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Shows the definition of a symbol in the media mapping of the device file sTable.
        /// </summary>
        /// <returns>1 when the device is open, else 0</returns>
        public int CommWithSPM_GotoSymbolDefinition(string sSymbol, string sTable)
        {
            ViewForm view = FindView(sTable);
            if (view == null)
            {
                return 0;
            }
            // Activating first makes this view the active child, which the mapping pane follows,
            // before the symbol is searched.
            view.Activate();
            viewFormMediaMapping1.FocusAndSelectSymbolDefinition(sSymbol);
            return 1;
        }

        /// <summary>
        /// Renames, in each open device, the symbols renamed in the rename file of the project.
        /// </summary>
        public int CommWithSPM_RenameSymbolDefinition(string sRenameFile, string sOptions)
        {
            foreach (ViewForm view in Views.Where(v => v.Document.FilePath != null))
            {
                // Only the active view gets the property grid's manager; others get null. The
                // result is always 1.
                view.Document.RenameSymbolDefinition(view.Document.FilePath, sRenameFile, view == ActiveView ? xmlPropertyGrid1.xPropManager : null);
            }
            return 1;
        }

        #endregion

        /// <summary>
        /// Returns the item so callers can set shortcut keys or keep it in a field.
        /// </summary>
        private ToolStripMenuItem AddMenu(ToolStripMenuItem parent, string sText, EventHandler onClick)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(sText);
            if (onClick != null)
            {
                item.Click += onClick;
            }
            else
            {
                // A job of a later part of the configurator.
                item.Enabled = false;
            }
            parent.DropDownItems.Add(item);
            return item;
        }

        /// <summary>
        /// Builds all menus and panes in code. Undo, Redo and IO Handling are refreshed when their
        /// menus open. Docked controls are laid out from the last added, so the menu and status
        /// strips take the full width first, then the selector, grid and mapping pane, each with
        /// its splitter added just before it so the splitter sits on the pane's inner edge.
        /// </summary>
        private void InitializeComponent()
        {
            menuStrip1 = new MenuStrip();
            statusStrip1 = new StatusStrip();
            toolStripStatusLabel1 = new ToolStripStatusLabel();
            xmlPropertyGrid1 = new XmlPropertyGrid.XmlPropertyGrid();
            viewFormMediaMapping1 = new ViewFormMediaMapping();
            selectorWindow1 = new SelectorWindow.SelectorWindow();
            SuspendLayout();

            ToolStripMenuItem menuFile = new ToolStripMenuItem("&File");
            AddMenu(menuFile, "&New...", menuFileNew_Click).ShortcutKeys = Keys.Control | Keys.N;
            AddMenu(menuFile, "&Open...", menuFileOpen_Click).ShortcutKeys = Keys.Control | Keys.O;
            AddMenu(menuFile, "&Save", menuFileSave_Click).ShortcutKeys = Keys.Control | Keys.S;
            AddMenu(menuFile, "Save &As...", menuFileSaveAs_Click);
            AddMenu(menuFile, "&Close", OnView(v => v.Close()));
            menuFile.DropDownItems.Add(new ToolStripSeparator());
            AddMenu(menuFile, "Print Pre&view...", OnView(v => { SetPrintView(v); printManager.ShowPrintPreview(this); }));
            AddMenu(menuFile, "&Print...", OnView(v => { SetPrintView(v); printManager.ShowPrintDialog(); }));
            AddMenu(menuFile, "Page Set&up...", (s, e) => printManager.ShowPrintSetup());
            AddMenu(menuFile, "&Export to Excel...", OnView(v => { using (ExportForm form = new ExportForm(v.Document, helpManager)) form.ShowDialog(this); }));
            menuFile.DropDownItems.Add(new ToolStripSeparator());
            AddMenu(menuFile, "E&xit", (s, e) => Close());

            ToolStripMenuItem menuEdit = new ToolStripMenuItem("&Edit");
            menuEdit.DropDownOpening += menuEdit_DropDownOpening;
            menuEditUndo = AddMenu(menuEdit, "&Undo", OnView(v => v.HistoryStack.Undo()));
            menuEditUndo.ShortcutKeys = Keys.Control | Keys.Z;
            menuEditRedo = AddMenu(menuEdit, "&Redo", OnView(v => v.HistoryStack.Redo()));
            menuEditRedo.ShortcutKeys = Keys.Control | Keys.Y;
            menuEdit.DropDownItems.Add(new ToolStripSeparator());
            AddMenu(menuEdit, "Cu&t Symbols", viewFormMediaMapping1.EditCut_Click);
            AddMenu(menuEdit, "&Copy Symbols", viewFormMediaMapping1.EditCopy_Click);
            AddMenu(menuEdit, "&Paste Symbols", viewFormMediaMapping1.EditPaste_Click);
            AddMenu(menuEdit, "&Delete Symbols", viewFormMediaMapping1.EditDelete_Click);
            menuEdit.DropDownItems.Add(new ToolStripSeparator());
            AddMenu(menuEdit, "&Insert Module", OnView(v => { if (selectorWindow1.GetSelectedObject() != null) v.InsertModule(selectorWindow1.GetSelectedObject().Name); }));
            AddMenu(menuEdit, "Move &Up", OnView(v => v.MoveModule(true)));
            AddMenu(menuEdit, "Move Do&wn", OnView(v => v.MoveModule(false)));
            AddMenu(menuEdit, "Delete &Module", OnView(v => v.DeleteModule()));
            AddMenu(menuEdit, "Remove E&xpansion", OnView(v => v.RemoveExpansion()));

            ToolStripMenuItem menuDevice = new ToolStripMenuItem("&Device");
            AddMenu(menuDevice, "Change Device &Type...", menuDeviceChangeType_Click);
            AddMenu(menuDevice, "&Renumber Media Addresses...", menuDeviceRenumber_Click);
            ToolStripMenuItem menuDeviceIOHandling = AddMenu(menuDevice, "&IO Handling", OnView(v => v.SetIOHandlingEnable(!v.IOHandlingEnabled)));
            menuDevice.DropDownOpening += (s, e) => menuDeviceIOHandling.Checked = ActiveView != null && ActiveView.IOHandlingEnabled;
            menuDevice.DropDownItems.Add(new ToolStripSeparator());
            AddMenu(menuDevice, "&Labels...", menuDeviceLabels_Click);
            AddMenu(menuDevice, "&Online Values", OnView(v => ShowOnlineValues(v)));
            menuDevice.DropDownItems.Add(new ToolStripSeparator());
            AddMenu(menuDevice, "&Download Settings...", menuDeviceDownload_Click);
            AddMenu(menuDevice, "&Upload Settings...", menuDeviceUpload_Click);

            ToolStripMenuItem menuHelp = new ToolStripMenuItem("&Help");
            AddMenu(menuHelp, "&Contents", (s, e) => helpManager.ShowTopic(this, sHELPTOPIC));

            menuStrip1.Items.AddRange(new ToolStripItem[] { menuFile, menuEdit, menuDevice, menuHelp });
            menuStrip1.Name = "menuStrip1";

            statusStrip1.Items.Add(toolStripStatusLabel1);
            statusStrip1.Name = "statusStrip1";

            selectorWindow1.Dock = DockStyle.Left;
            selectorWindow1.Width = 200;
            selectorWindow1.Name = "selectorWindow1";
            selectorWindow1.AllowCopy = true;
            selectorWindow1.DoubleClickEvent += selectorWindow1_DoubleClickEvent;

            xmlPropertyGrid1.Dock = DockStyle.Right;
            xmlPropertyGrid1.Width = 320;
            xmlPropertyGrid1.Name = "xmlPropertyGrid1";

            viewFormMediaMapping1.Dock = DockStyle.Bottom;
            viewFormMediaMapping1.Height = 260;

            Splitter splitterBottom = new Splitter { Dock = DockStyle.Bottom };
            Splitter splitterRight = new Splitter { Dock = DockStyle.Right };
            Splitter splitterLeft = new Splitter { Dock = DockStyle.Left };

            IsMdiContainer = true;
            ClientSize = new Size(1200, 860);
            Controls.Add(splitterBottom);
            Controls.Add(viewFormMediaMapping1);
            Controls.Add(splitterRight);
            Controls.Add(xmlPropertyGrid1);
            Controls.Add(splitterLeft);
            Controls.Add(selectorWindow1);
            Controls.Add(statusStrip1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "MainForm";
            Text = sTITLE;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
