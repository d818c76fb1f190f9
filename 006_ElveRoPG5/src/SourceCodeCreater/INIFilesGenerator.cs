using System.IO;
using System.Xml;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.SourceCodeCreater
{
    /// <summary>
    /// Writes the INI files a device describes in its "inifileconfig" slots: the template of the
    /// object in such a slot names the file (attribute "inifile"), and each of its properties that
    /// names a section and a key (attributes "inisection" and "inikey") is written there. The file
    /// lands beside the device file and is replaced only when its content changes.
    /// </summary>
    public class INIFilesGenerator
    {
        public void GenerateFiles(string sXmlDataFilePath, XmlElement xDevice, LanverexObjectManager objectManager)
        {
            string sDirectory = Path.GetDirectoryName(Path.GetFullPath(sXmlDataFilePath));
            foreach (XmlElement xObject in xDevice.SelectNodes("SlotList/Category[@name='inifileconfig']/Slot/Object[@name!='']"))
            {
                string sName = xObject.GetAttribute("name");
                string sIniFile = objectManager.GetObjectAttribute(sName, "inifile");
                XmlNode xProperties = objectManager.MergePropertiesAndData(sName, xObject.SelectSingleNode("PropertyList"));
                if (string.IsNullOrEmpty(sIniFile) || xProperties == null)
                {
                    continue;
                }

                IniStructure ini = new IniStructure();
                foreach (XmlElement xItem in xProperties.SelectNodes("Category/Item[@inisection and @inikey]"))
                {
                    ini.ModifyValue(xItem.GetAttribute("inisection"), xItem.GetAttribute("inikey"), xItem.SelectSingleNode("Value").InnerText, true);
                }

                string sPath = Path.Combine(sDirectory, sIniFile);
                string sTemporaryPath = Path.ChangeExtension(sPath, ".in$");
                IniStructure.WriteIni(ini, sTemporaryPath);
                if (!LanverexLib.FileCompare(sPath, sTemporaryPath))
                {
                    File.Copy(sTemporaryPath, sPath, true);
                }
                File.Delete(sTemporaryPath);
            }
        }
    }
}
