using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ElveRo.PG5.IniHandler;

namespace ElveRo.PG5.XmlTemplateManager
{
	/// <summary>
	/// Name and description of a template object, a slot category or a slot.
	/// </summary>
	public class LanverexObjectData
	{
		public string Name;
		public string Desc;

		public LanverexObjectData(string name, string desc)
		{
			Name = name;
			Desc = desc;
		}
	}

	/// <summary>
	/// What the columns of a slot category show, e.g. "Slot.Description", "Object.Desc",
	/// "Property.x.category.item".
	/// </summary>
	public class SlotColumnData
	{
		public ArrayList Contents = new ArrayList();
	}

	/// <summary>
	/// The PCD types of the index: number, symbol constant, comment and template object of each.
	/// </summary>
	public class ControllerTypeList
	{
		public const string sUNKNOWN = "unknown";

		private readonly List<XmlElement> types = new List<XmlElement>();

		internal void Load(XmlNode xIndex)
		{
			types.Clear();
			foreach (XmlElement x in xIndex.SelectNodes("PcdTypes/PcdType"))
			{
				types.Add(x);
			}
		}

		private XmlElement Find(string attribute, string value)
		{
			return types.Find(x => x.GetAttribute(attribute) == value);
		}

		/// <returns>the highest PCD type number</returns>
		public int GetPCDTypeCount()
		{
			int count = 0;
			foreach (XmlElement x in types)
			{
				count = Math.Max(count, int.Parse(x.GetAttribute("number")));
			}
			return count;
		}

		public bool GetPCDTypeConstantAndCommentFromNumber(int number, out string constant, out string comment)
		{
			XmlElement x = Find("number", number.ToString());
			constant = x == null ? null : x.GetAttribute("constant");
			comment = x == null ? null : x.GetAttribute("comment");
			return x != null;
		}

		/// <returns>the symbol constant of a device type ("PCD3_M5540"), null if it has none</returns>
		public string GetPCDTypeConstantFromXml(string sXmlType)
		{
			XmlElement x = Find("xml", sXmlType);
			return x == null ? null : x.GetAttribute("constant");
		}

		/// <param name="bTrace">traces the numbers that have no device type</param>
		/// <returns>the device type of a PCD type number, sUNKNOWN if there is none</returns>
		public string GetXmlPCDTypeFromNumber(int number, bool bTrace)
		{
			XmlElement x = Find("number", number.ToString());
			if (x == null)
			{
				System.Diagnostics.Trace.WriteLineIf(bTrace, string.Format("Info : no device type for the PCD type {0}.", number));
				return sUNKNOWN;
			}
			return x.GetAttribute("xml");
		}
	}

	/// <summary>
	/// The device and module templates. LoadIndex reads templates/index.xml beside this library:
	/// its PCD types and the template files it lists, each holding "Object" elements. A template
	/// object has a name "family.category.type", "Desc" texts per language, a "PropertyList"
	/// (Category/Item with Default, StringItem and the attributes type, ro, section and attrib), a
	/// "SlotList" (Category/Slot; a slot may carry ios, baseaddress, ioslotindex, allowed name
	/// prefixes, a default or fixed object), a "Label", and IO-handling script snippets
	/// ("IOHandlingToDBx/Script", "IOHandlingFromDBx"). A device document keeps of a property list
	/// only the values ("data"); MergePropertiesAndData puts the template around them again.
	/// </summary>
	public class LanverexObjectManager
	{
		private readonly Dictionary<string, XmlElement> objects = new Dictionary<string, XmlElement>();
		private VersionEx versionStruct = new VersionEx(2, 0, 0);
		private VersionEx versionContent = new VersionEx(2, 0, 0);

		public readonly ControllerTypeList controllerTypeList = new ControllerTypeList();

		public string Language { get; private set; }

		public LanverexObjectManager()
		{
			Language = "en";
		}

		#region Loading

		/// <returns>false when the index can't be read</returns>
		public bool LoadIndex(string sLanguage, VersionEx templateVersionStruct, VersionEx templateVersionContent)
		{
			Language = sLanguage;
			versionStruct = templateVersionStruct;
			versionContent = templateVersionContent;
			objects.Clear();
			string sDir = Path.Combine(Path.GetDirectoryName(typeof(LanverexObjectManager).Assembly.Location), "templates");
			try
			{
				XmlDocument index = new XmlDocument();
				index.Load(Path.Combine(sDir, "index.xml"));
				controllerTypeList.Load(index.DocumentElement);
				foreach (XmlNode file in index.DocumentElement.SelectNodes("File"))
				{
					XmlDocument templates = new XmlDocument();
					templates.Load(Path.Combine(sDir, file.InnerText));
					foreach (XmlElement x in templates.DocumentElement.SelectNodes("Object"))
					{
						objects[x.GetAttribute("name")] = x;
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Error : unable to load the templates from '{0}' ({1}).", sDir, ex.Message));
				return false;
			}
			return true;
		}

		private XmlElement Template(string sName)
		{
			XmlElement x;
			return sName != null && objects.TryGetValue(sName, out x) ? x : null;
		}

		/// <returns>the text of the child in the manager's language, else the first such child</returns>
		private string Text(XmlNode x, string sChild)
		{
			XmlNode node = x.SelectSingleNode(string.Format("{0}[@lang='{1}']", sChild, Language)) ?? x.SelectSingleNode(sChild);
			return node == null ? string.Empty : node.InnerText;
		}

		#endregion

		#region Objects

		public LanverexObjectData GetObjectData(string sName)
		{
			XmlElement x = Template(sName);
			return x == null ? null : new LanverexObjectData(sName, Text(x, "Desc"));
		}

		/// <summary>
		/// The objects of a category (the middle part of their names), of one family or of all when
		/// sFamily is null.
		/// </summary>
		public ArrayList GetMultipleObjectsData(string sFamily, string sCategory)
		{
			ArrayList list = new ArrayList();
			foreach (string sName in objects.Keys)
			{
				string[] parts = sName.Split('.');
				if (parts.Length == 3 && parts[1] == sCategory && (sFamily == null || parts[0] == sFamily))
				{
					list.Add(GetObjectData(sName));
				}
			}
			return list;
		}

		/// <returns>an attribute of the template object, null when absent</returns>
		public string GetObjectAttribute(string sName, string sAttribute)
		{
			XmlElement x = Template(sName);
			return x == null || !x.HasAttribute(sAttribute) ? null : x.GetAttribute(sAttribute);
		}

		/// <summary>
		/// A node of the template object, by a path relative to it ("." for the object itself).
		/// </summary>
		public XmlNode GetTemplateNode(string sName, string sXPath)
		{
			XmlElement x = Template(sName);
			return x == null ? null : x.SelectSingleNode(sXPath);
		}

		public string GetObjectVersionStructure(string sName)
		{
			return GetObjectAttribute(sName, "VersionStruct") ?? versionStruct.ToString('.');
		}

		public string GetObjectVersionContent(string sName)
		{
			return GetObjectAttribute(sName, "VersionContent") ?? versionContent.ToString('.');
		}

		/// <summary>
		/// Sets the template versions of a new document on its root element, and its first object id.
		/// </summary>
		public void SetLanverexObjectDataNodeVersions(string sDeviceName, XmlElement xObjectData)
		{
			xObjectData.SetAttribute("VersionStruct", GetObjectVersionStructure(sDeviceName));
			xObjectData.SetAttribute("VersionContent", GetObjectVersionContent(sDeviceName));
			xObjectData.SetAttribute("idnextobject", "1");
		}

		#endregion

		#region Document nodes

		/// <summary>
		/// Appends to xParent a new object of the template: its property values, its slots with
		/// their default objects, its label.
		/// </summary>
		public XmlNode CreateObjectNode(string sName, XmlNode xParent)
		{
			XmlElement xObject = xParent.OwnerDocument.CreateElement("Object");
			xObject.SetAttribute("name", sName);
			xParent.AppendChild(xObject);
			FillObjectNode(sName, xObject);
			return xObject;
		}

		/// <summary>
		/// Puts a new object of the template into the slot, in place of the object it held.
		/// </summary>
		public XmlNode SetObjectInSlotNode(XmlNode xSlot, string sName)
		{
			XmlNode xOld = xSlot.SelectSingleNode("Object");
			XmlElement xObject = xSlot.OwnerDocument.CreateElement("Object");
			xObject.SetAttribute("name", sName);
			if (xOld != null)
			{
				xSlot.ReplaceChild(xObject, xOld);
			}
			else
			{
				xSlot.PrependChild(xObject);
			}
			FillObjectNode(sName, xObject);
			return xObject;
		}

		private void FillObjectNode(string sName, XmlElement xObject)
		{
			XmlElement x = Template(sName);
			if (x == null)
			{
				return;
			}
			if (x.SelectSingleNode("PropertyList") != null)
			{
				CreatePropertyListNode(sName, xObject);
			}
			if (HasSlots(sName))
			{
				CreateSlotListNode(sName, xObject);
			}
			if (HasLabel(sName))
			{
				xObject.AppendChild(xObject.OwnerDocument.CreateElement("Label"));
				CreateLabelPropertyListNode(sName, xObject);
			}
		}

		/// <summary>
		/// The values of a property list (a template's or a full one): Category/Item with the text of
		/// the item's Value, else of its Default, keeping the section, attrib and ioaddress
		/// attributes of the items.
		/// </summary>
		private static XmlElement CreateDataPropertyList(XmlNode xFullList, XmlDocument doc)
		{
			XmlElement xList = doc.CreateElement("PropertyList");
			foreach (XmlElement xCategory in xFullList.SelectNodes("Category"))
			{
				XmlElement xDataCategory = doc.CreateElement("Category");
				xDataCategory.SetAttribute("name", xCategory.GetAttribute("name"));
				xList.AppendChild(xDataCategory);
				foreach (XmlElement xItem in xCategory.SelectNodes("Item"))
				{
					XmlNode xValue = xItem.SelectSingleNode("Value") ?? xItem.SelectSingleNode("Default");
					xDataCategory.AppendChild(CreateDataItem(xItem, xValue == null ? string.Empty : xValue.InnerText, doc));
				}
			}
			return xList;
		}

		private static XmlElement CreateDataItem(XmlElement xTemplateItem, string sValue, XmlDocument doc)
		{
			XmlElement xItem = doc.CreateElement("Item");
			foreach (string sAttribute in new string[] { "name", "section", "attrib", "ioaddress" })
			{
				if (xTemplateItem.HasAttribute(sAttribute))
				{
					xItem.SetAttribute(sAttribute, xTemplateItem.GetAttribute(sAttribute));
				}
			}
			xItem.InnerText = sValue;
			return xItem;
		}

		/// <summary>
		/// Appends the default property values of the template to the object node.
		/// </summary>
		public XmlNode CreatePropertyListNode(string sName, XmlNode xObject)
		{
			XmlElement x = Template(sName);
			XmlNode xTemplateList = x == null ? null : x.SelectSingleNode("PropertyList");
			XmlElement xList = xTemplateList == null ? xObject.OwnerDocument.CreateElement("PropertyList") : CreateDataPropertyList(xTemplateList, xObject.OwnerDocument);
			xObject.AppendChild(xList);
			return xList;
		}

		/// <summary>
		/// Appends the slots of the template to the object node, each holding its default object
		/// (an empty object when it has none).
		/// </summary>
		public XmlNode CreateSlotListNode(string sName, XmlNode xObject)
		{
			XmlDocument doc = xObject.OwnerDocument;
			XmlElement xList = doc.CreateElement("SlotList");
			xObject.AppendChild(xList);
			XmlElement x = Template(sName);
			if (x == null)
			{
				return xList;
			}
			foreach (XmlElement xCategory in x.SelectNodes("SlotList/Category"))
			{
				XmlElement xDataCategory = doc.CreateElement("Category");
				xDataCategory.SetAttribute("name", xCategory.GetAttribute("name"));
				xList.AppendChild(xDataCategory);
				foreach (XmlElement xSlot in xCategory.SelectNodes("Slot"))
				{
					XmlElement xDataSlot = doc.CreateElement("Slot");
					foreach (string sAttribute in new string[] { "name", "baseaddress", "ioslotindex" })
					{
						if (xSlot.HasAttribute(sAttribute))
						{
							xDataSlot.SetAttribute(sAttribute, xSlot.GetAttribute(sAttribute));
						}
					}
					xDataCategory.AppendChild(xDataSlot);
					if (xSlot.HasAttribute("object"))
					{
						CreateObjectNode(xSlot.GetAttribute("object"), xDataSlot);
					}
					else
					{
						XmlElement xEmpty = doc.CreateElement("Object");
						xEmpty.SetAttribute("name", string.Empty);
						xDataSlot.AppendChild(xEmpty);
					}
				}
			}
			return xList;
		}

		/// <summary>
		/// Appends the label property values of the template to the object's Label node.
		/// </summary>
		public XmlNode CreateLabelPropertyListNode(string sName, XmlNode xObject)
		{
			XmlNode xLabel = xObject.SelectSingleNode("Label");
			XmlNode xTemplateList = GetTemplateNode(sName, "Label/PropertyList");
			if (xLabel == null || xTemplateList == null)
			{
				return null;
			}
			XmlElement xList = CreateDataPropertyList(xTemplateList, xObject.OwnerDocument);
			xLabel.AppendChild(xList);
			return xList;
		}

		/// <summary>
		/// The full property list, in a document of its own: the template's with the object's values
		/// as "Value" of each item (the default where the object has none).
		/// </summary>
		public XmlNode MergePropertiesAndData(string sName, XmlNode xDataList)
		{
			XmlNode xTemplateList = GetTemplateNode(sName, "PropertyList");
			if (xTemplateList == null)
			{
				return null;
			}
			XmlDocument doc = new XmlDocument();
			XmlNode xFull = doc.ImportNode(xTemplateList, true);
			doc.AppendChild(xFull);
			foreach (XmlElement xItem in xFull.SelectNodes("Category/Item"))
			{
				string sPath = string.Format("Category[@name='{0}']/Item[@name='{1}']", ((XmlElement)xItem.ParentNode).GetAttribute("name"), xItem.GetAttribute("name"));
				XmlNode xData = xDataList == null ? null : xDataList.SelectSingleNode(sPath);
				XmlNode xDefault = xItem.SelectSingleNode("Default");
				XmlElement xValue = doc.CreateElement("Value");
				xValue.InnerText = xData != null ? xData.InnerText : (xDefault == null ? string.Empty : xDefault.InnerText);
				xItem.AppendChild(xValue);
			}
			return xFull;
		}

		/// <summary>
		/// The values of a full property list (see MergePropertiesAndData), as a property list node
		/// of doc.
		/// </summary>
		public XmlNode SplitPropertiesAndData(XmlDocument doc, string sName, XmlNode xFullList)
		{
			return CreateDataPropertyList(xFullList, doc);
		}

		#endregion

		#region Slots

		public bool HasSlots(string sName)
		{
			return GetTemplateNode(sName, "SlotList") != null;
		}

		public bool HasLabel(string sName)
		{
			return GetTemplateNode(sName, "Label") != null;
		}

		/// <returns>the number of slots a module takes (attribute "slots", 1 when absent)</returns>
		public int GetNumberOfSlots(string sName)
		{
			string s = GetObjectAttribute(sName, "slots");
			return s == null ? 1 : int.Parse(s);
		}

		private XmlElement GetTemplateSlot(string sName, string sSlotPath)
		{
			string[] parts = sSlotPath.Split('.');
			return parts.Length != 2 ? null : GetTemplateNode(sName, string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']", parts[0], parts[1])) as XmlElement;
		}

		/// <summary>
		/// The IOs a slot ("category.slot") of the object takes (attribute "ios"), or with a null
		/// slot the IOs of all its slots.
		/// </summary>
		public int GetNumberOfIOs(string sName, string sSlotPath)
		{
			if (sSlotPath != null)
			{
				XmlElement xSlot = GetTemplateSlot(sName, sSlotPath);
				return xSlot == null || !xSlot.HasAttribute("ios") ? 0 : int.Parse(xSlot.GetAttribute("ios"));
			}
			int ios = 0;
			XmlElement x = Template(sName);
			if (x != null)
			{
				foreach (XmlElement xSlot in x.SelectNodes("SlotList/Category/Slot[@ios]"))
				{
					ios += int.Parse(xSlot.GetAttribute("ios"));
				}
			}
			return ios;
		}

		/// <summary>
		/// A fixed slot ("category.slot") always holds its template object.
		/// </summary>
		public bool IsFixedSlot(string sName, string sSlotPath)
		{
			XmlElement xSlot = GetTemplateSlot(sName, sSlotPath);
			return xSlot != null && xSlot.GetAttribute("fixed") == "1";
		}

		/// <summary>
		/// An object may go into a slot of the container when the slot is not fixed and its name
		/// starts with one of the slot's "allowed" prefixes (separated by ';').
		/// </summary>
		public bool IsAllowedInSlot(string sContainerName, string sSlotPath, string sSlotFullPath, string sObjectName, XmlElement xDevice, XmlElement xObject)
		{
			XmlElement xSlot = GetTemplateSlot(sContainerName, sSlotPath);
			if (xSlot == null || xSlot.GetAttribute("fixed") == "1" || Template(sObjectName) == null)
			{
				return false;
			}
			foreach (string sPrefix in xSlot.GetAttribute("allowed").Split(';'))
			{
				if (sPrefix.Length > 0 && sObjectName.StartsWith(sPrefix))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A slot category of the object by its position (slotIndex -1), or a slot of it, named
		/// "category.slot".
		/// </summary>
		public LanverexObjectData GetSlotData(string sName, int categoryIndex, int slotIndex)
		{
			XmlElement t = Template(sName);
			XmlNodeList categories = t == null ? null : t.SelectNodes("SlotList/Category");
			if (categories == null || categoryIndex < 0 || categoryIndex >= categories.Count)
			{
				return null;
			}
			XmlElement x = (XmlElement)categories[categoryIndex];
			string sSlotName = x.GetAttribute("name");
			if (slotIndex >= 0)
			{
				XmlNodeList slots = x.SelectNodes("Slot");
				if (slotIndex >= slots.Count)
				{
					return null;
				}
				x = (XmlElement)slots[slotIndex];
				sSlotName += "." + x.GetAttribute("name");
			}
			return new LanverexObjectData(sSlotName, Text(x, "Description"));
		}

		public LanverexObjectData GetSlotData(string sName, int categoryIndex)
		{
			return GetSlotData(sName, categoryIndex, -1);
		}

		/// <returns>the "Column" texts of a slot category, null when it has none</returns>
		public SlotColumnData GetSlotColumnData(string sName, string sCategory)
		{
			XmlNode xCategory = GetTemplateNode(sName, string.Format("SlotList/Category[@name='{0}']", sCategory));
			if (xCategory == null || xCategory.SelectSingleNode("Column") == null)
			{
				return null;
			}
			SlotColumnData data = new SlotColumnData();
			foreach (XmlNode xColumn in xCategory.SelectNodes("Column"))
			{
				data.Contents.Add(xColumn.InnerText);
			}
			return data;
		}

		#endregion

		#region Properties

		private XmlElement GetTemplateItem(string sName, string sCategory, string sItem)
		{
			return GetTemplateNode(sName, string.Format("PropertyList/Category[@name='{0}']/Item[@name='{1}']", sCategory, sItem)) as XmlElement;
		}

		/// <returns>the default value of a property, null when the template has none</returns>
		public string GetDefaultPropertyValue(string sName, string sCategory, string sItem)
		{
			XmlElement xItem = GetTemplateItem(sName, sCategory, sItem);
			XmlNode xDefault = xItem == null ? null : xItem.SelectSingleNode("Default");
			return xDefault == null ? null : xDefault.InnerText;
		}

		/// <summary>
		/// A property is read-only when its item has an "ro" attribute other than "false".
		/// </summary>
		public bool IsPropertyReadOnly(string sName, string sCategory, string sItem)
		{
			XmlElement xItem = GetTemplateItem(sName, sCategory, sItem);
			return xItem != null && xItem.HasAttribute("ro") && xItem.GetAttribute("ro") != "false";
		}

		/// <summary>
		/// IO handling is always on for an object whose "iohandlingenabled" is read-only and on.
		/// </summary>
		public bool IsIOHandlingAlwaysEnabled(string sName)
		{
			return IsPropertyReadOnly(sName, "iohandling", "iohandlingenabled") && GetDefaultPropertyValue(sName, "iohandling", "iohandlingenabled") == "1";
		}

		/// <summary>
		/// The firmware versions the object's "firmwareversion" property offers.
		/// </summary>
		public bool GetFirmwareList(string sName, out List<string> firmwareList)
		{
			firmwareList = new List<string>();
			XmlElement x = Template(sName);
			if (x == null)
			{
				return false;
			}
			foreach (XmlElement xString in x.SelectNodes("PropertyList/Category/Item[@name='firmwareversion']//StringItem"))
			{
				firmwareList.Add(xString.GetAttribute("value"));
			}
			return firmwareList.Count > 0;
		}

		/// <summary>
		/// The "firmware" property category of the object in the device's slot "this.this".
		/// </summary>
		public XmlNode GetTemplateNodeFirmwareVersion(string sDeviceName)
		{
			XmlElement xThis = GetTemplateNode(sDeviceName, "SlotList/Category[@name='this']/Slot[@name='this']") as XmlElement;
			return xThis == null ? null : GetTemplateNode(xThis.GetAttribute("object"), "PropertyList/Category[@name='firmware']");
		}

		#endregion

		#region Settings file conversion

		/// <summary>
		/// Writes into the settings every property of the device that names an INI section and key
		/// (attributes section and attrib).
		/// </summary>
		public bool ScriptXmlToIniConversion(XmlElement xDevice, IniStructure ini)
		{
			foreach (XmlElement xItem in xDevice.SelectNodes(".//Item[@section and @attrib]"))
			{
				ini.ModifyValue(xItem.GetAttribute("section"), xItem.GetAttribute("attrib"), xItem.InnerText, true);
			}
			return true;
		}

		/// <summary>
		/// Sets each property of the device that names an INI section and key from the settings
		/// file, then from the PCD configuration file (which may be null).
		/// </summary>
		public bool ScriptIniToXmlConversion(IniStructure ini, IniStructure pcdConfig, XmlElement xDevice)
		{
			foreach (XmlElement xItem in xDevice.SelectNodes(".//Item[@section and @attrib]"))
			{
				foreach (IniStructure source in new IniStructure[] { ini, pcdConfig })
				{
					string sValue = source == null ? null : source.GetValue(xItem.GetAttribute("section"), xItem.GetAttribute("attrib"));
					if (sValue != null)
					{
						xItem.InnerText = sValue;
					}
				}
			}
			return ini != null;
		}

		#endregion

		#region IO handling scripts

		/// <summary>
		/// An object supports IO handling when its template has IO-handling-to-DBx script snippets.
		/// </summary>
		public bool SupportIOHandling(string sName)
		{
			return GetTemplateNode(sName, "IOHandlingToDBx/Script") != null;
		}

		/// <returns>the script snippets, each with its optional minfwver and maxfwver</returns>
		public XmlNodeList GetXmlIOHandlingToDBxScriptSource(string sName)
		{
			XmlElement x = Template(sName);
			return x == null ? new XmlDocument().SelectNodes("Script") : x.SelectNodes("IOHandlingToDBx/Script");
		}

		/// <returns>the script reading an uploaded data block back, "" when there is none</returns>
		public string GetIOHandlingFromDBxScriptSource(string sName)
		{
			XmlNode x = GetTemplateNode(sName, "IOHandlingFromDBx");
			return x == null ? string.Empty : x.InnerText;
		}

		#endregion
	}
}
