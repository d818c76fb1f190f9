// STAND-IN for the third-party tree-list control TreeListView, which can't be had here. It is a
// Windows Forms ListView in Details view that paints its rows itself: each shown Node is one
// ListViewItem (its Tag is the node), indented under its parent with a +/- button, so selection,
// SelectedItems/SelectedIndices, ItemSelectionChanged, columns and context menus are the ListView's
// own. Cells are edited in place with a TextBox or ComboBox (Node.Cell.Editor) and checked by the
// cell's ValidateMethod; check boxes and buttons in cells call their PressedMethod. Only the members
// the configurator calls are here; the nodes are in Node.cs.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TreeListView
{
    /// <summary>
    /// A tree of Nodes shown as rows of cells under the Columns. Column c shows cell c + 1 when
    /// NoButtonColumn is set; otherwise column 0 holds only the tree's +/- buttons and column c shows
    /// cell c. The first column is indented by the node's depth unless ListMode is set.
    /// Keys: Up/Down and the mouse select rows (ListView); Left/Right move the focused cell, and on
    /// the first cell collapse/expand; +/- collapse/expand; F2 or Enter edits the focused cell, and a
    /// typed character starts editing it with that character; Ctrl+A selects all (SelectAllEnabled).
    /// A click on the focused cell or a double click edits a cell; a double click elsewhere expands
    /// or collapses. In the editor Enter accepts, Escape cancels, Tab accepts and edits the next
    /// editable cell of the row (unless TabExits), and leaving it accepts a changed text.
    /// </summary>
    public class TreeListView : ListView
    {
        private const int Indent = 16;
        private readonly NodeCollection nodes;
        private readonly ToolTip errorTip = new ToolTip();
        private Node.Cell dropHighlightCell;
        private Control editor;
        private Node.Cell editCell;
        private int focusCell = 1;
        private int updating;
        private bool focusPending;
        private ListViewItem pendingFocus;

        public TreeListView()
        {
            nodes = new NodeCollection(null, this);
            View = View.Details;
            OwnerDraw = true;
            FullRowSelect = true;
            DropHighlightBackBrush = Color.MistyRose;
            FocusRectangleColor = Color.Black;
            GridColor = SystemColors.ButtonShadow;
            SelectedCellFocusedBackColor = Color.White;
            SelectedCellNotFocusedBackColor = Color.LightBlue;
            SelectedEditableCellBackColor = Color.White;
            SelectionBackColor = SystemColors.Highlight;
            SelectionForeColor = SystemColors.HighlightText;
            TreeColor = Color.Black;
        }

        public NodeCollection Nodes
        {
            get { return nodes; }
        }

        /// <summary>The node of the focused row; setting it expands its parents, then focuses, selects and shows its row.</summary>
        public Node FocusedNode
        {
            get
            {
                ListViewItem focused = focusPending ? pendingFocus : FocusedItem;
                return focused == null ? null : focused.Tag as Node;
            }
            set
            {
                for (Node parent = value.ParentNode; parent != null; parent = parent.ParentNode)
                    parent.Expanded = true;
                if (!value.Shown)
                    return;
                SelectedItems.Clear();
                value.row.Selected = true;
                FocusedItem = value.row;
                value.row.EnsureVisible();
            }
        }

        public ImageList CellImageList { get; set; }

        /// <summary>The back colour of DropHighlightCell.</summary>
        public Color DropHighlightBackBrush { get; set; }

        /// <summary>A cell drawn with DropHighlightBackBrush (a drop target), or null.</summary>
        public Node.Cell DropHighlightCell
        {
            get { return dropHighlightCell; }
            set { dropHighlightCell = value; Invalidate(true); }
        }

        public Color FocusRectangleColor { get; set; }

        public Color GridColor { get; set; }

        /// <summary>A flat list: no indentation and no +/- buttons.</summary>
        public bool ListMode { get; set; }

        public bool NoButtonColumn { get; set; }

        public bool SelectAllEnabled { get; set; }

        /// <summary>Back colour of the focused cell of a selected row while the control has the focus.</summary>
        public Color SelectedCellFocusedBackColor { get; set; }

        public Color SelectedCellNotFocusedBackColor { get; set; }

        /// <summary>Back colour of the focused cell of a selected row when the cell is editable.</summary>
        public Color SelectedEditableCellBackColor { get; set; }

        public Color SelectionBackColor { get; set; }

        public Color SelectionForeColor { get; set; }

        /// <summary>Tab in a cell editor leaves the control instead of editing the next cell.</summary>
        public bool TabExits { get; set; }

        /// <summary>The font of the cells' text (null: Font).</summary>
        public Font TextFont { get; set; }

        public Color TreeColor { get; set; }

        #region Rows
        /// <summary>Gives a node just put into a collection its rows when its parent's are shown and expanded.</summary>
        internal void NodeInserted(Node node)
        {
            Node parent = node.ParentNode;
            if (parent != null && !(parent.Shown && parent.Expanded))
            {
                parent.Redraw();
                return;
            }
            int position = node.collection.IndexOf(node);
            int index = 0;
            if (position > 0)
                index = LastShown(node.collection[position - 1]).row.Index + 1;
            else if (parent != null)
                index = parent.row.Index + 1;
            KeepFocus(delegate { InsertRows(node, ref index); }, null);
        }

        internal void NodeRemoved(Node node)
        {
            if (node.Shown)
                KeepFocus(delegate { RemoveRows(node); }, null);
            else if (node.ParentNode != null)
                node.ParentNode.Redraw();
        }

        internal void ExpandedChanged(Node node)
        {
            if (node.ChildNodes == null)
                return;
            KeepFocus(delegate
            {
                BeginUpdate();
                int index = node.row.Index + 1;
                foreach (Node child in node.ChildNodes)
                {
                    if (node.Expanded)
                        InsertRows(child, ref index);
                    else
                        RemoveRows(child);
                }
                EndUpdate();
            }, node);
        }

        private void InsertRows(Node node, ref int index)
        {
            if (node.row == null)
                node.row = new ListViewItem { Tag = node };
            Items.Insert(index++, node.row);
            if (node.Expanded && node.ChildNodes != null)
            {
                foreach (Node child in node.ChildNodes)
                    InsertRows(child, ref index);
            }
        }

        private void RemoveRows(Node node)
        {
            if (node.Expanded && node.ChildNodes != null)
            {
                foreach (Node child in node.ChildNodes)
                    RemoveRows(child);
            }
            if (editCell != null && editCell.node == node)
                EndEdit(false, true);
            Items.Remove(node.row);
        }

        private static Node LastShown(Node node)
        {
            while (node.Expanded && node.ChildNodes != null && node.ChildNodes.Count > 0)
                node = node.ChildNodes[node.ChildNodes.Count - 1];
            return node;
        }

        /// <summary>
        /// Mono's ListView keeps the focused row by its index, so it is set again after rows move:
        /// the same row, or when that went, the collapsed node's row or the row now at its place.
        /// Mono can't set it between BeginUpdate and EndUpdate, so EndUpdate does it then.
        /// </summary>
        private void KeepFocus(MethodInvoker change, Node collapsed)
        {
            ListViewItem focused = focusPending ? pendingFocus : FocusedItem;
            int index = focused == null || focused.ListView != this ? 0 : focused.Index;
            change();
            if (focused != null && focused.ListView != this)
                focused = collapsed != null ? collapsed.row : Items.Count > 0 ? Items[Math.Min(index, Items.Count - 1)] : null;
            pendingFocus = focused;
            focusPending = true;
            if (updating == 0)
                SetPendingFocus();
        }

        private void SetPendingFocus()
        {
            focusPending = false;
            FocusedItem = pendingFocus != null && pendingFocus.ListView == this ? pendingFocus : null;
            pendingFocus = null;
        }

        /// <summary>As ListView.BeginUpdate; changes of the focused row wait for EndUpdate.</summary>
        public new void BeginUpdate()
        {
            updating++;
            base.BeginUpdate();
        }

        public new void EndUpdate()
        {
            base.EndUpdate();
            if (--updating == 0 && focusPending)
                SetPendingFocus();
        }
        #endregion

        #region Geometry
        private int CellIndex(int column)
        {
            return NoButtonColumn ? column + 1 : column;
        }

        private int ColumnOf(int cellIndex)
        {
            return NoButtonColumn ? cellIndex - 1 : cellIndex;
        }

        private static Rectangle CellBounds(ListViewItem item, int column)
        {
            Rectangle row = item.Bounds;
            int x = row.X;
            for (int i = 0; i < column; i++)
                x += item.ListView.Columns[i].Width;
            return new Rectangle(x, row.Y, item.ListView.Columns[column].Width, row.Height);
        }

        /// <summary>The part of a cell right of the indentation and the +/- button.</summary>
        private Rectangle TextBounds(Node node, int column, Rectangle cell)
        {
            if (column != 0 || ListMode)
                return cell;
            int left = Math.Min(cell.X + (node.Level + 1) * Indent, cell.Right);
            return Rectangle.FromLTRB(left, cell.Top, cell.Right, cell.Bottom);
        }

        private static Rectangle ButtBoxBounds(Node.ButtBox box, Rectangle text)
        {
            if (box.FillCell)
                return Rectangle.Inflate(text, -1, -1);
            int size = box.Type == Node.ButtBox.ButtBoxType.CHECK ? 13 : text.Height - 2;
            int x = box.Left ? text.X + 2 : text.Right - size - 2;
            return new Rectangle(x, text.Y + (text.Height - size) / 2, size, size);
        }

        private bool ShowsButtBox(Node.Cell cell)
        {
            return cell != null && cell.ButtBox != null && (cell.ButtBox.ShowAlways || cell.node.row == FocusedItem);
        }

        /// <summary>The node and column under a point of the control, or null.</summary>
        private Node NodeAt(Point point, out int column, out Rectangle bounds)
        {
            column = -1;
            bounds = Rectangle.Empty;
            ListViewItem item = GetItemAt(point.X, point.Y);
            Node node = item == null ? null : item.Tag as Node;
            for (int i = 0; node != null && i < Columns.Count; i++)
            {
                bounds = CellBounds(item, i);
                if (bounds.Contains(point))
                {
                    column = i;
                    return node;
                }
            }
            return null;
        }
        #endregion

        #region Painting
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        /// <summary>Paints the whole row (the sub-items are left unpainted).</summary>
        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            base.OnDrawItem(e);
            Node node = e.Item.Tag as Node;
            if (node == null)
            {
                e.DrawDefault = true;
                return;
            }
            for (int column = 0; column < Columns.Count; column++)
                DrawCell(e.Graphics, node, column, CellBounds(e.Item, column));
        }

        private void DrawCell(Graphics g, Node node, int column, Rectangle bounds)
        {
            int index = CellIndex(column);
            Node.Cell cell = node.Cells.Get(index);
            bool focused = node.row == FocusedItem && index == focusCell;
            Brush back = (cell == null ? null : cell.BackBrush) ?? node.BackBrush;
            Brush fore = (cell == null ? null : cell.ForeBrush) ?? node.ForeBrush;
            Color? backColor = null;
            Color? foreColor = null;
            if (back == null)
                backColor = BackColor;
            if (fore == null)
                foreColor = ForeColor;
            if (cell != null && cell == dropHighlightCell)
                backColor = DropHighlightBackBrush;
            else if (node.row.Selected && focused)
                backColor = Editable(cell) ? SelectedEditableCellBackColor : ContainsFocus ? SelectedCellFocusedBackColor : SelectedCellNotFocusedBackColor;
            else if (node.row.Selected)
            {
                backColor = SelectionBackColor;
                foreColor = SelectionForeColor;
            }
            Fill(g, back, backColor, bounds);

            Rectangle text = TextBounds(node, column, bounds);
            if (column == 0 && !ListMode && node.ChildNodes != null && node.ChildNodes.Count > 0)
                DrawExpandButton(g, node.Expanded, new Rectangle(text.X - Indent, text.Y, Indent, text.Height));
            if (ShowsButtBox(cell))
            {
                Node.ButtBox box = cell.ButtBox;
                Rectangle boxBounds = ButtBoxBounds(box, text);
                ButtonState state = box.Enabled ? ButtonState.Normal : ButtonState.Inactive;
                if (box.Type == Node.ButtBox.ButtBoxType.CHECK)
                    ControlPaint.DrawCheckBox(g, boxBounds, state | (box.Checked ? ButtonState.Checked : ButtonState.Normal));
                else
                    ControlPaint.DrawButton(g, boxBounds, state);
                if (box.FillCell)
                {
                    text = boxBounds;
                    foreColor = box.Enabled ? SystemColors.ControlText : SystemColors.GrayText;
                }
                else if (box.Left)
                    text = Rectangle.FromLTRB(boxBounds.Right + 2, text.Top, text.Right, text.Bottom);
                else
                    text = Rectangle.FromLTRB(text.Left, text.Top, boxBounds.Left - 2, text.Bottom);
            }
            if (cell != null && !string.IsNullOrEmpty(cell.Text))
            {
                using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
                using (Brush own = foreColor.HasValue ? new SolidBrush(foreColor.Value) : null)
                {
                    format.LineAlignment = StringAlignment.Center;
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    if (cell.ButtBox != null && cell.ButtBox.FillCell)
                        format.Alignment = StringAlignment.Center;
                    g.DrawString(cell.Text, TextFont ?? Font, own ?? fore, text, format);
                }
            }
            using (Pen grid = new Pen(GridColor))
            {
                g.DrawLine(grid, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
                g.DrawLine(grid, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
            }
            if (focused && ContainsFocus)
            {
                using (Pen pen = new Pen(FocusRectangleColor) { DashStyle = DashStyle.Dot })
                    g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 2, bounds.Height - 2);
            }
        }

        private static void Fill(Graphics g, Brush brush, Color? color, Rectangle bounds)
        {
            if (!color.HasValue)
            {
                g.FillRectangle(brush, bounds);
                return;
            }
            using (Brush own = new SolidBrush(color.Value))
                g.FillRectangle(own, bounds);
        }

        private void DrawExpandButton(Graphics g, bool expanded, Rectangle bounds)
        {
            Rectangle box = new Rectangle(bounds.X + (bounds.Width - 9) / 2, bounds.Y + (bounds.Height - 9) / 2, 8, 8);
            int middle = box.Y + 4;
            g.FillRectangle(Brushes.White, box);
            using (Pen pen = new Pen(TreeColor))
            {
                g.DrawRectangle(pen, box);
                g.DrawLine(pen, box.X + 2, middle, box.Right - 2, middle);
                if (!expanded)
                    g.DrawLine(pen, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
            }
        }
        #endregion

        #region Mouse and keys
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Mono's ListView moves the focus and the selection after this hook, and may give the
            // focus to its inner item control (see InnerControlFocused).
            ListViewItem previous = FocusedItem;
            int column;
            Rectangle bounds;
            Node node = NodeAt(e.Location, out column, out bounds);
            EndEdit(editor != null && editor.Text != editCell.Text, false);
            base.OnMouseDown(e);
            if (!Focused)
                Focus();
            if (node == null || e.Button != MouseButtons.Left)
                return;
            Rectangle text = TextBounds(node, column, bounds);
            if (column == 0 && !ListMode && e.X < text.X && e.X >= text.X - Indent)
            {
                node.Expanded = !node.Expanded;
                return;
            }
            Node.Cell cell = node.Cells.Get(CellIndex(column));
            if (cell == null)
                return;
            bool again = node.row == previous && cell.index == focusCell;
            focusCell = cell.index;
            Invalidate(true);
            if (ShowsButtBox(cell) && cell.ButtBox.Enabled && ButtBoxBounds(cell.ButtBox, text).Contains(e.Location))
            {
                // the press is for the row clicked, which Mono selects only after this hook
                if (!node.row.Selected)
                    FocusedNode = node;
                Press(cell);
            }
            else if (again && e.Clicks == 1)
                BeginEdit(cell, null);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int column;
            Rectangle bounds;
            Node node = NodeAt(e.Location, out column, out bounds);
            if (node == null || e.Button != MouseButtons.Left || e.X < TextBounds(node, column, bounds).X)
                return;
            Node.Cell cell = node.Cells.Get(CellIndex(column));
            if (ShowsButtBox(cell))
                return;
            if (!BeginEdit(cell, null) && node.ChildNodes != null)
                node.Expanded = !node.Expanded;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            EndEdit(editor != null && editor.Text != editCell.Text, true);
            base.OnMouseWheel(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            Node node = FocusedNode;
            bool expandable = node != null && node.ChildNodes != null && node.ChildNodes.Count > 0 && !ListMode;
            int lastCell = CellIndex(Columns.Count - 1);
            if (node != null && !e.Alt)
            {
                switch (e.KeyCode)
                {
                    case Keys.F2:
                    case Keys.Enter:
                        e.Handled = BeginEdit(node.Cells.Get(focusCell), null);
                        break;
                    case Keys.Add:
                    case Keys.Oemplus:
                    case Keys.Subtract:
                    case Keys.OemMinus:
                        if (expandable)
                            node.Expanded = e.KeyCode == Keys.Add || e.KeyCode == Keys.Oemplus;
                        e.Handled = true;
                        break;
                    case Keys.Left:
                        if (focusCell == 1 && expandable && node.Expanded)
                            node.Expanded = false;
                        else
                            focusCell = Math.Max(1, focusCell - 1);
                        e.Handled = true;
                        break;
                    case Keys.Right:
                        if (focusCell == 1 && expandable && !node.Expanded)
                            node.Expanded = true;
                        else
                            focusCell = Math.Max(1, Math.Min(lastCell, focusCell + 1));
                        e.Handled = true;
                        break;
                }
                Invalidate(true);
            }
            if (e.KeyCode == Keys.A && e.Control && SelectAllEnabled && MultiSelect)
            {
                foreach (ListViewItem item in Items)
                    item.Selected = true;
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            Node node = FocusedNode;
            if (e.Handled || node == null || char.IsControl(e.KeyChar))
                return;
            Node.Cell cell = node.Cells.Get(focusCell);
            if (Kind(cell) == Editor.TextBox && Accepts(cell, e.KeyChar))
                e.Handled = BeginEdit(cell, e.KeyChar.ToString());
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate(true);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate(true);
        }

        /// <summary>A click on a cell's box: toggles a check box, then asks the cell's PressedMethod.</summary>
        private void Press(Node.Cell cell)
        {
            Node.ButtBox box = cell.ButtBox;
            bool wasChecked = box.Checked;
            object value = cell.Text;
            if (box.Type == Node.ButtBox.ButtBoxType.CHECK)
            {
                box.Checked = !wasChecked;
                value = box.Checked;
            }
            string error = box.PressedMethod == null ? null : box.PressedMethod(ref value, cell.Tag, cell.index);
            if (error == null)
                return;
            box.Checked = wasChecked;
            ShowError(cell, error);
        }
        #endregion

        #region Editing
        private static Editor Kind(Node.Cell cell)
        {
            if (cell == null || cell.Editor == Editor.None)
                return Editor.None;
            if (cell.Editor == Editor.ComboBox || (cell.Editor == Editor.Auto && !string.IsNullOrEmpty(cell.ComboBoxText)))
                return Editor.ComboBox;
            return Editor.TextBox;
        }

        private static bool Editable(Node.Cell cell)
        {
            return Kind(cell) != Editor.None;
        }

        private static bool Accepts(Node.Cell cell, char key)
        {
            object value = key;
            return cell.ValidateMethod == null || cell.ValidateMethod(ref value, cell.Tag, cell.index, true) == null;
        }

        /// <summary>Opens the cell's editor over it; false when the cell can't be edited.</summary>
        private bool BeginEdit(Node.Cell cell, string text)
        {
            Editor kind = Kind(cell);
            if (kind == Editor.None || !cell.node.Shown || cell.node.Tree != this)
                return false;
            EndEdit(false, false);
            cell.node.row.EnsureVisible();
            int column = ColumnOf(cell.index);
            if (column < 0 || column >= Columns.Count)
                return false;
            if (kind == Editor.ComboBox)
            {
                ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                box.Items.AddRange(cell.ComboBoxText.Split(';'));
                box.SelectedItem = cell.Text;
                // Closed after the ComboBox's own handling of the choice, which Mono's ComboBox needs.
                box.SelectionChangeCommitted += delegate { BeginInvoke((MethodInvoker)delegate { EndEdit(editor == box, true); }); };
                editor = box;
            }
            else
            {
                TextBox box = new TextBox { Text = text ?? cell.Text };
                box.KeyPress += delegate(object sender, KeyPressEventArgs e)
                {
                    if (editCell != null && !char.IsControl(e.KeyChar) && !Accepts(editCell, e.KeyChar))
                        e.Handled = true;
                };
                editor = box;
            }
            editCell = cell;
            editor.Font = TextFont ?? Font;
            editor.Bounds = TextBounds(cell.node, column, CellBounds(cell.node.row, column));
            editor.PreviewKeyDown += delegate(object sender, PreviewKeyDownEventArgs e) { e.IsInputKey |= e.KeyCode == Keys.Tab && !TabExits; };
            editor.KeyDown += EditorKeyDown;
            editor.Leave += delegate { EndEdit(editor != null && editor.Text != editCell.Text, InnerControlFocused()); };
            Controls.Add(editor);
            editor.BringToFront();
            editor.Focus();
            if (editor is TextBox)
            {
                if (text == null)
                    ((TextBox)editor).SelectAll();
                else
                    ((TextBox)editor).SelectionStart = text.Length;
            }
            return true;
        }

        private void EditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.SuppressKeyPress = true;
                EndEdit(e.KeyCode == Keys.Enter, true);
            }
            else if (e.KeyCode == Keys.Tab)
            {
                e.SuppressKeyPress = true;
                Node.Cell cell = editCell;
                EndEdit(true, true);
                int step = e.Shift ? -1 : 1;
                for (int index = cell.index + step; index >= 1 && index <= cell.node.Cells.Count; index += step)
                {
                    if (BeginEdit(cell.node.Cells[index], null))
                    {
                        focusCell = index;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the editor. On accept the cell's ValidateMethod gets the new text; the cell then
        /// shows the value as the method left it, and an error the method returns is shown at the cell.
        /// </summary>
        private void EndEdit(bool accept, bool refocus)
        {
            Control box = editor;
            Node.Cell cell = editCell;
            if (box == null)
                return;
            editor = null;
            editCell = null;
            string text = box.Text;
            // The list takes the focus before the editor goes, so that Mono doesn't hand it to the
            // ListView's inner item control.
            if (refocus)
                Focus();
            Controls.Remove(box);
            box.Dispose();
            if (!accept)
                return;
            bool modified = text != cell.Text;
            if (modified)
                cell.node.Modified = true;
            object value = text;
            string error = cell.ValidateMethod == null ? null : cell.ValidateMethod(ref value, cell.Tag, cell.index, modified);
            if (value is string)
                cell.Text = (string)value;
            if (error != null)
                ShowError(cell, error);
        }

        /// <summary>
        /// True when Mono's ListView has given the focus to its own inner item control, which raises
        /// none of the list's key events: the list then takes the focus back.
        /// </summary>
        private bool InnerControlFocused()
        {
            IContainerControl container = GetContainerControl();
            Control active = container == null ? null : container.ActiveControl;
            return active != null && active != editor && active.Parent == this;
        }

        private void ShowError(Node.Cell cell, string error)
        {
            if (error.Length == 0)
                return;
            int column = ColumnOf(cell.index);
            Rectangle bounds = cell.node.Shown && column >= 0 && column < Columns.Count ? CellBounds(cell.node.row, column) : Rectangle.Empty;
            errorTip.Show(error, this, bounds.X, bounds.Bottom, 4000);
        }
        #endregion
    }
}
