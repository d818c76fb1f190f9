/*
 * Exposes device-configuration editing as a COM-visible automation object built on DevDocument and
 * the static DevTool helpers, with one template manager loaded in the constructor and shared by
 * every document it creates. Callers create, open or convert a document, then place or remove
 * template objects in slots, read or write slot properties, validate the result, and save,
 * download or upload it. Many DevTool lookups work on the static DevTool.xDeviceRoot, so each
 * method that uses them first points that root at its own document. Overloads that take a slot
 * position turn it into a full slot path and delegate to the path overloads, which reject a null
 * path. Property writes go through SetValues, which checks every value before it writes any.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.ConfigurationConversion;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.DeviceConfigurator.Main;
using ElveRo.PG5.IOMap;
using ElveRo.PG5.Messages;
using ElveRo.PG5.PropertyHandling;
using ElveRo.PG5.SourceCodeCreater;
using ElveRo.PG5.UpDownloadManagement;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.DevConfAuto
{
	/// <summary>
	/// The automation of device configurations, over DevDocument and DevTool, with the templates
	/// it loads itself. A slot is named by its full path ("onboardslots.slot0",
	/// "onboardslots.expansion.slots.slot1"), by a slot category path and a slot, or by its
	/// position among the IO slots of the device's "onboardslots" (expansions included).
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class DevConfAuto : IDevConfAuto
	{
		/// <summary>
		/// Template store shared by every DevDocument made here and used for all template lookups
		/// (allowed objects, fixed slots, read-only flags, power attributes).
		/// </summary>
		private readonly LanverexObjectManager objectManager = new LanverexObjectManager();

		public DevConfAuto()
		{
			// The template index is loaded once, in the application language and for the program's
			// template versions. Every lookup below depends on it, so it runs before any other
			// member can be called.
			objectManager.LoadIndex(LanverexLib.GetAppLanguage(), Program.TemplateVersionStruct, Program.TemplateVersionContent);
		}

		/// <summary>
		/// The version of the configurator that serves this interface.
		/// </summary>
		public string Version
		{
			get { return VERSION_INFO.PG5_MAJOR_DOT_MINOR_DOT_BUILD; }
		}

		/// <summary>
		/// These are the same version values the constructor uses to load the template index.
		/// </summary>
		public VersionEx TemplateVersionStruct
		{
			get { return Program.TemplateVersionStruct; }
		}

		public VersionEx TemplateVersionContent
		{
			get { return Program.TemplateVersionContent; }
		}

		#region Device create, open, save

		/// <summary>
		/// Only device types in these controller categories are listed by GetDeviceList; a device
		/// type in any other category is left out.
		/// </summary>
		private static readonly string[] controllerCategories =
		{
			DevDocument.sCONTROLLER_CLASSIC, DevDocument.sCONTROLLER_BUES, DevDocument.sCONTROLLER_ETHERNETRIO,
			DevDocument.sCONTROLLER_SMARTRIO, DevDocument.sCONTROLLER_XX7, DevDocument.sCONTROLLER_ELINE, DevDocument.sCONTROLLER_IRM
		};

		public string[] GetDeviceList()
		{
			List<string> devices = new List<string>();
			foreach (string sCategory in controllerCategories)
			{
				// Passes null for the family and the current category to collect the template
				// objects of that category.
				foreach (LanverexObjectData data in objectManager.GetMultipleObjectsData(null, sCategory))
				{
					devices.Add(data.Name);
				}
			}
			// The names are sorted across all categories together, so the result is not grouped by
			// category. A name found in two categories appears twice.
			devices.Sort();
			return devices.ToArray();
		}

		public DevDocument CreateDevice(string sDeviceTypeName)
		{
			DevDocument doc = new DevDocument(objectManager);
			// When New fails the caller gets null and no reason.
			return doc.New(sDeviceTypeName) ? doc : null;
		}

		public DevDocument Open(string sDeviceFilePath)
		{
			DevDocument doc = new DevDocument(objectManager);
			string sErrorID;
			// The error ID from Open is dropped; a failed open shows only as null.
			return doc.Open(sDeviceFilePath, out sErrorID) ? doc : null;
		}

		/// <summary>
		/// When the settings don't tell the controller type, the user chooses it (the dialog has
		/// no owner window).
		/// </summary>
		public DevDocument OpenFromDeviceIni(string sDeviceIniFilePath, out bool bPCDTypeNotSupported)
		{
			SPM5hwToLanverexXml converter = new SPM5hwToLanverexXml(objectManager);
			// The converter returns the document and sets bPCDTypeNotSupported itself. The
			// NativeWindow passed here is a window with no handle, so any dialog it shows has no
			// owner.
			return converter.GetXmlDocumentFromSettingsFile(sDeviceIniFilePath, string.Empty, new NativeWindow(), null, out bPCDTypeNotSupported);
		}

		public bool Save(DevDocument deviceDocument, string sDeviceFileName)
		{
			// By default, saving also writes the settings file and the source files.
			return Save(deviceDocument, sDeviceFileName, true, true);
		}

		public bool Save(DevDocument deviceDocument, string sDeviceFileName, bool bGeneratesIni, bool bGeneratesSourceFiles)
		{
			// Only SaveResult.SUCCESS counts as success; any other result gives false.
			return deviceDocument.SaveAs(true, sDeviceFileName, bGeneratesIni, bGeneratesSourceFiles, true, false) == DevDocument.SaveResult.SUCCESS;
		}

		public bool SaveAsDefault(DevDocument deviceDocument)
		{
			return deviceDocument.SaveAsDefault();
		}

		public XmlElement GetXmlDeviceElement(DevDocument deviceDocument)
		{
			return deviceDocument.GetDeviceElement();
		}

		public string GetDeviceType(DevDocument deviceDocument)
		{
			return deviceDocument.DeviceName;
		}

		#endregion

		#region Slots and objects

		/// <summary>
		/// Points DevTool at the document and gives the slot at that path, null if there is none.
		/// </summary>
		private static XmlNode GetSlot(DevDocument doc, string sSlotFullPath)
		{
			// The static root is set even when the path is null, so later DevTool calls keep
			// seeing this document.
			DevTool.xDeviceRoot = doc.GetDeviceElement();
			return sSlotFullPath == null ? null : DevTool.GetSlotObject(sSlotFullPath);
		}

		/// <returns>the path of the nth IO slot of "onboardslots", expansions included; null when there are fewer</returns>
		public string GetCompleteSlotPathFromOnboardSlotPosition(DevDocument deviceDocument, int onboardSlotPosition)
		{
			// The XPath takes every descendant Slot with an ioslotindex attribute under the
			// "onboardslots" category, in document order, so slots inside an expansion are counted
			// as well. Position 0 is the first such Slot in the XML.
			XmlNodeList slots = deviceDocument.GetDeviceElement().SelectNodes("SlotList/Category[@name='onboardslots']//Slot[@ioslotindex]");
			// A negative or too large position gives null. The position overloads pass that null
			// on, and the path overloads then fail or return null.
			if (onboardSlotPosition < 0 || onboardSlotPosition >= slots.Count)
			{
				return null;
			}
			return DevTool.GetSlotFullPathFromSlotNode(slots[onboardSlotPosition]);
		}

		/// <returns>the template objects allowed in the slot, null when there is no such slot</returns>
		public string[] GetObjectListForSlot(DevDocument deviceDocument, string sCompleteSlotPath)
		{
			XmlNode xContainer, xSlot;
			string sContainer, sSlotCategory, sSlot;
			// Splits the path into the container object's name, the slot category and the slot
			// name, and finds the matching XML nodes.
			if (!deviceDocument.ExtractContainerObjectAndSlotNodes(sCompleteSlotPath, out xContainer, out xSlot, out sContainer, out sSlotCategory, out sSlot))
			{
				return null;
			}
			List<string> objects = new List<string>();
			// Looks up the slot in the container's template. For example, category "onboardslots"
			// and slot "slot0" give "SlotList/Category[@name='onboardslots']/Slot[@name='slot0']".
			XmlElement xTemplateSlot = objectManager.GetTemplateNode(sContainer, string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']", sSlotCategory, sSlot)) as XmlElement;
			// The "allowed" attribute holds ';'-separated "family.category" entries, and each
			// entry lists all objects of that family and category. An entry with fewer than two
			// dot parts is skipped. A missing attribute yields "", which splits to one part, so
			// the list stays empty.
			foreach (string sPrefix in xTemplateSlot == null ? new string[0] : xTemplateSlot.GetAttribute("allowed").Split(';'))
			{
				string[] parts = sPrefix.Split('.');
				if (parts.Length < 2)
				{
					continue;
				}
				foreach (LanverexObjectData data in objectManager.GetMultipleObjectsData(parts[0], parts[1]))
				{
					// Each candidate also passes the full per-slot check. Contains drops a name
					// already added through an earlier entry.
					if (!objects.Contains(data.Name) && IsObjectAllowedInSlot(deviceDocument, data.Name, sCompleteSlotPath))
					{
						objects.Add(data.Name);
					}
				}
			}
			objects.Sort();
			return objects.ToArray();
		}

		public string[] GetObjectListForSlot(DevDocument deviceDocument, int onboardSlotPosition)
		{
			return GetObjectListForSlot(deviceDocument, GetCompleteSlotPathFromOnboardSlotPosition(deviceDocument, onboardSlotPosition));
		}

		/// <returns>the object of each slot of the device and its modules by slot path ("" for an empty slot)</returns>
		public Dictionary<string, string> GetSlotOccupationList(DevDocument deviceDocument)
		{
			Dictionary<string, string> occupation = new Dictionary<string, string>();
			// ".//Slot" reaches every slot at any depth, module slots included. A slot path seen
			// twice keeps the last object name.
			foreach (XmlNode xSlot in deviceDocument.GetDeviceElement().SelectNodes(".//Slot"))
			{
				occupation[DevTool.GetSlotFullPathFromSlotNode(xSlot)] = DevTool.GetObjectNameFromSlot(xSlot);
			}
			return occupation;
		}

		/// <summary>
		/// An object name is "family.category.type".
		/// </summary>
		public bool IsObjectDefined(string sObjectName, out bool bOjectNameNotValid, out bool bFamilyOrCategoryNotValid)
		{
			bOjectNameNotValid = false;
			bFamilyOrCategoryNotValid = false;
			// An exact match in the templates returns true at once, and both flags stay false.
			if (objectManager.GetObjectData(sObjectName) != null)
			{
				return true;
			}
			// A null name is treated as empty. When the result is false, exactly one flag is set.
			// "a.b.c" with no objects in family a and category b sets the family/category flag.
			// "a.b", or an unknown type in a known family and category, sets the name flag.
			string[] parts = (sObjectName ?? string.Empty).Split('.');
			if (parts.Length == 3 && objectManager.GetMultipleObjectsData(parts[0], parts[1]).Count == 0)
			{
				bFamilyOrCategoryNotValid = true;
			}
			else
			{
				bOjectNameNotValid = true;
			}
			return false;
		}

		public bool IsObjectAllowedInSlot(DevDocument deviceDocument, string sObjectName, string sCompleteSlotPath)
		{
			XmlNode xContainer, xSlot;
			string sContainer, sSlotCategory, sSlot;
			// A null path (for example, from an out-of-range position) gives false before any
			// lookup.
			if (sCompleteSlotPath == null || !deviceDocument.ExtractContainerObjectAndSlotNodes(sCompleteSlotPath, out xContainer, out xSlot, out sContainer, out sSlotCategory, out sSlot))
			{
				return false;
			}
			// The template check gets the "category.slot" key, the full path, the device element
			// and the slot's current Object element. That element is null when the slot has no
			// Object child.
			return objectManager.IsAllowedInSlot(sContainer, sSlotCategory + "." + sSlot, sCompleteSlotPath, sObjectName,
				deviceDocument.GetDeviceElement(), xSlot.SelectSingleNode("Object") as XmlElement);
		}

		public bool IsObjectAllowedInSlot(DevDocument deviceDocument, string sObjectName, int onboardSlotPosition)
		{
			return IsObjectAllowedInSlot(deviceDocument, sObjectName, GetCompleteSlotPathFromOnboardSlotPosition(deviceDocument, onboardSlotPosition));
		}

		public bool PutObjectInSlot(DevDocument deviceDocument, string sObjectName, string sCompleteSlotPath)
		{
			return PutObjectInSlot(deviceDocument, sObjectName, sCompleteSlotPath, true);
		}

		public bool PutObjectInSlot(DevDocument deviceDocument, string sObjectName, int onboardSlotPosition)
		{
			return PutObjectInSlot(deviceDocument, sObjectName, onboardSlotPosition, true);
		}

		/// <summary>
		/// The slot must be empty. With checkPowerConsumption, an object that makes the device draw
		/// more power than it supplies is taken out again and false returned.
		/// </summary>
		public bool PutObjectInSlot(DevDocument deviceDocument, string sObjectName, string sCompleteSlotPath, bool checkPowerConsumption)
		{
			XmlNode xSlot = GetSlot(deviceDocument, sCompleteSlotPath);
			// Refuses when the slot is missing, already holds an object (non-empty name), or the
			// object is not allowed there.
			if (xSlot == null || DevTool.GetObjectNameFromSlot(xSlot).Length > 0 || !IsObjectAllowedInSlot(deviceDocument, sObjectName, sCompleteSlotPath))
			{
				return false;
			}
			// A deep copy of the slot's current Object element is taken before it is replaced, so
			// it can be restored if the power check fails. The empty slot is expected to have an
			// Object child.
			XmlNode xOldObject = xSlot.SelectSingleNode("Object").CloneNode(true);
			// The new object gets the next free object ID of the XML document.
			deviceDocument.SetSlotContents(xSlot, objectManager.GetObjectData(sObjectName), null, null, null, true,
				DevTool.GetNextObjectID(deviceDocument.XmlDoc));
			// Power is checked over the whole device after the insert, and any message counts as a
			// failure.
			if (checkPowerConsumption && CheckPowerConsumption(deviceDocument).Count > 0)
			{
				// The old Object element goes back in. Base addresses and IO slot indices are then
				// recomputed over the device element from 0 so they match the restored contents.
				// The document is not marked modified on this path.
				xSlot.ReplaceChild(xOldObject, xSlot.SelectSingleNode("Object"));
				deviceDocument.UpdateBaseAddresses(deviceDocument.GetDeviceElement(), 0);
				deviceDocument.UpdateIOSlotIndex(deviceDocument.GetDeviceElement(), 0);
				return false;
			}
			deviceDocument.IsModified = true;
			return true;
		}

		public bool PutObjectInSlot(DevDocument deviceDocument, string sObjectName, int onboardSlotPosition, bool checkPowerConsumption)
		{
			return PutObjectInSlot(deviceDocument, sObjectName, GetCompleteSlotPathFromOnboardSlotPosition(deviceDocument, onboardSlotPosition), checkPowerConsumption);
		}

		/// <summary>
		/// The symbols go in their order to the IOs of the slot's media mappings, one mapping after
		/// the other; a symbol's Type ("F"/"flag", "R"/"register"), when given, must be the mapping's.
		/// An empty Address keeps the IO's address; a flag's address is its block's base symbol +
		/// index, as the media mapping shows it, so another one is refused.
		/// </summary>
		public bool SetIOSymbolsForSlot(DevDocument deviceDocument, SlotInfo slotInfo)
		{
			// When a Module name is given, it must be the name of the object in the slot.
			XmlNode xSlot = GetSlot(deviceDocument, slotInfo.SlotFullPath);
			if (xSlot == null || (!string.IsNullOrEmpty(slotInfo.Module) && DevTool.GetObjectNameFromSlot(xSlot) != slotInfo.Module))
			{
				return false;
			}
			int iSymbol = 0;
			// With no symbols, the loop does not run: the document is marked modified and true is
			// returned, since 0 equals 0.
			List<IOSymbolInfo> symbols = slotInfo.IoSymbols ?? new List<IOSymbolInfo>();
			// Media mappings are numbered from 0 in order. The loop stops at the first index whose
			// "enabledmediamapping" property is missing, or when the symbols run out.
			for (int m = 0; DevTool.IsPropertyDefinedInSlot(xSlot, "enabledmediamapping" + m) && iSymbol < symbols.Count; m++)
			{
				MediaMappingInfo info = new MediaMappingInfo(xSlot, m);
				// Symbol type "F" uses the "flag..." properties; any other type uses the
				// "register..." properties.
				string sType = info.SymbolType == "F" ? "flag" : "register";
				// Both properties are tab-separated with three fields per IO: IO i uses fields 3i,
				// 3i+1 and 3i+2. For IO 2 these are fields 6, 7 and 8, holding name, comment and
				// tags in the symbols property.
				string[] names = DevTool.GetPropertyValueStringFromSlot(xSlot, sType + "symbols" + m).Split('\t');
				string[] addresses = DevTool.GetPropertyValueStringFromSlot(xSlot, sType + "address" + m).Split('\t');
				for (int i = 0; i < info.NbIos && iSymbol < symbols.Count; i++, iSymbol++)
				{
					IOSymbolInfo symbol = symbols[iSymbol];
					// The symbol's Type is compared by its first letter, upper-cased, with the
					// mapping's type: "flag", "f" and "F" all match "F". For a flag, a non-empty
					// Address must equal the IO's current address.
					if ((!string.IsNullOrEmpty(symbol.Type) && char.ToUpper(symbol.Type[0]) != info.SymbolType[0])
						|| (info.SymbolType == "F" && !string.IsNullOrEmpty(symbol.Address) && symbol.Address != addresses[3 * i]))
					{
						// Mappings already handled in earlier passes have been written and keep
						// their new values. The document is not marked modified on this path.
						return false;
					}
					// A null name, comment or tag clears that field.
					names[3 * i] = symbol.Name ?? string.Empty;
					names[3 * i + 1] = symbol.Comment ?? string.Empty;
					names[3 * i + 2] = symbol.Tags ?? string.Empty;
					if (!string.IsNullOrEmpty(symbol.Address))
					{
						// A given address replaces field 3i, and field 3i+1 is set to "1".
						addresses[3 * i] = symbol.Address;
						addresses[3 * i + 1] = "1";
					}
				}
				// Each mapping's symbols and addresses are written back before the next mapping is
				// read.
				DevTool.SetPropertyValueStringOfSlot(xSlot, sType + "symbols" + m, string.Join("\t", names));
				DevTool.SetPropertyValueStringOfSlot(xSlot, sType + "address" + m, string.Join("\t", addresses));
			}
			deviceDocument.IsModified = true;
			// False when there are more symbols than IOs. For example, 10 symbols over two
			// mappings of 4 IOs use 8 symbols: those 8 are written, but the result is false.
			return iSymbol == symbols.Count;
		}

		/// <returns>false for a fixed or an empty slot</returns>
		public bool RemoveObjectFromSlot(DevDocument deviceDocument, string sCompleteSlotPath)
		{
			string sObjectName;
			// A fixed slot can't be emptied, even when it holds an object.
			if (sCompleteSlotPath == null || IsFixedSlot(deviceDocument, sCompleteSlotPath, out sObjectName))
			{
				return false;
			}
			XmlNode xSlot = GetSlot(deviceDocument, sCompleteSlotPath);
			// An empty slot has nothing to remove, so this gives false.
			if (xSlot == null || DevTool.GetObjectNameFromSlot(xSlot).Length == 0)
			{
				return false;
			}
			deviceDocument.DeleteSlotContents(xSlot);
			deviceDocument.IsModified = true;
			return true;
		}

		public bool RemoveObjectFromSlot(DevDocument deviceDocument, int onboardSlotPosition)
		{
			return RemoveObjectFromSlot(deviceDocument, GetCompleteSlotPathFromOnboardSlotPosition(deviceDocument, onboardSlotPosition));
		}

		public bool IsFixedSlot(DevDocument devDocument, string sCompleteSlotPath, out string objectName)
		{
			objectName = null;
			XmlNode xContainer, xSlot;
			string sContainer, sSlotCategory, sSlot;
			// Whether a slot is fixed comes from the container's template, keyed by
			// "category.slot". An unknown path counts as not fixed.
			if (sCompleteSlotPath == null || !devDocument.ExtractContainerObjectAndSlotNodes(sCompleteSlotPath, out xContainer, out xSlot, out sContainer, out sSlotCategory, out sSlot)
				|| !objectManager.IsFixedSlot(sContainer, sSlotCategory + "." + sSlot))
			{
				return false;
			}
			// objectName is set only for a fixed slot, and is "" when that slot is empty.
			objectName = DevTool.GetObjectNameFromSlot(xSlot);
			return true;
		}

		public bool IsFixedSlot(DevDocument devDocument, int onboardSlotPosition, out string objectName)
		{
			return IsFixedSlot(devDocument, GetCompleteSlotPathFromOnboardSlotPosition(devDocument, onboardSlotPosition), out objectName);
		}

		/// <returns>the number of IO slots of the object's template (its "ioslotindex" slots)</returns>
		public int GetNumberOfIOSlots(string sObjectName)
		{
			// "." selects the template's root node; an unknown object has no node and gives 0
			// slots.
			XmlNode x = objectManager.GetTemplateNode(sObjectName, ".");
			// Only Slot elements directly under a category are counted, unlike the descendant
			// search of onboard slot positions.
			return x == null ? 0 : x.SelectNodes("SlotList/Category/Slot[@ioslotindex]").Count;
		}

		public bool HasExpansionSlot(string sObjectName)
		{
			// True when any slot category of the object's template has a slot named "expansion".
			return objectManager.GetTemplateNode(sObjectName, "SlotList/Category/Slot[@name='expansion']") != null;
		}

		#endregion

		#region Communication settings

		/// <summary>
		/// A property of the object in the slot may take the value when the object has it, the
		/// template lets it change (a read-only property only keeps its value) and, for a property
		/// with a list of values, the value is one of them.
		/// </summary>
		private bool CanSetValue(XmlNode xSlot, string sCategory, string sProperty, string sValue)
		{
			// A slot or property that is missing makes the value unwritable.
			XmlNode xItem = GetItem(xSlot, sCategory, sProperty);
			if (xItem == null)
			{
				return false;
			}
			string sObjectName = DevTool.GetObjectNameFromSlot(xSlot);
			XmlNode xTemplateItem = objectManager.GetTemplateNode(sObjectName, string.Format("PropertyList/Category[@name='{0}']/Item[@name='{1}']", sCategory, sProperty));
			// Writing the value the property already holds is allowed even when it is read-only.
			// When the template item lists StringItem values, the new value must match one of
			// their value attributes; a property without such a list accepts any value.
			return (xItem.InnerText == sValue || !objectManager.IsPropertyReadOnly(sObjectName, sCategory, sProperty))
				&& (xTemplateItem == null || xTemplateItem.SelectSingleNode(".//StringItem") == null || xTemplateItem.SelectSingleNode(string.Format(".//StringItem[@value='{0}']", sValue)) != null);
		}

		/// <summary>
		/// Writes the values (category, property, value, ...) into the object of the slot when each
		/// can be written (see CanSetValue), else none.
		/// </summary>
		private bool SetValues(DevDocument doc, string sSlotFullPath, params string[] values)
		{
			// The values come in triples (category, property, value). A missing slot fails the
			// first check, because GetItem returns null for it.
			XmlNode xSlot = GetSlot(doc, sSlotFullPath);
			// The first pass checks every triple, so a single bad value stops all writes.
			for (int i = 0; i < values.Length; i += 3)
			{
				if (!CanSetValue(xSlot, values[i], values[i + 1], values[i + 2]))
				{
					return false;
				}
			}
			// The second pass writes only changed values, and only a change marks the document
			// modified. Setting a property to its current value returns true and leaves the
			// document unmodified.
			for (int i = 0; i < values.Length; i += 3)
			{
				XmlNode xItem = GetItem(xSlot, values[i], values[i + 1]);
				if (xItem.InnerText != values[i + 2])
				{
					xItem.InnerText = values[i + 2];
					doc.IsModified = true;
				}
			}
			return true;
		}

		private static string Bool(bool b)
		{
			// Boolean properties are stored as "1" and "0".
			return b ? "1" : "0";
		}

		/// <summary>
		/// The property category of a serial port of a slot's object: "port" for its default port,
		/// "portN" for port N.
		/// </summary>
		private static string Port(int iPortNumber)
		{
			// For example, Port(-1) gives "port" and Port(2) gives "port2".
			return iPortNumber < 0 ? "port" : "port" + iPortNumber;
		}

		/// <summary>
		/// S-Bus of the device: enabled and its station number.
		/// </summary>
		public bool SetSBusSettings(DevDocument deviceDocument, bool bEnabled, int iStation)
		{
			// These values are written into the slot at the path "this.this".
			return SetValues(deviceDocument, "this.this", "sbus", "sbusenabled", Bool(bEnabled), "sbus", "sbusstation", iStation.ToString());
		}

		public bool SetSerialPGU(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled)
		{
			// The slot path is built as "category.slot".
			return SetValues(devDocument, sSlotCategory + "." + sSlot, Port(iPortNumber), "serialpgu", Bool(bEnabled));
		}

		public bool SetSerialPGU(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled)
		{
			return SetSerialPGU(devDocument, sSlotCategory, sSlot, -1, bEnabled);
		}

		public bool SetModemPGU(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled, string sModemName)
		{
			// The enable flag and the modem name are checked together. A name not allowed by the
			// template rejects both.
			return SetValues(devDocument, sSlotCategory + "." + sSlot, Port(iPortNumber), "modempgu", Bool(bEnabled), Port(iPortNumber), "modemname", sModemName);
		}

		public bool SetModemPGU(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled, string sModemName)
		{
			return SetModemPGU(devDocument, sSlotCategory, sSlot, -1, bEnabled, sModemName);
		}

		public bool SetSerialGateway(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled)
		{
			return SetValues(devDocument, sSlotCategory + "." + sSlot, Port(iPortNumber), "serialgateway", Bool(bEnabled));
		}

		public bool SetSerialGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled)
		{
			return SetSerialGateway(devDocument, sSlotCategory, sSlot, -1, bEnabled);
		}

		public bool SetSerialCommunicationTiming(DevDocument devDocument, string sSlotCategory, string sSlot, string sMode, int iBaudRate, int iTimeout, int iTsDelay, int iTnDelay)
		{
			return SetSerialCommunicationTiming(devDocument, sSlotCategory, sSlot, -1, sMode, iBaudRate, iTimeout, iTsDelay, iTnDelay);
		}

		public bool SetSerialCommunicationTiming(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, string sMode, int iBaudRate, int iTimeout, int iTsDelay, int iTnDelay)
		{
			string sPort = Port(iPortNumber);
			// All five timing values are written, or none.
			return SetValues(devDocument, sSlotCategory + "." + sSlot, sPort, "mode", sMode, sPort, "baudrate", iBaudRate.ToString(),
				sPort, "timeout", iTimeout.ToString(), sPort, "tsdelay", iTsDelay.ToString(), sPort, "tndelay", iTnDelay.ToString());
		}

		public bool SetSerialGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, int iFirstStation, int iLastStation)
		{
			return SetValues(devDocument, sSlotCategory + "." + sSlot, Port(iPortNumber), "firststation", iFirstStation.ToString(), Port(iPortNumber), "laststation", iLastStation.ToString());
		}

		public bool SetSerialGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation)
		{
			return SetSerialGatewaySettings(devDocument, sSlotCategory, sSlot, -1, iFirstStation, iLastStation);
		}

		/// <returns>the modems listed in Modems.txt of the program folder</returns>
		public string[] GetAvailableModem()
		{
			// The file is read from the application directory. A missing file gives an empty
			// array. Lines that are blank after trimming are dropped, but the other lines are
			// returned untrimmed.
			string sFile = System.IO.Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "Modems.txt");
			return System.IO.File.Exists(sFile) ? Array.FindAll(System.IO.File.ReadAllLines(sFile), s => s.Trim().Length > 0) : new string[0];
		}

		public bool SetTCPIP(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled)
		{
			return SetValues(devDocument, sSlotCategory + "." + sSlot, "tcpip", "enabledtcpip", Bool(bEnabled));
		}

		public bool SetTCPIPSettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iIPNode, bool bEnabledDHCP, string sIPAddress, string sSubnetMask, string sDefaultRouter, bool bPGU)
		{
			// "ipnode" is written to the "tcpip" category and "enableddhcp" to the "dhcp"
			// category. All six values are written together or not at all.
			return SetValues(devDocument, sSlotCategory + "." + sSlot, "tcpip", "ipnode", iIPNode.ToString(), "dhcp", "enableddhcp", Bool(bEnabledDHCP),
				"tcpip", "ipaddress", sIPAddress, "tcpip", "subnetmask", sSubnetMask, "tcpip", "defaultrouter", sDefaultRouter, "tcpip", "pgutcpip", Bool(bPGU));
		}

		public bool SetTCPIPGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled)
		{
			return SetValues(devDocument, sSlotCategory + "." + sSlot, "gatewaytcpip", "enabledgateway", Bool(bEnabled));
		}

		public bool SetTCPIPGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation, int iTimeout)
		{
			return SetValues(devDocument, sSlotCategory + "." + sSlot, "gatewaytcpip", "firststation", iFirstStation.ToString(),
				"gatewaytcpip", "laststation", iLastStation.ToString(), "gatewaytcpip", "timeout", iTimeout.ToString());
		}

		public bool SetProfiSBus(DevDocument deviceDocument, string sSlotCategory, string sSlot, bool bEnabled, bool bPGU, uint iAddress, bool bUseSNetConfig, string sNetFileName, int iBaudRate, string sBusProfile)
		{
			// All seven values are checked before any is written.
			return SetValues(deviceDocument, sSlotCategory + "." + sSlot, "profisbus", "enabledprofisbus", Bool(bEnabled), "profisbus", "pguprofisbus", Bool(bPGU),
				"profisbus", "address", iAddress.ToString(), "profisbus", "usesnetconfig", Bool(bUseSNetConfig), "profisbus", "snetfilename", sNetFileName,
				"profisbus", "baudrateprofisbus", iBaudRate.ToString(), "profisbus", "busprofile", sBusProfile);
		}

		public bool SetProfiSBusTiming(DevDocument deviceDocument, string sSlotCategory, string sSlot, uint iSlotTime, uint iMinTSDR, uint iMaxTSDR, uint iQuietTime, uint iSetupTime, uint iGap, uint iHSA, uint iRetries)
		{
			return SetValues(deviceDocument, sSlotCategory + "." + sSlot, "profisbus", "slottime", iSlotTime.ToString(), "profisbus", "mintsdr", iMinTSDR.ToString(),
				"profisbus", "maxtsdr", iMaxTSDR.ToString(), "profisbus", "quiettime", iQuietTime.ToString(), "profisbus", "setuptime", iSetupTime.ToString(),
				"profisbus", "gap", iGap.ToString(), "profisbus", "hsa", iHSA.ToString(), "profisbus", "retries", iRetries.ToString());
		}

		public bool SetProfiSBusGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled)
		{
			return SetValues(devDocument, sSlotCategory + "." + sSlot, "gatewayprofisbus", "enabledgateway", Bool(bEnabled));
		}

		public bool SetProfiSBusGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation, int iTimeout)
		{
			return SetValues(devDocument, sSlotCategory + "." + sSlot, "gatewayprofisbus", "firststation", iFirstStation.ToString(),
				"gatewayprofisbus", "laststation", iLastStation.ToString(), "gatewayprofisbus", "timeout", iTimeout.ToString());
		}

		/// <returns>the onboard communication slots with Profi-S-Bus, as "onboardcomms.slot"</returns>
		public string[] GetProfiSBusSlotsName(DevDocument deviceDocument)
		{
			List<string> names = new List<string>();
			DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();
			// Finds every onboard communication slot that has an "enabledprofisbus" item, whatever
			// its value.
			foreach (XmlNode xSlot in DevTool.GetSlotList("onboardcomms"))
			{
				if (GetItem(xSlot, "profisbus", "enabledprofisbus") != null)
				{
					names.Add("onboardcomms." + DevTool.GetSlotNameFromSlot(xSlot));
				}
			}
			return names.ToArray();
		}

		/// <returns>false when the slot has no Profi-S-Bus</returns>
		public bool GetProfiSBus(DevDocument deviceDocument, string sSlotCategory, string sSlot, out bool bEnabled, out bool bPGU, out uint iAddress, out bool bUseSNetConfig, out string sSNetFileName, out int iBaudRate, out string sBusProfile)
		{
			// The out values are read even when the slot has no Profi-S-Bus; only the return value
			// shows whether they are meaningful.
			DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();
			bEnabled = DevTool.GetBoolProperty(sSlotCategory, sSlot, "profisbus", "enabledprofisbus");
			bPGU = DevTool.GetBoolProperty(sSlotCategory, sSlot, "profisbus", "pguprofisbus");
			iAddress = DevTool.GetUIntProperty(sSlotCategory, sSlot, "profisbus", "address");
			bUseSNetConfig = DevTool.GetBoolProperty(sSlotCategory, sSlot, "profisbus", "usesnetconfig");
			sSNetFileName = DevTool.GetStringProperty(sSlotCategory, sSlot, "profisbus", "snetfilename");
			iBaudRate = DevTool.GetIntProperty(sSlotCategory, sSlot, "profisbus", "baudrateprofisbus");
			sBusProfile = DevTool.GetStringProperty(sSlotCategory, sSlot, "profisbus", "busprofile");
			return DevTool.IsPropertyDefined(sSlotCategory, sSlot, "profisbus", "enabledprofisbus");
		}

		#endregion

		#region Properties

		private static XmlNode GetItem(XmlNode xSlot, string sPropertyCategory, string sProperty)
		{
			// The slot's object keeps its properties as Object/PropertyList/Category/Item. A null
			// slot gives null.
			return xSlot == null ? null : xSlot.SelectSingleNode(string.Format("Object/PropertyList/Category[@name='{0}']/Item[@name='{1}']", sPropertyCategory, sProperty));
		}

		/// <returns>each property name of the object in the slot with its value, null when the slot is empty or absent</returns>
		public Dictionary<string, string> GetPropertyNameValueList(DevDocument deviceDocument, string sCompleteSlotPath, out string sObjectName)
		{
			XmlNode xSlot = GetSlot(deviceDocument, sCompleteSlotPath);
			// A missing slot and an empty slot both give a null or empty object name, and so a
			// null result.
			sObjectName = xSlot == null ? null : DevTool.GetObjectNameFromSlot(xSlot);
			if (string.IsNullOrEmpty(sObjectName))
			{
				return null;
			}
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (XmlElement xItem in xSlot.SelectNodes("Object/PropertyList/Category/Item"))
			{
				// Values are keyed by item name only. The same name in two categories keeps the
				// value seen last.
				values[xItem.GetAttribute("name")] = xItem.InnerText;
			}
			return values;
		}

		public Dictionary<string, string> GetPropertyNameValueList(DevDocument deviceDocument, int onboardSlotPosition, out string sObjectName)
		{
			return GetPropertyNameValueList(deviceDocument, GetCompleteSlotPathFromOnboardSlotPosition(deviceDocument, onboardSlotPosition), out sObjectName);
		}

		/// <returns>the properties of the object in the slot as its template defines them, null when the slot is empty or absent</returns>
		public PropertyList GetPropertyList(DevDocument deviceDocument, string sCompleteSlotPath)
		{
			XmlNode xSlot = GetSlot(deviceDocument, sCompleteSlotPath);
			string sObjectName = xSlot == null ? null : DevTool.GetObjectNameFromSlot(xSlot);
			// The template's property definitions are merged with the values stored in the slot.
			// The merged list has Category/Item nodes, each with a Value child.
			XmlNode xFullList = string.IsNullOrEmpty(sObjectName) ? null : objectManager.MergePropertiesAndData(sObjectName, DevTool.GetPropertyListFromSlot(xSlot));
			if (xFullList == null)
			{
				return null;
			}
			PropertyList list = new PropertyList();
			foreach (XmlElement xItem in xFullList.SelectNodes("Category/Item"))
			{
				Property property = new Property();
				property.Category = ((XmlElement)xItem.ParentNode).GetAttribute("name");
				property.Name = xItem.GetAttribute("name");
				property.Type = xItem.GetAttribute("type");
				property.Value = xItem.SelectSingleNode("Value").InnerText;
				// The read-only flag comes from the template, not from the slot's XML.
				property.ReadOnly = objectManager.IsPropertyReadOnly(sObjectName, property.Category, property.Name);
				list.Add(property);
			}
			return list;
		}

		public PropertyList GetPropertyList(DevDocument deviceDocument, int onboardSlotPosition)
		{
			return GetPropertyList(deviceDocument, GetCompleteSlotPathFromOnboardSlotPosition(deviceDocument, onboardSlotPosition));
		}

		public bool SetPropertyValue(DevDocument deviceDocument, string sSlotCategory, string sSlot, string sPropertyCategory, string sProperty, string sPropertyValue)
		{
			// The shorter overloads run the notification script by default.
			return SetPropertyValue(deviceDocument, sSlotCategory + "." + sSlot, sPropertyCategory, sProperty, sPropertyValue, true);
		}

		public bool SetPropertyValue(DevDocument deviceDocument, string sSlotCategory, string sSlot, string sPropertyCategory, string sProperty, string sPropertyValue, bool bRunNotificationScript)
		{
			return SetPropertyValue(deviceDocument, sSlotCategory + "." + sSlot, sPropertyCategory, sProperty, sPropertyValue, bRunNotificationScript);
		}

		public bool SetPropertyValue(DevDocument deviceDocument, string sSlotFullPath, string sPropertyCategory, string sProperty, string sPropertyValue)
		{
			return SetPropertyValue(deviceDocument, sSlotFullPath, sPropertyCategory, sProperty, sPropertyValue, true);
		}

		/// <returns>false when the value can't be written (see CanSetValue)</returns>
		public bool SetPropertyValue(DevDocument deviceDocument, string sSlotFullPath, string sPropertyCategory, string sProperty, string sPropertyValue, bool bRunNotificationScript)
		{
			// The value must pass CanSetValue; nothing is written and no script runs otherwise.
			if (!SetValues(deviceDocument, sSlotFullPath, sPropertyCategory, sProperty, sPropertyValue))
			{
				return false;
			}
			if (bRunNotificationScript)
			{
				// The script runs after every successful write, even when the value was unchanged.
				// It gets the slot again and the category and slot names split from the full path.
				deviceDocument.RunNotificationScriptForUpdatingObjectProperties(GetSlot(deviceDocument, sSlotFullPath), DevTool.GetSlotCategoryFromSlotFullPath(sSlotFullPath),
					DevTool.GetSlotFromSlotFullPath(sSlotFullPath), sProperty);
			}
			return true;
		}

		public bool TryGetPropertyValue(DevDocument deviceDocument, string sSlotCategory, string sSlot, string sPropertyCategory, string sProperty, out string sPropertyValue)
		{
			return TryGetPropertyValue(deviceDocument, sSlotCategory + "." + sSlot, sPropertyCategory, sProperty, out sPropertyValue);
		}

		public bool TryGetPropertyValue(DevDocument deviceDocument, string sSlotFullPath, string sPropertyCategory, string sProperty, out string sPropertyValue)
		{
			// A null path gives a null slot and then a null item, so the result is false with a
			// null value.
			XmlNode xItem = GetItem(GetSlot(deviceDocument, sSlotFullPath), sPropertyCategory, sProperty);
			sPropertyValue = xItem == null ? null : xItem.InnerText;
			return xItem != null;
		}

		/// <returns>the value, null when the property is absent</returns>
		public string GetPropertyValue(DevDocument deviceDocument, string sSlotFullPath, string sPropertyCategory, string sProperty)
		{
			string sValue;
			// The found flag is ignored, so a missing property shows only as null.
			TryGetPropertyValue(deviceDocument, sSlotFullPath, sPropertyCategory, sProperty, out sValue);
			return sValue;
		}

		#endregion

		#region Validation

		/// <summary>
		/// The objects of the device draw their template's "powerconsumption" (mA) from the
		/// "powersupply" (mA) of the device's template; a device without it is not checked.
		/// </summary>
		public MessageList CheckPowerConsumption(DevDocument deviceDocument)
		{
			MessageList messages = new MessageList();
			int supply;
			// A device template without an integer "powersupply" attribute gives an empty list,
			// and nothing is checked.
			if (!int.TryParse(objectManager.GetObjectAttribute(deviceDocument.DeviceName, "powersupply"), out supply))
			{
				return messages;
			}
			int consumption = 0;
			// Every Object element at any depth counts, nested modules included.
			foreach (XmlElement xObject in deviceDocument.GetDeviceElement().SelectNodes(".//Object"))
			{
				int i;
				// A missing or non-integer "powerconsumption" leaves i at 0, so that object adds
				// nothing.
				int.TryParse(objectManager.GetObjectAttribute(xObject.GetAttribute("name"), "powerconsumption"), out i);
				consumption += i;
			}
			// For example, a supply of 1000 and objects drawing 400, 500 and 200 give 1100, which
			// produces a message. Exactly 1000 passes.
			if (consumption > supply)
			{
				messages.Add(string.Format("The modules draw {0} mA, more than the {1} mA the device supplies.", consumption, supply));
			}
			return messages;
		}

		/// <summary>
		/// The configuration is in error when its IO modules take more IOs than the device has, or
		/// more power than it supplies.
		/// </summary>
		public MessageList ValidateConfiguration(DevDocument deviceDocument)
		{
			MessageList messages = new MessageList();
			// The last IO comes from the same computation the configurator's view uses.
			int iLastIO = ViewForm.GetLastIO(deviceDocument);
			// A MaxIOs of 0 or less turns this check off. With MaxIOs 256, a last IO of 258 fails
			// (257 > 256) and 257 passes.
			if (deviceDocument.MaxIOs > 0 && iLastIO - 1 > deviceDocument.MaxIOs)
			{
				messages.Add(string.Format("The IO modules take the IOs up to {0}, beyond the last IO {1} of the device.", iLastIO - 1, deviceDocument.MaxIOs));
			}
			messages.AddRange(CheckPowerConsumption(deviceDocument));
			return messages;
		}

		public string ValidateConfigurationStr(DevDocument deviceDocument)
		{
			// The messages are joined with newlines; no messages give an empty string.
			return string.Join(Environment.NewLine, ValidateConfiguration(deviceDocument).ToArray());
		}

		#endregion

		#region Download and upload

		/// <summary>
		/// The settings file (.5hw) of a device file, written first when it is missing.
		/// </summary>
		/// <returns>null when the device can't be opened, or its settings can't go that way (refused)</returns>
		private string GetSettingsFile(string sDeviceFilePath, UpDownloadOptions refused, out DevDocument doc)
		{
			// The device is opened again from its file, so only what was saved to disk is used.
			doc = Open(sDeviceFilePath);
			UpDownloadOptions allowed = doc == null ? UpDownloadOptions.NoAccess : doc.CanUpDownloadSettings();
			// The caller names the direction that can't be used: downloads refuse UploadOnly,
			// uploads refuse DownloadOnly, and NoAccess refuses both.
			if (allowed == UpDownloadOptions.NoAccess || allowed == refused)
			{
				return null;
			}
			// An existing settings file beside the device file is used as it is. Otherwise the
			// device file is saved again with its settings file but without source files.
			string sIniFile = LanverexLib.ChangeFileExtension(sDeviceFilePath, ".5hw");
			return File.Exists(sIniFile) || Save(doc, sDeviceFilePath, true, false) ? sIniFile : null;
		}

		/// <summary>
		/// Downloads the settings of the device file through the loader; iErrorNumber is the
		/// loader's result, 0 on success.
		/// </summary>
		public bool DownloadDeviceSettings(string sDeviceFilePath, UpDownloader.DownloadOptions downloadOptions, out int iErrorNumber)
		{
			DevDocument doc;
			string sIniFile = GetSettingsFile(sDeviceFilePath, UpDownloadOptions.UploadOnly, out doc);
			if (sIniFile == null)
			{
				// Every failure to get the settings file, including a refused direction, is
				// reported as FileNotFound.
				iErrorNumber = (int)UpDownloader.ErrorCode.FileNotFound;
				return false;
			}
			// The static root is pointed at the opened document before the manager runs.
			DevTool.xDeviceRoot = doc.GetDeviceElement();
			iErrorNumber = new UpDownloadManager().DownloadDeviceSettings(sIniFile, downloadOptions);
			return iErrorNumber == 0;
		}

		/// <summary>
		/// Uploads the controller's settings into a new document (unsaved) of the controller's type.
		/// </summary>
		public bool UploadDeviceSettings(string sDeviceFilePath, out DevDocument deviceDocument, out int iErrorNumber)
		{
			DevDocument doc;
			// This document is opened only for the access check; the upload fills a new document
			// through the out parameter.
			string sIniFile = GetSettingsFile(sDeviceFilePath, UpDownloadOptions.DownloadOnly, out doc);
			deviceDocument = null;
			iErrorNumber = sIniFile == null ? (int)UpDownloader.ErrorCode.FileNotFound
				: new UpDownloadManager().UploadDeviceSettings(sIniFile, objectManager, null, null, out deviceDocument);
			return iErrorNumber == 0;
		}

		/// <summary>
		/// Shows the configurator's download dialog of the device file (no owner window).
		/// </summary>
		/// <returns>false when the dialog can't be shown for it</returns>
		public bool DownloadDeviceSettingsWithDialog(string sDeviceFilePath)
		{
			DevDocument doc;
			string sIniFile = GetSettingsFile(sDeviceFilePath, UpDownloadOptions.UploadOnly, out doc);
			if (sIniFile == null)
			{
				return false;
			}
			// The NativeWindow owner has no handle, so the dialog has no owner window.
			MainForm.ShowDownloadForm(new NativeWindow(), null, doc, sIniFile);
			return true;
		}

		#endregion

		#region RIO addresses

		/// <summary>
		/// The TCP/IP settings of an Ethernet remote IO station: the first onboard communication
		/// slot with a "tcpip" category; null when the device is not such a station.
		/// </summary>
		private static string GetRIOSlotPath(DevDocument devDocument)
		{
			// Any controller category other than Ethernet remote IO gives null, so every RIO
			// method fails or returns null for it.
			if (DevDocument.GetControllerCategory(devDocument.GetDeviceElement()) != ControllerCategory.EthernetRIO)
			{
				return null;
			}
			return GetTCPIPSlotPath(devDocument);
		}

		private static string GetTCPIPSlotPath(DevDocument devDocument)
		{
			DevTool.xDeviceRoot = devDocument.GetDeviceElement();
			// The first onboard communication slot with a "tcpip"/"ipaddress" item is used, in
			// slot-list order.
			foreach (XmlNode xSlot in DevTool.GetSlotList("onboardcomms"))
			{
				if (GetItem(xSlot, "tcpip", "ipaddress") != null)
				{
					return "onboardcomms." + DevTool.GetSlotNameFromSlot(xSlot);
				}
			}
			return null;
		}

		public bool RIOSetIPAddress(DevDocument devDocument, string sIPAddress)
		{
			string sPath = GetRIOSlotPath(devDocument);
			// A device that is not a remote IO station fails before any write.
			return sPath != null && SetValues(devDocument, sPath, "tcpip", "ipaddress", sIPAddress);
		}

		public string RIOGetIPAddress(DevDocument devDocument)
		{
			string sPath = GetRIOSlotPath(devDocument);
			return sPath == null ? null : GetPropertyValue(devDocument, sPath, "tcpip", "ipaddress");
		}

		public bool RIOSetIPParameters(DevDocument devDocument, string sIPAddress, string sSubnetMask, string sDefaultRouter)
		{
			string sPath = GetRIOSlotPath(devDocument);
			// The address, mask and router are written together or not at all.
			return sPath != null && SetValues(devDocument, sPath, "tcpip", "ipaddress", sIPAddress, "tcpip", "subnetmask", sSubnetMask,
				"tcpip", "defaultrouter", sDefaultRouter);
		}

		public bool RIOGetIPParameters(DevDocument devDocument, out string sIPAddress, out string sSubnetMask, out string sDefaultRouter)
		{
			string sPath = GetRIOSlotPath(devDocument);
			// Each value is looked up on its own; a missing property gives null while the method
			// can still return true.
			sIPAddress = sPath == null ? null : GetPropertyValue(devDocument, sPath, "tcpip", "ipaddress");
			sSubnetMask = sPath == null ? null : GetPropertyValue(devDocument, sPath, "tcpip", "subnetmask");
			sDefaultRouter = sPath == null ? null : GetPropertyValue(devDocument, sPath, "tcpip", "defaultrouter");
			return sPath != null;
		}

		/// <summary>
		/// The address and subnet mask of a controller that is master of remote IO stations; false
		/// for a remote IO station or a device without TCP/IP.
		/// </summary>
		public bool GetMasterParameters(DevDocument devDocument, out string sIPAddress, out string sSubnetMask)
		{
			// A remote IO station gets no path, so only other controller categories report master
			// parameters, taken from the first TCP/IP slot.
			string sPath = DevDocument.GetControllerCategory(devDocument.GetDeviceElement()) == ControllerCategory.EthernetRIO ? null : GetTCPIPSlotPath(devDocument);
			sIPAddress = sPath == null ? null : GetPropertyValue(devDocument, sPath, "tcpip", "ipaddress");
			sSubnetMask = sPath == null ? null : GetPropertyValue(devDocument, sPath, "tcpip", "subnetmask");
			return sPath != null;
		}

		#endregion

		#region IO mapping and IO configuration

		/// <summary>
		/// Adds one mapping for each IO of the enabled media mappings of the device's slots: those
		/// read from the module to inputs, those written to it to outputs.
		/// </summary>
		public bool GetIOMapping(DevDocument devDocument, ref List<IOMapping> inputMappings, ref List<IOMapping> outputMappings)
		{
			// Null lists are created, and existing lists are appended to, not cleared.
			inputMappings = inputMappings ?? new List<IOMapping>();
			outputMappings = outputMappings ?? new List<IOMapping>();
			List<XmlNode> slots = new List<XmlNode>();
			DevTool.xDeviceRoot = devDocument.GetDeviceElement();
			// DevTool fills the list with the slots that have media mappings, using the root set
			// just above.
			DevTool.GetMediaMappingSlotList(ref slots);
			foreach (XmlNode xSlot in slots)
			{
				// Mapping indices start at 0 and stop at the first missing "enabledmediamapping"
				// property.
				for (int m = 0; DevTool.IsPropertyDefinedInSlot(xSlot, "enabledmediamapping" + m); m++)
				{
					// A mapping the module can be written to adds its IOs to the outputs; any
					// other adds them to the inputs.
					MediaMappingInfo info = new MediaMappingInfo(xSlot, m);
					// A disabled mapping adds nothing, but the loop still goes on to the next
					// index.
					for (int i = 0; info.MediaMappingEnabled && i < info.NbIos; i++)
					{
						IOMapping mapping = new IOMapping();
						mapping.SlotFullPath = DevTool.GetSlotFullPathFromSlotNode(xSlot);
						mapping.Module = DevTool.GetObjectNameFromSlot(xSlot);
						// IONumber is the index within this mapping and restarts at 0 for each
						// mapping.
						mapping.IONumber = i;
						mapping.Symbol = info.GetSymbolName(i);
						mapping.MediaType = info.SymbolType;
						mapping.Address = info.GetAddress(i);
						mapping.Comment = info.GetComment(i);
						mapping.Tags = info.GetTag(i);
						(info.IsWritable ? outputMappings : inputMappings).Add(mapping);
					}
				}
			}
			// The result is always true; an empty configuration gives no new mappings.
			return true;
		}

		/// <summary>
		/// The IO handling data block the device's source files get; false when the device has no
		/// IO handling.
		/// </summary>
		public bool GetIOConfigurationDBx(DevDocument devDocument, out string sDBx, out int iDBxSize)
		{
			CpuFilesGenerator generator;
			// Ethernet remote IO and XX7 controllers have their own generators; any other category
			// uses the classic one.
			switch (DevDocument.GetControllerCategory(devDocument.GetDeviceElement()))
			{
				case ControllerCategory.EthernetRIO:
					generator = new EthernetRIOCpuFilesGenerator();
					break;
				case ControllerCategory.XX7:
					generator = new XX7CpuFilesGenerator();
					break;
				default:
					generator = new ClassicCpuFilesGenerator();
					break;
			}
			IOHandlingDBxBuilder builder = new IOHandlingDBxBuilder();
			// The data block string and size are read from the builder even when it reports false.
			bool bResult = builder.GeneratesData(devDocument.GetDeviceElement(), objectManager, generator);
			sDBx = builder.DBxString;
			iDBxSize = builder.DBxSize;
			return bResult;
		}

		#endregion
	}
}
