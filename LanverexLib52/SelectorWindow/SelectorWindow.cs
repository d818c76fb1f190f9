using System;
using System.Windows.Forms;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.SelectorWindow
{
	public class SelectorEventArgs : EventArgs
	{
		/// <summary>
		/// The object double-clicked, null for a category.
		/// </summary>
		public LanverexObjectData ObjectData;

		public SelectorEventArgs(LanverexObjectData objectData)
		{
			ObjectData = objectData;
		}
	}

	/// <summary>
	/// A tree of template objects under their categories to pick one from: double-click raises
	/// DoubleClickEvent, and with AllowCopy an object is dragged out as its LanverexObjectData.
	/// </summary>
	public class SelectorWindow : UserControl
	{
		public delegate void DoubleClick_Event(object sender, SelectorEventArgs e);
		public delegate void SelectorHelpRequest_Event(object sender, HelpEventArgs hlpevent);

		public event DoubleClick_Event DoubleClickEvent;
		public event SelectorHelpRequest_Event SelectorHelpRequestEvent;

		private readonly TreeView treeView = new TreeView();

		/// <summary>
		/// Objects may be dragged out (as a copy).
		/// </summary>
		public bool AllowCopy { get; set; }

		public SelectorWindow()
		{
			treeView.Dock = DockStyle.Fill;
			treeView.HideSelection = false;
			treeView.NodeMouseDoubleClick += (s, e) =>
			{
				if (DoubleClickEvent != null)
				{
					DoubleClickEvent(this, new SelectorEventArgs(e.Node.Tag as LanverexObjectData));
				}
			};
			treeView.ItemDrag += (s, e) =>
			{
				LanverexObjectData data = ((TreeNode)e.Item).Tag as LanverexObjectData;
				if (AllowCopy && data != null)
				{
					treeView.DoDragDrop(data, DragDropEffects.Copy);
				}
			};
			treeView.HelpRequested += (s, e) =>
			{
				if (SelectorHelpRequestEvent != null)
				{
					SelectorHelpRequestEvent(this, e);
				}
			};
			Controls.Add(treeView);
		}

		public void BeginUpdate()
		{
			treeView.BeginUpdate();
		}

		public void EndUpdate()
		{
			treeView.EndUpdate();
		}

		/// <summary>
		/// Removes every category and object.
		/// </summary>
		public void Clear()
		{
			treeView.Nodes.Clear();
		}

		/// <returns>the node of the category, null when it was not added</returns>
		public TreeNode GetCategory(LanverexObjectData categoryData)
		{
			TreeNode[] nodes = treeView.Nodes.Find(categoryData.Name, false);
			return nodes.Length == 0 ? null : nodes[0];
		}

		public TreeNode AddCategory(LanverexObjectData categoryData)
		{
			return treeView.Nodes.Add(categoryData.Name, categoryData.Desc);
		}

		public TreeNode AddObject(TreeNode category, LanverexObjectData objectData)
		{
			TreeNode node = category.Nodes.Add(objectData.Name, objectData.Desc);
			node.Tag = objectData;
			return node;
		}

		/// <summary>
		/// Selects the object of that name, if it is in the tree.
		/// </summary>
		public void SelectObject(string sName)
		{
			TreeNode[] nodes = treeView.Nodes.Find(sName, true);
			if (nodes.Length > 0)
			{
				treeView.SelectedNode = nodes[0];
			}
		}

		/// <returns>the selected object, null when none or a category is selected</returns>
		public LanverexObjectData GetSelectedObject()
		{
			return treeView.SelectedNode == null ? null : treeView.SelectedNode.Tag as LanverexObjectData;
		}

		/// <summary>
		/// Expands every category.
		/// </summary>
		public void menuItemExpand_Click(object sender, EventArgs e)
		{
			treeView.ExpandAll();
		}
	}
}
