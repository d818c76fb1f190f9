using System;
using System.Windows.Forms;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.SelectorWindow
{
	/// <summary>
	/// The object a selector event is about.
	/// </summary>
	public class SelectorEventArgs : EventArgs
	{
		public LanverexObjectData ObjectData;

		public SelectorEventArgs(LanverexObjectData objectData)
		{
			ObjectData = objectData;
		}
	}

	/// <summary>
	/// A tree of template objects grouped under categories: a category node and each object node
	/// carry their LanverexObjectData in Tag. An object is chosen by selecting it, double-clicking
	/// it, or (with AllowCopy) dragging a copy of it out.
	/// </summary>
	public class SelectorWindow : UserControl
	{
		public delegate void DoubleClick_Event(object sender, SelectorEventArgs e);
		public delegate void SelectorHelpRequest_Event(object sender, HelpEventArgs hlpevent);

		public event DoubleClick_Event DoubleClickEvent;
		public event SelectorHelpRequest_Event SelectorHelpRequestEvent;

		/// <summary>
		/// Whether an object may be dragged out of the tree as a copy.
		/// </summary>
		public bool AllowCopy { get; set; }

		private readonly TreeView tree = new TreeView();

		public SelectorWindow()
		{
			tree.Dock = DockStyle.Fill;
			tree.HideSelection = false;
			tree.ContextMenu = new ContextMenu(new MenuItem[] { new MenuItem("Expand all", menuItemExpand_Click) });
			tree.NodeMouseDoubleClick += delegate (object sender, TreeNodeMouseClickEventArgs e)
			{
				if (DoubleClickEvent != null && e.Node.Parent != null)
				{
					DoubleClickEvent(this, new SelectorEventArgs((LanverexObjectData)e.Node.Tag));
				}
			};
			tree.ItemDrag += delegate (object sender, ItemDragEventArgs e)
			{
				TreeNode node = (TreeNode)e.Item;
				if (AllowCopy && node.Parent != null)
				{
					DoDragDrop(node.Tag, DragDropEffects.Copy);
				}
			};
			tree.HelpRequested += delegate (object sender, HelpEventArgs e)
			{
				if (SelectorHelpRequestEvent != null)
				{
					SelectorHelpRequestEvent(this, e);
				}
			};
			Controls.Add(tree);
		}

		public void BeginUpdate()
		{
			tree.BeginUpdate();
		}

		public void EndUpdate()
		{
			tree.EndUpdate();
		}

		/// <returns>the node of the category, null when it was not added</returns>
		public TreeNode GetCategory(LanverexObjectData category)
		{
			foreach (TreeNode node in tree.Nodes)
			{
				if (((LanverexObjectData)node.Tag).Name == category.Name)
				{
					return node;
				}
			}
			return null;
		}

		public TreeNode AddCategory(LanverexObjectData category)
		{
			TreeNode node = tree.Nodes.Add(category.Desc);
			node.Tag = category;
			return node;
		}

		public TreeNode AddObject(TreeNode category, LanverexObjectData objectData)
		{
			TreeNode node = category.Nodes.Add(objectData.Desc);
			node.Tag = objectData;
			return node;
		}

		/// <summary>
		/// Selects the object of that name, if the tree holds it.
		/// </summary>
		public void SelectObject(string sName)
		{
			foreach (TreeNode category in tree.Nodes)
			{
				foreach (TreeNode node in category.Nodes)
				{
					if (((LanverexObjectData)node.Tag).Name == sName)
					{
						tree.SelectedNode = node;
						return;
					}
				}
			}
		}

		/// <returns>the selected object, null when none or a category is selected</returns>
		public LanverexObjectData GetSelectedObject()
		{
			TreeNode node = tree.SelectedNode;
			return node == null || node.Parent == null ? null : (LanverexObjectData)node.Tag;
		}

		/// <summary>
		/// Expands every category (the handler of the tree's "Expand all" menu item).
		/// </summary>
		public void menuItemExpand_Click(object sender, EventArgs e)
		{
			tree.ExpandAll();
		}
	}
}
