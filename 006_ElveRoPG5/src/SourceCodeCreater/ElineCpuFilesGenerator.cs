/*
 * Produces the Eline CPU output files for one device, next to its project file. A source file and
 * an include file are translated straight from the device XML. Two binary configuration files are
 * built by first translating the XML into one IniStructure and then into records.
 * SetDeviceConfiguration and UpdateConfigurationWithIoConfiguration go the other way: they read
 * one binary file into a new IniStructure and apply it to the XML. Every output is written to a
 * path ending in "$", which is then passed with the final path to the inherited UpdateFile.
 * GenerateFiles and CreateBinaryConfigurationFiles log exceptions through
 * ElineFileGeneratorHelper.Error instead of rethrowing them.
 */
using System;
using System.IO;
using System.Xml;
using ElveRo.PG5.DBBuilder;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.SourceCodeCreater
{
    public class ElineCpuFilesGenerator : CpuFilesGenerator
    {
        /// <summary>
        /// These translator instances live as long as the generator and are used by
        /// CreateBinaryConfigurationFiles; the read-back methods create their own com and IO
        /// translators.
        /// </summary>
        private readonly IniSaiadevTranslator iniSaiadevTranslator = new IniSaiadevTranslator();
        private readonly IniIoConfigTranslator iniIoConfigTranslator = new IniIoConfigTranslator();
        private readonly IniComConfigTranslator iniComConfigTranslator = new IniComConfigTranslator();

        /// <summary>
        /// File names of the two binary configuration files, combined with the project directory
        /// both when writing and when reading them back.
        /// </summary>
        private const string COM_CONFIG_NAME = "ELINE.CFG4";
        private const string IO_CONFIG_NAME = "ELINE.CFG5";

        public override void GenerateFiles(string sXmlDataFilePath, XmlElement xDevice, LanverexObjectManager objectManager)
        {
            try
            {
                // template sXmlDataFilePath : ".../.../xxx.scprj"
                string sDir = Path.GetDirectoryName(sXmlDataFilePath);
                // For "C:\p\My Plant.scprj" this gives the directory "C:\p" and the name "My
                // Plant", so the outputs are "C:\p\__My Plant.src" and "C:\p\__My Plant.inc". A
                // path with no directory or no name part is logged and nothing is written.
                string sShortName = Path.GetFileNameWithoutExtension(sXmlDataFilePath);

                if (string.IsNullOrEmpty(sShortName) || string.IsNullOrEmpty(sDir))
                {
                    ElineFileGeneratorHelper.Error(string.Format("Invalid path: \"{0}\"", sXmlDataFilePath));
                    return;
                }

                // [source code]
                string sSrcPath = Path.Combine(sDir, "__" + sShortName + ".src");
                WriteSourceFile(sSrcPath, xDevice);

                // [include file]
                sSrcPath = Path.ChangeExtension(sSrcPath, ".inc");
                // Spaces become underscores only in the name given to the include translator, so
                // "My Plant" becomes "My_Plant"; the file names keep their spaces.
                string sDevName = sShortName.Replace(' ', '_');
                WriteIncludeFile(objectManager, sDevName, sSrcPath, xDevice);

                // [binary configuration]
                CreateBinaryConfigurationFiles(xDevice, sDir);
            }
            catch (Exception ex)
            {
                ElineFileGeneratorHelper.Error(ex.Message);
            }
        }

        public void CreateBinaryConfigurationFiles(XmlElement root, string configDir)
        {
            var configSrc = new IniStructure();
            // The XML becomes one IniStructure shared by both binary outputs. This step sits
            // outside the try, so an exception here reaches the caller; GenerateFiles catches it.
            iniSaiadevTranslator.TranslateFrom(root, configSrc);

            try
            {
                var comConfigPath = Path.Combine(configDir, COM_CONFIG_NAME);
                // The com file is written before the IO file, so an exception while writing the
                // first one skips the second.
                CreateBinaryConfig(configSrc, iniComConfigTranslator, comConfigPath);

                var ioConfigPath = Path.Combine(configDir, IO_CONFIG_NAME);
                CreateBinaryConfig(configSrc, iniIoConfigTranslator, ioConfigPath);
            }
            catch (Exception ex)
            {
                ElineFileGeneratorHelper.Error(ex.Message);
            }
        }

        private void CreateBinaryConfig(IniStructure iniConfig, ITranslator<IniStructure, string> iniBinaryTranslator, string binaryPath)
        {
            // Create the binary config and delete the existing one.

            var tmpBinaryPath = binaryPath + "$";
            // A temporary file left over from an earlier run is removed before the translator
            // writes to that path.
            if (File.Exists(tmpBinaryPath))
            {
                File.Delete(tmpBinaryPath);
            }
            iniBinaryTranslator.TranslateTo(iniConfig, tmpBinaryPath);

            // The existing target is deleted before UpdateFile receives both paths, and the
            // temporary file is deleted afterwards.
            if (File.Exists(binaryPath))
            {
                File.Delete(binaryPath);
            }
            UpdateFile(binaryPath, tmpBinaryPath);
            File.Delete(tmpBinaryPath);
        }

        public void SetDeviceConfiguration(string configDir, XmlElement root)
        {
            // This local variable hides the field of the same name. The com binary is read into a
            // new IniStructure, and the saiadev translator then applies that structure to the XML.
            var iniComConfigTranslator = new IniComConfigTranslator();
            var configSrc = new IniStructure();

            var comConfigPath = Path.Combine(configDir, COM_CONFIG_NAME);
            iniComConfigTranslator.TranslateFrom(comConfigPath, configSrc);

            iniSaiadevTranslator.TranslateTo(configSrc, root);
        }

        public void UpdateConfigurationWithIoConfiguration(string configDir, XmlElement root)
        {
            // Same flow as SetDeviceConfiguration, but it reads the IO binary with a new IO
            // translator.
            var iniIoConfigTranslator = new IniIoConfigTranslator();
            var configSrc = new IniStructure();

            var ioConfigPath = Path.Combine(configDir, IO_CONFIG_NAME);
            iniIoConfigTranslator.TranslateFrom(ioConfigPath, configSrc);

            iniSaiadevTranslator.TranslateTo(configSrc, root);
        }

        /// <summary>
        /// Eline does not use this function, but it has to be overridden.
        /// </summary>
        public override string CreateOutput(DBConfVersion configuratorVersion,
            System.Collections.Generic.List<DBSourceBuilder> slotsDescriptionsList,
            System.Collections.Generic.List<DBSourceBuilder> onboardConfigurationsList,
            System.Collections.Generic.List<DBSourceBuilder> slotsConfigurationsList,
            System.Collections.Generic.List<DBSourceBuilder> onboardCommConfigurationsList,
            System.Collections.Generic.List<DBSourceBuilder> inputTransferDefinitionsList,
            System.Collections.Generic.List<DBSourceBuilder> outputTransferDefinitionsList,
            System.Collections.Generic.List<DBSourceBuilder> ILCodeToAdd,
            XmlElement xDevice,
            ref DBSourceBuilder dbBuilder)
        {
            return null;
        }

        void WriteSourceFile(string sPath, XmlElement xDevice)
        {
            // make it "safe" : write to a temporary file
            var sTemporaryPath = sPath + "$";
            // Unlike CreateBinaryConfig, no existing temporary or target file is deleted before
            // writing; both paths go straight to UpdateFile.
            var translator = new SaiadevSrcTranslator();
            translator.TranslateTo(xDevice, sTemporaryPath);
            UpdateFile(sPath, sTemporaryPath);
        }

        void WriteIncludeFile(LanverexObjectManager objectManager, string sDevName, string sPath, XmlElement xDevice)
        {
            // make it "safe" : write to a temporary file
            var sTemporaryPath = sPath + "$";
            SaiadevIncTranslator translator = 
                new SaiadevIncTranslator(objectManager, sDevName);
            translator.TranslateTo(xDevice, sTemporaryPath);
            UpdateFile(sPath, sTemporaryPath);
        }
    }
}
