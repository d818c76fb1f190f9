/*
 * Writes a device configuration from an XML document into an INI settings file. XmlToIni loads the
 * existing INI, or starts an empty one, and loads the XML. It takes its
 * "LanverexObjectData/Object" element and publishes it in the static XMLTools.DevTool.xDeviceRoot,
 * then requires a device name from it. Next it stamps General/Version and lets
 * objectManager.ScriptXmlToIniConversion fill the INI. SaveUpdatedIniFile finally writes the
 * result through a temporary file. The fields keep the state of the last conversion.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.DeviceConfigurationConversion;

namespace ElveRo.PG5.ConfigurationConversion
{
    public class LanverexXmlToSPM5hw
    {
        ElveRo.PG5.IniHandler.IniStructure iniConfig;
        XmlElement xDeviceRoot;
        string sPCDType = null;
        LanverexObjectManager objectManager;

        public LanverexXmlToSPM5hw(LanverexObjectManager objectManager)
        {
            this.objectManager = objectManager;
        }

        public bool XmlToIni (string sXmlDataFilePath, string sIniDataFilePath)
        {
            Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceVerbose, "Verbose : XML to INI conversion : =>");

            // A missing or unreadable INI yields an empty structure, so the conversion goes on and
            // creates the file.
            iniConfig = OpenIniFile(sIniDataFilePath);

            xDeviceRoot = OpenXmlDeviceDocument(sXmlDataFilePath);
            // Returns before anything is written, so the INI file stays untouched when the XML
            // cannot be read.
            if (xDeviceRoot == null)
                return false;
            // Sets the xml device root (used by the device XML read-only tool)
            XMLTools.DevTool.xDeviceRoot = xDeviceRoot;

            // GetDeviceName works from the static root assigned just above, so that assignment
            // must come first.
            sPCDType = XMLTools.DevTool.GetDeviceName();
            if (string.IsNullOrEmpty(sPCDType))
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, 
                    string.Format("Error : Device name not found in XML file '{0}'.", sXmlDataFilePath));
                return false;
            }

            iniConfig.ModifyValue("General", "Version", "2", true);

            // A failed conversion is only traced, and the INI is still saved. Because &= always
            // evaluates its right side, the save runs either way. For example, a failed conversion
            // followed by a successful save gives false.
            bool result = objectManager.ScriptXmlToIniConversion(xDeviceRoot, iniConfig);
            if (!result)
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, 
                    string.Format("Error : conversion error for '{0}'.", sXmlDataFilePath));

            result &= SaveUpdatedIniFile(iniConfig, sIniDataFilePath);

            Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceVerbose, "Verbose : XML to INI conversion : <=");
            return result;
        }

        IniStructure OpenIniFile(string sIniDataFilePath)
        {
            // ReadIni signals an unreadable file with null, as the check below relies on.
            IniStructure result = IniStructure.ReadIni(sIniDataFilePath);
            if (result == null)
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, 
                    string.Format("Info : unable to read settings in '{0}' file then creates new file.", sIniDataFilePath));
                result = new IniStructure();
            }
            return result;
        }

        /// <summary>
        /// Returns the "LanverexObjectData/Object" element, or null when the file cannot be loaded;
        /// a document without that path also yields null.
        /// </summary>
        XmlElement OpenXmlDeviceDocument(string sXmlDataFilePath)
        {
            XmlDocument xmlDocument = new XmlDocument();             
            try
            {
                xmlDocument.Load(sXmlDataFilePath);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, 
                    string.Format("Error : unable to open XML document '{0}' file ('{1}').", sXmlDataFilePath, ex.Message));
                return null;
            }
            XmlElement xRoot;
            try
            {
                // The path is relative to the document, so the root element must be
                // LanverexObjectData and its first Object child is taken.
                xRoot = (XmlElement)xmlDocument.SelectSingleNode("LanverexObjectData/Object");
            }
            catch
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError,
                    string.Format("Error : unable to get the device element in XML document '{0}'.", sXmlDataFilePath));
                return null;
            }
            return xRoot;
        }

        /// <summary>
        /// Save the changes in a temp file, copy it over the INI file
        /// when the content differs, then delete the temp file.
        /// </summary>
        bool SaveUpdatedIniFile(IniStructure iniConfiguration, string sIniDataFilePath)
        {
            // The temporary path comes from the INI path with the extension ".5h$", so both files
            // sit in the same place.
            string sTempIniFile = LanverexLib.ChangeFileExtension(sIniDataFilePath, ".5h$");
            IniStructure.WriteIni(iniConfig, sTempIniFile);

            bool hasAnError = false;
            // The copy happens only when the contents differ, so an unchanged settings file is not
            // rewritten.
            if (!LanverexLib.FileCompare(sIniDataFilePath, sTempIniFile))
            {
                try
                {
                    System.IO.File.Copy(sTempIniFile, sIniDataFilePath, true);
                }
                catch (Exception ex)
                {
                    hasAnError = true;
                    Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, 
                        string.Format("Error : unable to copy the file '{0}' into '{1}' ('{2}').", sTempIniFile,  sIniDataFilePath, ex.Message));
                }
            }
            try
            {
                // Deleting is attempted even after a failed copy. A failure in either step makes
                // the method return false.
                File.Delete(sTempIniFile);
            }
            catch (Exception ex)
            {
                hasAnError = true;
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, 
                    string.Format("Error : unable to delete the temp file '{0}' ('{1}').", sTempIniFile, ex.Message));
            }
            return !hasAnError;
        }

        /// <summary>
        /// Reads the file again, independent of XmlToIni; the local iniConfig hides the field of
        /// the same name.
        /// </summary>
        public string GetOnlineChannel(string sIniDataFilePath)
        {
            IniStructure iniConfig = IniStructure.ReadIni(sIniDataFilePath);
            return iniConfig.GetValue("GoOnline", "Channel");
        }

    } // end class
} //end namespace
