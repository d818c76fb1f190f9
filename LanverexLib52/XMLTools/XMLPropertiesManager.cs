using System;
using System.Xml;

namespace ElveRo.PG5.XMLTools
{
	/// <summary>
	/// The property list the property grid shows: the slot it belongs to and its full (merged)
	/// property list, which the grid edits apart from the document.
	/// </summary>
	public class XMLPropertiesManager
	{
		public string CurrentSlotFullPath { get; set; }

		public XmlNode CurrentProperties { get; set; }

		/// <summary>
		/// The device the shown slot belongs to, handed to the property events; null when the list
		/// belongs to no device.
		/// </summary>
		public XmlElement CurrentDeviceRoot { get; set; }

		/// <summary>
		/// Shows the values of the list again; set by the grid.
		/// </summary>
		internal Action refreshTable;

		/// <returns>the full property list shown for that slot, null when another slot is shown</returns>
		public XmlNode GetPropertyFromSlotFullPath(string sSlotFullPath)
		{
			return sSlotFullPath == CurrentSlotFullPath ? CurrentProperties : null;
		}

		/// <summary>
		/// Tells that the value of the shown property with that name changed: raises the PropTool
		/// event the property stands for (see PropTool.RaisePropertyChanged).
		/// </summary>
		public void RunNotificationScript(string sPropertyName)
		{
			XmlElement xItem = CurrentProperties == null ? null : CurrentProperties.SelectSingleNode(string.Format("Category/Item[@name='{0}']", sPropertyName)) as XmlElement;
			if (xItem != null)
			{
				PropTool.RaisePropertyChanged(this, xItem, CurrentSlotFullPath, CurrentDeviceRoot, (XmlElement)CurrentProperties);
			}
		}

		/// <summary>
		/// Shows again the values of the list, after they were changed in its XML.
		/// </summary>
		public void RefreshPropertiesTable()
		{
			if (refreshTable != null)
			{
				refreshTable();
			}
		}
	}
}
