// STAND-IN for the rows of the third-party tree-list control TreeListView, which can't be had here:
// Node (one row, with child rows shown while it is expanded), its cells (numbered from 1; cell 1 is
// the node's own text), the check boxes and buttons a cell can hold, and the collections of nodes
// and cells. Only the members the configurator calls are here; the control is in TreeListView.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TreeListView
{
    /// <summary>
    /// How a cell is edited in place. None leaves it read-only; Text and TextBox give a text box;
    /// ComboBox gives a drop-down list of the cell's ComboBoxText; Auto is a ComboBox when the cell
    /// has a ComboBoxText and a text box otherwise.
    /// </summary>
    public enum Editor
    {
        None,
        Auto,
        Text,
        TextBox,
        ComboBox
    }

    /// <summary>
    /// One row of the tree. Node.Text, Editor and ValidateMethod are those of cell 1; BackBrush and
    /// ForeBrush paint every cell of the row that has no brush of its own (null: the control's
    /// colours).
    /// </summary>
    public class Node
    {
        /// <summary>
        /// Checks a cell's value. While the cell is edited it is called with each typed character
        /// (a char): a non-null result refuses the key. When the edit ends it is called with the new
        /// text (a string) and bModified telling whether it differs from the cell's text: the cell
        /// then shows Value as the method left it, and a non-empty result is shown at the cell as an
        /// error. Tag is the cell's Tag, Index the cell's number.
        /// </summary>
        public delegate string ValidateDelegate(ref object Value, object Tag, int Index, bool bModified);

        protected CellCollection cells;
        private NodeCollection childNodes;
        private bool expanded;
        private Brush backBrush;
        private Brush foreBrush;
        internal NodeCollection collection;
        internal ListViewItem row;

        public Node(string text)
        {
            cells = new CellCollection(this);
            cells.Add(text);
        }

        /// <summary>Raised with the node as sender each time Expanded changes.</summary>
        public event EventHandler OnExpandCollapse;

        public object Tag { get; set; }

        /// <summary>Set by the control when an edit changes a cell of this node.</summary>
        public bool Modified { get; set; }

        public CellCollection Cells
        {
            get { return cells; }
        }

        public string Text
        {
            get { return cells[1].Text; }
            set { cells[1].Text = value; }
        }

        public Editor Editor
        {
            get { return cells[1].Editor; }
            set { cells[1].Editor = value; }
        }

        public ValidateDelegate ValidateMethod
        {
            get { return cells[1].ValidateMethod; }
            set { cells[1].ValidateMethod = value; }
        }

        public Brush BackBrush
        {
            get { return backBrush; }
            set { backBrush = value; Redraw(); }
        }

        public Brush ForeBrush
        {
            get { return foreBrush; }
            set { foreBrush = value; Redraw(); }
        }

        public Node ParentNode
        {
            get { return collection == null ? null : collection.owner; }
        }

        /// <summary>The child nodes; null until the first child is added.</summary>
        public NodeCollection ChildNodes
        {
            get { return childNodes; }
        }

        /// <summary>Shows or hides the child rows, then raises OnExpandCollapse.</summary>
        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded == value)
                    return;
                expanded = value;
                TreeListView tree = Tree;
                if (tree != null && Shown)
                    tree.ExpandedChanged(this);
                if (OnExpandCollapse != null)
                    OnExpandCollapse(this, EventArgs.Empty);
            }
        }

        public Node AddChildNode(string text)
        {
            return AddChildNode(new Node(text));
        }

        public Node AddChildNode(Node node)
        {
            if (childNodes == null)
                childNodes = new NodeCollection(this, null);
            return childNodes.Add(node);
        }

        /// <summary>The control the node is in, or null.</summary>
        internal TreeListView Tree
        {
            get
            {
                Node node = this;
                while (node.ParentNode != null)
                    node = node.ParentNode;
                return node.collection == null ? null : node.collection.tree;
            }
        }

        /// <summary>True while the node has a row in the control.</summary>
        internal bool Shown
        {
            get { return row != null && row.ListView != null; }
        }

        internal int Level
        {
            get { return ParentNode == null ? 0 : ParentNode.Level + 1; }
        }

        internal void Redraw()
        {
            TreeListView tree = Tree;
            if (tree != null && Shown)
                tree.Invalidate(true);
        }

        /// <summary>One cell of a row.</summary>
        public class Cell
        {
            private string text;
            private Brush backBrush;
            private Brush foreBrush;
            private ButtBox buttBox;
            internal readonly Node node;
            internal readonly int index;

            internal Cell(Node node, int index)
            {
                this.node = node;
                this.index = index;
            }

            public string Text
            {
                get { return text; }
                set { text = value; node.Redraw(); }
            }

            public object Tag { get; set; }

            /// <summary>None by default: the cell is read-only.</summary>
            public Editor Editor { get; set; }

            public ValidateDelegate ValidateMethod { get; set; }

            /// <summary>The choices of a ComboBox editor, separated by ';'.</summary>
            public string ComboBoxText { get; set; }

            public Brush BackBrush
            {
                get { return backBrush; }
                set { backBrush = value; node.Redraw(); }
            }

            public Brush ForeBrush
            {
                get { return foreBrush; }
                set { foreBrush = value; node.Redraw(); }
            }

            public ButtBox ButtBox
            {
                get { return buttBox; }
                set
                {
                    buttBox = value;
                    if (buttBox != null)
                        buttBox.cell = this;
                    node.Redraw();
                }
            }
        }

        /// <summary>
        /// A check box or push button drawn in a cell. A click on it (when Enabled) toggles Checked
        /// of a CHECK box and then calls PressedMethod with Value the new state (a bool), or the
        /// cell's text for a Button; a non-null result puts Checked back and a non-empty one is shown
        /// as an error.
        /// </summary>
        public class ButtBox
        {
            public enum ButtBoxType
            {
                CHECK,
                Button
            }

            public delegate string PressedDelegate(ref object Value, object Tag, int Index);

            private bool isChecked;
            internal Cell cell;

            public ButtBox()
            {
                Enabled = true;
            }

            public ButtBoxType Type { get; set; }

            public bool Checked
            {
                get { return isChecked; }
                set
                {
                    isChecked = value;
                    if (cell != null)
                        cell.node.Redraw();
                }
            }

            public bool Enabled { get; set; }

            /// <summary>The box takes the whole cell (the cell's text is drawn on it).</summary>
            public bool FillCell { get; set; }

            /// <summary>The box sits at the left of the cell, else at the right.</summary>
            public bool Left { get; set; }

            /// <summary>Drawn on every row, else only on the focused one.</summary>
            public bool ShowAlways { get; set; }

            public PressedDelegate PressedMethod { get; set; }
        }
    }

    /// <summary>The cells of a node, numbered from 1; reading a number past the last adds empty cells up to it.</summary>
    public class CellCollection : IEnumerable<Node.Cell>
    {
        private readonly List<Node.Cell> list = new List<Node.Cell>();
        private readonly Node node;

        internal CellCollection(Node node)
        {
            this.node = node;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public Node.Cell this[int index]
        {
            get
            {
                while (list.Count < index)
                    Add(string.Empty);
                return list[index - 1];
            }
        }

        public Node.Cell Add(string text)
        {
            Node.Cell cell = new Node.Cell(node, list.Count + 1);
            list.Add(cell);
            cell.Text = text;
            return cell;
        }

        /// <summary>The cell of that number, or null when there is none.</summary>
        internal Node.Cell Get(int index)
        {
            return index >= 1 && index <= list.Count ? list[index - 1] : null;
        }

        public IEnumerator<Node.Cell> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    /// <summary>The top nodes of a control, or the children of a node; changes show at once.</summary>
    public class NodeCollection : IEnumerable<Node>
    {
        private readonly List<Node> list = new List<Node>();
        internal readonly Node owner;
        internal readonly TreeListView tree;

        internal NodeCollection(Node owner, TreeListView tree)
        {
            this.owner = owner;
            this.tree = tree;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public Node this[int index]
        {
            get { return list[index]; }
        }

        public Node Add(string text)
        {
            return Insert(list.Count, new Node(text));
        }

        public Node Add(Node node)
        {
            return Insert(list.Count, node);
        }

        public Node Insert(int index, string text)
        {
            return Insert(index, new Node(text));
        }

        public Node Insert(int index, Node node)
        {
            list.Insert(index, node);
            node.collection = this;
            TreeListView control = owner == null ? tree : owner.Tree;
            if (control != null)
                control.NodeInserted(node);
            return node;
        }

        public void RemoveAt(int index)
        {
            Node node = list[index];
            TreeListView control = node.Tree;
            if (control != null)
                control.NodeRemoved(node);
            list.RemoveAt(index);
            node.collection = null;
        }

        public void RemoveAll()
        {
            while (list.Count > 0)
                RemoveAt(list.Count - 1);
        }

        internal int IndexOf(Node node)
        {
            return list.IndexOf(node);
        }

        public IEnumerator<Node> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
