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

		/// <returns>the full property list shown for that slot, null when another slot is shown</returns>
		public XmlNode GetPropertyFromSlotFullPath(string sSlotFullPath)
		{
			return sSlotFullPath == CurrentSlotFullPath ? CurrentProperties : null;
		}
	}
}
