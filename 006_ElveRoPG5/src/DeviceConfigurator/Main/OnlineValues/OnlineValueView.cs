/*
 * A user control hosting a four-column tree list of slots and their symbols, acting as the view
 * side for the presenter. FillTree rebuilds the top-level slot nodes, UpdateSymbols asks each slot
 * node to refresh, and GetSelectedNodes collects the selected nodes. Menu clicks come back through
 * OnLaunchCommand as the SymbolCommand event. SetLanguage creates the language manager on first
 * use and translates the control, the column headers and the context menu.
 */
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.helper;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues
{
    public class OnlineValueView : UserControl, IOnlineSymbolView, IRootView, ILanguage
    {
        private LanguageManager _langMgr;
        private OnlineValueContextMenu _contextMenu;
        private System.ComponentModel.IContainer components;
        private TreeListView.TreeListView treeListView1;

        public delegate void CommandEventHandler(object sender, string cmd);

        public event CommandEventHandler SymbolCommand;

        public OnlineValueView()
        {
            // treeListView1 must exist before the context menu is attached and the columns are
            // added.
            InitializeComponent();
            InitContextMenu();
            AddHeader();
        }

        private void AddHeader()
        {
            // Column Names double as message ids for SetColumnHeaders, so the headers stay blank
            // until SetLanguage runs.
            treeListView1.Columns.Add(new ColumnHeader { Width = 150, Name = "HeadSlot"});
            treeListView1.Columns.Add(new ColumnHeader { Width = 100, Name = "HeadAddress" });
            treeListView1.Columns.Add(new ColumnHeader { Width = 100, Name = "HeadValue" });
            treeListView1.Columns.Add(new ColumnHeader { Width = 100, Name = "HeadWrite" });
        }

        private void InitContextMenu()
        {
            _contextMenu = new OnlineValueContextMenu(this);

            // handle the show event to prepare the menu to show
            _contextMenu.Opening += (sender, args) =>
                {
                    // The menu is adapted on every opening, so it reflects the selection at the
                    // moment it opens.
                    NodeSelection selection = GetSelectedNodes();
                    UpdateContextMenu(selection.GetSelectionInfo());
                };

            // assign it to the treeview
            treeListView1.ContextMenuStrip = _contextMenu;
        }

        public void UpdateContextMenu(SelectionInfo info)
        {
            _contextMenu.AdaptToSelection(info);
        }

        public void FillTree(SlotCollection slots)
        {
            // Existing nodes are dropped first; one SlotNode per slot is then added at the top
            // level.
            treeListView1.Nodes.RemoveAll();

            foreach (var slot in slots)
            {
                treeListView1.Nodes.Add(new treelistview.SlotNode(slot, this));
            }
        }

        /// <summary>
        /// Selected nodes is a ListView behaviour and therefor it must be informed about the change. The symbols are mapped to the
        /// tag of the Nodes and from there the lv items are extracted.
        /// </summary>
        /// <returns></returns>
        public NodeSelection GetSelectedNodes()
        {
            var selection = new NodeSelection();

            foreach (ListViewItem item in treeListView1.SelectedItems)
            {
                // Items whose Tag is not a tree node are skipped.
                if (item.Tag is TreeListView.Node)
                {
                    selection.Add(item.Tag as TreeListView.Node);
                }
            }
            return selection;
        }

        public void UpdateSymbols()
        {
            for (int i = 0; i < treeListView1.Nodes.Count; i++)
            {
                // Only top-level SlotNodes are visited here; any other node type at that level is
                // skipped.
                var sn = treeListView1.Nodes[i] as treelistview.SlotNode;
                if (sn != null)
                {
                    sn.Update();
                }
           }
        }

        public void OnLaunchCommand(string cmdName)
        {
            // With no subscriber, the command is dropped.
            if (SymbolCommand != null)
            {
                SymbolCommand(this, cmdName);
            }
        }

        /// <summary>
        /// Returns the string for a message id.
        /// </summary>
        public string GetMessage(string msgId)
        {
            // Messages are looked up under the runtime type name; _langMgr exists only after
            // SetLanguage, so calling this earlier fails with a null reference.
            return _langMgr.GetString(GetType().Name, msgId);
        }

        /// <summary>
        /// Changes the language in all controls from this class.
        /// </summary>
        public void SetLanguage()
        {
            // Created lazily here, which is why the context menu's texts can be set only after
            // this point.
            if (_langMgr == null)
                _langMgr = new LanguageManager(this);
            _langMgr.SetControlLanguage(this);

            SetColumnHeaders();
            _contextMenu.SetLanguage();
        }

        private void SetColumnHeaders()
        {
            string id = GetType().Name;

            foreach (ColumnHeader col in treeListView1.Columns)
            {
                if (!string.IsNullOrEmpty(col.Name))
                {
                    col.Text = _langMgr.GetString(id, col.Name);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.treeListView1 = new TreeListView.TreeListView();
            this.SuspendLayout();
            // 
            // treeListView1
            // 
            this.treeListView1.AllowDrop = true;
            this.treeListView1.CellImageList = null;
            this.treeListView1.Dock = DockStyle.Fill;
            this.treeListView1.DropHighlightBackBrush = Color.MistyRose;
            this.treeListView1.DropHighlightCell = null;
            this.treeListView1.FocusRectangleColor = Color.Black;
            this.treeListView1.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.treeListView1.FullRowSelect = true;
            this.treeListView1.GridColor = SystemColors.ButtonShadow;
            this.treeListView1.ListMode = false;
            this.treeListView1.Location = new Point(0, 0);
            this.treeListView1.Name = "treeListView1";
            this.treeListView1.NoButtonColumn = true;
            this.treeListView1.OwnerDraw = true;
            this.treeListView1.SelectedCellFocusedBackColor = Color.White;
            this.treeListView1.SelectedCellNotFocusedBackColor = Color.LightSkyBlue;
            this.treeListView1.SelectedEditableCellBackColor = Color.White;
            this.treeListView1.SelectionBackColor = Color.DodgerBlue;
            this.treeListView1.SelectionForeColor = Color.White;
            this.treeListView1.Size = new Size(150, 150);
            this.treeListView1.TabIndex = 1;
            this.treeListView1.TextFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.treeListView1.TreeColor = Color.Black;
            this.treeListView1.UseCompatibleStateImageBehavior = false;
            this.treeListView1.View = View.Details;
            // 
            // OnlineValueView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.treeListView1);
            this.Name = "OnlineValueView";
            this.ResumeLayout(false);
        }
    }
}
