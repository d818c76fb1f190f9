/*
 * Connects the property grid's callback properties to their editing dialogs. Each Dialog method
 * takes the same nine parameters. It seeds a dialog from the current property string and, for some
 * properties, from the device's XML property node. It then shows the dialog modally and returns
 * the string the grid should store, which is the incoming value unchanged in most cancel paths.
 * The SNet, time zone and IP control list methods also write into the XML property tree and report
 * that through the XmlPropertiesUpdateIndicator. Each Dialog method is paired with a Check method
 * that validates a typed value. Methods that use PropTool set its static xPropertiesRoot before
 * reading or writing through it.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using ElveRo.PG5.NetworkGroupsDialog;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.SNetConfigFileDlg;
using ElveRo.PG5.XmlPropertyGrid;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.DynamicMediaAllocationDialog;
using ElveRo.PG5.DynamicMediaAllocation;
using ElveRo.PG5.DeviceConfigurationConversion;
using ElveRo.PG5.SasmAccess;
using ElveRo.PG5.ModemDialogs;
using ElveRo.PG5.MotionProfiles;


#endregion

namespace ElveRo.PG5.PropertyEditor
{
    /// <summary>
    /// This class brings together the various dialogs which are available for editing
    /// various properties in the PropertyGrid.
    /// </summary>
    public sealed class PropertyEditor
    {
        /// <summary>
        /// Modem names.
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="helpManager"></param>
        /// <param name="sModemName"></param>
        /// <param name="DefaultModem"></param>
        /// <param name="sDisplayedPropertyName"></param>
        /// <param name="xPropertyNode"></param>
        /// <param name="sDeviceFilePath"></param>
        /// <param name="bReadOnly"></param>
        /// <param name="xmlUpdateIndicator"></param>
        /// <returns></returns>
        public static string ModemNameDialog(IWin32Window parentForm, HelpManager helpManager, string sModemName, object DefaultModem, string sDisplayedPropertyName, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            // Only the current modem name and the read-only flag reach the dialog; the default,
            // displayed name, property node, device path and update indicator are not read here.
            ChooseModemDialog dlg = new ChooseModemDialog();
            dlg.HelpManager = helpManager;
            dlg.ModemName = sModemName;
            dlg.ReadOnly = bReadOnly;

            // Show as a dialog
            DialogResult result = dlg.ShowDialog(parentForm);
            // Only OK takes the dialog's name; any other result returns the original string, so
            // cancelling leaves the property as it was.
            if (result == DialogResult.OK)
            {
                return dlg.ModemName;
            }

            return sModemName;
        }

        /// <summary>
        /// Check modem names.
        /// </summary>
        /// <param name="sModemName"></param>
        /// <returns></returns>
        public static bool ModemNameCheck(string sModemName)
        {
            return true;
        }

        /// <summary>
        /// Network groups dialog
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="helpManager"></param>
        /// <param name="sNetworkGroups"></param>
        /// <param name="DefaultNetworkGroup"></param>
        /// <param name="sDisplayedPropertyName"></param>
        /// <param name="xPropertyNode"></param>
        /// <param name="sDeviceFilePath"></param>
        /// <param name="bReadOnly"></param>
        /// <param name="xmlUpdateIndicator"></param>
        /// <returns></returns>
        public static string NetworkGroupsDialog(IWin32Window parentForm, HelpManager helpManager, string sNetworkGroups, object DefaultNetworkGroup, string sDisplayedPropertyName, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            // Both flags start at zero, so a value with no ';' or with a part that fails to parse
            // opens the dialog with no groups selected.
            int iClientFlags = 0;
            int iServerFlags = 0;

            // The split limit of two gives "3;5" the parts "3" and "5", but gives "1;2;3" the
            // parts "1" and "2;3", whose second part then fails int.Parse.
            string[] asSubString = sNetworkGroups.Split(new char[] { ';' }, 2);
            if (((asSubString.Length >= 2) && (asSubString[0] != null)) && (asSubString[1] != null))
            {
                try
                {
                    // If either part is non-numeric or out of int range, parsing lands in the
                    // catch, which resets both flags so a half-parsed pair never reaches the
                    // dialog.
                    iClientFlags = int.Parse(asSubString[0]);
                    iServerFlags = int.Parse(asSubString[1]);
                }
                catch
                {
                    iClientFlags = 0;
                    iServerFlags = 0;
                }
            }
            // The dialog works on the two flags as integers, and this method converts between them
            // and the stored text.
            NetworkGroupsDialog.NetworkGroupsDialog dlg = new NetworkGroupsDialog.NetworkGroupsDialog();
            dlg.ClientFlags = iClientFlags;
            dlg.ServerFlags = iServerFlags;
            dlg.ReadOnly = bReadOnly;
            dlg.HelpManager = helpManager;
            DialogResult result = dlg.ShowDialog(parentForm);
            if (result == DialogResult.OK)
            {
                iClientFlags = dlg.ClientFlags;
                iServerFlags = dlg.ServerFlags;
                // Rebuilds the value in the same "client;server" form that was parsed, so flags 3
                // and 5 give "3;5".
                return iClientFlags.ToString() + ";" + iServerFlags.ToString();
            }
            // A cancelled dialog returns the original text as it was, even if it did not parse,
            // rather than "0;0".
            return sNetworkGroups;
        }

        /// <summary>
        /// Check network groups.
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public static bool NetworkGroupsCheck(string sValue)
        {
            return true;

        }

        /// <summary>
        /// FtpServerUserNameFull invokes the FullDialog for the FTP server.
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="helpManager"></param>
        /// <param name="sFtpServerUserName"></param>
        /// <param name="defaultFtpServerUserName"></param>
        /// <param name="sDisplayedPropertyFtpServerUserName"></param>
        /// <param name="sDeviceFilePath"></param>
        /// <param name="bReadOnly"></param>
        /// <param name="xmlUpdateIndicator"></param>
        /// <returns></returns>
        public static string FtpServerUserNameFullDialog(IWin32Window parentForm, HelpManager helpManager, string sFtpServerUserName, object defaultFtpServerUserName, string sDisplayedPropertyFtpServerUserName, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            // Create the dialog.
            FtpServerUserNameFullDialog.FtpServerUserNameFullDialog dlg = new FtpServerUserNameFullDialog.FtpServerUserNameFullDialog();
            // The property value is one comma-separated user record, split into the dialog's
            // fields here and rebuilt from them after an OK.
            dlg.HelpManager = helpManager;

            // gather up initial settings
            string sFtpServerUserNameOut = sFtpServerUserName;
            // The fields are user name, password, hex group id, hex rights and an optional
            // "rd_only". The limit of five keeps any further commas inside the fifth field. Fields
            // missing from a short string leave the dialog's own defaults in place.
            string[] asUserEntries = sFtpServerUserName.Split(new char[] { ',' }, 5);
            for (int i = 0; i < asUserEntries.Length; i++)
            {
                switch (i)
                {
                    case 0: // set user name
                        dlg.UserName = asUserEntries[0];
                        break;
                    case 1: // set password
                        dlg.Password = asUserEntries[1];
                        break;
                    // The first two characters are cut off and the rest is parsed as hex, so
                    // "0x1F" gives 31. A field of two characters or fewer, or one that is not hex
                    // after the cut, leaves GroupeId unset.
                    case 2: // set group id
                        int iId;
                        // remove 0x at the beginning off the Id, otherwise no integer conversion possible.
                        if (asUserEntries[2].Length > 2 && Int32.TryParse(asUserEntries[2].Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier, null, out iId))
                        {
                            dlg.GroupeId = iId;
                        }
                        break;
                    // Uses the same cut-and-hex rule as the group id, so "0x3" gives 3 and an
                    // unparsable field leaves RightAccess unset.
                    case 3: // set rights
                        // remove 0x at the beginning off the hex value.
                        if (asUserEntries[3].Length > 2 && Int32.TryParse(asUserEntries[3].Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier, null, out iId))
                        {
                            dlg.RightAccess = iId;
                        }
                        break;
                    // The compare ignores case, so "RD_ONLY" also sets read-only access; any other
                    // text in the fifth field clears it.
                    case 4: // access type (read only or not)
                        dlg.AccessTypeReadOnly = (String.Compare(asUserEntries[4], "rd_only", true) == 0);
                        break;
                    default:
                        i = asUserEntries.Length;
                        break;
                }
            }

            // Get max length of entries.
            string _myModeEntryXPath = "Category/Item[@type=\"callback\" and Desc=\"{0}\" and Settings/@method=\"FtpServerUserNameFull\"]/Length/@max";
            // Inserts the displayed property name into the XPath. Relative to the property node,
            // it selects the max attribute of the Length element on the callback Item whose Desc
            // matches and whose Settings method is FtpServerUserNameFull.
            string _myModeEntryXPath2 = String.Format(_myModeEntryXPath, sDisplayedPropertyFtpServerUserName);

            XmlNode xmlLength = xPropertyNode.SelectSingleNode(_myModeEntryXPath2);
            int iLength;
            // When the attribute is missing or not an integer, LengthMax keeps whatever default
            // the dialog has.
            if (xmlLength != null && Int32.TryParse(xmlLength.Value, out iLength))
            {
                // Takes 19 off the configured maximum and never goes below 2, so max 40 gives 21
                // and max 10 gives 2.
                iLength = iLength - 19;
                if (iLength < 2) iLength = 2;
                dlg.LengthMax = iLength;
            }

            // Color the dialog by read only or not.
            dlg.ReadOnly = bReadOnly;

            // Show as a modal dialog and determine when it has been dismissed.
            // If not read only and Ok button pressed, create a new user string.
            DialogResult result = dlg.ShowDialog(parentForm);
            // Tests dlg.ReadOnly, which was set from bReadOnly above. A read-only dialog or any
            // result other than OK returns the incoming string unchanged.
            if (dlg.ReadOnly == false && result == DialogResult.OK)
            {
                if (dlg.UserName.Length == 0)
                {
                    // Clearing the user name empties the whole record, dropping password, ids and
                    // access type too.
                    sFtpServerUserNameOut = "";
                }
                else
                {
                    // Ids are written as uppercase hex behind "0x". User "u", password "p", group
                    // 31 and rights 3 give "u,p,0x1F,0x3", with ",rd_only" appended when read-only
                    // access is ticked.
                    sFtpServerUserNameOut = string.Format("{0},{1},0x{2},0x{3}", dlg.UserName, dlg.Password, dlg.GroupeId.ToString("X"), dlg.RightAccess.ToString("X"));
                    if (dlg.AccessTypeReadOnly == true)
                    {
                        sFtpServerUserNameOut += ",rd_only";
                    }
                }
            }
            return sFtpServerUserNameOut;
        }

        /// <summary>
        /// Check FtpServerUserNameFull
        /// </summary>
        /// <param name="sFtpServerUserName"></param>
        /// <returns></returns>
        public static bool FtpServerUserNameFullCheck(string sFtpServerUserName)
        {
            return true;
        }

        /// <summary>
        /// FtpServerUserName invokes the Dialog for the FTP server (male/female).
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="helpManager"></param>
        /// <param name="sFtpServerUserName"></param>
        /// <param name="defaultFtpServerUserName"></param>
        /// <param name="sDisplayedPropertyFtpServerUserName"></param>
        /// <param name="sDeviceFilePath"></param>
        /// <param name="bReadOnly"></param>
        /// <param name="xmlUpdateIndicator"></param>
        /// <returns></returns>
        public static string FtpServerUserNameDialog(IWin32Window parentForm, HelpManager helpManager, string sFtpServerUserName, object defaultFtpServerUserName, string sDisplayedPropertyFtpServerUserName, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            // Create the dialog.
            FtpServerUserNameDialog.FtpServerUserNameDialog dlg = new FtpServerUserNameDialog.FtpServerUserNameDialog();
            // Parsing, length limit and output format are the same as in
            // FtpServerUserNameFullDialog, but it uses a different dialog class and a different
            // Settings method in the XPath.
            dlg.HelpManager = helpManager;

            // gether up initial settings
            string sFtpServerUserNameOut = sFtpServerUserName;
            // Splits into at most five comma-separated fields: name, password, hex group id, hex
            // rights and access type.
            string[] asUserEntries = sFtpServerUserName.Split(new char[] { ',' }, 5);
            for (int i = 0; i < asUserEntries.Length; i++)
            {
                switch (i)
                {
                    case 0: // set user name
                        dlg.UserName = asUserEntries[0];
                        break;
                    case 1: // set password
                        dlg.Password = asUserEntries[1];
                        break;
                    // Cuts the first two characters and parses the rest as hex; fields too short
                    // or not hex leave GroupeId unset.
                    case 2: // set group id
                        int iId;
                        // remove 0x at the beginning off the Id, otherwise no integer conversion possible.
                        if (asUserEntries[2].Length > 2 && Int32.TryParse(asUserEntries[2].Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier, null, out iId))
                        {
                            dlg.GroupeId = iId;
                        }
                        break;
                    // Same hex rule as the group id; "0xA" gives 10.
                    case 3: // set rights
                        // remove 0x at the beginning off the hex value.
                        if (asUserEntries[3].Length > 2 && Int32.TryParse(asUserEntries[3].Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier, null, out iId))
                        {
                            dlg.RightAccess = iId;
                        }
                        break;
                    case 4: // access type (read only or not)
                        // Only "rd_only", in any letter case, marks the access as read only.
                        dlg.AccessTypeReadOnly = (String.Compare(asUserEntries[4], "rd_only", true) == 0);
                        break;
                    default:
                        i = asUserEntries.Length;
                        break;
                }
            }

            // Get max length of entries.
            string _myModeEntryXPath = "Category/Item[@type=\"callback\" and Desc=\"{0}\" and Settings/@method=\"FtpServerUserName\"]/Length/@max";
            // This XPath matches the Item whose Settings method is FtpServerUserName, so each of
            // the two FTP properties takes its length limit from its own entry.
            string _myModeEntryXPath2 = String.Format(_myModeEntryXPath, sDisplayedPropertyFtpServerUserName);

            XmlNode xmlLength = xPropertyNode.SelectSingleNode(_myModeEntryXPath2);
            int iLength;
            if (xmlLength != null && Int32.TryParse(xmlLength.Value, out iLength))
            {
                // Max 25 gives 6; any result below 2 is raised to 2.
                iLength = iLength - 19;
                if (iLength < 2) iLength = 2;
                dlg.LengthMax = iLength;
            }

            // Color the dialog by read only or not.
            dlg.ReadOnly = bReadOnly;

            // Show as a modal dialog and determine when it has been dismissed.
            // If not read only and Ok button pressed, create a new user string.
            DialogResult result = dlg.ShowDialog(parentForm);
            // Nothing is rebuilt when read only or cancelled; the original string comes back as
            // passed in.
            if (dlg.ReadOnly == false && result == DialogResult.OK)
            {
                if (dlg.UserName.Length == 0)
                {
                    sFtpServerUserNameOut = "";
                }
                else
                {
                    // Produces the same "name,password,0xGROUP,0xRIGHTS[,rd_only]" layout that the
                    // parser above reads.
                    sFtpServerUserNameOut = string.Format("{0},{1},0x{2},0x{3}", dlg.UserName, dlg.Password, dlg.GroupeId.ToString("X"), dlg.RightAccess.ToString("X"));
                    if (dlg.AccessTypeReadOnly == true)
                    {
                        sFtpServerUserNameOut += ",rd_only";
                    }
                }
            }
            return sFtpServerUserNameOut;
        }

        /// <summary>
        /// Check the FTP server/name.
        /// </summary>
        /// <param name="sFtpServerUserName"></param>
        /// <returns></returns>
        public static bool FtpServerUserNameCheck(string sFtpServerUserName)
        {
            return true;
        }


        /// <summary>
        /// Parses the allocation string into a MediasAllocation and caps its ranges with the
        /// device's maximum properties. It then fills in how much of each media the program uses,
        /// lets the user edit, and serializes the result back on OK.
        /// </summary>
        public static string DynamicResourceAllocationDialog(IWin32Window parentForm, HelpManager helpManager, string sDynamicAllocationSettings, object DefaultSettings, string sDisplayedPropertyName, XmlNode xPopertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            MediaAllocationDialog dlg = new MediaAllocationDialog();

            string sDefaultMediaAllocation = string.Empty;
            // The default allocation is only taken when it is a string; any other default object
            // is treated as an empty string.
            if (DefaultSettings is string)
                sDefaultMediaAllocation = (string)DefaultSettings;
            MediasAllocation medias = MediasAllocation.Parse(sDynamicAllocationSettings, sDefaultMediaAllocation);

            // A null parse result means the string could not be used, so it is returned unchanged
            // without showing the dialog.
            if (medias == null)
                return sDynamicAllocationSettings;

            // PropTool reads through a static root, so it must point at this device's property
            // node before the GetPropertyValueInt calls. It stays set afterwards for any other
            // PropTool user.
            PropTool.xPropertiesRoot = (XmlElement)xPopertyNode;

            int iMax = PropTool.GetPropertyValueInt("maxregister");
            // A result of zero leaves the range's LastValue as Parse set it; any other value
            // replaces it.
            if (iMax != 0)
                medias.Registers.Range.LastValue = iMax;

            // One maximum caps both the text and data block ranges. The blocks below follow the
            // same pattern for RAM texts and RAM data blocks, for timers, counters and last timer,
            // and for flags, volatile flags and last volatile flag.
            iMax = PropTool.GetPropertyValueInt("maxtextdb");
            if (iMax != 0)
            {
                medias.Texts.Range.LastValue = iMax;
                medias.DataBlocks.Range.LastValue = iMax;
            }

            iMax = PropTool.GetPropertyValueInt("maxramtextdb");
            if (iMax != 0)
            {
                medias.RAMTexts.Range.LastValue = iMax;
                medias.RAMDataBlocks.Range.LastValue = iMax;
            }

            iMax = PropTool.GetPropertyValueInt("maxtimercounter");
            if (iMax != 0)
            {
                medias.LastTimer.Range.LastValue = iMax;
                medias.Timers.Range.LastValue = iMax;
                medias.Counters.Range.LastValue = iMax;
            }

            iMax = PropTool.GetPropertyValueInt("maxflags");
            if (iMax != 0)
            {
                medias.LastVolatileFlag.Range.LastValue = iMax;
                medias.VolatileFlags.Range.LastValue = iMax;
                medias.Flags.Range.LastValue = iMax;
            }

            // Used counts are filled in only when a device path is given and GetAllocatedMedia
            // returns true. It reads the file whose path is the device path with its extension
            // changed to ".pcd", together with the application directory. Otherwise the Used
            // values stay as Parse left them.
            if (!string.IsNullOrEmpty(sDeviceFilePath))
            {
                AllocatedMedia allocated = new AllocatedMedia();
                if (allocated.GetAllocatedMedia(LanverexLib.GetLanverexPG5ApplicationDirectory(), LanverexLib.ChangeFileExtension(sDeviceFilePath, ".pcd")))
                {
                    medias.Registers.Used = allocated.UsedRegisters;
                    medias.Texts.Used = allocated.UsedTexts;
                    medias.DataBlocks.Used = allocated.UsedDBs;
                    medias.RAMTexts.Used = allocated.UsedRAMTexts;
                    medias.RAMDataBlocks.Used = allocated.UsedRAMDBs;
                    medias.Timers.Used = allocated.UsedTimers;
                    medias.Counters.Used = allocated.UsedCounters;
                    medias.VolatileFlags.Used = allocated.UsedVolatileFlags;
                    medias.Flags.Used = allocated.UsedFlags;
                }
            }

            // The dialog receives this same object, and on OK the result string is rebuilt from
            // it, so changes made through dlg.Medias end up in the returned value.
            dlg.Medias = medias;
            dlg.ReadOnly = bReadOnly;

            DialogResult result = dlg.ShowDialog(parentForm);
            if (result == DialogResult.OK)
            {
                sDynamicAllocationSettings = medias.ToString();
            }

            // Any result other than OK returns the original allocation string.
            return sDynamicAllocationSettings;
        }

        /// <summary>
        /// Check the resource allocation string.
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public static bool DynamicResourceAllocationCheck(string sValue)
        {
            return true;
        }


        /// <summary>
        /// The dialog wraps a file picker and its ShowDialog returns nothing, so the outcome is
        /// read from its properties afterwards. It gets the current relative file name, plus the
        /// property node and device path it needs to update the XML.
        /// </summary>
        public static string SNetConfigFileDialog(IWin32Window parentForm, HelpManager helpManager, string sFileName, object DefaultSettings, string sDisplayedPropertyName, XmlNode xPopertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            SNetConfigFileDlg.SNetConfigFileDialog dlg = new SNetConfigFileDlg.SNetConfigFileDialog();
            dlg.RelativeFileName = sFileName;
            dlg.PropertyNode = xPopertyNode;
            dlg.DeviceFilePath = sDeviceFilePath;
            dlg.ShowDialog(parentForm);
            // PropertyUpdated is overwritten, not combined, with the dialog's flag. It is true
            // only when the chosen config file listed this device and changed a bus or address
            // property; it is false after a cancel or a mismatch.
            xmlUpdateIndicator.PropertyUpdated = dlg.XmlPropertiesModified;
            // The name is relative to the device folder. A cancel keeps the incoming name, and a
            // config file that does not list this device yields an empty string.
            return dlg.RelativeFileName;
        }


        /// <summary>
        /// Check the S-NetConfigFile.
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public static bool SNetConfigFileCheck(string sValue)
        {
            return true;
        }

        /// <summary>
        /// Invoke the dialog to supply the motion profiles.
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="helpManager"></param>
        /// <param name="sMotionProfiles"></param>
        /// <param name="DefaultMotionProfiles"></param>
        /// <param name="sDisplayedPropertyMotionProfiles"></param>
        /// <param name="sDeviceFilePath"></param>
        /// <param name="bReadOnly"></param>
        /// <param name="xmlUpdateIndicator"></param>
        /// <returns></returns>
        public static string MotionProfilesDialog(IWin32Window parentForm, HelpManager helpManager, string sMotionProfiles, object DefaultMotionProfiles, string sDisplayedPropertyMotionProfiles, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            // The dialog gets the current and default profile strings plus the help manager and
            // read-only flag.
            MotionProfilesDialog dlg = new MotionProfilesDialog();
            dlg.MotionProfiles = sMotionProfiles;
            // A default that is not a string throws InvalidCastException here; a null default
            // passes through as null.
            dlg.DefaultMotionProfiles = (string)DefaultMotionProfiles;
            dlg.HelpManager = helpManager;
            dlg.ReadOnly = bReadOnly;

            // Show as a modal dialog and determine when it has been dismissed.
            // If not read only and Ok button pressed, take the new string.
            DialogResult result = dlg.ShowDialog(parentForm);
            // Only OK takes the edited profiles string.
            if (result == DialogResult.OK)
            {
                return dlg.MotionProfiles;
            }
            
            //Needed when the dialog is cancelled. 
            return sMotionProfiles;
        }


        /// <summary>
        /// Check the MotionProfiles property.
        /// </summary>
        /// <param name="sFtpServerUserName"></param>
        /// <returns></returns>
        public static bool MotionProfilesCheck(string sFtpServerUserName)
        {
            return true;
        }

        /// <summary>
        /// Callback method To Configure the BACnet BBMD address
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="helpManager"></param>
        /// <param name="PropName"></param>
        /// <param name="PropDefault"></param>
        /// <param name="PropDisplay"></param>
        /// <param name="xPropertyNode"></param>
        /// <param name="sDeviceFilePath"></param>
        /// <param name="bReadOnly"></param>
        /// <param name="xmlUpdateIndicator"></param>
        /// <returns></returns>
        public static string BACnetAutoConnectDialog(IWin32Window parentForm, HelpManager helpManager, string PropName, object PropDefault, string PropDisplay, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            // The current value goes in as the dialog's AutoConnect setting, and any result other
            // than OK returns it unchanged.
            BACnetAutoConnectDialog.BACnetAutoConnectDialog dlg = new ElveRo.PG5.BACnetAutoConnectDialog.BACnetAutoConnectDialog();
            dlg.HelpManager = helpManager;
            dlg.AutoConnect = PropName;

            DialogResult result = dlg.ShowDialog(parentForm);
            if (result != DialogResult.OK)
            {
                return PropName;
            }

            return dlg.AutoConnect;
        }

        /// <summary>
        /// Check the AutoConnect dialogs public static bool value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool BACnetAutoConnectCheck(string value)
        {
            // Validation is delegated to the dialog class's static Check, so typed values and
            // dialog edits follow one rule.
            return ElveRo.PG5.BACnetAutoConnectDialog.BACnetAutoConnectDialog.Check(value);
        }

        /// <summary>
        /// Display dialog and return new value for the Daylight Saving Time for the TimeZone PropertyNode.
        /// </summary>
        public static string TimeZoneDaylightSavingTimeDialog(IWin32Window parentForm, HelpManager helpManager, string sTimeZoneDaylightSavingTime, object DefaultTimeZoneDaylightSavingTime, string sDisplayedPropertyName, XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            // Reads the time zone code and country zone from sibling Items in the XML, lets the
            // user pick, and writes the choices back into those Value nodes. The return value
            // depends on which item is being edited.
            TimeZoneDaylightSavingTimeDialog.TimeZoneDaylightSavingTimeDialog dlg = new ElveRo.PG5.TimeZoneDaylightSavingTimeDialog.TimeZoneDaylightSavingTimeDialog();

            // Get the PropertyNode for "Time zone" in the XML displayed in the PG5 Property editor for this device
            XmlNode TimeZone = xPropertyNode.SelectSingleNode(string.Format("./Category/Item[Desc/.='{0}']/Value", sDisplayedPropertyName));

            // Get the PropertyNodes for the "rtccountryzone" submenu
            XmlNode CountryZone = TimeZone.SelectSingleNode("../../Item[@name='rtccountryzone']/Value");

            // The country zone and time zone code are sibling Items in the edited item's Category:
            // "../.." climbs from the Value through its Item to the Category. Without an
            // rtctimezone item, nothing is shown and the input is returned.
            XmlNode xTimeZoneCode = TimeZone.SelectSingleNode("../../Item[@name='rtctimezone']/Value");
            if (xTimeZoneCode == null)
            {
                return sTimeZoneDaylightSavingTime;
            }

            // Need string to past to dialog, even if there is no data...
            string sTimeZoneCode = string.Empty;
            // An empty Value element gets an empty text node, so FirstChild exists when the new
            // code is written and when the value is returned below.
            if (xTimeZoneCode.FirstChild == null)
            {
                xTimeZoneCode.AppendChild(xTimeZoneCode.OwnerDocument.CreateTextNode(""));
            }
            else
            {
                sTimeZoneCode = xTimeZoneCode.FirstChild.Value;
            }

            // Nedd string to past to dialog, even if there is no data...
            if (CountryZone != null)
            {
                // The country zone gets the same empty text node treatment. A stored name is only
                // passed to the dialog when text is present.
                if (CountryZone.FirstChild == null)
                {
                    CountryZone.AppendChild(CountryZone.OwnerDocument.CreateTextNode(""));
                }
                else
                {
                    dlg.TrySetCountryName(CountryZone.FirstChild.Value);
                }
            }

            dlg.HelpManager = helpManager;
            dlg.TimeZoneCode = sTimeZoneCode;
            dlg.ReadOnly = bReadOnly;

            DialogResult result = dlg.ShowDialog(parentForm);
            // XML is written only when the property is editable and the dialog ends with OK.
            if (bReadOnly == false)
            {
                if (result == DialogResult.OK)
                {

                    xTimeZoneCode.FirstChild.Value = dlg.TimeZoneCode;
                    if (CountryZone != null)
                    {
                        // For a custom zone name, the default value, cast to string, is stored as
                        // the country name instead of the dialog's name.
                        if (dlg.IsTimeZoneNameCustom == true)
                        {
                            CountryZone.FirstChild.Value = (string)DefaultTimeZoneDaylightSavingTime;
                        }
                        else
                        {
                            CountryZone.FirstChild.Value = dlg.TimeZoneName;
                        }

                        // The update flag is raised inside the country zone branch, after both
                        // Value nodes have been written.
                        xmlUpdateIndicator.PropertyUpdated = true;
                    }
                }
            }
            // The two nodes are compared by reference. When the edited property is the
            // rtccountryzone item itself, the grid gets the country name; for any other item it
            // gets the time zone code. Both are read back from the XML, so a cancel shows what is
            // stored.
            if (TimeZone == CountryZone)
                return CountryZone.FirstChild.Value;
            return xTimeZoneCode.FirstChild.Value;
        }

        public static bool TimeZoneDaylightSavingTimeCheck(string sTimeZoneDaylightSavingTime)
        {
            return true;
        }

        /// <summary>
        /// Display dialog.
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="helpManager"></param>
        /// <param name="PropName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string NetIPCtrlListDialog(IWin32Window parentForm, HelpManager helpManager, string PropName, object PropDefault, string PropDisplay,
                                     XmlNode xPropertyNode, string sDeviceFilePath, bool bReadOnly, XmlPropertiesUpdateIndicator xmlUpdateIndicator)
        {
            // Access control entries are edited directly in the XML Value nodes rather than
            // through the returned string.
            NetIPCtrlListDialog.NetIPCtrlListDialog dlg = new ElveRo.PG5.NetIPCtrlListDialog.NetIPCtrlListDialog();

            dlg.HelpManager = helpManager;
            dlg.DeviceFilePath = sDeviceFilePath;

            // These are the base item-name prefixes for IP, mask, description and policy; below
            // they get an index suffix when the dialog item carries one.
            String _aclip = "aclipip";
            String _aclipm = "aclipmask";
            String _aclipd = "aclipdesc";
            String _aclipp = "aclippolicy";

            XmlNodeList ipList = null;
            XmlNodeList maskList = null;
            XmlNodeList descList = null;

            try
            {
                // PropDefault is the item-name prefix used to find the Category. A non-string
                // gives null from the as cast, and String.Format turns that into an empty prefix,
                // which starts-with treats as matching every callback Item.
                String _defaultString = PropDefault as String;
                // Category yang mengandung item dengan name=PropDefault
                XmlNode cat = xPropertyNode.SelectSingleNode
                                (String.Format("./Category[Item[starts-with(@name,'{0}') and @type='callback']]", _defaultString));
                if (cat != null)
                {
                    // Reads the name of the first Item in the Category whose name starts with
                    // "aclipdialog".
                    XmlNode itemXml = cat.SelectSingleNode("Item[starts-with(@name,'aclipdialog')]/@name");
                    if (itemXml != null)
                    {
                        // Get current index number of aclip
                        String _xmlString = itemXml.Value.Substring(itemXml.Value.Length - 1, 1);
                        Int32 _number;
                        // Only a last character that parses to a number above zero adds a suffix.
                        // "aclipdialog2" gives "aclipip2", "aclipmask2", "aclipdesc2" and
                        // "aclippolicy2"; 0 or a non-digit keeps the base prefixes.
                        if (Int32.TryParse(_xmlString, out _number) && _number > 0)
                        {
                            _aclip = String.Format(_aclip + "{0}", _number);
                            _aclipm = String.Format(_aclipm + "{0}", _number);
                            _aclipd = String.Format(_aclipd + "{0}", _number);
                            _aclipp = String.Format(_aclipp + "{0}", _number);
                        }
                    }

                    // The Value nodes come back in document order, and the three lists are paired
                    // by position: the i-th IP, mask and description form one entry.
                    ipList = cat.SelectNodes(String.Format("Item[starts-with(@name,'{0}')]/Value", _aclip));
                    maskList = cat.SelectNodes(String.Format("Item[starts-with(@name,'{0}')]/Value", _aclipm));
                    descList = cat.SelectNodes(String.Format("Item[starts-with(@name,'{0}')]/Value", _aclipd));
                    XmlNode aclippolicyValue = cat.SelectSingleNode(String.Format("Item[starts-with(@name,'{0}')]/Value", _aclipp));
                    // The list is a whitelist when the policy value's text is "DROP"; a missing
                    // policy item gives false.
                    dlg.isWhiteList = (aclippolicyValue == null) ? false : (aclippolicyValue.FirstChild.Value == "DROP");
                }
            }
            catch (System.Xml.XPath.XPathException)
            {
                // invalid XPath expression
            }

            // The lists are null when no Category matched or the XPath was rejected, for example
            // when a quote in the default breaks the literal. An error is shown and an empty
            // string returned.
            if (ipList == null || maskList == null || descList == null)
            {
                MessageBox.Show(dlg.LanguageManager.GetMessage("@NetIPCtrlListDialog_Invalid_ACL"), dlg.LanguageManager.GetString("NetIPCtrlListDialog", "NetIPCtrlListDialog"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return String.Empty;
            }

            // An empty list for any of the three means there are no entries to edit, so that
            // message is shown instead of the dialog.
            if (ipList.Count == 0 || maskList.Count == 0 || descList.Count == 0)
            {
                MessageBox.Show(dlg.LanguageManager.GetMessage("@NetIPCtrlListDialog_No_ACL"), dlg.LanguageManager.GetString("NetIPCtrlListDialog", "NetIPCtrlListDialog"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return String.Empty;
            }

            // A Value node with no text child is read as an empty string.
            dlg.ipList = new String[ipList.Count];
            for (int i = 0; i < ipList.Count; i++)
            {
                dlg.ipList[i] = ipList.Item(i).InnerText;
            }
            dlg.maskList = new String[maskList.Count];
            for (int i = 0; i < maskList.Count; i++)
            {
                dlg.maskList[i] = maskList.Item(i).InnerText;
            }
            dlg.descList = new String[descList.Count];
            for (int i = 0; i < descList.Count; i++)
            {
                dlg.descList[i] = descList.Item(i).InnerText;
            }

            DialogResult result = dlg.ShowDialog(parentForm);
            if (result == DialogResult.OK)
            {
                // Writes back by position into the existing nodes, bounded by Math.Min. Dialog
                // entries beyond the XML node count are not written, and nodes beyond the dialog's
                // arrays keep their old text.
                for (int i = 0; i < Math.Min(ipList.Count, dlg.ipList.Length); i++)
                {
                    ipList.Item(i).InnerText = dlg.ipList[i];
                }
                for (int i = 0; i < Math.Min(maskList.Count, dlg.maskList.Length); i++)
                {
                    maskList.Item(i).InnerText = dlg.maskList[i];
                }
                for (int i = 0; i < Math.Min(descList.Count, dlg.descList.Length); i++)
                {
                    descList.Item(i).InnerText = dlg.descList[i];
                }

                // The indicator is raised on every OK, whether or not any text actually changed.
                xmlUpdateIndicator.PropertyUpdated = true;
            }

            // Always returns an empty string; the real result lives in the XML nodes and is
            // signalled through the indicator.
            return String.Empty;
        }

        /// <summary>
        /// Check the NetIP Control List.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool NetIPCtrlListCheck(string value)
        {
            // Validation is delegated to the dialog class's static Check, as in
            // BACnetAutoConnectCheck.
            return ElveRo.PG5.NetIPCtrlListDialog.NetIPCtrlListDialog.Check(value);
        }

    }
}
