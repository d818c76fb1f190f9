/*
 * A COM automation interface that builds, edits, checks, saves and transfers device configurations
 * through DevDocument handles. A client first gets a DevDocument from CreateDevice, Open,
 * OpenFromDeviceIni or UploadDeviceSettings, then passes it back into most other members and
 * finally to Save or SaveAsDefault. Slots are named either by a complete slot path string or by an
 * onboard slot position int, and many members come in a pair, one for each form. Because the
 * interface is IDispatch-only and has a fixed Guid, COM clients are built against these members
 * and their order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator;

namespace ElveRo.PG5.DevConfAuto
{
    /// <summary>
    /// Automation interface to create, edit, validate and transfer device configurations.
    /// </summary>
    [ComVisible(true)]
    [Guid("B35439F7-AFB4-4503-937F-43A04378B67D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDevConfAuto
    {
        /// <summary>
        /// Version is a plain string, while the two template versions are separate VersionEx
        /// values, one for structure and one for content.
        /// </summary>
        string Version { get; }
        VersionEx TemplateVersionStruct { get; }
        VersionEx TemplateVersionContent { get; }

        string[] GetDeviceList();
        DevDocument CreateDevice(string sDeviceTypeName);
        DevDocument Open(string sDeviceFilePath);
        /// <summary>
        /// bPCDTypeNotSupported is reported apart from the returned document, so the caller can
        /// tell an unsupported PCD type from other results.
        /// </summary>
        DevDocument OpenFromDeviceIni(string sDeviceIniFilePath, out bool bPCDTypeNotSupported);
        bool Save(DevDocument deviceDocument, string sDeviceFileName);
        /// <summary>
        /// This Save overload adds two flags that choose whether an ini file and source files are
        /// generated; the shorter overload takes no such choice.
        /// </summary>
        bool Save(DevDocument deviceDocument, string sDeviceFileName, bool bGeneratesIni, bool bGeneratesSourceFiles);
        bool SaveAsDefault(DevDocument deviceDocument);
        XmlElement GetXmlDeviceElement(DevDocument deviceDocument);
        string GetDeviceType(DevDocument deviceDocument);
        /// <summary>
        /// This member converts between the two ways of naming a slot, so a caller holding an
        /// onboard position can reach the path-based members.
        /// </summary>
        string GetCompleteSlotPathFromOnboardSlotPosition(DevDocument deviceDocument, int onboardSlotPosition);
        string[] GetObjectListForSlot(DevDocument deviceDocument, string sCompleteSlotPath);
        string[] GetObjectListForSlot(DevDocument deviceDocument, int onboardSlotPosition);
        Dictionary<string, string> GetSlotOccupationList(DevDocument deviceDocument);
        /// <summary>
        /// IsObjectDefined needs no document, and its two out flags separate a bad object name from
        /// a bad family or category.
        /// </summary>
        bool IsObjectDefined(string sObjectName, out bool bOjectNameNotValid, out bool bFamilyOrCategoryNotValid);
        bool IsObjectAllowedInSlot(DevDocument deviceDocument, string sObjectName, string sCompleteSlotPath);
        bool IsObjectAllowedInSlot(DevDocument deviceDocument, string sObjectName, int onboardSlotPosition);
        bool PutObjectInSlot(DevDocument deviceDocument, string sObjectName, string sCompleteSlotPath);
        bool PutObjectInSlot(DevDocument deviceDocument, string sObjectName, int onboardSlotPosition);
        /// <summary>
        /// These overloads make the power check a caller's choice; CheckPowerConsumption runs a
        /// check on a whole document and returns a MessageList.
        /// </summary>
        bool PutObjectInSlot(DevDocument deviceDocument, string sObjectName, string sCompleteSlotPath, bool checkPowerConsumption);
        bool PutObjectInSlot(DevDocument deviceDocument, string sObjectName, int onboardSlotPosition, bool checkPowerConsumption);
        bool SetIOSymbolsForSlot(DevDocument deviceDocument, SlotInfo slotInfo);
        bool RemoveObjectFromSlot(DevDocument deviceDocument, string sCompleteSlotPath);
        bool RemoveObjectFromSlot(DevDocument deviceDocument, int onboardSlotPosition);
        /// <summary>
        /// IsFixedSlot returns its bool and also hands back the name of the fixed object through
        /// objectName.
        /// </summary>
        bool IsFixedSlot(DevDocument devDocument, string sCompleteSlotPath, out string objectName);
        bool IsFixedSlot(DevDocument devDocument, int onboardSlotPosition, out string objectName);
        bool SetSBusSettings(DevDocument deviceDocument, bool bEnabled, int iStation);
        /// <summary>
        /// The communication setters name a slot by category plus slot name, and most of them have
        /// a twin overload that adds iPortNumber.
        /// </summary>
        bool SetSerialPGU(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled);
        bool SetSerialPGU(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled);
        bool SetModemPGU(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled, string sModemName);
        bool SetModemPGU(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled, string sModemName);
        string[] GetAvailableModem();
        bool SetSerialGateway(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled);
        bool SetSerialGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled);
        bool SetSerialCommunicationTiming(DevDocument devDocument, string sSlotCategory, string sSlot, string sMode, int iBaudRate, int iTimeout, int iTsDelay, int iTnDelay);
        bool SetSerialCommunicationTiming(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, string sMode, int iBaudRate, int iTimeout, int iTsDelay, int iTnDelay);
        bool SetSerialGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, int iFirstStation, int iLastStation);
        bool SetSerialGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation);
        bool SetTCPIP(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled);
        bool SetTCPIPSettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iIPNode, bool bEnabledDHCP, string sIPAddress, string sSubnetMask, string sDefaultRouter, bool bPGU);
        bool SetTCPIPGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled);
        bool SetTCPIPGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation, int iTimeout);
        bool SetProfiSBus(DevDocument deviceDocument, string sSlotCategory, string sSlot, bool bEnabled, bool bPGU, uint iAddress, bool bUseSNetConfig, string sNetFileName, int iBaudRate, string sBusProfile);
        bool SetProfiSBusTiming(DevDocument deviceDocument, string sSlotCategory, string sSlot, uint iSlotTime, uint iMinTSDR, uint iMaxTSDR, uint iQuietTime, uint iSetupTime, uint iGap, uint iHSA, uint iRetries);
        bool SetProfiSBusGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled);
        bool SetProfiSBusGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation, int iTimeout);
        string[] GetProfiSBusSlotsName(DevDocument deviceDocument);
        /// <summary>
        /// GetProfiSBus gives back, through out parameters, the same values that SetProfiSBus
        /// takes, in the same order.
        /// </summary>
        bool GetProfiSBus(DevDocument deviceDocument, string sSlotCategory, string sSlot, out bool bEnabled, out bool bPGU, out uint iAddress, out bool bUseSNetConfig, out string sSNetFileName, out int iBaudRate, out string sBusProfile);
        Dictionary<string, string> GetPropertyNameValueList(DevDocument deviceDocument, string sCompleteSlotPath, out string sObjectName);
        Dictionary<string, string> GetPropertyNameValueList(DevDocument deviceDocument, int onboardSlotPosition, out string sObjectName);
        ElveRo.PG5.PropertyHandling.PropertyList GetPropertyList(DevDocument deviceDocument, string sCompleteSlotPath);
        ElveRo.PG5.PropertyHandling.PropertyList GetPropertyList(DevDocument deviceDocument, int onboardSlotPosition);
        /// <summary>
        /// A property is named by its slot, then its property category and property name, and the
        /// value is always passed as a string. The overloads with bRunNotificationScript let the
        /// caller decide whether a notification script runs.
        /// </summary>
        bool SetPropertyValue(DevDocument deviceDocument, string sSlotCategory, string sSlot, string sPropertyCategory, string sProperty, string sPropertyValue);
        bool SetPropertyValue(DevDocument deviceDocument, string sSlotCategory, string sSlot, string sPropertyCategory, string sProperty, string sPropertyValue, bool bRunNotificationScript);
        bool SetPropertyValue(DevDocument deviceDocument, string sSlotFullPath, string sPropertyCategory, string sProperty, string sPropertyValue);
        bool SetPropertyValue(DevDocument deviceDocument, string sSlotFullPath, string sPropertyCategory, string sProperty, string sPropertyValue, bool bRunNotificationScript);
        /// <summary>
        /// TryGetPropertyValue reports success as a bool with the value in an out parameter, while
        /// GetPropertyValue returns the string directly.
        /// </summary>
        bool TryGetPropertyValue(DevDocument deviceDocument, string sSlotCategory, string sSlot, string sPropertyCategory, string sProperty, out string sPropertyValue);
        bool TryGetPropertyValue(DevDocument deviceDocument, string sSlotFullPath, string sPropertyCategory, string sProperty, out string sPropertyValue);
        string GetPropertyValue(DevDocument deviceDocument, string sSlotFullPath, string sPropertyCategory, string sProperty);
        ElveRo.PG5.Messages.MessageList CheckPowerConsumption(DevDocument deviceDocument);
        ElveRo.PG5.Messages.MessageList ValidateConfiguration(DevDocument deviceDocument);
        /// <summary>
        /// ValidateConfigurationStr returns its result as a string, whereas ValidateConfiguration
        /// returns a MessageList.
        /// </summary>
        string ValidateConfigurationStr(DevDocument deviceDocument);
        /// <summary>
        /// The transfer members take a device file path rather than a DevDocument and report an
        /// error code through iErrorNumber. UploadDeviceSettings hands back the uploaded
        /// configuration as a DevDocument.
        /// </summary>
        bool DownloadDeviceSettings(string sDeviceFilePath, ElveRo.PG5.UpDownloadManagement.UpDownloader.DownloadOptions downloadOptions, out int iErrorNumber);
        bool UploadDeviceSettings(string sDeviceFilePath, out DevDocument deviceDocument, out int iErrorNumber);
        bool DownloadDeviceSettingsWithDialog(string sDeviceFilePath);
        bool RIOSetIPAddress(DevDocument devDocument, string sIPAddress);
        string RIOGetIPAddress(DevDocument devDocument);
        /// <summary>
        /// The RIO setters either set only the IP address or set the address together with the
        /// subnet mask and default router; each has a matching getter.
        /// </summary>
        bool RIOSetIPParameters(DevDocument devDocument, string sIPAddress, string sSubnetMask, string sDefaultRouter);
        bool RIOGetIPParameters(DevDocument devDocument, out string sIPAddress, out string sSubnetMask, out string sDefaultRouter);
        bool GetMasterParameters(DevDocument devDocument, out string sIPAddress, out string sSubnetMask);
        /// <summary>
        /// Both lists are passed by ref, so the method may fill the caller's lists or replace them
        /// with new ones.
        /// </summary>
        bool GetIOMapping(DevDocument devDocument, ref List<ElveRo.PG5.IOMap.IOMapping> inputMappings, ref List<ElveRo.PG5.IOMap.IOMapping> outputMappings);
        /// <summary>
        /// The DBx content comes back as a string, and its size comes back as a separate int.
        /// </summary>
        bool GetIOConfigurationDBx(DevDocument devDocument, out string sDBx, out int iDBxSize);
        /// <summary>
        /// These two members take only an object name and no DevDocument.
        /// </summary>
        int GetNumberOfIOSlots(string sObjectName);
        bool HasExpansionSlot(string sObjectName);
    }
}
