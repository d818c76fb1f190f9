/*
 * Reads an INI-style configuration file, converts it to XML and copies its values into matching
 * Item nodes of a device document. UpdateDevice checks for a firmware template node and the file,
 * then ImportDataFromSCFGFile runs fixed steps: the display slot fix, removal of header sections,
 * then per-port sections (PPP, BT_CONFIG0 to BT_CONFIG3, MSTP_0 to MSTP_7, SBusEnergy), and
 * finally a generic pass over whatever sections are left. Each per-port step removes its section
 * from the XML once handled, so the generic pass does not write those entries a second time by
 * section name. After the import, the PCDType Item of the device document is reset to the template
 * default.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.XmlTemplateManager;
using Lanverex;

namespace ElveRo.PG5.UpDownloadManagement
{
    public class SCFGToXml
    {
#region Accessors
        /// <summary>
        /// Set only through ObjectManager; it must be assigned before UpdateDevice, which uses it
        /// on its first line and again in CorrectEDisplay.
        /// </summary>
        private LanverexObjectManager objectManager;
        public LanverexObjectManager ObjectManager
        {
            set { objectManager = value; }
        }
#endregion

#region public methods
        public SCFGToXml()
        {
        }

        /// <summary>
        /// A return of 0 covers success and also the two early exits, a missing firmware template
        /// node or a missing file; a nonzero value comes only from ImportDataFromSCFGFile.
        /// </summary>
        public int UpdateDevice(DevDocument deviceDocument, string sSCFGPathTemp)
        {
        XmlNode TemplatePCDType = objectManager.GetTemplateNodeFirmwareVersion(deviceDocument.DeviceName);
        if (TemplatePCDType == null)
            {
            return 0;
            }
        FileInfo file = new FileInfo(sSCFGPathTemp);
        if (!file.Exists)
            {
            return 0;
            }

        // Read header -----------------------------------------------------------------
        IniFile tag9Ini = new IniFile();
        tag9Ini.Read(file.FullName);

        // The queries below expect this shape: an ini root whose section children each hold a name
        // element and entry elements carrying a name attribute and the value as text.
        XmlDocument scfgXML = tag9Ini.IniFile2XML();

        int iReturn = ImportDataFromSCFGFile(scfgXML, deviceDocument);

        //Sbus Energy, needs an PCDtype check for all slot Items with attrib = PCDType
        XmlNode DeviceDoc_PCDType_Node = deviceDocument.XmlDoc.SelectSingleNode("//Slot//Item[@section='ConfigNT' and @attrib='PCDType']");
        XmlNode TempPCDType = TemplatePCDType.SelectSingleNode("Item[@section='ConfigNT' and @attrib='PCDType']/Default");
		DeviceDoc_PCDType_Node.FirstChild.Value = TempPCDType.FirstChild.Value;	

        return iReturn;
        }
#endregion

		#region Private methods
        /// <summary>
        /// Populate device specific nodes of the device document with values in xConfigFile.
        /// </summary>
        /// <param name="xConfigFile"> Configuration file converted to XML.</param>
        /// <param name="deviceDocument"> Device document receiving the values.</param>
        /// <returns>Error code.</returns>
        private int ImportDataFromSCFGFile(XmlDocument xConfigFile, DevDocument deviceDocument)
        {
        // This only reads xConfigFile to look for an eDisplay section, so running it before the
        // header sections are removed changes nothing in the XML.
        CorrectEDisplay(xConfigFile, deviceDocument);

        // Header sections are dropped here so that the generic pass at the end never writes them
        // into the device document.
        ProcessSectionDefineInHeader(xConfigFile);

        // MstpPPp ----------------------------------------------------------------
        int iReturn = ProcessSectionInSlots("PPP",
                                            "PPP",
                                            null,
                                            "PortID",
                                            xConfigFile,
                                            deviceDocument);
        // The first nonzero code stops the import: the later steps, including the generic pass,
        // are skipped, and sections already handled stay removed from xConfigFile.
        if (iReturn != 0)
            return iReturn;

        // BT ----------------------------------------------------------------
        iReturn = ProcessBluetoothSections(xConfigFile, deviceDocument);
        if (iReturn != 0)
            return iReturn;

        //BACnet MSTP ------------------------------------------------
        iReturn = ProcessBACnetMSTPSections(xConfigFile, deviceDocument);
        if (iReturn != 0)
            return iReturn;

        // SbusEnergy PCD ----------------------------------------------------------------
        iReturn = ProcessSectionInSlots("SBusEnergy", 
                                        "SBusEnergy", 
                                        null, 
                                        "Port", 
                                        xConfigFile, 
                                        deviceDocument);
        if (iReturn != 0)
            return iReturn;    
        
        // Remainder ----------------------------------------------------------------
        ProcessStandardConfiguration(xConfigFile, deviceDocument);
        
        // Every nonzero code has returned earlier, so this is always 0.
        return iReturn;
        }

        /// <summary>
        /// When the SCFG has an eDisplay section, the device document's displaySlot gets the object
        /// named by the template's displaySlot Obj text; if any of the three lookups finds nothing,
        /// the document is left unchanged.
        /// </summary>
        private void CorrectEDisplay(XmlDocument xConfigFile, DevDocument deviceDocument)
        {
        if (xConfigFile.SelectSingleNode("/ini/section[name/.='eDisplay']") == null)
            return;

        XmlNode objTemplateNode = objectManager.GetTemplateNode(deviceDocument.DeviceName, ".//Slot[@name='displaySlot']/ObjList/Obj");
        if (objTemplateNode == null)
            return;

        XmlNode nDisplaySlot = deviceDocument.XmlDoc.SelectSingleNode(".//Slot[@name='displaySlot']");
        if (nDisplaySlot == null)
            return;

        objectManager.SetObjectInSlotNode(nDisplaySlot, objTemplateNode.FirstChild.Value);
        }

        private void ProcessSectionDefineInHeader(XmlDocument xConfigFile)
		{
		RemoveSection("HW", xConfigFile);
		// Pcd itself stays, but only its ProgramRestore entry survives, so that is the single Pcd
		// value the generic pass can write.
		RemoveAllEntriesInSectionWithExceptions("Pcd", new string[] { "ProgramRestore" }, xConfigFile);
		RemoveSection("SBus", xConfigFile);
		RemoveSection("ProgPassword", xConfigFile);
		RemoveSection("SBusSerial_0", xConfigFile);
		RemoveSection("SBusSerialMG_0", xConfigFile);
		RemoveSection("SBusModem", xConfigFile);
		RemoveSection("Modem", xConfigFile);
		RemoveSection("SBusIp", xConfigFile);
		RemoveSection("SBusIpMG", xConfigFile);
		RemoveSection("TcpIp_0", xConfigFile);
        }

        /// <summary>
        /// Only the first section with that name is removed; xConfigFile.FirstChild is treated as
        /// the ini root that parents every section.
        /// </summary>
        private void RemoveSection(string sSection, XmlDocument xConfigFile)
        {
        string sXmlPath = string.Format("/ini/section[name/.='{0}']", sSection);
        XmlNode xNodeToRemove = xConfigFile.SelectSingleNode(sXmlPath);
        if (xNodeToRemove != null)
            xConfigFile.FirstChild.RemoveChild(xNodeToRemove);
        else
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format("Info: Section '{0}' not found in 'PCD.SCFG'.", sSection));
        }

        private void RemoveAllEntriesInSectionWithExceptions(string sSection, string[] sEntriesToKeep, XmlDocument xConfigFile)
        {
        // Remove 'standard' paramaters - those that the S-Bus device does not recognize.
        string sXmlPath = string.Format("/ini/section[name/.='{0}']/entry", sSection);
        XmlNodeList nlEntries = xConfigFile.SelectNodes(sXmlPath);
        // The matches are copied to a list first, so removing entries does not alter the sequence
        // being walked.
        foreach (XmlNode xNode in nlEntries.Cast<XmlNode>().ToList())
            {
            // An entry without a name attribute throws here; the catch traces it, keeps the entry
            // and goes on with the next one.
            try
                {
                string sEntryName = xNode.Attributes["name"].Value;
                if (!sEntriesToKeep.Contains(sEntryName))
                    xNode.ParentNode.RemoveChild(xNode);
                }
            catch
                {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error: cannot read the 'name' attribute in the section '{0}'.", sSection));
                }
            }
        }

        private int ProcessBluetoothSections(XmlDocument xConfigFile, DevDocument deviceDocument)
        {
        int iReturn = 0;

        // Tries BT_CONFIG0 to BT_CONFIG3; an absent section returns 0, so the loop carries on to
        // the next index.
        for (int i = 0; i < UDL_Global.iMAX_BT_SECTIONS; i++)
            {
            // Note : 'BT_CONFIG' section does not host the slots number as 'MSTP_x' section Hence the argument 'null'.
            iReturn = ProcessSectionInSlots(string.Format("BT_CONFIG{0}", i.ToString()),
                                            "BT_CONFIG",
                                            null,
                                            "Port",
                                            xConfigFile, 
                                            deviceDocument);
            if (iReturn != 0)
                return iReturn;
            }
        return iReturn;
        }

        private int ProcessBACnetMSTPSections(XmlDocument xConfigFile, DevDocument deviceDocument)
        {
        int iReturn = 0;

        for (int i = 0; i < UDL_Global.iMAX_MSTP_SECTIONS; i++)
            {
            // Each MSTP_i section is matched against Items of either the MSTP_0 or the MSTP_1
            // section in the device document, chosen by port value.
            iReturn = ProcessSectionInSlots(string.Format("MSTP_{0}", i.ToString()),
												"MSTP_0",
                                                "MSTP_1",
												"Port",
												xConfigFile, 
												deviceDocument);
            if (iReturn != 0)
                return iReturn;
            }

        return iReturn;
        }

        /// <summary>
        /// Returns 0 when the section is absent, when it has no port entry, or when no Item matches
        /// the port value; the last two also drop the section. More than one match returns
        /// iUPLOAD_CONFIGFILESNOTSUCCESSFULLYUPDATED and leaves the section in place. Otherwise
        /// entries are copied and the section is removed.
        /// </summary>
        private int ProcessSectionInSlots(string sSectionInIni, 
                                          string sFirstSectionInDeviceDoc, 
                                          string sSecondSectionInDeviceDoc,
                                          string sPortName,
                                          XmlDocument xConfigFile, 
                                          DevDocument deviceDocument)
        {
        // Find MSTP section in .SCFG ---------------------------------------------------------------
        string sXmlPath = string.Format("/ini/section[name/.='{0}']", sSectionInIni);
        XmlNode xMstpSection = xConfigFile.SelectSingleNode(sXmlPath);
        if (xMstpSection == null)
            {
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format("Info: no '{0}' section found in 'PCD.SCFG'.", sSectionInIni));
            return 0;
            }

        // Find Port entry in above MSTP section --------------------------------------------------
        sXmlPath = string.Format("entry[@name='{0}']", sPortName);
        XmlNode xMstpPortID = xMstpSection.SelectSingleNode(sXmlPath);
        if (xMstpPortID == null)
            {
            // Remove MSTP section entirely   
            xConfigFile.FirstChild.RemoveChild(xMstpSection);
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceWarning, string.Format("Warning : no '{0}' entry found in 'SBusEnergy' section of 'PCD.SCFG'.",sPortName));
            return 0;
            }
        // For example an entry Port with text 2 gives sMstpPortID "2", and only Items whose text
        // is "2" match below.
        string sMstpPortID = xMstpPortID.FirstChild.Value;

        // Find MSTP ConfigInfo section in .dbx that contains same MSTP address  ---------------------------------------------------------------
        if(string.IsNullOrEmpty(sSecondSectionInDeviceDoc))
            sXmlPath = string.Format("//Item[@section='{0}' and @attrib='{1}'and .='{2}']", sFirstSectionInDeviceDoc, sPortName, sMstpPortID);
        else 
            sXmlPath = string.Format("//Item[(@section='{0}' or @section='{1}') and @attrib='{2}' and .='{3}']", sFirstSectionInDeviceDoc, sSecondSectionInDeviceDoc, sPortName, sMstpPortID);
        // With "PPP", no second section, "PortID" and value "1" the path is //Item[@section='PPP'
        // and @attrib='PortID' and .='1'].
        XmlNodeList dbConfigMstp = deviceDocument.XmlDoc.SelectNodes(sXmlPath);
        if (dbConfigMstp == null || dbConfigMstp.Count == 0)
            {
            // Remove MSTP section entirely   
            xConfigFile.FirstChild.RemoveChild(xMstpSection);
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceWarning, string.Format("Warning : '{0} {1}' of section '{2}' not found in device document.", sPortName, sMstpPortID, sFirstSectionInDeviceDoc));
            return 0;
            }
        if (dbConfigMstp.Count > 1)
            {
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error: in 'PCD.SCFG', section '{0}' defines twice with same {1} number.", sFirstSectionInDeviceDoc, sPortName));
            return UDL_Global.iUPLOAD_CONFIGFILESNOTSUCCESSFULLYUPDATED;
            }

        // Copy entries in above MSTP section to MSTP ConfigInfo section in .dbx template.
		string devicetype = sFirstSectionInDeviceDoc;
		// For one of the four listed port values, entries are looked up under section "MSTP_1"
		// rather than "MSTP_0".
		if(devicetype == "MSTP_0"){
			if(sMstpPortID == "101" || sMstpPortID == "111" || sMstpPortID == "121" || sMstpPortID == "131"){
				 devicetype = "MSTP_1";
				}
			}		
		
								
								
        // The node three levels above the matched Item is taken as the container of that port's
        // Items; lookups stay inside it, so Items with the same attrib under another port are not
        // touched.
        XmlNode xMspConfig = dbConfigMstp.Item(0).ParentNode.ParentNode.ParentNode;
        foreach (XmlNode xNode in xMstpSection.SelectNodes("entry"))
            {
            XmlAttribute xNameAttr = xNode.Attributes["name"];
            if (xNameAttr == null)
                continue;
            string sAttrName = xNameAttr.Value;
            string sAttrValue = xNode.FirstChild.Value;

            // Find name and value setting accordingly in ConfigInfo section.
            XmlNodeList xMSTPAttributes = xMspConfig.SelectNodes(string.Format(".//Item[@section='{0}' and @attrib='{1}']" , devicetype , sAttrName));
            if (xMSTPAttributes == null || xMSTPAttributes.Count == 0)
                continue;
            // Several matches are traced as an error, but the first is still written and no error
            // code is returned.
            if (xMSTPAttributes.Count != 1)
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : in document when processing PCD.SCFG, section '{0}' contains more than one attribut '{1}'.", devicetype, sAttrName));

            // Assign to '.dbx' template.
            xMSTPAttributes.Item(0).InnerText = sAttrValue;
            }

        // Remove MSTP entry in .SCFG file, so that it is not processed by remainder process.
        xConfigFile.FirstChild.RemoveChild(xMstpSection);

        return 0;
        }

        /// <summary>
        /// For each remaining section and entry, finds Items below a Slot whose attrib equals the
        /// entry name and whose section, section1, section2 or section3 equals the section name. No
        /// match skips the entry; one match is written; several are traced, then the first is
        /// written.
        /// </summary>
        private static void ProcessStandardConfiguration(XmlDocument xConfigFile, DevDocument deviceDocument)
        {
        // Process and update remaining sections in '.dbx' file --------------------------------------------------
        XmlNodeList xSections = xConfigFile.SelectNodes("/ini/section");
        foreach (XmlNode xSection in xSections)
            {
            // Every remaining section needs a name element with text and every entry a name
            // attribute; nothing here catches the exception a missing one raises, so it ends the
            // import.
            string sSectionName = xSection.SelectSingleNode("name").FirstChild.Value;
            XmlNodeList xEntries = xSection.SelectNodes("entry");
            foreach (XmlNode xEntry in xEntries)
                {
                string sAttrName = xEntry.Attributes["name"].Value;
                string sAttrValue = xEntry.FirstChild.Value;

                // For example, entry Baud in section Serial matches an Item with attrib='Baud' and
                // section1='Serial'.
                XmlNodeList xAttributes = deviceDocument.XmlDoc.SelectNodes(string.Format("//Slot//Item[@attrib='{1}' and (@section='{0}' or @section1='{0}' or @section2='{0}' or @section3='{0}')]", sSectionName, sAttrName));
                if (xAttributes.Count > 1)
                    {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error into document when processing PCD.SCFG: '{0}' section containe more than one attribut '{1}'", sSectionName, sAttrName));
                    }
                else if (xAttributes.Count == 0)
                    continue;

                // Setting InnerText replaces all child content of the Item with the value text.
                xAttributes.Item(0).InnerText = sAttrValue;
                }
            }
        }
		#endregion private methods
    }
}
