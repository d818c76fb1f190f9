#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.SNetConfigReading;
using ElveRo.PG5.DeviceConfigurationConversion;

#endregion

namespace ElveRo.PG5.SNetConfigFileDlg
{
  /// <summary>
  /// Dialog to set the S-Net config file for a SLink
  /// </summary>
  public class SNetConfigFileDialog
  {
    private LanguageManager languageManager;
    private string sRelativeFileName;
    private XmlNode xPopertyNode;
    private string sDeviceFilePath;
    private bool bXmlPropertiesModified = false;
    public SNetConfigFileDialog()
    {
      languageManager = new LanguageManager(this);
    }

    /// <summary>
    /// The picker is a common OpenFileDialog. The stored path is relative to the device folder, and
    /// a device missing from the network clears it.
    /// </summary>
    public void ShowDialog(IWin32Window parentForm)
    {
      OpenFileDialog OpenFileDlg = new OpenFileDialog();

      // The project folder is taken to be the parent of the device folder, for example
      // C:\P\Dev\d.lanverex5pc gives C:\P.
      string sProjectDirectory = GetProjectDirectoryPathFromDeviceFilePath(sDeviceFilePath);
      if (string.IsNullOrEmpty(sProjectDirectory) == false)
      { OpenFileDlg.InitialDirectory = sProjectDirectory; }

      string sDeviceDirectory = GetDeviceDirectoryPathFromDeviceFilePath(sDeviceFilePath);
      // The stored relative name is resolved against the device folder so the picker opens on the
      // current file.
      if (string.IsNullOrEmpty(sRelativeFileName) == false)
      { OpenFileDlg.FileName = LanverexLib.GetFullPath(sDeviceDirectory, sRelativeFileName); }

      OpenFileDlg.Title = languageManager.GetMessage("@S-NetOpenFileDialogTitle");
      OpenFileDlg.DefaultExt = languageManager.GetMessage("@S-NetOpenFileDialogDefaultExtension");
      OpenFileDlg.Filter = languageManager.GetMessage("@S-NetOpenFileDialogFilter");

      // Show as a modal dialog and determine when it has been dismissed.
      // If Ok button pressed, take the new string.
      DialogResult result = OpenFileDlg.ShowDialog(parentForm);
      if (result == DialogResult.OK)
      {
        // Check if the device is in this project  and if not, give a message!
        SNetSettingsUpdater SNetUpdate = new SNetSettingsUpdater();
        bool bXmlModified;
        // Bus settings may be written into the XML even before the user confirms anything further,
        // so the modified flag must be passed back.
        bool bInProject = SNetUpdate.UpdateXmlSettingsFromSNet(OpenFileDlg.FileName, xPopertyNode,
                                                                        sDeviceFilePath, out bXmlModified);
        if (bInProject == false)
        {
          languageManager.Show(parentForm, "@S_NetOpenFileDialogDeviceNotInNetwork", "@S_NetOpenFileDialogDeviceNotInNetworkTitle",
                                                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
          bXmlPropertiesModified = false;
          // Clears the stored file so that a config which does not contain this device is not
          // kept.
          RelativeFileName = string.Empty;
          return;
        }

        bXmlPropertiesModified = bXmlModified;

        // Set the new S-NetConfigFile
        sRelativeFileName = LanverexLib.GetRelativePath(sDeviceDirectory, OpenFileDlg.FileName);
      }
    }

    /// <summary>
    /// This gives the path of the config file as a file relative to the device file(.lanverex5pc).
    /// </summary>
    public string RelativeFileName
    {
      get
      {
        return sRelativeFileName;
      }
      set
      {
        sRelativeFileName = value;
      }
    }

    public XmlNode PropertyNode
    {
      set
      {
        xPopertyNode = value;
      }
    }

    public string DeviceFilePath
    {
      set
      {
        sDeviceFilePath = value;
      }
    }

    public bool XmlPropertiesModified
    {
      get
      {
        return bXmlPropertiesModified;
      }
    }

    private string GetProjectDirectoryPathFromDeviceFilePath(string sDeviceFilePath)
    {
      if (string.IsNullOrEmpty(sDeviceFilePath) == true)
      {
        return null;
      }

      try
      {
        string sDeviceDirectoryPath = LanverexLib.GetParentDir(sDeviceFilePath);
        // LastIndexOf returns -1 when there is no separator, so Remove throws and null is
        // returned.
        string sProjectDirectoryPath = sDeviceDirectoryPath.Remove(sDeviceDirectoryPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar));

        return sProjectDirectoryPath;
      }
      catch (Exception)
      {
        return null;
      }
    }

    private string GetDeviceDirectoryPathFromDeviceFilePath(string sDeviceFilePath)
    {
      if (string.IsNullOrEmpty(sDeviceFilePath) == true)
      {
        return null;
      }

      try
      {
        string sDeviceDirectoryPath = LanverexLib.GetParentDir(sDeviceFilePath);

        return sDeviceDirectoryPath;
      }
      catch (Exception)
      {
        return null;
      }
    }

  }



  /// <summary>
  /// Directs the correct update of the xmlSettings
  /// </summary>
  public class SNetSettingsUpdater
  {
    SNetConfigReader configReader;

    /// <summary>
    /// Public constructor
    /// </summary>
    public SNetSettingsUpdater()
    {
    }

    /// <summary>
    /// Updates the necessary settings for the S-Net configuration
    /// </summary>
    /// <param name="sSNetConfigFilePath">Path to the S-Net configuration file</param>
    /// <param name="xPropertyNode">XmlNode of the Xml settings</param>
    /// <param name="sDeviceFile">S-Net device file</param>
    /// <returns></returns>
    public bool UpdateXmlSettingsFromSNet(string sSNetConfigFilePath, XmlNode xPropertyNode, string sDeviceFile, out bool bXmlModified)
    {
      // Set before any early return so the out parameter is always assigned.
      bXmlModified = false;
      configReader = new SNetConfigReader();
      // Master and SlaveList are only used after ConfigValid has been checked.
      configReader.Read(sSNetConfigFilePath);
      if (configReader.ConfigValid == false) // If failure return false
        return false;

      bool bMaster;
      int iAddress;
      // The address and role must be known before the XML is touched. When the device is absent,
      // nothing is written.
      bool bInPG = IsDeviceInProject(sDeviceFile, out bMaster, out iAddress);
      if (!bInPG)  // If the device is not in the project, return false
          return false;

      // The two results are combined with OR so that a change in either step is reported.
      bXmlModified = UpdateBusSettings(xPropertyNode);
      bXmlModified |= UpdateAddressAndDeviceType(xPropertyNode, iAddress, bMaster);

      return true;
    }


    #region Private Helper Methods

    /// <summary>
    /// Checks if the correct device is in the project.
    /// </summary>
    /// <param name="sDeviceFilePath">Path of the device file to check</param>
    /// <param name="bMaster">Returns true if the device is master</param>
    /// <param name="iAddress">Returns the S-Net address of the device</param>
    /// <returns></returns>
    private bool IsDeviceInProject(string sDeviceFilePath, out bool bMaster, out int iAddress)
    {
      bMaster = true;
      iAddress = -1;

      // Paths from the config file are compared as exact, case-sensitive strings against the
      // device path with a ".lanverex5pc" extension.
      string sDevicePath = LanverexLib.ChangeFileExtension(sDeviceFilePath, ".lanverex5pc");

      // The master is checked first. If the same path also appears as a slave, it is treated as
      // master.
      if (configReader.Master.sPath == sDevicePath)
      {
        iAddress = configReader.Master.iAddress;
        return true;
      }

      foreach (SNetConfigReader.Device device in configReader.SlaveList)
      {
        if (device.sPath == sDevicePath)
        {
          bMaster = false;
          iAddress = device.iAddress;
          return true;
        }

      }
       
      return false;
    }

    /// <summary>
    /// Updates the settings in Xml only if the property exists.
    /// </summary>
    /// <param name="xPropertyNode">XmlNode of the device properties</param>
    /// <returns></returns>
    private bool UpdateBusSettings(XmlNode xPropertyNode)
    {
      bool bXmlModified = false;
      // PropTool works on a shared static root, so it is pointed at this device before each set of
      // writes.
      PropTool.xPropertiesRoot = (XmlElement)xPropertyNode;

      // Profile and baud rate are stored as codes in the config file and turned into their XML
      // names here.
      bXmlModified = PropTool.SetPropertyValueString("busprofile", IniToXmlTools.GetProfileFromProfileID(configReader.BusSettings.iProfile.ToString()));
      bXmlModified |= PropTool.SetPropertyValueString("baudrateprofisbus", IniToXmlTools.GetBaudRateProfiSBusFromCode(configReader.BusSettings.iBaudRate.ToString()));
      bXmlModified |= PropTool.SetPropertyValueString("slottime", configReader.BusSettings.iSlotTime.ToString());
      bXmlModified |= PropTool.SetPropertyValueString("mintsdr", configReader.BusSettings.iMinTsdr.ToString());
      bXmlModified |= PropTool.SetPropertyValueString("maxtsdr", configReader.BusSettings.iMaxTsdr.ToString());
      bXmlModified |= PropTool.SetPropertyValueString("quiettime", configReader.BusSettings.iQuietTime.ToString());
      bXmlModified |= PropTool.SetPropertyValueString("setuptime", configReader.BusSettings.iSetupTime.ToString());
      bXmlModified |= PropTool.SetPropertyValueString("gap", configReader.BusSettings.iGAP.ToString());
      // |= is used rather than || so that every property is written even after one reports a
      // change.
      bXmlModified |= PropTool.SetPropertyValueString("hsa", configReader.BusSettings.iHSA.ToString());
      bXmlModified |= PropTool.SetPropertyValueString("retries", configReader.BusSettings.iRetries.ToString());

      return bXmlModified;
    }

    /// <summary>
    /// Updates the device address and type
    /// </summary>
    /// <param name="xPropertyNode">XmlNode of the device properties</param>
    /// <param name="iAddress">Address in the S-Net</param>
    /// <param name="bMaster">True if the device is master</param>
    /// <returns></returns>
    private bool UpdateAddressAndDeviceType(XmlNode xPropertyNode, int iAddress, bool bMaster)
    {
      bool bXmlModified = false;
      PropTool.xPropertiesRoot = (XmlElement)xPropertyNode;

      bXmlModified = PropTool.SetPropertyValueString("address", iAddress.ToString());
      // "1" marks the device as a slave and "0" as the master.
      bXmlModified |= PropTool.SetPropertyValueString("slaveprofisbus", bMaster ? "0" : "1");

      return bXmlModified;
    }
    #endregion
  }
}
