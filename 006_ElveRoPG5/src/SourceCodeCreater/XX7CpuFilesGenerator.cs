/*
 * Generates the source file for an XX7 CPU from its device XML. GenerateFiles has the inherited
 * I/O handling builder produce its data, writes only that data through the inherited writer to a
 * temporary path, then passes the final and temporary paths to UpdateFile. The two text builders
 * turn module lists supplied by the caller into DATA_BLOCK source. Each block has a declaration
 * part and a BEGIN part of assignments, built side by side from the same modules.
 */
using System.IO;
using ElveRo.PG5.DBBuilder;
using System.Xml;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;
using System.Collections.Generic;
using System.Text;


namespace ElveRo.PG5.SourceCodeCreater
{
    public class XX7CpuFilesGenerator : CpuFilesGenerator
    {
        public XX7CpuFilesGenerator() : base()
        {
        }


        /// <summary>
        /// The final and temporary paths differ only in extension, ".awl" versus ".aw$".
        /// </summary>
        public override void GenerateFiles(string sXmlDataFilePath, XmlElement xDevice, LanverexObjectManager objectManager)
        {
            // remove ".xml" and add ".awl", ".aw$"
            FileInfo xmlDataFile = new FileInfo(sXmlDataFilePath);
            string xmlDataFileName = xmlDataFile.Name;

            string sTargetDirectory = xmlDataFile.DirectoryName;
            string sSourceFilePath = sTargetDirectory + "\\" + LanverexLib.ChangeFileExtension("__" + xmlDataFileName, ".awl");
            string sSourceFilePathTemp = sTargetDirectory + "\\" + LanverexLib.ChangeFileExtension("__" + xmlDataFileName, ".aw$");

            ioHandlingDBxBuilder.GeneratesData(xDevice, objectManager, this);

            GenerateSourceFile(xDevice, sSourceFilePath, sSourceFilePathTemp, ioHandlingDBxBuilder);
        }

        /// <summary>
        /// Declarations and initial values are collected in two builders during a single pass over
        /// the modules, then joined with the declarations first and the assignments after BEGIN.
        /// Onboard modules are numbered before slot modules, on one continuing count.
        /// </summary>
        public override string CreateOutput(DBConfVersion configuratorVersion, List<DBSourceBuilder> slotsDescriptionsList, List<DBSourceBuilder> onboardConfigurationsList, List<DBSourceBuilder> slotsConfigurationsList, List<DBSourceBuilder> onboardCommConfigurationsList, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList, List<DBSourceBuilder> ILCodeToAdd, XmlElement xDevice, ref DBSourceBuilder dbBuilder)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sbInit = new StringBuilder();

            // DATABLOCK
            sb.Append("DATA_BLOCK " + DevTool.GetStringProperty("this", "this", "system", "epd") + "\r\n");
            sb.Append("  STRUCT\r\n");
            sb.Append("\r\n");
            // The declared STRING length matches the literal's twelve characters, so a longer
            // identifier needs a larger bracket value.
            sb.Append("    Identificator : STRING  [12] := 'LANVEREX EPD';\r\n");
            sb.Append("\r\n");

            sbInit.Append("    Identificator := 'LANVEREX EPD';\r\n");

            int iCount = 0;
            foreach (DBSourceBuilder module in onboardConfigurationsList)
            {
                // The declaration call gets a copy of the counter, so only the assignment call can
                // advance iCount. Both calls start from the same value, and iCount++ then moves on
                // to the next module.
                int iStart = iCount;
                // The text returned by GetDbXX7 is used as a format string with no arguments, so
                // an unescaped brace in it would make AppendFormat throw.
                sb.AppendFormat(module.GetDbXX7("      {0} : {1} := {2};", ref iStart, "    Modul{0} : STRUCT", "    END_STRUCT;\r\n"));
                sbInit.AppendFormat(module.GetDbXX7("    Modul{3}.{0} := {2};", ref iCount, null, null));
                iCount++;
            }
            foreach (DBSourceBuilder module in slotsConfigurationsList)
            {
                int iStart = iCount;
                sb.AppendFormat(module.GetDbXX7("      {0} : {1} := {2};", ref iStart, "    Modul{0} : STRUCT", "    END_STRUCT;\r\n"));
                sbInit.AppendFormat(module.GetDbXX7("    Modul{3}.{0} := {2};", ref iCount, null, null));
                iCount++;
            }
            sb.Append("  END_STRUCT;\r\n\r\n");

            sb.Append("  BEGIN\r\n\r\n");

            sb.Append(sbInit);
            sb.Append("\r\nEND_DATA_BLOCK\r\n\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Follows the same two-part scheme as CreateOutput, but with flat declarations and
        /// assignments and no per-module STRUCT wrapper. The block name comes from the cdb
        /// property, and STRING [16] matches the identifier's sixteen characters.
        /// </summary>
        public string CreateOutputCDB(List<DBSourceBuilder> slotsDescriptionsList, List<DBSourceBuilder> onboardConfigurationsList, List<DBSourceBuilder> slotsConfigurationsList, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList, XmlElement xDevice, ref DBSourceBuilder dbBuilder)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sbInit = new StringBuilder();

            // DATABLOCK
            sb.Append("\r\n\r\nDATA_BLOCK " + DevTool.GetStringProperty("this", "this", "system", "cdb") + "\r\n");
            sb.Append("  STRUCT\r\n");
            sb.Append("    Identificator : STRING  [16] := 'LANVEREX xx7 CDB';\r\n");

            sbInit.Append("    Identificator := 'LANVEREX xx7 CDB';\r\n");

            int iCount = 0;
            foreach (DBSourceBuilder module in onboardConfigurationsList)
            {
                int iStart = iCount;
                sb.AppendFormat(module.GetDbXX7("    {0} : {1} := {2};", ref iStart, null, null));
                sbInit.AppendFormat(module.GetDbXX7("    {0} := {2};", ref iCount, null, null));
                iCount++;
            }
            foreach (DBSourceBuilder module in slotsConfigurationsList)
            {
                int iStart = iCount;
                sb.AppendFormat(module.GetDbXX7("    {0} : {1} := {2};", ref iStart, null, null));
                sbInit.AppendFormat(module.GetDbXX7("    {0} := {2};", ref iCount, null, null));
                iCount++;
            }
            sb.Append("\r\n  END_STRUCT;\r\n\r\n");

            sb.Append("  BEGIN\r\n");

            sb.Append(sbInit);
            sb.Append("\r\nEND_DATA_BLOCK\r\n\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Opens the temporary file, writes the I/O handling DBx as its only content, and closes it
        /// before calling UpdateFile, so the file is complete when the paths are handed over.
        /// </summary>
        private void GenerateSourceFile(XmlElement xDevice, string sSourceFilePath, string sSourceFilePathTemp, IOHandlingDBxBuilder ioHandlingDBxBuilder)
        {
            fileWriter = new StreamWriter(sSourceFilePathTemp, false, System.Text.Encoding.Default);

            WriteIOHandlingDBx(ioHandlingDBxBuilder);

            fileWriter.Close();

            UpdateFile(sSourceFilePath, sSourceFilePathTemp);
        }
    }
}
