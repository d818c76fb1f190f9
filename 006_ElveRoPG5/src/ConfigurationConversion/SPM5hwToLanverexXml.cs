/*
 * Builds a new device XML document from an INI settings file. GetXmlDocumentFromSettingsFile first
 * asks GetPCDType for the controller type. GetPCDType loads the INI into the iniConfig field and
 * maps Pcd/PcdType through objectManager.controllerTypeList. For some families it then narrows the
 * type using SystemID, other settings or a selection dialog. Two type families are completed by
 * CPU-file generators given the settings file's directory, and every other type by
 * SetDeviceConfiguration, which runs ScriptIniToXmlConversion. SetDeviceConfiguration and the
 * SystemID helpers read the INI that GetPCDType loaded, so GetPCDType must run before them.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;

using ElveRo.PG5.IniHandler;
using ElveRo.PG5.SourceCodeCreater;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.DeviceConfigurationConversion;

namespace ElveRo.PG5.ConfigurationConversion
{
    public class SPM5hwToLanverexXml
    {
        /// <summary>
        /// INI loaded by the last GetPCDType call and read by the later steps; it is null until
        /// then.
        /// </summary>
        IniStructure iniConfig;
        /// <summary>
        /// Optional PCD configuration; null when no path is given or the file cannot be read.
        /// </summary>
        IniStructure pcdConfig;
        LanverexObjectManager objectManager;

        public SPM5hwToLanverexXml(LanverexObjectManager objectManager)
        {
            iniConfig = null;
            pcdConfig = null;
            this.objectManager = objectManager;
        }

        /// <summary>
        /// Returns null on every failure, but sets bPCDTypeNotSupported only when the type comes
        /// back empty.
        /// </summary>
        public DevDocument GetXmlDocumentFromSettingsFile(string s5hwPath, string sPcdScfgPath, IWin32Window ownerForm, HelpManager helpManager, out bool bPCDTypeNotSupported)
        {
            bPCDTypeNotSupported = false;

            // Get the PCD type
            string sPCDType = GetPCDType(s5hwPath, ownerForm, helpManager);
            if (string.IsNullOrEmpty(sPCDType))
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning, "Warning : unable to retrieve the PCD type, because the entry is empty.");
                bPCDTypeNotSupported = true;
                return null;
            }
            // These are the two error strings that GetPCDType returns, plus the name that the type
            // list gives for -1 with false. The comparison needs the exact text, so the strings
            // here and in GetPCDType must match.
            if ((sPCDType == "unknow pcd type") || (sPCDType == "5HW file not found!") || (sPCDType == objectManager.controllerTypeList.GetXmlPCDTypeFromNumber(-1, false)))
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning, string.Format("Warning : unable to retrieve the PCD type ('{0}').", sPCDType));
                return null;
            }

            // Create the new xml document
            DevDocument devDocument = new DevDocument(objectManager);
            if (!devDocument.New(sPCDType))
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning, string.Format ("Warning : unable to create Xml document for the PCD type '{0}'.", sPCDType));
                return null;
            }

            // For this family the device element is completed by ElineCpuFilesGenerator from the
            // settings file's directory, not from the INI. Any exception is logged through
            // Program.Log and gives null.
            if (sPCDType.StartsWith("pcd1eline.controllereline."))
                
            {
                // Get the S5HW file directory
                try
                {
                    string sDirectory = Path.GetDirectoryName(s5hwPath);
                    ElineCpuFilesGenerator elCpuFilesGnrator = new ElineCpuFilesGenerator();

                    elCpuFilesGnrator.SetDeviceConfiguration(sDirectory, devDocument.GetDeviceElement());
                    
                    return devDocument;
                }
                catch (Exception ex)
                {
                    Program.Log(ex.Message);
                    return null;
                }
            }

            // Same route as the family above, but through IrmCpuFilesGenerator.
            if (sPCDType.StartsWith("pcd7irm.controllerirm."))
            {
                // Get the S5HW file directory
                try
                {
                    string sDirectory = Path.GetDirectoryName(s5hwPath);
                    IrmCpuFilesGenerator irmCpuFilesGnrator = new IrmCpuFilesGenerator();

                    irmCpuFilesGnrator.SetDeviceConfiguration(sDirectory, devDocument.GetDeviceElement());

                    return devDocument;
                }
                catch (Exception ex)
                {
                    Program.Log(ex.Message);
                    return null;
                }
            }

            // The document is returned whatever SetDeviceConfiguration reports.
            SetDeviceConfiguration(devDocument.GetDeviceElement(), sPcdScfgPath);
            return devDocument;
        }

        /// <summary>
        /// Returns either an XML type name or one of two fixed error strings, which the caller
        /// compares as text.
        /// </summary>
        public string GetPCDType(string sIniDataFilePath, IWin32Window ownerForm, HelpManager helpManager)
        {
            iniConfig = IniStructure.ReadIni(sIniDataFilePath);
            if (iniConfig == null)
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, 
                    string.Format("Info : Unable to open the device file '{0}'.", sIniDataFilePath));
                return "5HW file not found!";
            }

            // Retrieve the code of the PCD
            int iXmlCode;
            try
            {
                // A missing or non-numeric PcdType makes int.Parse throw, and that gives "unknow
                // pcd type".
                iXmlCode = int.Parse(iniConfig.GetValue("Pcd", "PcdType"));
            }
            catch
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, 
                    string.Format("Info : Unable to retrieve PCD type '{0}'", iniConfig.GetValue("Pcd", "PcdType")));
                return "unknow pcd type";
            }

            // Search the PCD type from the code in the controller type list
            string sPCDType = objectManager.controllerTypeList.GetXmlPCDTypeFromNumber(iXmlCode, true);
            // The checks run in order: SystemID first, then BUES, then CodeTextMemSize, the IP
            // module and the modem, and finally the full list. For example, CodeTextMemSize "512"
            // with IPModuleUsed "1" returns pcd1m135 without a dialog, while "512" alone offers
            // m125 and m135 with m125 preselected.
            if (sPCDType.StartsWith("pcd1.controller.pcd1"))
            {
                string sPCD1Type;
                if (GetPCD1TypeFromSystemID(out sPCD1Type))
                    return sPCD1Type;

                if (IsPCD1Bues(out sPCD1Type))
                    return sPCD1Type;

                 if ((iniConfig.GetValue("Pcd", "CodeTextMemSize") == "448") || (iniConfig.GetValue("Pcd", "CodeTextMemSize") == "512"))
                {
                    if (iniConfig.GetValue("IPModule", "IPModuleUsed") == "1")
                        return "pcd1.controller.pcd1m135";

                    return SelectPCDType(
                        new List<string>(new string[] { "pcd1.controller.pcd1m125", "pcd1.controller.pcd1m135" }),
                        "pcd1.controller.pcd1m125",
                        ownerForm,
                        helpManager);
                }

                // Reached only when CodeTextMemSize is neither "448" nor "512". An IP module
                // narrows the choice to m130 or m135.
                if (iniConfig.GetValue("IPModule", "IPModuleUsed") == "1")
                    return SelectPCDType(
                        new List<string>(new string[] { "pcd1.controller.pcd1m130", "pcd1.controller.pcd1m135" }),
                        "pcd1.controller.pcd1m135",
                        ownerForm, helpManager);

                // With a modem, m110 is left out of the choice and m135 is the default.
                if (iniConfig.GetValue("SbusPgu", "ModemUsed") == "1")
                    return SelectPCDType(
                        new List<string>(new string[] { "pcd1.controller.pcd1m120", "pcd1.controller.pcd1m125", "pcd1.controller.pcd1m130", "pcd1.controller.pcd1m135" }),
                        "pcd1.controller.pcd1m135",
                        ownerForm, helpManager);

                // When nothing above matched, all five PCD1 types are offered and m135 is the
                // default.
                return SelectPCDType( new List<string>(
                    new string[] {"pcd1.controller.pcd1m110",
                                  "pcd1.controller.pcd1m120",
                                  "pcd1.controller.pcd1m125",
                                  "pcd1.controller.pcd1m130",
                                  "pcd1.controller.pcd1m135" }),
                                    "pcd1.controller.pcd1m135",
                                    ownerForm, helpManager);
            }
            // Every "pcd2m1" type except pcd2m170 is narrowed further; pcd2m170 keeps the mapped
            // name.
            if (sPCDType.StartsWith("pcd2.controller.pcd2m1") &&
                (sPCDType != "pcd2.controller.pcd2m170"))
            {
                string sPCD2Type;
                if (GetPCD2TypeFromSystemID(out sPCD2Type))
                    return sPCD2Type;

                if (iniConfig.GetValue("IPModule", "IPModuleUsed") == "1")
                    return "pcd2.controller.pcd2m150";

                // Verifies if serial communications if used with PCS Serial port.
                IniToXmlTools.iniConfig = iniConfig;

                // A PGU serial port or gateway master port above 1, or a modem, limits the choice
                // to m120 or m150 with m120 preselected. For example, SerialUsed "1" with PGU port
                // 2 opens that dialog.
                if (((iniConfig.GetValue("SbusPgu", "SerialUsed") == "1") && (IniToXmlTools.GetSBUSPGUPort() > 1)) ||
                    ((iniConfig.GetValue("SbusGateway", "GatewayUsed") == "1") && (IniToXmlTools.GetGatewayMasterPort() > 1)) ||
                    (iniConfig.GetValue("SbusPgu", "ModemUsed") == "1"))
                    return SelectPCDType(
                        new List<string>(new string[] { "pcd2.controller.pcd2m120", "pcd2.controller.pcd2m150" }),
                        "pcd2.controller.pcd2m120",
                        ownerForm,
                        helpManager);

                return SelectPCDType(new List<string>(
                    new string[] {"pcd2.controller.pcd2m110",
                                  "pcd2.controller.pcd2m120",
                                  "pcd2.controller.pcd2m150" }),
                                    "pcd2.controller.pcd2m150",
                                    ownerForm,
                                    helpManager);
            }
            if (sPCDType.StartsWith("pcs1.controller.pcs1c"))
            {
                string sPCS1Type;
                if (GetPCS1TypeFromSystemID(out sPCS1Type))
                    return sPCS1Type;

                return sPCDType;
            }
           
            // Default behavior
            return sPCDType;
        }

        /// <summary>
        /// Reads iniConfig as left by the last GetPCDType. The conversion receives a null pcdConfig
        /// both when the path is empty and when the file cannot be read.
        /// </summary>
        public bool SetDeviceConfiguration(XmlElement xDeviceRoot, string sPCDConfigFilePath)
        {
            // Open the PCD config file if exists
            if (!string.IsNullOrEmpty(sPCDConfigFilePath))
            {
                pcdConfig = IniStructure.ReadIni(sPCDConfigFilePath);
                if (pcdConfig == null)
                {
                    Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, 
                        string.Format("Info : Unable to open the pcd config file '{0}'.", sPCDConfigFilePath));
                }
            }
            else
            {
                pcdConfig = null;
            }

            return objectManager.ScriptIniToXmlConversion(iniConfig, pcdConfig, xDeviceRoot);
        }

        /// <summary>
        /// Maps SystemID prefixes to types and returns false when none matches, so GetPCDType goes
        /// on to its other checks. For example, "M130…" and "M135…" both give pcd1m135, and any
        /// "M11…" gives pcd1m110.
        /// </summary>
        bool GetPCD1TypeFromSystemID(out string sPCD1Type)
        {
            sPCD1Type = null;

            string s = iniConfig.GetValue("Pcd", "SystemID");
            if (string.IsNullOrEmpty(s))
                return false;
            if (s.StartsWith("M11"))
            {
                sPCD1Type = "pcd1.controller.pcd1m110";
                return true;
            }
            if (s.StartsWith("M120"))
            {
                sPCD1Type = "pcd1.controller.pcd1m120";
                return true;
            }
            if (s.StartsWith("M125"))
            {
                sPCD1Type = "pcd1.controller.pcd1m125";
                return true;
            }
            if (s.StartsWith("M130"))
            {
                sPCD1Type = "pcd1.controller.pcd1m135";
                return true;
            }
            if (s.StartsWith("M135"))
            {
                sPCD1Type = "pcd1.controller.pcd1m135";
                return true;
            }
            return false;
        }

        /// <summary>
        /// A SystemID of "M110", "M120" or "M150" selects the type directly; anything else returns
        /// false.
        /// </summary>
        bool GetPCD2TypeFromSystemID(out string sPCD2Type)
        {
            sPCD2Type = null;

            string s = iniConfig.GetValue("Pcd", "SystemID");
            if (string.IsNullOrEmpty(s))
                return false;
            if (s.StartsWith("M110"))
            {
                sPCD2Type = "pcd2.controller.pcd2m110";
                return true;
            }
            if (s.StartsWith("M120"))
            {
                sPCD2Type = "pcd2.controller.pcd2m120";
                return true;
            }
            if (s.StartsWith("M150"))
            {
                sPCD2Type = "pcd2.controller.pcd2m150";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first characters decide the type; for example, any SystemID starting with "C6"
        /// maps to pcs1c62x.
        /// </summary>
        bool GetPCS1TypeFromSystemID(out string sPCS1Type)
        {
            sPCS1Type = null;

            string s = iniConfig.GetValue("Pcd", "SystemID");
            if (string.IsNullOrEmpty(s))
                return false;
            if (s.StartsWith("C42"))
            {
                sPCS1Type = "pcs1.controller.pcs1c42x";
                return true;
            }
            if (s.StartsWith("C6"))
            {
                sPCS1Type = "pcs1.controller.pcs1c62x";
                return true;
            }
            if (s.StartsWith("C82"))
            {
                sPCS1Type = "pcs1.controller.pcs1c82x";
                return true;
            }
            if (s.StartsWith("C88"))
            {
                sPCS1Type = "pcs1.controller.pcs1c88x";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Without an owner window no dialog is shown and the default is returned. Otherwise a
        /// modal dialog opens with the default preselected, and the method returns whatever
        /// DeviceName holds once ShowDialog returns.
        /// </summary>
        string SelectPCDType(List<string> deviceSelectionList, string sDefaultDevice, IWin32Window ownerForm, HelpManager helpManager)
        {
            // No owner form, used by external automation applications.
            if (ownerForm == null)
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, 
                    string.Format("Info : Set default type '{0}' because no dialog owner set.", sDefaultDevice)); 
                return sDefaultDevice;
            }

            DeviceSelectionForm frmDeviceSelection = new DeviceSelectionForm(objectManager, deviceSelectionList);
            frmDeviceSelection.DeviceName = sDefaultDevice;
            frmDeviceSelection.HelpManager = helpManager;
            frmDeviceSelection.ShowDialog(ownerForm); 
            return frmDeviceSelection.DeviceName;
        }

        /// <summary>
        /// Both conditions must hold: IsBUESEnabled must be true and GoOnline/Channel must be
        /// exactly "BUES".
        /// </summary>
        bool IsPCD1Bues(out string sPCD1Type)
        {
            sPCD1Type = null;

            // Checks if the 'bues' driver is installed.
            if (!LanverexLib.IsBUESEnabled())
                return false;

            if (iniConfig.GetValue("GoOnline", "Channel") != "BUES")
                return false;

            sPCD1Type = "pcdbues.controllerbues.pcd1bues";
            return true;
        }

    } // end class

} //end namespace
