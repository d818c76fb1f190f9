/*
 * Copies the S-Net bus settings read from one S-Net configuration file into the Profi-S-Bus
 * settings of every device it lists: the master and each slave. UpdateInFiles edits device files
 * on disk. UpdateInViewOrFiles first looks for an open ViewForm showing the device and edits that
 * document in memory, falling back to the file otherwise. A device is changed only in a slot that
 * has Profi-S-Bus enabled, uses the S-Net configuration, and names the same S-Net file path that
 * was passed in. Results are combined with a non-short-circuit AND, so every device is still
 * processed after a failure, but the call then returns false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;


using ElveRo.PG5.DevConfAuto;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.SNetConfigReading;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.DeviceConfigurationConversion;

namespace ElveRo.PG5.SNetConfigUpdater
{
    class UpdateSNetCommandManager
    {
        /// <summary>
        /// Static switch shared by all instances. Its Info, Warning and Verbose levels each gate
        /// the matching trace lines in this class.
        /// </summary>
        public static TraceSwitch SNetUpdaterSwitch = new TraceSwitch("SNetUpdaterSwitch", "S-Net updater trace switch");

        public UpdateSNetCommandManager()
        {
        }

        /// <summary>
        /// Returns false at once if the S-Net file cannot be read. Otherwise the result is true
        /// unless some device update fails. For example, master succeeds, slave 1 fails and slave 2
        /// succeeds, so the result is false and slave 2 is still updated.
        /// </summary>
        public bool UpdateInFiles(string sSNetFileName)
        {
            SNetConfigReader snetCfgReader = new SNetConfigReader();
            bool bResult = snetCfgReader.Read(sSNetFileName);
            if (!bResult)
            {
                Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceInfo,
                                    String.Format("Info: Unable to get S-Net infos in '{0}'.",
                                                    sSNetFileName));
                return false;
            }

            bResult = true;
            // A device without a path is only traced and does not lower the result.
            if (!String.IsNullOrEmpty(snetCfgReader.Master.sPath))
            {
                bResult = UpdateDeviceInFile(snetCfgReader.Master, snetCfgReader.BusSettings, sSNetFileName);
            }
            else
            {
                Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceInfo,
                                    String.Format("Info : no device definition for S-Net device '{0}'.",
                                                    snetCfgReader.Master.sName));
            }

            foreach (SNetConfigReader.Device snetDevice in snetCfgReader.SlaveList)
            {
                if (!String.IsNullOrEmpty(snetDevice.sPath))
                {
                    // Because &= always evaluates its right side, later slaves are updated even
                    // after an earlier one fails.
                    bResult &= UpdateDeviceInFile(snetDevice, snetCfgReader.BusSettings, sSNetFileName);
                }
                else
                {
                    Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceInfo,
                                        String.Format("Info : no device definition for S-Net device '{0}'.",
                                                        snetDevice.sName));
                }
            }

            return bResult;
        }

        /// <summary>
        /// Same flow as UpdateInFiles, except each device is first looked up among the given open
        /// forms. An open view is edited in memory rather than on disk.
        /// </summary>
        public bool UpdateInViewOrFiles(string sSNetFileName, Form[] forms)
        {
            SNetConfigReader snetCfgReader = new SNetConfigReader();
            bool bResult = snetCfgReader.Read(sSNetFileName);
            if (!bResult)
            {
                Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceInfo,
                                    String.Format("Info: Unable to get S-Net infos in '{0}'.",
                                                    sSNetFileName));
                return false;
            }

            bResult = true;
            if (!String.IsNullOrEmpty(snetCfgReader.Master.sPath))
            {
                // The S-Net path's extension is replaced with ".saiadev" to match the document
                // path an open view holds. The lookup compares paths ignoring case.
                string sDevicePath = LanverexLib.ChangeFileExtension(snetCfgReader.Master.sPath, ".saiadev");
                ViewForm viewForm = GetViewFormFromDevicePath(forms, sDevicePath);
                if (viewForm != null)
                {
                    bResult = UpdateDeviceInForm(viewForm, snetCfgReader.Master, snetCfgReader.BusSettings, sSNetFileName);
                }
                else
                {
                    bResult = UpdateDeviceInFile(snetCfgReader.Master, snetCfgReader.BusSettings, sSNetFileName);
                }
            }
            else
            {
                Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceInfo,
                                    String.Format("Info : no device definition for S-Net device '{0}'.",
                                                    snetCfgReader.Master.sName));
            }

            foreach (SNetConfigReader.Device snetDevice in snetCfgReader.SlaveList)
            {
                if (!String.IsNullOrEmpty(snetDevice.sPath))
                {
                    string sDevicePath = LanverexLib.ChangeFileExtension(snetDevice.sPath, ".saiadev");
                    ViewForm viewForm = GetViewFormFromDevicePath(forms, sDevicePath);
                    if (viewForm != null)
                    {
                        bResult &= UpdateDeviceInForm(viewForm, snetDevice, snetCfgReader.BusSettings, sSNetFileName);
                    }
                    else
                    {
                        bResult &= UpdateDeviceInFile(snetDevice, snetCfgReader.BusSettings, sSNetFileName);
                    }
                }
                else
                {
                    Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceInfo,
                                        String.Format("Info : no device definition for S-Net device '{0}'.",
                                                        snetDevice.sName));
                }
            }

            return bResult;
        }

        /// <summary>
        /// Opens the device document from disk and updates the first Profi-S-Bus slot that uses
        /// this S-Net file, then saves and returns. Returns false when the document cannot be
        /// opened or no slot refers to sSNetFileName. So a listed device that does not reference
        /// this file counts as a failure.
        /// </summary>
        bool UpdateDeviceInFile(SNetConfigReader.Device snetDeviceCfg,
                                    SNetConfigReader.SNetBusSetting snetBusSettings,
                                    string sSNetFileName)
        {
            string sDevicePath = LanverexLib.ChangeFileExtension(snetDeviceCfg.sPath, ".saiadev");
            string sDeviceDir = UpdateSNetCommandManager.GetDeviceDirectoryPathFromDeviceFilePath(sDevicePath);

            IDevConfAuto devConfAuto = new DevConfAuto.DevConfAuto();
            DevDocument devDoc = devConfAuto.Open(sDevicePath);
            if (devDoc == null)
            {
                Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceInfo,
                                    String.Format("Info : Unable to open Xml device document '{0}'.",
                                                    sDevicePath));
                return false;
            }

            string[] names = devConfAuto.GetProfiSBusSlotsName(devDoc);
            foreach (string sName in names)
            {
                // Slot names must have exactly two dot-separated parts, such as "x.y", which are
                // passed separately to Get/SetProfiSBus. Names like "x" or "x.y.z" are traced and
                // skipped.
                string[] comps = sName.Split(new Char[] { '.' });
                if (comps.Length != 2)
                {
                    Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceWarning,
                                        String.Format("Warning : slot name not valid : '{0}'.",
                                                        sName));
                    continue;
                }

                bool bEnabled;
                bool bPartnerB;
                uint iAddress;
                bool bUseSNetConfig;
                string sCurrSNetFileName;
                int iBaudrate;
                string sBusProfile;
                // The current values are read so that the enabled, partner, S-Net-use and
                // file-name settings can be written back unchanged. Only address, baud rate and
                // profile come from the S-Net file.
                devConfAuto.GetProfiSBus(devDoc, comps[0], comps[1],
                                            out bEnabled, out bPartnerB, out iAddress, out bUseSNetConfig, out sCurrSNetFileName, out iBaudrate, out sBusProfile);

                if (bEnabled && bUseSNetConfig)
                {
                    // The path comparison is exact and case-sensitive, unlike the view lookup. The
                    // caller's file name must therefore match the form GetFullPath produces.
                    string sNewSNetCfgFilePath = LanverexLib.GetFullPath(sDeviceDir, sCurrSNetFileName);
                    if (sNewSNetCfgFilePath == sSNetFileName)
                    {
                        // The baud code is mapped to text and then parsed with Int32.Parse, which
                        // throws FormatException if the mapped text is not numeric.
                        bool bResult = devConfAuto.SetProfiSBus(devDoc, comps[0], comps[1],
                                                                    bEnabled, bPartnerB, (uint)snetDeviceCfg.iAddress, bUseSNetConfig, sCurrSNetFileName,
                                                                    Int32.Parse(IniToXmlTools.GetBaudRateProfiSBusFromCode(snetBusSettings.iBaudRate.ToString())),
                                                                    IniToXmlTools.GetProfileFromProfileID(snetBusSettings.iProfile.ToString()));

                        // Timing values are written only for the "userdef" profile. Other profiles
                        // leave the document's timing as it was.
                        if (IniToXmlTools.GetProfileFromProfileID(snetBusSettings.iProfile.ToString()) == "userdef")
                        {
                            bResult &= devConfAuto.SetProfiSBusTiming(devDoc, comps[0], comps[1],
                                                                        (uint)snetBusSettings.iSlotTime, (uint)snetBusSettings.iMinTsdr, (uint)snetBusSettings.iMaxTsdr,
                                                                        (uint)snetBusSettings.iQuietTime, (uint)snetBusSettings.iSetupTime, (uint)snetBusSettings.iGAP,
                                                                        (uint)snetBusSettings.iHSA, (uint)snetBusSettings.iRetries);
                        }
                        // Save runs even when an earlier set returned false, because &= does not
                        // short-circuit.
                        bResult &= devConfAuto.Save(devDoc, sDevicePath);

                        if (bResult)
                        {
                            Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceVerbose,
                                                String.Format("Verbose : Successfully update Profi-S-Bus parameter for the device '{0}'.",
                                                                snetDeviceCfg.sPath));
                        }
                        else
                        {
                            Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceInfo,
                                                String.Format("Info : Profi-S-Bus parameter of device '{0}' not updated.",
                                                                snetDeviceCfg.sPath));
                        }

                        // Only the first matching slot is updated; later slots are not examined.
                        return bResult;
                    }
                }
            }

            Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceInfo,
                                String.Format("Info : No Profi-S-Bus update done for the device '{0}'",
                                                snetDeviceCfg.sPath));
            return false;
        }

        /// <summary>
        /// Edits the open view's XML through DevTool and returns true once a slot that uses this
        /// S-Net file has been processed, or false when none matches. Each property is compared
        /// before it is set, so the view is refreshed only when something actually changed. The
        /// document is not saved here, so the changes remain in the open view.
        /// </summary>
        bool UpdateDeviceInForm(ViewForm viewForm,
                                    SNetConfigReader.Device snetDeviceCfg,
                                    SNetConfigReader.SNetBusSetting snetBusSettings,
                                    string sSNetFileName)
        {
            string sDeviceDir = UpdateSNetCommandManager.GetDeviceDirectoryPathFromDeviceFilePath(viewForm.Document.FilePath);

            // DevTool.xDeviceRoot is a static field and must be assigned before GetSlotList, which
            // takes only a slot type name. This method does not reset it afterwards.
            DevTool.xDeviceRoot = viewForm.Document.GetDeviceElement();
            XmlNodeList slotList = DevTool.GetSlotList("onboardcomms");
            foreach (XmlNode slot in slotList)
            {
                // The definition check comes first, and && stops evaluation for slots that lack
                // "enabledprofisbus".
                if (DevTool.IsPropertyDefinedInSlot(slot, "enabledprofisbus") &&
                    DevTool.GetPropertyValueBoolFromSlot(slot, "enabledprofisbus") &&
                    DevTool.GetPropertyValueBoolFromSlot(slot, "usesnetconfig"))
                {
                    string sCurrSNetFileName = DevTool.GetPropertyValueStringFromSlot(slot, "snetfilename");
                    string sCurrSNetPath = LanverexLib.GetFullPath(sDeviceDir, sCurrSNetFileName);

                    // An exact, case-sensitive path comparison, as in UpdateDeviceInFile.
                    if (sCurrSNetPath == sSNetFileName)
                    {
                        // Unlike the file path, all timing values are compared and written here
                        // whatever the profile. For example, a slot address of 5 against an S-Net
                        // address of 7 sets 7 and marks the view for refresh.
                        bool bResult = true;
                        bool bRegenerate = false;
                        if (DevTool.GetPropertyValueIntFromSlot(slot, "address") != snetDeviceCfg.iAddress)
                        {
                            bResult = DevTool.SetPropertyValueIntOfSlot(slot, "address", snetDeviceCfg.iAddress);
                            bRegenerate = true;
                        }
                        if (DevTool.GetPropertyValueStringFromSlot(slot, "baudrateprofisbus") != IniToXmlTools.GetBaudRateProfiSBusFromCode(snetBusSettings.iBaudRate.ToString()))
                        {
                            bResult &= DevTool.SetPropertyValueStringOfSlot(slot, "baudrateprofisbus",
                                                                                IniToXmlTools.GetBaudRateProfiSBusFromCode(snetBusSettings.iBaudRate.ToString()));
                            bRegenerate = true;
                        }

                        if (DevTool.GetPropertyValueStringFromSlot(slot, "busprofile") != IniToXmlTools.GetProfileFromProfileID(snetBusSettings.iProfile.ToString()))
                        {
                            bResult &= DevTool.SetPropertyValueStringOfSlot(slot, "busprofile",
                                                                                IniToXmlTools.GetProfileFromProfileID(snetBusSettings.iProfile.ToString()));
                            bRegenerate = true;
                        }
                        if (DevTool.GetPropertyValueIntFromSlot(slot, "slottime") != snetBusSettings.iSlotTime)
                        {
                            bResult &= DevTool.SetPropertyValueIntOfSlot(slot, "slottime", snetBusSettings.iSlotTime);
                            bRegenerate = true;
                        }
                        if (DevTool.GetPropertyValueIntFromSlot(slot, "mintsdr") != snetBusSettings.iMinTsdr)
                        {
                            bResult &= DevTool.SetPropertyValueIntOfSlot(slot, "mintsdr", snetBusSettings.iMinTsdr);
                            bRegenerate = true;
                        }
                        if (DevTool.GetPropertyValueIntFromSlot(slot, "maxtsdr") != snetBusSettings.iMaxTsdr)
                        {
                            bResult &= DevTool.SetPropertyValueIntOfSlot(slot, "maxtsdr", snetBusSettings.iMaxTsdr);
                            bRegenerate = true;
                        }
                        if (DevTool.GetPropertyValueIntFromSlot(slot, "quiettime") != snetBusSettings.iQuietTime)
                        {
                            bResult &= DevTool.SetPropertyValueIntOfSlot(slot, "quiettime", snetBusSettings.iQuietTime);
                            bRegenerate = true;
                        }
                        if (DevTool.GetPropertyValueIntFromSlot(slot, "setuptime") != snetBusSettings.iSetupTime)
                        {
                            bResult &= DevTool.SetPropertyValueIntOfSlot(slot, "setuptime", snetBusSettings.iSetupTime);
                            bRegenerate = true;
                        }
                        if (DevTool.GetPropertyValueIntFromSlot(slot, "gap") != snetBusSettings.iGAP)
                        {
                            bResult &= DevTool.SetPropertyValueIntOfSlot(slot, "gap", snetBusSettings.iGAP);
                            bRegenerate = true;
                        }
                        if (DevTool.GetPropertyValueIntFromSlot(slot, "hsa") != snetBusSettings.iHSA)
                        {
                            bResult &= DevTool.SetPropertyValueIntOfSlot(slot, "hsa", snetBusSettings.iHSA);
                            bRegenerate = true;
                        }
                        if (DevTool.GetPropertyValueIntFromSlot(slot, "retries") != snetBusSettings.iRetries)
                        {
                            bResult &= DevTool.SetPropertyValueIntOfSlot(slot, "retries", snetBusSettings.iRetries);
                            bRegenerate = true;
                        }

                        // The view is refreshed once, after all property changes, rather than
                        // after each one.
                        if (bRegenerate)
                        {
                            viewForm.UpdateAfterPropertiesChange();
                        }

                        if (!bResult)
                        {
                            Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceWarning,
                                                String.Format("Warning : Problem in updating Profi-S-Bus parameter for the device '{0}'.",
                                                                viewForm.Document.FilePath));
                        }
                        else
                        {
                            Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceVerbose,
                                                String.Format("Verbose : Successfully update Profi-S-Bus parameter for the device '{0}'.",
                                                                viewForm.Document.FilePath));
                        }
                        // Returns true whenever a matching slot was found. A failed set shows only
                        // in the warning trace, not in the return value.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null for a null or empty path, or when GetParentDir throws, in which case the
        /// exception message is traced.
        /// </summary>
        static string GetDeviceDirectoryPathFromDeviceFilePath(string sDeviceFilePath)
        {
            if (String.IsNullOrEmpty(sDeviceFilePath))
            {
                return null;
            }

            try
            {
                return LanverexLib.GetParentDir(sDeviceFilePath);
            }
            catch (Exception exception)
            {
                Trace.WriteLineIf(UpdateSNetCommandManager.SNetUpdaterSwitch.TraceWarning,
                                    String.Format("Warning : Unable to get Device directory : {0}",
                                                    exception.Message));
                return null;
            }
        }

        /// <summary>
        /// Returns the first ViewForm whose document path equals sDevicePath ignoring case, or null
        /// if there is none. Forms that are not ViewForms are skipped.
        /// </summary>
        ViewForm GetViewFormFromDevicePath(Form[] forms, string sDevicePath)
        {
            foreach (Form form in forms)
            {
                if (form is ViewForm)
                {
                    ViewForm viewForm = form as ViewForm;
                    if (String.Compare(viewForm.Document.FilePath, sDevicePath, true) == 0)
                    {
                        return viewForm;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True only for exactly two arguments whose second is "/snetupdate", compared
        /// case-sensitively.
        /// </summary>
        public static bool IsUpdateSNetConfigCommand(string[] commandArguments)
        {
            if ((commandArguments.Length != 2) || (commandArguments[1] != "/snetupdate"))
            {
                return false;
            }
            return true;
        }
    }
}
