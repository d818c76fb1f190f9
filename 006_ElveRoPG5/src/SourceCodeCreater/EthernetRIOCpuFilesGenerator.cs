/*
 * Produces the source file for an Ethernet remote I/O device from its device XML element.
 * GenerateFiles first has the inherited I/O handling builder generate its data. It then fills two
 * DBSourceBuilder instances: one with a fixed code block and one with the RIO configuration
 * header. Comments, header, I/O handling data and code are written in that order through the
 * inherited writer to a temporary path, and both paths are then passed to UpdateFile. CreateOutput
 * assembles a separate PIO configuration block from lists the caller supplies. The getters read
 * the IP address, timeout and reset flag from the device through DevTool and fall back to defaults
 * on bad input.
 */
using System;
using System.IO;
using ElveRo.PG5.DBBuilder;
using System.Xml;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Diagnostics;

namespace ElveRo.PG5.SourceCodeCreater
{
    public class EthernetRIOCpuFilesGenerator : CpuFilesGenerator
    {
        public EthernetRIOCpuFilesGenerator() : base()
        {
        }

        /// <summary>
        /// Order matters here. GeneratesData must run before BuildRIOConfigurationData, which
        /// copies ioHandlingDBxBuilder.DBxSize into the header. Both builders are complete before
        /// any file is opened.
        /// </summary>
        public override void GenerateFiles(string sXmlDataFilePath, XmlElement xDevice, LanverexObjectManager objectManager)
        {
            // remove ".xml" and add ".srcrio", ".srcri$"
            FileInfo xmlDataFile = new FileInfo(sXmlDataFilePath);
            string sRIODeviceName = xmlDataFile.Name;
            string sTargetDirectory = xmlDataFile.DirectoryName;
            // The final and temporary paths differ only in extension. Output goes to the temporary
            // path, and both paths are handed to UpdateFile afterwards.
            string sSourceFilePath = sTargetDirectory + "\\" + LanverexLib.ChangeFileExtension("__" + sRIODeviceName, ".srcrio");
            string sSourceFilePathTemp = sTargetDirectory + "\\" + LanverexLib.ChangeFileExtension("__" + sRIODeviceName, ".srcri$");

            ioHandlingDBxBuilder.GeneratesData(xDevice, objectManager, this);

            DBSourceBuilder dbxCodeBuilder = new DBSourceBuilder();
            BuildProgramHeader(dbxCodeBuilder);
            BuildProgramVersion(dbxCodeBuilder);
            BuildProgramCode(dbxCodeBuilder);

            DBSourceBuilder dbxHeaderBuilder = new DBSourceBuilder();
            BuildRIOConfigurationHeader(dbxHeaderBuilder);
            BuildRIOConfigurationVersion(dbxHeaderBuilder);
            BuildRIOConfigurationData(xDevice, string.Empty, dbxHeaderBuilder, dbxCodeBuilder);

            // On .NET Framework, Encoding.Default is the machine's ANSI code page, so how any
            // non-ASCII text is written depends on where the generator runs.
            fileWriter = new StreamWriter(sSourceFilePathTemp, false, System.Text.Encoding.Default);

            // Sections land in the file in this order: starting comments, RIO header, I/O handling
            // DBx, then the code block. WriteRIOConfiguration and WriteCode each skip their
            // section when their builder yields no text.
            WriteStartingComments();
            WriteRIOConfiguration(dbxHeaderBuilder);

            WriteIOHandlingDBx(ioHandlingDBxBuilder);
            WriteCode(dbxCodeBuilder);

            fileWriter.Close();

            UpdateFile(sSourceFilePath, sSourceFilePathTemp);
        }

        /// <summary>
        /// The builder is replaced through the ref parameter, so the caller keeps the assembled
        /// structures after the text is returned. The sections are appended in a fixed order, and
        /// CreateIOAreaDefinition relies on CreateIOTransferDefinition following it directly.
        /// </summary>
        public override string CreateOutput(DBConfVersion configuratorVersion, List<DBSourceBuilder> slotsDescriptionsList, List<DBSourceBuilder> onboardConfigurationsList, List<DBSourceBuilder> slotsConfigurationsList, List<DBSourceBuilder> onboardCommConfigurationsList, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList, List<DBSourceBuilder> ILCodeToAdd, XmlElement xDevice, ref DBSourceBuilder dbBuilder)
        {
            // create PIO Configuration
            dbBuilder = new DBSourceBuilder();

            CreateHeader(dbBuilder);
            CreateConfiguratorVersion(dbBuilder);
            CreateIOSlotConfiguration(dbBuilder, slotsConfigurationsList);
            CreateIOAreaDefinition(dbBuilder, inputTransferDefinitionsList, outputTransferDefinitionsList);
            CreateIOTransferDefinition(dbBuilder, inputTransferDefinitionsList, outputTransferDefinitionsList);
            CreateConfiguratorSettings(dbBuilder, xDevice);
            CreateIOSlotDescrition(dbBuilder, slotsDescriptionsList);

            return dbBuilder.GetDb();
        }

        /// <summary>
        /// Runs the I/O handling generation on its own, without writing a file, and exposes the
        /// builder's DBx text and size. Both outputs are set from the builder even when
        /// GeneratesData returns false.
        /// </summary>
        public bool GeneratesConfigurationString(XmlElement xDevice, LanverexObjectManager objectManager, out string sDBx, out int iDBxSize)
        {
            bool bOk = ioHandlingDBxBuilder.GeneratesData(xDevice, objectManager, this);

            sDBx = this.ioHandlingDBxBuilder.DBxString;
            iDBxSize = this.ioHandlingDBxBuilder.DBxSize;

            return bOk;
        }

        #region DBX Configuration

        /// <summary>
        /// The declared size 0x16 (22) covers the two words plus the name string as AddString lays
        /// it out. Changing the name text means rechecking this size.
        /// </summary>
        private void CreateHeader(DBSourceBuilder dbBuilder)
        {
            dbBuilder.AddComment("DBx Header");
            dbBuilder.AddWord(0x16, "Struct size");
            dbBuilder.AddWord(0, "Struct type");
            dbBuilder.AddString("PIO.CONFIGURATION");
            dbBuilder.AddComment("End of DBx Header");
            dbBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// The declared size 12 equals the six words written here, at two bytes each.
        /// </summary>
        private void CreateConfiguratorVersion(DBSourceBuilder dbBuilder)
        {
            dbBuilder.AddComment("Configurator version");
            dbBuilder.AddWord(12, "Struct size");
            dbBuilder.AddWord(1, "Struct type");
            dbBuilder.AddWord(0, "DBX structure version 0");
            dbBuilder.AddWord(0, "Cfg utility version 0");
            dbBuilder.AddWord(0, "Reserved");
            dbBuilder.AddWord(0, "Reserved");
            dbBuilder.AddComment("End of Configurator version");
            dbBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// The struct size is the sum of all slot configuration sizes plus 4 for its own size and
        /// type words. Slots of 10 and 14 bytes give 28; an empty list gives 4. The total is held
        /// in UInt16, so anything above 65535 wraps unless overflow checking is enabled.
        /// </summary>
        private void CreateIOSlotConfiguration(DBSourceBuilder dbBuilder, List<DBSourceBuilder> slotsConfigurationsList)
        {
            UInt16 dbSize = 0;
            foreach (DBSourceBuilder slotConfig in slotsConfigurationsList)
            {
                dbSize += (UInt16)slotConfig.Size;
            }
            dbSize += 4;

            dbBuilder.AddComment("IO slot configuration");
            dbBuilder.AddWord(dbSize, "Struct size");
            dbBuilder.AddWord(2, "Struct type");
            foreach (DBSourceBuilder slotConfig in slotsConfigurationsList)
            {
                dbBuilder.AddRange(slotConfig);
            }
            dbBuilder.AddComment("End of IO slot configuration");
            dbBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Offsets are counted from the start of dbBuilder. Inputs begin right after this 12-byte
        /// struct, and Size must be read before the struct is added. Example: with Size 60 and
        /// three inputs, In_Offset is 72 and Out_Offset is 114.
        /// </summary>
        private void CreateIOAreaDefinition(DBSourceBuilder dbBuilder, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList)
        {
            UInt16 inOffset = (UInt16)(dbBuilder.Size + 12);
            // Each input transfer definition is taken as 14 bytes. An entry of any other length
            // would move the output entries away from Out_Offset.
            UInt16 outOffset = (UInt16)(inOffset + (inputTransferDefinitionsList.Count * 14));

            dbBuilder.AddComment("Input / Output Area Definition");
            dbBuilder.AddWord(12, "Struct size");
            dbBuilder.AddWord(8, "Struct type");
            dbBuilder.AddWord(inOffset, "In_Offset");
            dbBuilder.AddWord((UInt16)inputTransferDefinitionsList.Count, "In_Number");
            dbBuilder.AddWord(outOffset, "Out_Offset");
            dbBuilder.AddWord((UInt16)outputTransferDefinitionsList.Count, "Out_Number");
            dbBuilder.AddComment("End of Input / Output Area Definition");
            dbBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Inputs must be appended before outputs, with nothing between this call and
        /// CreateIOAreaDefinition, or the offsets written there will not point at these entries.
        /// </summary>
        private void CreateIOTransferDefinition(DBSourceBuilder dbBuilder, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList)
        {
            foreach (DBSourceBuilder slotConfig in inputTransferDefinitionsList)
            {
                dbBuilder.AddRange(slotConfig);
            }
            foreach (DBSourceBuilder slotConfig in outputTransferDefinitionsList)
            {
                dbBuilder.AddRange(slotConfig);
            }
        }

        /// <summary>
        /// The declared size 8 matches two header words, two bytes and one word. The flag is 1 only
        /// when the peripheraladdressdefinition property is exactly "auto"; any other result, null
        /// included, writes 0.
        /// </summary>
        private void CreateConfiguratorSettings(DBSourceBuilder dbBuilder, XmlElement xDevice)
        {
            dbBuilder.AddComment("Configuration parameters (only used by the DeviceConfigurator)");
            dbBuilder.AddWord(0x0008, "Struct size");
            dbBuilder.AddWord(0x000B, "Struct type");
            string sAutoPeripheralAddressDef = DevTool.GetStringProperty("this", "this", "iohandling", "peripheraladdressdefinition");
            dbBuilder.AddByte((sAutoPeripheralAddressDef == "auto" ? (byte)1 : (byte)0), "AutoPeripheralAddressDef");
            dbBuilder.AddByte(0, "Reserve");
            dbBuilder.AddWord(0, "Reserve");
            dbBuilder.AddComment("End of Configuration parameters");
            dbBuilder.AddComment(string.Empty);
        }

        private void CreateIOSlotDescrition(DBSourceBuilder dbBuilder, List<DBSourceBuilder> slotsDescriptionsList)
        {
            foreach (DBSourceBuilder slotDescription in slotsDescriptionsList)
            {
                dbBuilder.AddRange(slotDescription);
            }
        }

        #endregion DBX Configuration

        #region RIO DBX Configuration

        /// <summary>
        /// Uses the same 22-byte header layout as the PIO header, but with a different name string
        /// that includes a trailing space.
        /// </summary>
        private void BuildRIOConfigurationHeader(DBSourceBuilder dbxHeaderBuilder)
        {
            dbxHeaderBuilder.AddComment("RIO Header");
            dbxHeaderBuilder.AddWord(0x16, "Struct size");
            dbxHeaderBuilder.AddWord(0, "Struct type");
            dbxHeaderBuilder.AddString("RIO.SLAVE.CONFIG ");
            dbxHeaderBuilder.AddComment("End of RIO Header");
            dbxHeaderBuilder.AddComment(string.Empty);
        }

        private void BuildRIOConfigurationVersion(DBSourceBuilder dbxHeaderBuilder)
        {
            dbxHeaderBuilder.AddComment("RIO Version");
            dbxHeaderBuilder.AddWord(12, "Struct size");
            dbxHeaderBuilder.AddWord(1, "Struct type");
            dbxHeaderBuilder.AddWord(0, "RIO Config DBX Version");
            dbxHeaderBuilder.AddWord(0, "Configuration utility version");
            dbxHeaderBuilder.AddWord(0, "Reserved");
            dbxHeaderBuilder.AddWord(0, "Reserved");
            dbxHeaderBuilder.AddComment("End of RIO Version");
            dbxHeaderBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// The declared size 0x16 (22) matches the fields below when AddLInt writes four bytes: 4
        /// header bytes, 4 address bytes, a 4-byte timeout, two single bytes and two 4-byte sizes.
        /// </summary>
        private void BuildRIOConfigurationData(XmlElement xDevice, string sRIODeviceName, DBSourceBuilder dbxHeaderBuilder, DBSourceBuilder dbxCodeBuilder)
        {
            dbxHeaderBuilder.AddComment("RIO Configuration Data");
            dbxHeaderBuilder.AddWord(0x16, "Struct size");
            dbxHeaderBuilder.AddWord(0x1001, "Struct type");
            byte[] ipAddress = GetIPAddress(xDevice);
            // GetIPAddress returns four bytes in every case, zeros on failure, so indexes 0 to 3
            // stay in range.
            for (int i = 0; i < 4; i++)
                dbxHeaderBuilder.AddByte(ipAddress[i], "RIO IP address");
            UInt32 timeout = GetTimeout(xDevice);
            dbxHeaderBuilder.AddDWord(timeout, "Timeout");
            dbxHeaderBuilder.AddByte(0, "Reserved");
            byte resetOutputEnable = GetResetOutputEnable(xDevice);
            dbxHeaderBuilder.AddByte(resetOutputEnable, "Reset outputs enable");
            // Reads the size left by the GeneratesData call in GenerateFiles, so this method must
            // run after that call.
            int iSizeOfDBxBuilder = ioHandlingDBxBuilder.DBxSize;
            dbxHeaderBuilder.AddLInt(iSizeOfDBxBuilder, "Configuration DBX Size");
            // The value 36 is the sum of the code block's declared parts: header 12, version 4,
            // and five 4-byte words of program code making 20. Changing BuildProgramCode means
            // updating this number.
            dbxHeaderBuilder.AddLInt(36, "Code DBX size");
            dbxHeaderBuilder.AddComment("End of RIO Configuration Data");
            dbxHeaderBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// When the builder yields null or empty text, nothing is written and a trace message is
        /// logged. Otherwise a blank line separates this block from what comes before it.
        /// </summary>
        private void WriteRIOConfiguration(DBSourceBuilder dbxHeaderBuilder)
        {
            string sDBx = dbxHeaderBuilder.GetDb();
            if (string.IsNullOrEmpty(sDBx))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no RIO header created.");
                return;
            }

            fileWriter.WriteLine();
            fileWriter.Write(sDBx);
        }
        #endregion RIO DBX Configuration

        #region RIO DBX Code
        private void BuildProgramHeader(DBSourceBuilder dbxCodeBuilder)
        {
            dbxCodeBuilder.AddComment("Code.DBX Header");
            dbxCodeBuilder.AddWord(0x000C, "Struct size");
            dbxCodeBuilder.AddByte(0, "Struct type");
            dbxCodeBuilder.AddString("Code.DBX");
            dbxCodeBuilder.AddComment("End of Code.DBX Header");
            dbxCodeBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// The declared size 4 equals the one word and two bytes written here.
        /// </summary>
        private void BuildProgramVersion(DBSourceBuilder dbxCodeBuilder)
        {
            dbxCodeBuilder.AddComment("Code.DBX version");
            dbxCodeBuilder.AddWord(0x0004, "Struct size");
            dbxCodeBuilder.AddByte(0x01, "Struct type");
            dbxCodeBuilder.AddByte(0x00, "Code DBX Version");
            dbxCodeBuilder.AddComment("End of Code.DBX version");
            dbxCodeBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Emits five fixed double words, 20 bytes in total, which are counted in the 36-byte Code
        /// DBX size.
        /// </summary>
        private void BuildProgramCode(DBSourceBuilder dbxCodeBuilder)
        {
            dbxCodeBuilder.AddComment("Program code");
            #region RQ 550
            dbxCodeBuilder.AddDWord(0x0ec00000);
            dbxCodeBuilder.AddDWord(0x1f400000);
            dbxCodeBuilder.AddDWord(0x1f400000);
            dbxCodeBuilder.AddDWord(0x01600000);
            dbxCodeBuilder.AddDWord(0x0e000000);
            #endregion
            
            dbxCodeBuilder.AddComment("End of program code");
            dbxCodeBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Works the same way as WriteRIOConfiguration: empty text only produces a trace message,
        /// and otherwise the block is preceded by a blank line.
        /// </summary>
        private void WriteCode(DBSourceBuilder dbxCodeBuilder)
        {
            string sCode = dbxCodeBuilder.GetDb();
            if (string.IsNullOrEmpty(sCode))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no RIO code created.");
                return;
            }

            fileWriter.WriteLine();
            fileWriter.Write(sCode);
        }

        private void BuildRIOProgramHeader(DBSourceBuilder dbxCodeBuilder)
        {
            dbxCodeBuilder.AddComment("RIO.PROGRAM Header");
            dbxCodeBuilder.AddWord(0x000E, "Struct size");
            dbxCodeBuilder.AddByte(0x00, "Struct type");
            dbxCodeBuilder.AddString("RIO.PROGRAM");
            dbxCodeBuilder.AddByte(0x00, "Reserved");
            dbxCodeBuilder.AddComment("End of RIO.PROGRAM Header");
            dbxCodeBuilder.AddComment(string.Empty);
        }

        private void BuildRIOProgramVersion(DBSourceBuilder dbxCodeBuilder)
        {
            dbxCodeBuilder.AddComment("RIO.PROGRAM version");
            dbxCodeBuilder.AddWord(0x000C, "Struct size");
            dbxCodeBuilder.AddWord(0x0001, "Struct type");
            dbxCodeBuilder.AddWord(0x0000, "RIO Program DBX Version");
            dbxCodeBuilder.AddWord(0x0000, "Configuration utility version");
            dbxCodeBuilder.AddDWord(0x00000000, "Reserved");
            dbxCodeBuilder.AddComment("End of RIO.POGRAM version");
            dbxCodeBuilder.AddComment(string.Empty);
        }

        private void BuildRIOProgramCode(DBSourceBuilder dbxCodeBuilder)
        {
            dbxCodeBuilder.AddComment("RIO.PROGRAM code");
            // The declared size 26 is a 4-byte size, a 2-byte type and five 4-byte words: 4 + 2 +
            // 20.
            dbxCodeBuilder.AddDWord(26, "Struct size");
            dbxCodeBuilder.AddWord(0x1002, "Struct type");

            #region RQ 550
            dbxCodeBuilder.AddDWord(0x0ec00000);
            dbxCodeBuilder.AddDWord(0x1F400000);
            dbxCodeBuilder.AddDWord(0x1F400000);
            dbxCodeBuilder.AddDWord(0x01600000);
            dbxCodeBuilder.AddDWord(0x0E000000);
            #endregion
           
            dbxCodeBuilder.AddComment("End of RIO.POGRAM code");
            dbxCodeBuilder.AddComment(string.Empty);
        }

        private void BuildRIOText(DBSourceBuilder dbxCodeBuilder)
        {
            dbxCodeBuilder.AddComment("RIO.PROGRAM text");
            // A size of 6 covers only the 4-byte size and the 2-byte type, so this struct carries
            // no payload.
            dbxCodeBuilder.AddDWord(0x00000006, "Struct size");
            dbxCodeBuilder.AddWord(0x1003, "Struct type");
            dbxCodeBuilder.AddComment("End of RIO.POGRAM code");
            dbxCodeBuilder.AddComment(string.Empty);
        }

        private void BuildRIOExtendedMemory(DBSourceBuilder dbxCodeBuilder)
        {
            dbxCodeBuilder.AddComment("RIO.PROGRAM extended memory");
            dbxCodeBuilder.AddDWord(0x00000006, "Struct size");
            dbxCodeBuilder.AddWord(0x1004, "Struct type");
            dbxCodeBuilder.AddComment("RIO.PROGRAM extended memory");
            dbxCodeBuilder.AddComment(string.Empty);
        }
        #endregion

        #region Ethernet RIO getters
        /// <summary>
        /// Sets DevTool.xDeviceRoot first so the property lookup reads this device. An unparsable
        /// string, or an address that is not four bytes long (an IPv6 address has sixteen), is
        /// traced as an error and replaced by four zero bytes.
        /// </summary>
        private byte[] GetIPAddress(XmlElement xDevice)
        {
            DevTool.xDeviceRoot = xDevice;
            IPAddress ipAddress;
            if (!IPAddress.TryParse(DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "ipaddress"), out ipAddress))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, "Error : IP address of RIO is not valid.");
                return new byte[4];
            }
            byte[] bytes = ipAddress.GetAddressBytes();
            if (bytes.Length != 4)
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, "Error : IP address of RIO is not valid.");
                return new byte[4];
            }

            return bytes;
        }

        /// <summary>
        /// Any text that is not a whole number from 0 to 4294967295 is traced as an error and
        /// replaced by 1000. That includes an empty string, a negative value or a decimal.
        /// </summary>
        private UInt32 GetTimeout(XmlElement xDevice)
        {
            DevTool.xDeviceRoot = xDevice;
            UInt32 timeout;
            if (!UInt32.TryParse(DevTool.GetStringProperty("this", "this", "options", "mastercommunicationtimeout"), out timeout))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, "Error : Communication timeout with master is not valid.");
                return 1000;
            }
            return timeout;
        }

        /// <summary>
        /// Only the exact text "1" enables output reset. "true", "01" or a missing value all give
        /// 0, and nothing is traced.
        /// </summary>
        private byte GetResetOutputEnable(XmlElement xDevice)
        {
            DevTool.xDeviceRoot = xDevice;
            string enable = DevTool.GetStringProperty("this", "this", "options", "resetoutputenable");

            return (enable == "1") ? (byte)1: (byte)0;
        }
        #endregion
    }
}
