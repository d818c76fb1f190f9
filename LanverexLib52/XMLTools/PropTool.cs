using System.Text.RegularExpressions;
using System.Xml;

namespace ElveRo.PG5.XMLTools
{
	/// <summary>
	/// Reads and writes the properties of the property list (or of the property list holding the
	/// property) set in xPropertiesRoot, and carries the events the property grid raises when a
	/// property that changes the device's layout is edited. In a full property list (see
	/// LanverexObjectManager.MergePropertiesAndData) an item's value is its "Value" child.
	/// </summary>
	public static class PropTool
	{
		public class PropToolEventArgs : System.EventArgs
		{
			/// <summary>
			/// The property item that changed.
			/// </summary>
			public object eventSpecific;
			/// <summary>
			/// The number of the media mapping the property belongs to.
			/// </summary>
			public int iIndexIOHandling;
			public string sCurrentSlotFullPath;
			/// <summary>
			/// The new value (a bool for an enable property, else its text).
			/// </summary>
			public object value;
			public XmlElement xDeviceRoot;
			/// <summary>
			/// The property list being edited, null when it is the document's.
			/// </summary>
			public XmlElement xPropertyListRoot;
		}

		public delegate void PropToolEventHandler(object sender, PropToolEventArgs e);

		public static event PropToolEventHandler OnMediaTypeChanged;
		public static event PropToolEventHandler OnMediaMappingEnableChanged;
		public static event PropToolEventHandler OnIOHandlingEnableChanged;
		public static event PropToolEventHandler OnFirmwareVersionChanged;
		public static event PropToolEventHandler OnBaseAddressChanged;

		public static XmlElement xPropertiesRoot;

		private static XmlNode GetValueNode(string sProperty)
		{
			if (xPropertiesRoot == null)
			{
				return null;
			}
			XmlNode xList = xPropertiesRoot.SelectSingleNode("ancestor-or-self::PropertyList[1]") ?? xPropertiesRoot;
			XmlNode xItem = xList.SelectSingleNode(string.Format(".//Item[@name='{0}']", sProperty));
			return xItem == null ? null : (xItem.SelectSingleNode("Value") ?? xItem);
		}

		/// <returns>the value, "" when the property is absent</returns>
		public static string GetPropertyValueString(string sProperty)
		{
			XmlNode x = GetValueNode(sProperty);
			return x == null ? string.Empty : x.InnerText;
		}

		public static int GetPropertyValueInt(string sProperty)
		{
			int i;
			int.TryParse(GetPropertyValueString(sProperty), out i);
			return i;
		}

		/// <returns>true when the value changed</returns>
		public static bool SetPropertyValueString(string sProperty, string sValue)
		{
			XmlNode x = GetValueNode(sProperty);
			if (x == null || x.InnerText == sValue)
			{
				return false;
			}
			x.InnerText = sValue;
			return true;
		}

		/// <summary>
		/// Raises the event a changed property item stands for: typemediaN (the media type of
		/// media mapping N), enabledmediamappingN (media mapping N on or off), iohandlingenabled,
		/// firmwareversion, addressmediaN (the base address of media mapping N). Other items raise
		/// nothing. While the handlers run, xPropertiesRoot is the property list the item is in and
		/// DevTool.xDeviceRoot the device.
		/// </summary>
		/// <param name="xPropertyListRoot">the property list edited apart from the document, null
		/// when the item is the document's</param>
		public static void RaisePropertyChanged(object sender, XmlElement xItem, string sSlotFullPath, XmlElement xDeviceRoot, XmlElement xPropertyListRoot)
		{
			string sName = xItem.GetAttribute("name");
			Match m = Regex.Match(sName, "^(typemedia|enabledmediamapping|addressmedia)([0-9]+)$");
			string sKind = m.Success ? m.Groups[1].Value : sName;
			PropToolEventHandler handler;
			switch (sKind)
			{
				case "typemedia": handler = OnMediaTypeChanged; break;
				case "enabledmediamapping": handler = OnMediaMappingEnableChanged; break;
				case "addressmedia": handler = OnBaseAddressChanged; break;
				case "iohandlingenabled": handler = OnIOHandlingEnableChanged; break;
				case "firmwareversion": handler = OnFirmwareVersionChanged; break;
				default: return;
			}
			if (handler == null || xDeviceRoot == null)
			{
				return;
			}
			string sValue = (xItem.SelectSingleNode("Value") ?? xItem).InnerText;
			PropToolEventArgs e = new PropToolEventArgs();
			e.eventSpecific = xItem;
			e.iIndexIOHandling = m.Success ? int.Parse(m.Groups[2].Value) : 0;
			e.sCurrentSlotFullPath = sSlotFullPath;
			e.value = sKind == "enabledmediamapping" || sKind == "iohandlingenabled" ? (object)(sValue == "1") : sValue;
			e.xDeviceRoot = xDeviceRoot;
			e.xPropertyListRoot = xPropertyListRoot;
			XmlElement xPreviousProperties = xPropertiesRoot;
			XmlElement xPreviousDevice = DevTool.xDeviceRoot;
			xPropertiesRoot = xItem;
			DevTool.xDeviceRoot = xDeviceRoot;
			try
			{
				handler(sender, e);
			}
			finally
			{
				xPropertiesRoot = xPreviousProperties;
				DevTool.xDeviceRoot = xPreviousDevice;
			}
		}
	}
}
