/*
 * Shows a modal dialog that lists the symbols whose status is RENAME, one row each with a
 * checkbox, so the user can pick which renames to apply before choosing Rename, Don't Rename, Quit
 * or Cancel. The constructor builds the columns and rows and stores each Symbol in its row's
 * Cells[1].Tag next to the checkbox ButtBox. checkBoxStatChange and updateRenameButton react to
 * box presses by unchecking rows that share the original name and by enabling Rename only while
 * some row is checked. After ShowDialog the caller gets a SaveRenameBoxResult, then reads rows
 * through Count, isRenamingSymbolsSelected and GetRenamingSymbolAt using row indexes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using ElveRo.PG5.Build;
using ElveRo.PG5.XmlTemplateManager;


namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// Dialog box to ask to save and rename public symbols.
    /// </summary>
    public partial class SaveRenameBox : Form, ElveRo.PG5.LanguageManagement.ILanguage
    {
        /// <summary>
        /// Created in the constructor before any text is translated; SetLanguage recreates it if it
        /// is null.
        /// </summary>
        private LanguageManagement.LanguageManager languageManager;

       
        
        /// <summary>
        /// The DialogResult getter never returns UNKNOW; it only maps the button results to the
        /// other four values.
        /// </summary>
        public enum SaveRenameBoxResult
        {
	        CANCEL,
            IGNORE,
            SAVE,
            RENAME,
            UNKNOW
        }

        /// <summary>
        /// CANCELSAVERENAME hides the Quit button; CANCELQUITSAVERENAME shows all four action
        /// buttons.
        /// </summary>
        public enum SaveRenameBoxButtons
        {
            CANCELSAVERENAME,
            CANCELQUITSAVERENAME
        }

        /// <summary>
        /// Width of the first, unlabelled column that holds the checkbox.
        /// </summary>
        private const int CheckboxColWidth = 22;
        private List<RenamingSymbolsManager.Symbol> ListRenamingSymbols;

        /// <summary>
        /// True from the start of the constructor until its last line, and exposed through
        /// IsConstructing.
        /// </summary>
        private bool bIsConstructing;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveRenameBox"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="aRenamingSymbols">A list of renaming symbols.</param>
        public SaveRenameBox(string message, string caption, SaveRenameBoxButtons buttons, MessageBoxIcon icon, List<RenamingSymbolsManager.Symbol> aRenamingSymbols, LanverexObjectManager objectManager)
        {
            bIsConstructing = true;
            languageManager = new LanguageManagement.LanguageManager(this);

            ListRenamingSymbols = aRenamingSymbols;
            
            // Must run before anything below, because the Message and MessageIcon setters and the
            // translation lines write to designer-created controls.
            InitializeComponent();
            this.SuspendLayout();
            
            // For example, a caption of "Main" turns the designer title into "Rename Public Symbol
            // References - Main"; a null or empty caption leaves the title unchanged.
            if (!string.IsNullOrEmpty(caption))
                Text = Text + " - " + caption;
            
			// An empty message hides labelError, and MessageIcon.None hides the icon;
			// SaveRenameBox_Load reads both visibilities to decide whether to stretch the list.
			Message = message;
            MessageIcon = icon;

            //translation
            labelRename.Text = languageManager.GetMessage("Messages", "File_SaveRenameBoxRenamingMessag");
            buttonHelp.Text = languageManager.GetMessage("Messages", "File_SaveRenameBoxButtonHelp");
            buttonRename.Text = languageManager.GetMessage("Messages", "File_SaveRenameBoxButtonRename");
            buttonSaveOnly.Text = languageManager.GetMessage("Messages", "File_SaveRenameBoxButtonSave");
            buttonQuit.Text = languageManager.GetMessage("Messages", "File_SaveRenameBoxButtonExit");
            buttonCancel.Text = languageManager.GetMessage("Messages", "File_SaveRenameBoxButtonCancel");

            // With Quit hidden, SaveRenameBox_Load takes its two-button layout branch.
            if (buttons == SaveRenameBoxButtons.CANCELSAVERENAME)
                buttonQuit.Visible = false;

            // Five columns are added: checkbox, old name, new name, status and location, in that
            // order.
            treeListView.Columns.Add(string.Empty, CheckboxColWidth);
            treeListView.Columns.Add(languageManager.GetMessage("Messages", "File_SaveRenameBoxOldNameHeader"), 224);
            treeListView.Columns.Add(languageManager.GetMessage("Messages", "File_SaveRenameBoxNewNameHeader"), 224);
            treeListView.Columns.Add(languageManager.GetMessage("Messages", "File_SaveRenameBoxStatSymHeader"), 64);
            treeListView.Columns.Add(languageManager.GetMessage("Messages", "File_SaveRenameBoxSlotNumHeader"), 128);
            
            // Only symbols with status RENAME get a row. Row indexes used by the public accessors
            // therefore differ from indexes in aRenamingSymbols whenever that list holds other
            // statuses.
            foreach (var renameSymb in aRenamingSymbols)
            {
                if (renameSymb.stat == RenamingSymbolsManager.SymbolStat.RENAME)
                {
                    var node = treeListView.Nodes.Add(string.Empty);
                    // A row is invalid when PcdIsSymbolValid returns non-zero for either the old
                    // or the new name. Such a row is drawn pink with dark red text, and its box
                    // starts unchecked and disabled.
                    bool isInvalidSymb = (Sasm52.PcdIsSymbolValid(renameSymb.originalName, true) != 0 ||
                        Sasm52.PcdIsSymbolValid(renameSymb.newName, true) != 0);
                        
                    if (isInvalidSymb)
                    {
                        node.BackBrush = Brushes.Pink;
                        node.ForeBrush = Brushes.DarkRed;
                    }
                    else
                        node.ForeBrush = Brushes.Blue;

                    TreeListView.Node.ButtBox buttonBox = new TreeListView.Node.ButtBox();

                    buttonBox.Type = TreeListView.Node.ButtBox.ButtBoxType.CHECK;
                    // A box starts checked only for a plain rename: statInter is NOTHING and both
                    // names are valid. Split-name renames therefore start unchecked and must be
                    // chosen by the user.
                    buttonBox.Checked = ((renameSymb.stat == RenamingSymbolsManager.SymbolStat.RENAME) && (renameSymb.statInter == RenamingSymbolsManager.SymbolInterStat.NOTHING) && !isInvalidSymb);
                    buttonBox.Enabled = !isInvalidSymb;

                    buttonBox.Left = true;
                    buttonBox.ShowAlways = true;
                    buttonBox.PressedMethod = new TreeListView.Node.ButtBox.PressedDelegate(checkBoxStatChange);
                    
                    node.Cells[1].ButtBox = buttonBox;
                    // The Symbol is kept in the Tag. checkBoxStatChange compares Tags by
                    // reference, and GetRenamingSymbolAt casts the Tag back.
                    node.Cells[1].Tag = renameSymb;
                    node.Cells.Add(renameSymb.originalName);
                    node.Cells.Add(renameSymb.newName);

                    string stat = string.Empty;
                    // The loop only lets RENAME symbols through, so the status text is empty
                    // unless statInter is not NOTHING.
                    switch (renameSymb.stat)
                    {
                        case RenamingSymbolsManager.SymbolStat.RENAME:
                            if (renameSymb.statInter != RenamingSymbolsManager.SymbolInterStat.NOTHING)
                            {
                               stat += languageManager.GetMessage("Messages", "File_SaveRenameBoxStatSPLITSYMBNAME");

                               if ((renameSymb.statInter & RenamingSymbolsManager.SymbolInterStat.ONESYMB2MANYSYMBS) != 0)
                               {
                                   buttonBox.PressedMethod = new TreeListView.Node.ButtBox.PressedDelegate(checkBoxStatChange);
                               }
                            }
                            break;
                    }

                    node.Cells.Add(stat);
                    
                    string msg;
                    // Both localized formats get slotNumber, mediaMappingIndex and symbolIndex as
                    // {0}, {1} and {2}. A negative symbolIndex selects the base-location text.
                    if (renameSymb.symbolIndex < 0)
                    {
                        // No media mapping to show
                        msg = languageManager.GetMessage("Messages", "File_SaveRenameBoxBaseSymbolLocation");
                    }
                    else
                    {
                        msg = languageManager.GetMessage("Messages", "File_SaveRenameBoxSymbolLocation");
                    }

                    node.Cells.Add(string.Format(msg,
                                                 renameSymb.slotNumber,
                                                 renameSymb.mediaMappingIndex,
                                                 renameSymb.symbolIndex));
                }
            }

            // Sets Rename's initial state; if every row is invalid or a split rename, the button
            // starts disabled.
            updateRenameButton();

            ResumeLayout(false);

            bIsConstructing = false;
        }
      
        /// <summary>
        /// Updates the rename button.
        /// </summary>
        private void updateRenameButton()
        {
            // Stops at the first checked row. With no rows, Rename stays disabled.
            bool bEnableRenameButton = false;
            for (int i = 0; i < treeListView.Nodes.Count; i++)
            {
                if (this.isRenamingSymbolsSelected(i))
                {
                    bEnableRenameButton = true;
                    break;
                }
            }
            buttonRename.Enabled = bEnableRenameButton;
        }

        /// <summary>
        /// Function to call when a box is checked or unchecked.
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="Tag"></param>
        /// <param name="Index"></param>
        /// <returns></returns>
        private string checkBoxStatChange(ref object Value, object Tag, int Index)
        {
            updateRenameButton();
            // When the pressed box's Value is true, every other row with the same originalName is
            // unchecked. For example, with rows A→B and A→C, checking A→C clears A→B, so one
            // original name keeps at most one chosen rename.
            if ((bool)Value)
            {
                // BeginUpdate and EndUpdate group the unchecking into one repaint.
                treeListView.BeginUpdate();
                RenamingSymbolsManager.Symbol sg = (RenamingSymbolsManager.Symbol)Tag;
                for (int i = 0; i < treeListView.Nodes.Count; i++)
                {
                    // Compares by reference so the pressed row itself is skipped.
                    if (treeListView.Nodes[i].Cells[1].Tag != Tag)
                    {
                        RenamingSymbolsManager.Symbol sp = (RenamingSymbolsManager.Symbol)treeListView.Nodes[i].Cells[1].Tag;
                        if (sg.originalName == sp.originalName)// programs can contain the same public symbols defined in other programs
                        {
                            treeListView.Nodes[i].Cells[1].ButtBox.Checked = false;
                        }
                    }
                }
                treeListView.EndUpdate();
            }
            return null;
        }

        /// <summary>
        /// When this dialog box is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void SaveRenameBox_Load(Object sender, EventArgs args)
        {
            // Aligns Cancel's right edge with the list's right edge. With the designer values (X
            // 13, width 673, button width 75), Cancel lands at X 611. Buttons to its left use 6 px
            // gaps, and a 28 px gap separates Don't Rename from the button on its right.
            buttonCancel.Location = new Point(treeListView.Location.X + treeListView.Size.Width - buttonCancel.PreferredSize.Width, buttonCancel.Location.Y);
            if (buttonQuit.Visible)
            {
                // Three buttons
                buttonQuit.Location   = new Point(buttonCancel.Location.X - 6 - buttonQuit.PreferredSize.Width, buttonQuit.Location.Y);
                buttonSaveOnly.Location = new Point(buttonQuit.Location.X - 28 - buttonSaveOnly.PreferredSize.Width, buttonSaveOnly.Location.Y);
                buttonRename.Location = new Point(buttonSaveOnly.Location.X - 6 - buttonRename.PreferredSize.Width, buttonRename.Location.Y);
            }
            else
            {
                // Two buttons
                buttonSaveOnly.Location = new Point(buttonCancel.Location.X - 28 - buttonSaveOnly.PreferredSize.Width, buttonSaveOnly.Location.Y);
                buttonRename.Location = new Point(buttonSaveOnly.Location.X - 6 - buttonRename.PreferredSize.Width, buttonRename.Location.Y);
            }

            // Adjust list view height if no more message, icon to be displayed
            if ((!pictureBoxIcon.Visible) && (!labelError.Visible))
                treeListView.Size = new Size(treeListView.Size.Width, buttonHelp.Location.Y - 9 - treeListView.Location.Y);
        }

        // public datas/methods
        public int Count
        {
            // Counts rows, meaning only the RENAME-status symbols, not the whole list passed to
            // the constructor.
            get
            {
                return treeListView.Nodes.Count;
            }
        }

        /// <summary>
        /// Gets the dialog result.
        /// </summary>
        /// <value>The dialog result.</value>
        new public SaveRenameBoxResult DialogResult
        {
            get
            {
                // Quit gives Ignore, which maps to IGNORE. Don't Rename gives No, which maps to
                // SAVE. Rename gives Yes, and Yes or OK map to RENAME. Cancel, Escape and any
                // other result map to CANCEL.
                switch (base.DialogResult)
                {
                    case System.Windows.Forms.DialogResult.Ignore:
                        return SaveRenameBoxResult.IGNORE;
                    case System.Windows.Forms.DialogResult.No:
                        return SaveRenameBoxResult.SAVE;
                    case System.Windows.Forms.DialogResult.OK:
                    case System.Windows.Forms.DialogResult.Yes:
                        return SaveRenameBoxResult.RENAME;
                    default:
                        return SaveRenameBoxResult.CANCEL;
                }
            }
        }

        /// <summary>
        /// The new keyword hides Form.ShowDialog, so a caller holding a plain Form reference gets
        /// the WinForms DialogResult instead of this mapping.
        /// </summary>
        new public SaveRenameBoxResult ShowDialog()
        {
            base.ShowDialog();
            return DialogResult;
        }

        new public SaveRenameBoxResult ShowDialog(IWin32Window owner)
        {
            base.ShowDialog(owner);
            return DialogResult;
        }

        /// <summary>
        /// Determines whether [is renaming symbols selected] [the specified index].
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        /// 	<c>true</c> if [is renaming symbols selected] [the specified index]; otherwise, <c>false</c>.
        /// </returns>
        public bool isRenamingSymbolsSelected(int index)
        {
            // index is a row index in the list, from 0 to Count - 1.
            return treeListView.Nodes[index].Cells[1].ButtBox.Checked;
        }

        /// <summary>
        /// Gets the renaming symbol at.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public RenamingSymbolsManager.Symbol GetRenamingSymbolAt(int index)
        {
            // Returns the same Symbol object that was passed in, not a copy made here.
            return (RenamingSymbolsManager.Symbol)treeListView.Nodes[index].Cells[1].Tag;
        }

        public bool IsConstructing
        {
            get
            {
                return bIsConstructing;
            }
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get
            {
                return labelError.Text;
            }

            set
            {
                // Null and empty both clear and hide the label; a hidden label lets
                // SaveRenameBox_Load give its space to the list.
                if (string.IsNullOrEmpty(value))
                {
                    labelError.Text = string.Empty;
                    labelError.Visible = false;
                }
                else
                {
                    labelError.Text = value;
                    labelError.Visible = true;
                }
            }
        }

        private MessageBoxIcon _IconMessage;

        /// <summary>
        /// Gets or sets the message icon.
        /// </summary>
        /// <value>The message icon.</value>
        public MessageBoxIcon MessageIcon
        {
            get
            {
                return _IconMessage;
            }

            set
            {
                _IconMessage = value;
                // The icon is made visible first, and only the None and default branches hide it
                // again.
                pictureBoxIcon.Visible = true;
                switch (value)
                {
                    case MessageBoxIcon.Asterisk:
                        pictureBoxIcon.Image = Properties.Resources.Asterisk;
                        break;
                    // MessageBoxIcon.Error and Stop share Hand's value, so they also show the
                    // exclamation image. Information shares Asterisk's value, and Warning shares
                    // Exclamation's.
                    case MessageBoxIcon.Hand:
                        pictureBoxIcon.Image = Properties.Resources.Exclamation;
                        break;
                    case MessageBoxIcon.Exclamation:
                        pictureBoxIcon.Image = Properties.Resources.Exclamation;
                        break;
                    case MessageBoxIcon.Question:
                        pictureBoxIcon.Image = Properties.Resources.Question;
                        break;
                    case MessageBoxIcon.None:
                    default:
                        pictureBoxIcon.Visible = false;
                        break;
                }
            }
        }

        public void SetLanguage()
        {
            if (languageManager == null)
                languageManager = new LanguageManagement.LanguageManager(this);

            // Applies the language manager's translations to this form's controls.
            languageManager.SetControlLanguage(this);
        }

        #region Help
        /// <summary>
        /// The same topic opens from the Help button and from F1.
        /// </summary>
        private const string sHELPTOPIC = "TPC_SaveAndRenamePublicSymbols";

        private HelpManagement.HelpManager helpManager;

        /// <summary>
        /// Set-only; while it is left null, both help handlers do nothing.
        /// </summary>
        public HelpManagement.HelpManager HelpManager
        {
            set { helpManager = value; }
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            if (helpManager == null)
                return;

            helpManager.ShowTopic(this, sHELPTOPIC);
        }

        private void SaveRenameBox_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (helpManager == null)
                return;

            helpManager.ShowTopic(this, sHELPTOPIC);
            // Marks the request handled only when a topic was actually shown.
            hlpevent.Handled = true;
        }
        #endregion

        private void treeListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled)
                return;

            Keys key = e.KeyData;

            if (key == Keys.Space)
            {
                // Space
                // Don't process if Ctrl or Shift are pressed
                if ((e.Control == true) || (e.Shift == true))
                    return;

                // With no selection, Space flips only the focused row's box; with neither
                // selection nor focus, the key is left unhandled.
                if (treeListView.SelectedIndices.Count == 0)
                {
                    // If no selection, change the status of the focused node
                    if (treeListView.FocusedNode != null)
                    {
                        treeListView.BeginUpdate();
                        treeListView.FocusedNode.Cells[1].ButtBox.Checked = !treeListView.FocusedNode.Cells[1].ButtBox.Checked;
                        treeListView.EndUpdate();
                        e.SuppressKeyPress = true;
                    }
                    return;
                }

                // Get the state of the checkbox of the first selected row (or focused node)
                // We will change all the nodes to the opposite behaviour
                bool bValueCheckboxes = false;
                // The focused row decides the new state even when it is not selected; the first
                // selected row is used only when nothing has focus.
                if (treeListView.FocusedNode != null)
                {
                    bValueCheckboxes = treeListView.FocusedNode.Cells[1].ButtBox.Checked;
                }
                else
                {
                    bValueCheckboxes = treeListView.Nodes[treeListView.SelectedIndices[0]].Cells[1].ButtBox.Checked;
                }

                // Change all the selection
                treeListView.BeginUpdate();
                // Every selected row gets the opposite of that reference state, so a mixed
                // selection becomes uniform. For example, if the focused row is checked, a checked
                // and an unchecked selected row both end up unchecked.
                for (int i = 0; i < treeListView.SelectedIndices.Count; i++)
                {
                    treeListView.Nodes[treeListView.SelectedIndices[i]].Cells[1].ButtBox.Checked = !bValueCheckboxes;
                }
                treeListView.EndUpdate();
                e.SuppressKeyPress = true;
            }
        }

        private void treeListView_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character code 27 is Escape. Closing a modal form this way leaves DialogResult as
            // Cancel, so ShowDialog returns CANCEL.
            if (e.KeyChar == 27)
                Close();
        }
    }
}
