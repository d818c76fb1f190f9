using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace ElveRo.PG5.XMLTools
{
	/// <summary>
	/// Kinds of E-line controller, the value of the ElineType setting.
	/// </summary>
	public enum ElineType
	{
		ElinePCD = 1
	}

	/// <summary>
	/// Reads and writes a device document around the device element set in xDeviceRoot
	/// ("LanverexObjectData/Object"): its slots ("SlotList/Category[@name]/Slot[@name]", a slot
	/// path joins category and slot names with dots, e.g. "onboardslots.expansion.slots.slot1")
	/// and the property values of the objects in them ("Object/PropertyList/Category[@name]/
	/// Item[@name]"). The device's own settings are the object of slot "this.this".
	/// </summary>
	public static class DevTool
	{
		public static XmlElement xDeviceRoot;

		private const string sID = "idobject";
		private const string sNEXTID = "idnextobject";

		#region Slots

		private static string Quote(string s)
		{
			return "'" + s + "'";
		}

		/// <summary>
		/// The slot node of a path "category.slot[.category.slot...]", null if there is none.
		/// </summary>
		public static XmlNode GetSlotObject(string sSlotFullPath)
		{
			if (xDeviceRoot == null || string.IsNullOrEmpty(sSlotFullPath))
			{
				return null;
			}
			string[] parts = sSlotFullPath.Split('.');
			if (parts.Length % 2 != 0)
			{
				return null;
			}
			XmlNode node = xDeviceRoot;
			for (int i = 0; i < parts.Length && node != null; i += 2)
			{
				if (i > 0)
				{
					node = node.SelectSingleNode("Object");
				}
				node = node == null ? null : node.SelectSingleNode(string.Format("SlotList/Category[@name={0}]/Slot[@name={1}]", Quote(parts[i]), Quote(parts[i + 1])));
			}
			return node;
		}

		public static XmlNode GetSlotObject(string sSlotCategory, string sSlot)
		{
			return GetSlotObject(sSlotCategory + "." + sSlot);
		}

		/// <summary>
		/// The slots of a category path ("onboardslots", "onboardslots.expansion.slots"); an empty
		/// list when there is none.
		/// </summary>
		public static XmlNodeList GetSlotList(string sSlotCategoryFullPath)
		{
			int pos = sSlotCategoryFullPath.LastIndexOf('.');
			XmlNode owner = xDeviceRoot;
			if (pos > 0)
			{
				XmlNode slot = GetSlotObject(sSlotCategoryFullPath.Substring(0, pos));
				owner = slot == null ? null : slot.SelectSingleNode("Object");
			}
			if (owner == null)
			{
				return xDeviceRoot.SelectNodes("Nothing");
			}
			return owner.SelectNodes(string.Format("SlotList/Category[@name={0}]/Slot", Quote(sSlotCategoryFullPath.Substring(pos + 1))));
		}

		/// <summary>
		/// The slot categories of the device.
		/// </summary>
		public static XmlNodeList GetSlotCategoryList()
		{
			return xDeviceRoot.SelectNodes("SlotList/Category");
		}

		/// <summary>
		/// The slots of the device and of its modules, at any depth, whose object has media mappings.
		/// </summary>
		public static void GetMediaMappingSlotList(ref List<XmlNode> slotList)
		{
			foreach (XmlNode slot in xDeviceRoot.SelectNodes(".//Slot[Object/PropertyList/Category[starts-with(@name,'mediamapping')]]"))
			{
				slotList.Add(slot);
			}
		}

		public static XmlNode GetObjectFromSlot(XmlNode xSlot)
		{
			return xSlot == null ? null : xSlot.SelectSingleNode("Object");
		}

		private static string NameOf(XmlNode node)
		{
			XmlAttribute a = node == null || node.Attributes == null ? null : node.Attributes["name"];
			return a == null ? string.Empty : a.Value;
		}

		/// <returns>the name of the object in the slot, "" when the slot is empty</returns>
		public static string GetObjectNameFromSlot(XmlNode xSlot)
		{
			return NameOf(GetObjectFromSlot(xSlot));
		}

		public static string GetSlotNameFromSlot(XmlNode xSlot)
		{
			return NameOf(xSlot);
		}

		/// <summary>
		/// The name of the object in the slot at that path, "" when it is empty or absent.
		/// </summary>
		public static string GetSlotContents(string sSlotFullPath)
		{
			return GetObjectNameFromSlot(GetSlotObject(sSlotFullPath));
		}

		/// <summary>
		/// The name of the object (device or module) whose slot list holds the slot.
		/// </summary>
		public static string GetObjectThatContainsSlotFromSlot(XmlNode xSlot)
		{
			return NameOf(xSlot.ParentNode.ParentNode.ParentNode);
		}

		/// <summary>
		/// The path of a slot node from the device, e.g. "onboardslots.expansion.slots.slot1".
		/// </summary>
		public static string GetSlotFullPathFromSlotNode(XmlNode xSlot)
		{
			string sPath = string.Empty;
			XmlNode node = xSlot;
			while (node != null && node.Name == "Slot")
			{
				string s = NameOf(node.ParentNode) + "." + NameOf(node);
				sPath = sPath.Length == 0 ? s : s + "." + sPath;
				node = node.ParentNode.ParentNode.ParentNode.ParentNode;
			}
			return sPath;
		}

		/// <returns>the category of the slot a path ends with ("onboardio" for "onboardio.slot0")</returns>
		public static string GetSlotCategoryFromSlotFullPath(string sSlotFullPath)
		{
			string[] parts = sSlotFullPath.Split('.');
			return parts.Length < 2 ? string.Empty : parts[parts.Length - 2];
		}

		/// <returns>the slot a path ends with ("slot0" for "onboardio.slot0")</returns>
		public static string GetSlotFromSlotFullPath(string sSlotFullPath)
		{
			string[] parts = sSlotFullPath.Split('.');
			return parts.Length < 2 ? string.Empty : parts[parts.Length - 1];
		}

		/// <summary>
		/// A slot that takes an IO module carries the "ioslotindex" attribute, given back in slotIndex.
		/// </summary>
		public static bool IsIOSlot(XmlNode xSlot, out int slotIndex)
		{
			XmlAttribute a = xSlot.Attributes["ioslotindex"];
			slotIndex = -1;
			return a != null && int.TryParse(a.Value, out slotIndex);
		}

		/// <summary>
		/// True when an IO slot, at any depth, holds a module.
		/// </summary>
		public static bool DeviceHasIOOjectDefined()
		{
			return xDeviceRoot.SelectSingleNode(".//Slot[@ioslotindex]/Object[@name!='' and @name!='reserved']") != null;
		}

		/// <summary>
		/// Adds the names of the modules with slots (expansions) held, at any depth, by the object.
		/// </summary>
		public static void GetExpansionInExpansion(XmlNode xObject, ref ArrayList listOfExpansion)
		{
			foreach (XmlNode obj in xObject.SelectNodes("SlotList/Category/Slot/Object[SlotList]"))
			{
				listOfExpansion.Add(NameOf(obj));
				GetExpansionInExpansion(obj, ref listOfExpansion);
			}
		}

		/// <summary>
		/// The modules of the memory slots, by slot name.
		/// </summary>
		public static Dictionary<string, string> GetMemoryModules()
		{
			Dictionary<string, string> modules = new Dictionary<string, string>();
			foreach (XmlNode slot in GetSlotList("memoryslots"))
			{
				string sName = GetObjectNameFromSlot(slot);
				if (sName.Length > 0)
				{
					modules[NameOf(slot)] = sName;
				}
			}
			return modules;
		}

		#endregion

		#region Device

		/// <returns>the device type, e.g. "pcd3.controller.pcd3m5540"</returns>
		public static string GetDeviceName()
		{
			return NameOf(xDeviceRoot);
		}

		public static string GetFullDeviceName()
		{
			return GetDeviceName();
		}

		/// <returns>the middle part of the device type ("controller", "controllereline", ...)</returns>
		public static string GetDeviceCategory()
		{
			string[] parts = GetDeviceName().Split('.');
			return parts.Length == 3 ? parts[1] : string.Empty;
		}

		/// <returns>the label types of the device, "1" when the device file names none</returns>
		public static string GetLabelTypes()
		{
			return IsPropertyDefined("this", "this", "label", "labeltypes") ? GetStringProperty("this", "this", "label", "labeltypes") : "1";
		}

		#endregion

		#region Properties by slot and category

		private static XmlNode GetItem(string sSlotCategory, string sSlot, string sPropCategory, string sProp)
		{
			XmlNode slot = GetSlotObject(sSlotCategory, sSlot);
			return slot == null ? null : slot.SelectSingleNode(string.Format("Object/PropertyList/Category[@name={0}]/Item[@name={1}]", Quote(sPropCategory), Quote(sProp)));
		}

		public static bool IsPropertyDefined(string sSlotCategory, string sSlot, string sPropCategory, string sProp)
		{
			return GetItem(sSlotCategory, sSlot, sPropCategory, sProp) != null;
		}

		public static bool IsPropertyCategoryDefined(string sSlotCategory, string sSlot, string sPropCategory)
		{
			XmlNode slot = GetSlotObject(sSlotCategory, sSlot);
			return slot != null && slot.SelectSingleNode(string.Format("Object/PropertyList/Category[@name={0}]", Quote(sPropCategory))) != null;
		}

		/// <returns>the value, "" when the property is absent</returns>
		public static string GetStringProperty(string sSlotCategory, string sSlot, string sPropCategory, string sProp)
		{
			XmlNode item = GetItem(sSlotCategory, sSlot, sPropCategory, sProp);
			return item == null ? string.Empty : item.InnerText;
		}

		public static int GetIntProperty(string sSlotCategory, string sSlot, string sPropCategory, string sProp)
		{
			int i;
			int.TryParse(GetStringProperty(sSlotCategory, sSlot, sPropCategory, sProp), out i);
			return i;
		}

		public static uint GetUIntProperty(string sSlotCategory, string sSlot, string sPropCategory, string sProp)
		{
			uint u;
			uint.TryParse(GetStringProperty(sSlotCategory, sSlot, sPropCategory, sProp), out u);
			return u;
		}

		private static bool IsTrue(string s)
		{
			return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
		}

		/// <returns>true for "1" or "true"</returns>
		public static bool GetBoolProperty(string sSlotCategory, string sSlot, string sPropCategory, string sProp)
		{
			return IsTrue(GetStringProperty(sSlotCategory, sSlot, sPropCategory, sProp));
		}

		/// <summary>
		/// As GetBoolProperty, an empty sSlot meaning any slot of the category.
		/// </summary>
		public static bool GetBoolPropertiesEx(string sSlotCategory, string sSlot, string sPropCategory, string sProp)
		{
			if (!string.IsNullOrEmpty(sSlot))
			{
				return GetBoolProperty(sSlotCategory, sSlot, sPropCategory, sProp);
			}
			foreach (XmlNode slot in GetSlotList(sSlotCategory))
			{
				if (GetBoolProperty(sSlotCategory, NameOf(slot), sPropCategory, sProp))
				{
					return true;
				}
			}
			return false;
		}

		/// <returns>false when the property is absent</returns>
		public static bool SetStringProperty(string sSlotCategory, string sSlot, string sPropCategory, string sProp, string sValue)
		{
			XmlNode item = GetItem(sSlotCategory, sSlot, sPropCategory, sProp);
			if (item == null)
			{
				return false;
			}
			item.InnerText = sValue;
			return true;
		}

		#endregion

		#region Properties of the object in a slot node

		public static XmlNode GetPropertyListFromSlot(XmlNode xSlot)
		{
			return xSlot.SelectSingleNode("Object/PropertyList");
		}

		private static XmlNode GetItemOfSlot(XmlNode xSlot, string sProp)
		{
			return xSlot == null ? null : xSlot.SelectSingleNode(string.Format("Object/PropertyList/Category/Item[@name={0}]", Quote(sProp)));
		}

		public static bool IsPropertyDefinedInSlot(XmlNode xSlot, string sProp)
		{
			return GetItemOfSlot(xSlot, sProp) != null;
		}

		/// <returns>the value, "" when the property is absent</returns>
		public static string GetPropertyValueStringFromSlot(XmlNode xSlot, string sProp)
		{
			XmlNode item = GetItemOfSlot(xSlot, sProp);
			return item == null ? string.Empty : item.InnerText;
		}

		public static int GetPropertyValueIntFromSlot(XmlNode xSlot, string sProp)
		{
			int i;
			int.TryParse(GetPropertyValueStringFromSlot(xSlot, sProp), out i);
			return i;
		}

		public static uint GetPropertyValueUintFromSlot(XmlNode xSlot, string sProp)
		{
			uint u;
			uint.TryParse(GetPropertyValueStringFromSlot(xSlot, sProp), out u);
			return u;
		}

		public static bool GetPropertyValueBoolFromSlot(XmlNode xSlot, string sProp)
		{
			return IsTrue(GetPropertyValueStringFromSlot(xSlot, sProp));
		}

		/// <returns>false when the property is absent</returns>
		public static bool SetPropertyValueStringOfSlot(XmlNode xSlot, string sProp, string sValue)
		{
			XmlNode item = GetItemOfSlot(xSlot, sProp);
			if (item == null)
			{
				return false;
			}
			item.InnerText = sValue;
			return true;
		}

		public static bool SetPropertyValueIntOfSlot(XmlNode xSlot, string sProp, int value)
		{
			return SetPropertyValueStringOfSlot(xSlot, sProp, value.ToString());
		}

		public static bool SetPropertyValueUIntOfSlot(XmlNode xSlot, string sProp, uint value)
		{
			return SetPropertyValueStringOfSlot(xSlot, sProp, value.ToString());
		}

		public static bool SetPropertyValueBoolOfSlot(XmlNode xSlot, string sProp, bool value)
		{
			return SetPropertyValueStringOfSlot(xSlot, sProp, value ? "1" : "0");
		}

		/// <summary>
		/// A media mapping value is a tab separated list of triples, one per medium.
		/// </summary>
		private static int GetTriples(XmlNode xSlot, string sProp, out string[] first, out string[] second, out string[] third)
		{
			string[] values = GetPropertyValueStringFromSlot(xSlot, sProp).Split('\t');
			int n = values.Length / 3;
			first = new string[n];
			second = new string[n];
			third = new string[n];
			for (int i = 0; i < n; i++)
			{
				first[i] = values[3 * i];
				second[i] = values[3 * i + 1];
				third[i] = values[3 * i + 2];
			}
			return n;
		}

		/// <summary>
		/// The symbols of a media mapping ("flagsymbols0"): name, comment and tag of each medium.
		/// </summary>
		/// <returns>the number of media</returns>
		public static int GetPropertyValueSymbolsFromSlot(XmlNode xSlot, string sProp, out string[] names, out string[] comments, out string[] tags)
		{
			return GetTriples(xSlot, sProp, out names, out comments, out tags);
		}

		/// <summary>
		/// The addresses of a media mapping ("flagaddress0"): address, used ("1") and scope of each
		/// medium.
		/// </summary>
		/// <returns>the number of media</returns>
		public static int GetPropertyValueSymbolsAddrFromSlot(XmlNode xSlot, string sProp, out string[] addresses, out string[] used, out string[] scopes)
		{
			return GetTriples(xSlot, sProp, out addresses, out used, out scopes);
		}

		/// <summary>
		/// A media mapping is exported when it is enabled.
		/// </summary>
		public static bool IsMediaMappingExportable(XmlNode xSlot, int mediaMappingIndex)
		{
			return GetPropertyValueBoolFromSlot(xSlot, "enabledmediamapping" + mediaMappingIndex);
		}

		/// <summary>
		/// Renumbers the default symbol names of the slot's media mappings ("IO.Slot2.Input0"), and
		/// the addresses made of them ("IO.Slot2.Inputs + 0"), to the module index; names the user
		/// gave keep their text.
		/// </summary>
		public static void UpdateIOSymbolNames(XmlNode xSlot, int moduleIndex)
		{
			Regex defaultName = new Regex(@"^IO\.Slot\d+\.");
			string sNew = string.Format("IO.Slot{0}.", moduleIndex);
			foreach (XmlNode item in xSlot.SelectNodes("Object/PropertyList/Category[starts-with(@name,'mediamapping')]/Item[contains(@name,'symbols') or starts-with(@name,'flagaddress') or starts-with(@name,'registeraddress')]"))
			{
				string[] values = item.InnerText.Split('\t');
				bool bNames = item.Attributes["name"].Value.StartsWith("basesymbols");
				for (int i = 0; i < values.Length; i += bNames ? 1 : 3)
				{
					values[i] = defaultName.Replace(values[i], sNew);
				}
				item.InnerText = string.Join("\t", values);
			}
		}

		#endregion

		#region Communication settings of the device

		/// <summary>
		/// The Open Data Mode settings (category "opendatamode" of the device): initialisation on
		/// the first and second channel and their telegram read timeouts.
		/// </summary>
		/// <returns>false when the device has no Open Data Mode</returns>
		public static bool GetOpenDataModeInfo(out bool bEnableInit, out uint nReadTimeout, out bool bEnableInitOn2nd, out uint nReadTimeoutOn2nd)
		{
			bEnableInit = GetBoolProperty("this", "this", "opendatamode", "initodm");
			nReadTimeout = GetUIntProperty("this", "this", "opendatamode", "readtimeout");
			bEnableInitOn2nd = GetBoolProperty("this", "this", "opendatamode", "initodm1");
			nReadTimeoutOn2nd = GetUIntProperty("this", "this", "opendatamode", "readtimeout1");
			return IsPropertyCategoryDefined("this", "this", "opendatamode");
		}

		private static bool GetPortInfo(string sCategory, out int port, out uint baudRate, out string mode)
		{
			port = IsPropertyDefined("this", "this", sCategory, "port") ? GetIntProperty("this", "this", sCategory, "port") : -1;
			baudRate = GetUIntProperty("this", "this", sCategory, "baudrate");
			mode = GetStringProperty("this", "this", sCategory, "mode");
			return IsPropertyCategoryDefined("this", "this", sCategory);
		}

		/// <summary>
		/// The serial S-Bus PGU port (category "sbusserial" of the device); port -1 when none.
		/// </summary>
		public static bool GetSBusInfo(out int port, out uint baudRate, out string mode)
		{
			return GetPortInfo("sbusserial", out port, out baudRate, out mode);
		}

		/// <summary>
		/// The S-Bus modem port (category "sbusmodem" of the device); port -1 when none.
		/// </summary>
		public static bool GetModemInfo(out int port, out uint baudRate, out string mode)
		{
			return GetPortInfo("sbusmodem", out port, out baudRate, out mode);
		}

		/// <summary>
		/// The TCP/IP settings of the first onboard communication slots with a "tcpip" category; the
		/// second such slot, if any, is the second IP module.
		/// </summary>
		public static void GetIPInfo(out uint node, out uint channel, out string address, out string subnetMask, out string defaultRouter,
			out bool bDoubleIP, out uint node2, out uint channel2, out string address2, out string subnetMask2, out string defaultRouter2)
		{
			List<string> slots = new List<string>();
			foreach (XmlNode slot in GetSlotList("onboardcomms"))
			{
				if (IsPropertyCategoryDefined("onboardcomms", NameOf(slot), "tcpip"))
				{
					slots.Add(NameOf(slot));
				}
			}
			string s1 = slots.Count > 0 ? slots[0] : string.Empty;
			string s2 = slots.Count > 1 ? slots[1] : string.Empty;
			bDoubleIP = slots.Count > 1;
			node = GetUIntProperty("onboardcomms", s1, "tcpip", "ipnode");
			channel = GetUIntProperty("onboardcomms", s1, "tcpip", "channel");
			address = GetStringProperty("onboardcomms", s1, "tcpip", "ipaddress");
			subnetMask = GetStringProperty("onboardcomms", s1, "tcpip", "subnetmask");
			defaultRouter = GetStringProperty("onboardcomms", s1, "tcpip", "defaultrouter");
			node2 = GetUIntProperty("onboardcomms", s2, "tcpip", "ipnode");
			channel2 = GetUIntProperty("onboardcomms", s2, "tcpip", "channel");
			address2 = GetStringProperty("onboardcomms", s2, "tcpip", "ipaddress");
			subnetMask2 = GetStringProperty("onboardcomms", s2, "tcpip", "subnetmask");
			defaultRouter2 = GetStringProperty("onboardcomms", s2, "tcpip", "defaultrouter");
		}

		#endregion

		#region Object ids

		private static XmlElement DocumentRoot(XmlNode node)
		{
			XmlDocument doc = node as XmlDocument ?? node.OwnerDocument;
			return doc.DocumentElement;
		}

		/// <returns>the next free object id of the document (attribute "idnextobject" of its root)</returns>
		public static string GetCurrentObjectID(XmlNode xNode)
		{
			XmlAttribute a = DocumentRoot(xNode).Attributes[sNEXTID];
			return a == null ? "1" : a.Value;
		}

		public static void SetCurrentObjectID(XmlNode xNode, string sId)
		{
			DocumentRoot(xNode).SetAttribute(sNEXTID, sId);
		}

		/// <summary>
		/// Takes the next free object id of the document the node belongs to.
		/// </summary>
		public static string GetNextObjectID(XmlNode xNode)
		{
			string sId = GetCurrentObjectID(xNode);
			SetCurrentObjectID(xNode, (int.Parse(sId) + 1).ToString());
			return sId;
		}

		/// <summary>
		/// The id of an object; with bCreate a new id is given to an object that has none.
		/// </summary>
		/// <param name="xRoot">unused: the object's own document gives the ids</param>
		public static string GetObjectId(XmlNode xRoot, XmlNode xObject, bool bCreate)
		{
			XmlAttribute a = xObject.Attributes[sID];
			if (a != null)
			{
				return a.Value;
			}
			if (!bCreate)
			{
				return null;
			}
			string sId = GetNextObjectID(xObject);
			SetObjectId(xRoot, xObject, sId);
			return sId;
		}

		public static void SetObjectId(XmlNode xRoot, XmlNode xObject, string sId)
		{
			((XmlElement)xObject).SetAttribute(sID, sId);
		}

		public static XmlNode GetObjectFromObjectId(XmlNode xNode, string sId)
		{
			return DocumentRoot(xNode).SelectSingleNode(string.Format("//Object[@{0}={1}]", sID, Quote(sId)));
		}

		/// <returns>the objects under xNode with that id</returns>
		public static XmlNodeList GetObjectsFromObjectId(XmlNode xNode, string sId)
		{
			return xNode.SelectNodes(string.Format(".//Object[@{0}={1}]", sID, Quote(sId)));
		}

		#endregion
	}
}
