/*
 * For an IRM device, writes a source file, an include file and a binary IRM.CFG next to the XML
 * data file, and fills a saiadev XML tree back from IRM.CFG. GenerateFiles takes all names from
 * the data file path: "dir\My Dev.xml" gives "__My Dev.src", "__My Dev.inc" and the internal name
 * "My_Dev". The source and include files are first written to a path ending in "$", and UpdateFile
 * then receives both the final path and that temporary path. SetDeviceConfiguration copies the
 * IRM.CFG values into matching Items, then fills the time zone display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElveRo.PG5.XmlTemplateManager;
using System.Xml;
using System.IO;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.DeviceConfigurator.ConfigurationConversion.SourceCodeCreator;
using ElveRo.PG5.DBBuilder;

namespace ElveRo.PG5.SourceCodeCreater
{
  /// <summary>
  /// Provides methods to create the source files and configurations for the irm targets.
  /// </summary>
  public class IrmCpuFilesGenerator : CpuFilesGenerator
  {
    /// <summary>
    /// Every failure, including an invalid path, is reported through Error instead of being thrown
    /// to the caller.
    /// </summary>
    public override void GenerateFiles(string sXmlDataFilePath, XmlElement xDevice, LanverexObjectManager objectManager)
    {
      try
      {
        string sPath = Path.GetDirectoryName(sXmlDataFilePath);
        string sDevName = Path.GetFileNameWithoutExtension(sXmlDataFilePath);

        // A bare file name gives an empty directory, so the path is reported and nothing is
        // written.
        if (string.IsNullOrEmpty(sDevName) || string.IsNullOrEmpty(sPath))
        {
          ElineFileGeneratorHelper.Error(string.Format("Invalid path: \"{0}\"", sXmlDataFilePath));
          return;
        }

        string sThisFilePath = Path.Combine(sPath, "__" + sDevName + ".src");
        WriteSourceFile(sThisFilePath, xDevice);

        // Swaps only the extension, so "__X.src" becomes "__X.inc" in the same folder.
        sThisFilePath = Path.ChangeExtension(sThisFilePath, ".inc");
        // Spaces become underscores for symbol use; the file names keep their spaces.
        string sInternalName = sDevName.Replace(' ', '_');
        WriteIncludeFile(objectManager, sInternalName, sThisFilePath, xDevice);

        // The binary configuration is written last, into the same folder as the data file.
        CreateBinaryConfigurationFiles(xDevice, sPath);
      }
      catch (Exception e)
      {
        ElineFileGeneratorHelper.Error(e.Message);
      }
    }

    /// <summary>
    /// The same file name is written by CreateBinaryConfigurationFiles and read back by
    /// SetDeviceConfiguration.
    /// </summary>
    const string CONFIG_NAME = "IRM.CFG";

    /// <summary>
    /// Create the binary configuration file in the folder configDir
    /// </summary>
    /// <param name="xDevice">xml node of the configuration.</param>
    /// <param name="configDir">Output path of the binary file.</param>
    void CreateBinaryConfigurationFiles(XmlElement xDevice, string configDir)
    {
      // Create IRM.CFG file
      IrmFileGenerator irmGen = new IrmFileGenerator(xDevice);
      string irmPath = Path.Combine(configDir, CONFIG_NAME);
      irmGen.Write(irmPath);
    }

    /// <summary>
    /// Irm writes no IO handling data block, as Eline, but it has to be overridden.
    /// </summary>
    public override string CreateOutput(DBConfVersion configuratorVersion,
      List<DBSourceBuilder> slotsDescriptionsList,
      List<DBSourceBuilder> onboardConfigurationsList,
      List<DBSourceBuilder> slotsConfigurationsList,
      List<DBSourceBuilder> onboardCommConfigurationsList,
      List<DBSourceBuilder> inputTransferDefinitionsList,
      List<DBSourceBuilder> outputTransferDefinitionsList,
      List<DBSourceBuilder> ILCodeToAdd,
      XmlElement xDevice,
      ref DBSourceBuilder dbBuilder)
    {
      // No data block is built for IRM, so callers receive null.
      return null;
    }

    #region common

    private void WriteSourceFile(string sPath, XmlElement xDevice)
    {
      // The translator writes to the "$" path, and UpdateFile receives both paths.
      string sThisFilePath = sPath + "$";
      IrmSrcTranslator srcTranslator = new IrmSrcTranslator();
      srcTranslator.TranslateTo(xDevice, sThisFilePath);
      UpdateFile(sPath, sThisFilePath);
    }

    private void WriteIncludeFile(LanverexObjectManager objectManager, string sDevName, string sPath, XmlElement xDevice)
    {
      string sThisFilePath = sPath + "$";

      IrmIncTranslator incTranslator = new IrmIncTranslator(objectManager, sDevName);
      incTranslator.TranslateTo(xDevice, sThisFilePath);
      UpdateFile(sPath, sThisFilePath);
    }

    #endregion

    #region Config's

    private readonly IniSaiadevTranslator iniSaiadevTranslator = new IniSaiadevTranslator();

    /// <summary>
    /// Fill saiadev.xml out of the cfg file
    /// </summary>
    public void SetDeviceConfiguration(string configDir, XmlElement root)
    {
      IrmSaiadevTranslator irmSaiadevTranslator = new IrmSaiadevTranslator();
      // get irm section from iniStruct
      Dictionary<string, Dictionary<string, string>> iniStruct = IrmFileGenerator.Read(Path.Combine(configDir, CONFIG_NAME));
      // Items whose section and attrib match an IRM.CFG entry take its value; IRMType entries are
      // skipped.
      irmSaiadevTranslator.TranslateTo(iniStruct, root);

      //timezone
      //set name
      string itemxPath = "//Item[@name='timezoneid']";
      XmlNode timezoneIdItem = root.SelectSingleNode(itemxPath);
      if (timezoneIdItem != null)
      {
        TimeZoneInfo timeZoneInfo = TimeZoneInfo.Local;
        string timezoneId = timezoneIdItem.InnerText;
        // An empty id, or one that FindSystemTimeZoneById cannot resolve, leaves the local time
        // zone in use.
        if (!string.IsNullOrEmpty(timezoneId))
        {
          try
          {
            timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timezoneId);
          }
          catch
          {
            timeZoneInfo = TimeZoneInfo.Local;
          }
        }

        itemxPath = "//Item[@name='timezonename']";
        XmlNode timezoneName = root.SelectSingleNode(itemxPath);
        if (timezoneName != null)
        {
          // The display name is written only when both the timezoneid and timezonename Items
          // exist.
          timezoneName.InnerText = timeZoneInfo.DisplayName;
        }
      }
    }

    /// <summary>
    /// Left empty: the IO configuration is not merged for IRM.
    /// </summary>
    public void UpdateConfigurationWithIoConfiguration(string configDir, XmlElement root)
    {
    }

    #endregion
  }
}
