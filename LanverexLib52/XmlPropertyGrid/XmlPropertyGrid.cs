using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.XmlPropertyGrid
{
	public class XmlPropertyChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The full property list shown, holding the new value.
		/// </summary>
		public readonly XmlNode Properties;

		/// <summary>
		/// The name of the item that changed.
		/// </summary>
		public readonly string PropertyName;

		public XmlPropertyChangedEventArgs(XmlNode xProperties, string sPropertyName)
		{
			Properties = xProperties;
			PropertyName = sPropertyName;
		}
	}

	/// <summary>
	/// Shows and edits a full property list (see LanverexObjectManager.MergePropertiesAndData), one
	/// row per item of each category (see XmlItemDescriptor). An edit writes the item's "Value" in
	/// that list, is kept for Undo, raises the PropTool event the item stands for, then
	/// PropertyValueChanged; the list's owner takes the values into its document.
	/// </summary>
	public class XmlPropertyGrid : UserControl
	{
		public delegate void DelegatePropertyValueChanged(object sender, XmlPropertyChangedEventArgs e);

		public event DelegatePropertyValueChanged PropertyValueChanged;

		public readonly XMLPropertiesManager xPropManager = new XMLPropertiesManager();

		/// <summary>
		/// The help of the property dialogs.
		/// </summary>
		public HelpManager HelpManager { get; set; }

		/// <summary>
		/// The device file, for the property dialogs.
		/// </summary>
		internal string sDeviceFilePath;

		private class Edit
		{
			public XmlElement xItem;
			public string sOldValue;
			public string sNewValue;
		}

		private readonly Label title = new Label();
		private readonly PropertyGrid grid = new PropertyGrid();
		private readonly Stack<Edit> undo = new Stack<Edit>();
		private readonly Stack<Edit> redo = new Stack<Edit>();
		private int splitterPercentage = 50;

		public XmlPropertyGrid()
		{
			title.Dock = DockStyle.Top;
			title.AutoEllipsis = true;
			title.Font = new Font(Font, FontStyle.Bold);
			grid.Dock = DockStyle.Fill;
			grid.PropertySort = PropertySort.Categorized;
			Controls.Add(grid);
			Controls.Add(title);
			xPropManager.refreshTable = grid.Refresh;
		}

		/// <summary>
		/// Shows a property list; the edits of the list shown before can no longer be undone.
		/// </summary>
		/// <param name="sDescription">the title above the rows (the object's description)</param>
		/// <param name="sSlotFullPath">the slot the list belongs to, "" for none</param>
		/// <param name="xProperties">the full property list, edited in place</param>
		/// <param name="xDeviceRoot">the device of the slot, handed to the PropTool events; null
		/// for none</param>
		/// <param name="sDeviceFilePath">the device file, for the property dialogs</param>
		/// <param name="bReadOnly">no row can be edited</param>
		public void SetProperties(string sDescription, string sSlotFullPath, XmlNode xProperties, XmlElement xDeviceRoot, string sDeviceFilePath, bool bReadOnly)
		{
			title.Text = sDescription;
			xPropManager.CurrentSlotFullPath = sSlotFullPath;
			xPropManager.CurrentProperties = xProperties;
			xPropManager.CurrentDeviceRoot = xDeviceRoot;
			this.sDeviceFilePath = sDeviceFilePath;
			undo.Clear();
			redo.Clear();
			grid.SelectedObject = xProperties == null ? null : new XmlItemDescriptor.Rows(this, xProperties, bReadOnly);
			SplitterPositionPercentage = splitterPercentage;
		}

		public bool CanUndo
		{
			get { return undo.Count > 0; }
		}

		public bool CanRedo
		{
			get { return redo.Count > 0; }
		}

		public void Undo()
		{
			Edit edit = undo.Pop();
			redo.Push(edit);
			Write(edit.xItem, edit.sOldValue);
		}

		public void Redo()
		{
			Edit edit = redo.Pop();
			undo.Push(edit);
			Write(edit.xItem, edit.sNewValue);
		}

		/// <summary>
		/// The edit of a row.
		/// </summary>
		internal void ChangeValue(XmlElement xItem, string sValue)
		{
			string sOldValue = XmlItemDescriptor.ValueNode(xItem).InnerText;
			if (sOldValue == sValue)
			{
				return;
			}
			undo.Push(new Edit { xItem = xItem, sOldValue = sOldValue, sNewValue = sValue });
			redo.Clear();
			Write(xItem, sValue);
		}

		internal void Write(XmlElement xItem, string sValue)
		{
			XmlItemDescriptor.ValueNode(xItem).InnerText = sValue;
			string sName = xItem.GetAttribute("name");
			xPropManager.RunNotificationScript(sName);
			if (PropertyValueChanged != null)
			{
				PropertyValueChanged(this, new XmlPropertyChangedEventArgs(xPropManager.CurrentProperties, sName));
			}
			grid.Refresh();
		}

		/// <summary>
		/// The width of the names' column, in pixels.
		/// </summary>
		public int SplitterPosition
		{
			get { return Width * SplitterPositionPercentage / 100; }
			set
			{
				if (Width > 0)
				{
					SplitterPositionPercentage = value * 100 / Width;
				}
			}
		}

		/// <summary>
		/// The width of the names' column, in percent of the grid's width. The PropertyGrid has no
		/// public splitter: Mono's keeps it as a fraction in its view; elsewhere it is only kept here.
		/// </summary>
		public int SplitterPositionPercentage
		{
			get
			{
				object view;
				PropertyInfo splitter = Splitter(out view);
				return splitter == null ? splitterPercentage : (int)Math.Round((double)splitter.GetValue(view, null) * 100);
			}
			set
			{
				splitterPercentage = value;
				object view;
				PropertyInfo splitter = Splitter(out view);
				if (splitter != null)
				{
					splitter.SetValue(view, value / 100.0, null);
					grid.Refresh();
				}
			}
		}

		private PropertyInfo Splitter(out object view)
		{
			FieldInfo field = typeof(PropertyGrid).GetField("property_grid_view", BindingFlags.Instance | BindingFlags.NonPublic);
			view = field == null ? null : field.GetValue(grid);
			return view == null ? null : view.GetType().GetProperty("SplitterPercent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}
	}
}
