/*
 * Modal dialog for viewing and editing two 32-bit masks, one bit per group row 0–31, with a client
 * column and a server column. The caller sets ClientFlags, ServerFlags, ReadOnly and optionally
 * HelpManager before showing it. On load the bits are spread into the list's cells as "C" or "S"
 * markers, and the checkboxes or double-clicks edit the selected row. OK packs the markers back
 * into the two ints unless the dialog is read-only, while Cancel leaves them as the caller set
 * them. Between load and OK the list cells are the only working copy of the flags.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;

namespace ElveRo.PG5.NetworkGroupsDialog
{
    /// <summary>
    /// Implements ILanguage so that SetLanguage can relabel the form and its column headers through
    /// the LanguageManager.
    /// </summary>
    public class NetworkGroupsDialog : System.Windows.Forms.Form, ILanguage
    {
        //--- Constants ---
        private const string sHELPTOPIC = "TPC_NetworkGroupsDialog";

        //--- ILanguage ---
        private LanguageManager languageManager;
        //--- Attributes ---
        private int iServerFlags;
        private int iClientFlags;
        /// <summary>
        /// Row whose markers the checkboxes mirror. It starts at 0, which matches the row Load
        /// selects first, so the selection handler skips that first change.
        /// </summary>
        private int iSelectedIndex;
        private bool bReadOnly;

        //--- Managers ---
        private HelpManager helpManager;

        private System.ComponentModel.Container components = null;

        //--- Controls ---
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        /// <summary>
        /// Its 32 rows and their "C"/"S" sub-item texts are the state that SetFlags fills and
        /// GetFlags reads.
        /// </summary>
        private System.Windows.Forms.ListView listViewGroups;
        private System.Windows.Forms.ColumnHeader columnHeaderGroup;
        private System.Windows.Forms.ColumnHeader columnHeaderClient;
        private System.Windows.Forms.ColumnHeader columnHeaderServer;
        private System.Windows.Forms.GroupBox groupBoxGroup;
        private System.Windows.Forms.CheckBox checkBoxClient;
        private System.Windows.Forms.CheckBox checkBoxServer;

        //--- Win32 functions ---
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref LVHITTESTINFO lParam);

        //--- Structures ---
        private struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// Passed by reference to the native hit-test message, so the field order and types must
        /// keep the native layout. The POINT is in list client coordinates.
        /// </summary>
        private struct LVHITTESTINFO
        {
            public POINT pt;
            public uint flags;
            public int iItem;
            public int iSubItem;
        }

        //--- Class methods ---
        public NetworkGroupsDialog()
        {
            InitializeComponent();
            SetLanguage();
        }
        //---------------------------------------------------------------
        #region Dialog interface
        //---------------------------------------------------------------
        public int ServerFlags
        {
            get { return iServerFlags; }
            set { iServerFlags = value; }
        }
        //---------------------------------------------------------------
        public int ClientFlags
        {
            get { return iClientFlags; }
            set { iClientFlags = value; }
        }
        //---------------------------------------------------------------
        public bool ReadOnly
        {
            get { return bReadOnly; }
            set { bReadOnly = value; }
        }
        //---------------------------------------------------------------
        public ElveRo.PG5.HelpManagement.HelpManager HelpManager
        {
            set { helpManager = value; }
        }
        //---------------------------------------------------------------        
        private void SetFlags()
        {
            // Bit i maps to row i, least significant first. For example, ClientFlags = 5 (binary
            // 101) puts "C" in rows 0 and 2.
            int sendFlags = iClientFlags;
            int receiveFlags = iServerFlags;

            // Assumes exactly 32 rows exist, as the designer code adds. Because only the low bit
            // is tested each pass, the arithmetic shift of a negative mask still maps bit 31 to
            // row 31.
            for (int i = 0; i < 32; i++)
            {
                listViewGroups.Items[i].SubItems[1].Text = (sendFlags & 0x00000001) > 0 ? "C" : String.Empty;
                listViewGroups.Items[i].SubItems[2].Text = (receiveFlags & 0x00000001) > 0 ? "S" : String.Empty;

                sendFlags >>= 1;
                receiveFlags >>= 1;
            }
        }
        //---------------------------------------------------------------
        private void GetFlags()
        {
            int sendFlags = 0;
            int receiveFlags = 0;

            // Walks from row 31 down to row 0 and shifts left between rows, so row i ends up in
            // bit i. For "C" in rows 0 and 2 only: i=2 gives 1, the shift gives 2, i=1 shifts to
            // 4, and i=0 sets bit 0 for a result of 5.
            for (int i = 31; i >= 0; i--)
            {
                sendFlags = listViewGroups.Items[i].SubItems[1].Text == "C" ? (sendFlags | 0x00000001) : sendFlags;
                receiveFlags = listViewGroups.Items[i].SubItems[2].Text == "S" ? (receiveFlags | 0x00000001) : receiveFlags;

                // Skipping the shift after row 0 is required, because one more shift would double
                // the mask and push row 31 out.
                if (i <= 0) break;

                sendFlags <<= 1;
                receiveFlags <<= 1;
            }

            iClientFlags = sendFlags;
            iServerFlags = receiveFlags;
        }
        #endregion
        //---------------------------------------------------------------
        #region Event handlers
        //---------------------------------------------------------------
        private void NetworkGroupsDialog_Load(object sender, System.EventArgs e)
        {
            SetFlags();

            // Set directly because the selection handler ignores row 0 while iSelectedIndex is
            // still 0.
            checkBoxClient.Checked = listViewGroups.Items[0].SubItems[1].Text == "C";
            checkBoxServer.Checked = listViewGroups.Items[0].SubItems[2].Text == "S";

            listViewGroups.Items[0].Selected = true;
            listViewGroups.Select();

            if (bReadOnly)
            {
                checkBoxClient.Enabled = false;
                checkBoxServer.Enabled = false;
            }
        }
        //---------------------------------------------------------------
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // In read-only mode the properties keep the values the caller supplied.
            if (!bReadOnly) GetFlags();
			
            DialogResult = DialogResult.OK;
        }
        //---------------------------------------------------------------
        private void listViewGroups_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Deselection also raises this event with no selected items, and reselecting the
            // current row needs no refresh, so both cases are filtered out.
            if (listViewGroups.SelectedItems.Count > 0 && iSelectedIndex != listViewGroups.SelectedIndices[0])
            {
                groupBoxGroup.Text = languageManager.GetMessage("@NetworkGroups_Group") + " " + 
                    listViewGroups.SelectedItems[0].SubItems[0].Text;
                checkBoxClient.Checked = listViewGroups.SelectedItems[0].SubItems[1].Text == "C";
                checkBoxServer.Checked = listViewGroups.SelectedItems[0].SubItems[2].Text == "S";
  
                iSelectedIndex = listViewGroups.SelectedIndices[0];
            }
        }
        //---------------------------------------------------------------
        private void checkBoxClient_Click(object sender, System.EventArgs e)
        {
            // By the time Click fires, the checkbox already holds its new state, so that state is
            // written to the tracked row. Select() then gives focus back to the list.
            listViewGroups.Items[iSelectedIndex].SubItems[1].Text = checkBoxClient.Checked ? "C" : String.Empty;
            listViewGroups.Select();
        }
        //---------------------------------------------------------------
        private void checkBoxServer_Click(object sender, System.EventArgs e)
        {
            listViewGroups.Items[iSelectedIndex].SubItems[2].Text = checkBoxServer.Checked ? "S" : String.Empty;
            listViewGroups.Select();
        }
        //---------------------------------------------------------------
        private void listViewGroups_DoubleClick(object sender, System.EventArgs e)
        {
            // Read-only mode blocks edits here, just as Load disables the checkboxes.
            if (bReadOnly) return;

            int iRow, iColumn;

            // MousePosition is in screen coordinates, and the hit test needs list client
            // coordinates.
            if (!HitTest(listViewGroups.PointToClient(new Point(Control.MousePosition.X,
                Control.MousePosition.Y)), out iRow, out iColumn)) return;

            // Only the selected row is toggled, so the checkboxes, which mirror that row, stay in
            // sync.
            if (iRow != iSelectedIndex) return;

            // Column 0 holds the group number and is not editable. The list has three columns, so
            // the branches below always assign checkBoxColumn.
            if (iColumn == 0) return;

            string sNewText = String.Empty;
            CheckBox checkBoxColumn = null;

            if (iColumn == 1)
            {
                sNewText = "C";
                checkBoxColumn = checkBoxClient;
            }
            else if (iColumn == 2)
            {
                sNewText = "S";
                checkBoxColumn = checkBoxServer;
            }

            // Toggles the cell: an existing marker is cleared, and an empty cell gets its column's
            // marker.
            if (!String.IsNullOrEmpty(listViewGroups.Items[iRow].SubItems[iColumn].Text)) 
                sNewText = String.Empty;

            listViewGroups.Items[iRow].SubItems[iColumn].Text = sNewText;
            checkBoxColumn.Checked = !String.IsNullOrEmpty(sNewText);
        }
        #endregion
        //---------------------------------------------------------------
        #region Hittest for ListView
        //---------------------------------------------------------------
        private bool HitTest(Point hitPoint, out int iRow, out int iColumn)
        {
            // The outputs stay -1 and the result stays false unless an acceptable sub-item hit is
            // found.
            iRow = iColumn = -1;
            bool result = false;

            LVHITTESTINFO hitTestInfo = new LVHITTESTINFO();

            hitTestInfo.pt.x = hitPoint.X;
            hitTestInfo.pt.y = hitPoint.Y;

            // A return value of -1 is treated as no hit.
            if (SendMessage(listViewGroups.Handle, 0x1039, 0, ref hitTestInfo) != -1)
            {
                bool bOnItem = ((hitTestInfo.flags & 0x00000001) != 0);
                bool bOnSubItem = ((hitTestInfo.flags & 0x0000000E) != 0);

                // A hit counts only when some bit of 0x0E is set and bit 0x01 is not. Otherwise
                // the method reports false and the double-click is ignored.
                if (bOnSubItem && !bOnItem)
                {
                    iRow = hitTestInfo.iItem;
                    iColumn = hitTestInfo.iSubItem;
                    result = true;
                }
            }

            return result;
        }
        #endregion
        //---------------------------------------------------------------
        #region ILanguage Members of this form.
        //---------------------------------------------------------------
        public void SetLanguage()
        {
            // The manager is created once and reused when SetLanguage is called again.
            if (languageManager == null) languageManager = new LanguageManager(this);
            languageManager.SetControlLanguage(this);

            listViewGroups.Columns[0].Text = languageManager.GetMessage("@NetworkGroups_ColumnTitle0");
            // A width of -2 makes WinForms size the column to its header text, which matters once
            // the header text has been translated.
            listViewGroups.Columns[0].Width = -2;
            listViewGroups.Columns[1].Text = languageManager.GetMessage("@NetworkGroups_ColumnTitle1");
            listViewGroups.Columns[1].Width = -2;
            listViewGroups.Columns[2].Text = languageManager.GetMessage("@NetworkGroups_ColumnTitle2");
            listViewGroups.Columns[2].Width = -2;
        }
        #endregion
        //---------------------------------------------------------------
        #region Help Functions
        //------------------------------------------------------------------
        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            // Without a HelpManager, help does nothing.
            if (helpManager == null) return;
            helpManager.ShowTopic(this, sHELPTOPIC);
        }
        //-----------------------------------------------------------------
        private void NetworkGroupsDialog_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            if (helpManager == null) return;
            helpManager.ShowTopic(this, sHELPTOPIC);
            // The event is marked handled only after the topic has been shown, so with no manager
            // the default help processing continues.
            hlpevent.Handled = true;
        }
        #endregion
        //---------------------------------------------------------------
        #region Designer generated code
        //---------------------------------------------------------------
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Child controls are disposed through base.Dispose, because they are in the form's
                // Controls collection.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.listViewGroups = new System.Windows.Forms.ListView();
            this.columnHeaderGroup = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderClient = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderServer = new System.Windows.Forms.ColumnHeader();
            this.groupBoxGroup = new System.Windows.Forms.GroupBox();
            this.checkBoxServer = new System.Windows.Forms.CheckBox();
            this.checkBoxClient = new System.Windows.Forms.CheckBox();
            this.groupBoxGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonHelp.Location = new System.Drawing.Point(12, 350);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(75, 23);
            this.buttonHelp.TabIndex = 6;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(201, 350);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOK.Location = new System.Drawing.Point(120, 350);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // listViewGroups
            // 
            this.listViewGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderGroup,
            this.columnHeaderClient,
            this.columnHeaderServer});
            this.listViewGroups.FullRowSelect = true;
            this.listViewGroups.GridLines = true;
            this.listViewGroups.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            new System.Windows.Forms.ListViewItem(new string[] {
                        "0",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "1",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "2",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "3",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "4",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "5",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "6",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "7",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "8",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "9",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "10",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "11",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "12",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "13",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "14",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "15",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "16",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "17",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "18",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "19",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "20",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "21",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "22",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "23",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "24",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "25",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "26",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "27",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "28",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "29",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "30",
                        "",
                        ""}, -1),
            new System.Windows.Forms.ListViewItem(new string[] {
                        "31",
                        "",
                        ""}, -1)});
            this.listViewGroups.Location = new System.Drawing.Point(13, 13);
            this.listViewGroups.MultiSelect = false;
            this.listViewGroups.Name = "listViewGroups";
            this.listViewGroups.Size = new System.Drawing.Size(162, 321);
            this.listViewGroups.TabIndex = 9;
            this.listViewGroups.UseCompatibleStateImageBehavior = false;
            this.listViewGroups.View = System.Windows.Forms.View.Details;
            this.listViewGroups.SelectedIndexChanged += new System.EventHandler(this.listViewGroups_SelectedIndexChanged);
            this.listViewGroups.DoubleClick += new System.EventHandler(this.listViewGroups_DoubleClick);
            // 
            // columnHeaderGroup
            // 
            this.columnHeaderGroup.Text = "Group";
            this.columnHeaderGroup.Width = 46;
            // 
            // columnHeaderClient
            // 
            this.columnHeaderClient.Text = "Client";
            this.columnHeaderClient.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.columnHeaderClient.Width = 40;
            // 
            // columnHeaderServer
            // 
            this.columnHeaderServer.Text = "Server";
            this.columnHeaderServer.Width = 43;
            // 
            // groupBoxGroup
            // 
            this.groupBoxGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxGroup.Controls.Add(this.checkBoxServer);
            this.groupBoxGroup.Controls.Add(this.checkBoxClient);
            this.groupBoxGroup.Location = new System.Drawing.Point(186, 8);
            this.groupBoxGroup.Name = "groupBoxGroup";
            this.groupBoxGroup.Size = new System.Drawing.Size(94, 67);
            this.groupBoxGroup.TabIndex = 10;
            this.groupBoxGroup.TabStop = false;
            this.groupBoxGroup.Text = "Group";
            // 
            // checkBoxServer
            // 
            this.checkBoxServer.Location = new System.Drawing.Point(14, 43);
            this.checkBoxServer.Name = "checkBoxServer";
            this.checkBoxServer.Size = new System.Drawing.Size(65, 15);
            this.checkBoxServer.TabIndex = 1;
            this.checkBoxServer.Text = "Server";
            this.checkBoxServer.Click += new System.EventHandler(this.checkBoxServer_Click);
            // 
            // checkBoxClient
            // 
            this.checkBoxClient.Location = new System.Drawing.Point(14, 20);
            this.checkBoxClient.Name = "checkBoxClient";
            this.checkBoxClient.Size = new System.Drawing.Size(65, 15);
            this.checkBoxClient.TabIndex = 0;
            this.checkBoxClient.Text = "Client";
            this.checkBoxClient.Click += new System.EventHandler(this.checkBoxClient_Click);
            // 
            // NetworkGroupsDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(292, 384);
            this.Controls.Add(this.groupBoxGroup);
            this.Controls.Add(this.listViewGroups);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(308, 420);
            this.Name = "NetworkGroupsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TCP/IP Network Groups";
            this.Load += new System.EventHandler(this.NetworkGroupsDialog_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.NetworkGroupsDialog_HelpRequested);
            this.groupBoxGroup.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
