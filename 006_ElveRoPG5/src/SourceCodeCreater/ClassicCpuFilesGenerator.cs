/*
 * Generates two text files for a device XML file, an assembler source (.src) and an include
 * (.inc), in the XML file's folder. Each file is first written to a temporary path and then
 * passed, together with the final path, to UpdateFile. GenerateFiles runs
 * ioHandlingDBxBuilder.GeneratesData first. The source file then gets the IO handling DBx and the
 * Open Data Mode $use lines. The include file gets the PCD types, the S.PRJ and S.CPU system
 * symbols, the IO-definition symbols and the Open Data Mode groups. Every writer method writes
 * through the shared fileWriter field, so it can only run between the opening and closing of a
 * writer in GenerateSourceFile or GenerateIncludeFile.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;

using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.DeviceConfigurationConversion;
using ElveRo.PG5.DBBuilder;

namespace ElveRo.PG5.SourceCodeCreater
{
    /// <summary>
    /// This class generates the files for classic CPUs, that is PCD1x, PCD2, PCD3x.
    /// </summary>
    public class ClassicCpuFilesGenerator : CpuFilesGenerator
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the ClassicCpuFilesGenerator class.
        /// </summary>
        public ClassicCpuFilesGenerator()
            : base()
        {
        }

        #endregion //Constructors

        /// <summary>
        /// Entry point to generate *.inc and *.src files from *.xml data.
        /// </summary>
        /// <param name="sXmlDataFilePath">path of the *.xml file to translate.</param>
        /// <param name="objectManager"><see cref="PG5.XmlTemplateManager.LanverexObjectManager"/>(if null the predefined section will be missing in the file)</param>
        public override void GenerateFiles(string sXmlDataFilePath, System.Xml.XmlElement xDevice, LanverexObjectManager objectManager)
        {
            // Both outputs go into the XML file's directory. Each is named from the XML file name
            // with "__" put in front and the extension changed through LanverexLib. Each also has
            // a temporary companion path whose extension ends in '$'.
            System.IO.FileInfo f = new System.IO.FileInfo(sXmlDataFilePath);
            string sXmlFileName = f.Name;
            string sXmlFileDirectory = f.DirectoryName;

            //Source file generation
            string sSourceFilePath = sXmlFileDirectory + "\\" + LanverexLib.ChangeFileExtension("__" + sXmlFileName, ".src");
            string sSourceFilePathTemp = sXmlFileDirectory + "\\" + LanverexLib.ChangeFileExtension("__" + sXmlFileName, ".sr$");

            // GeneratesData must run before both writers. The source file writes the builder's
            // DBx, and WriteSystemSymbolsFromIODefinition reads the builder's SymbolList, so
            // moving this call later would write content not yet produced. This generator is
            // passed in as the third argument.
            this.ioHandlingDBxBuilder.GeneratesData(xDevice, objectManager, this);
            this.GenerateSourceFile(xDevice, sSourceFilePath, sSourceFilePathTemp, this.ioHandlingDBxBuilder);

            //Include file generation
            sSourceFilePath = sXmlFileDirectory + "\\" + LanverexLib.ChangeFileExtension("__" + sXmlFileName, ".inc");
            sSourceFilePathTemp = sXmlFileDirectory + "\\" + LanverexLib.ChangeFileExtension("__" + sXmlFileName, ".in$");
            // The CPU name is the XML file name cut at its first dot, with spaces turned into
            // underscores: "Cpu 1.xml" gives "Cpu_1" and "A.b.xml" gives "A". A name with no dot
            // makes IndexOf return -1, and String.Remove then throws ArgumentOutOfRangeException.
            string cpuName = sXmlFileName.Remove(sXmlFileName.IndexOf('.'));
            cpuName = cpuName.Replace(' ', '_');

            // The include file is written after the source file and reuses the fileWriter field,
            // which GenerateIncludeFile replaces with a new writer on its own temporary path.
            this.GenerateIncludeFile(objectManager, cpuName, sSourceFilePath, sSourceFilePathTemp);
        }


        #region Export IO handling to DBx

        /// <summary>
        /// Builds the IO handling DBx text from the prepared section lists and returns it. It also
        /// hands the builder back through dbBuilder, so the caller gets the same object that
        /// produced the text.
        /// </summary>
        public override string CreateOutput(DBConfVersion configuratorVersion,
            List<DBSourceBuilder> slotsDescriptionsList,
            List<DBSourceBuilder> onboardConfigurationsList,
            List<DBSourceBuilder> slotsConfigurationsList,
            List<DBSourceBuilder> onboardCommConfigurationsList,
            List<DBSourceBuilder> inputTransferDefinitionsList,
            List<DBSourceBuilder> outputTransferDefinitionsList,
            List<DBSourceBuilder> ILCodeToAdd,
            XmlElement xDevice, ref DBSourceBuilder dbBuilder)
        {
            // Only the onboard, slot and onboard-comm configuration lists decide whether a full
            // DBx is built. Non-empty slot descriptions or transfer definitions alone still take
            // the short path.
            if (onboardConfigurationsList.Count == 0 &&
                slotsConfigurationsList.Count == 0 &&
                onboardCommConfigurationsList.Count == 0)
            {
                // On the short path a default builder holds nothing but the IL code to add, and
                // its text is returned without a header or any configuration section.
                dbBuilder = new DBSourceBuilder();
                this.CreateILCodeToAdd(dbBuilder, ILCodeToAdd);

                return dbBuilder.GetDb();
            }

            // The arguments 13u, true and the title are passed to the builder as they stand. As on
            // the short path, the IL code is added first, here ahead of the header.
            dbBuilder = new DBSourceBuilder(13u, true, "IOHandling configuration DBx");
            this.CreateILCodeToAdd(dbBuilder, ILCodeToAdd);
            this.CreateHeader(dbBuilder);

            // Sections are created in this order after the header. The input and output transfer
            // lists feed both the area definition step and the transfer definition step.
            this.CreateConfiguratorVersion(dbBuilder, configuratorVersion);
            this.CreateIOOnboardConfiguration(dbBuilder, onboardConfigurationsList);
            this.CreateIOSlotConfiguration(dbBuilder, slotsConfigurationsList);
            this.CreateIOOnboardCommConfiguration(dbBuilder, onboardCommConfigurationsList);
            this.CreateIOAreaDefinition(dbBuilder, inputTransferDefinitionsList, outputTransferDefinitionsList);
            this.CreateIOTransferDefinition(dbBuilder, inputTransferDefinitionsList, outputTransferDefinitionsList);
            // Configurator settings are read from the device XML element instead of a prepared
            // list, and slot descriptions are the last section added before the text is taken.
            this.CreateConfiguratorSettings(dbBuilder, xDevice);
            this.CreateIOSlotDescrition(dbBuilder, slotsDescriptionsList);

            return dbBuilder.GetDb();
        }
        #endregion //Export IO handling to DBx


        #region Source file generation
        /// <summary>
        /// Writes the .src content to the temporary path and closes the writer, then passes the
        /// final and temporary paths to UpdateFile. Device settings are reached through DevTool and
        /// ioHandlingDBxBuilder.
        /// </summary>
        private void GenerateSourceFile(XmlElement xDevice, string sSourceFilePath, string sSourceFilePathTemp, IOHandlingDBxBuilder ioHandlingDBxBuilder)
        {
            // The false argument truncates any leftover temporary file instead of appending to it.
            // Encoding.Default depends on the platform; on .NET Framework it is the system ANSI
            // code page.
            fileWriter = new StreamWriter(sSourceFilePathTemp, false, System.Text.Encoding.Default);

            //Writes headers of the source file.
            this.WriteStartingComments();
            // After the starting comments, the builder prepared in GenerateFiles is handed to
            // WriteIOHandlingDBx, and the Open Data Mode $use lines follow it.
            this.WriteIOHandlingDBx(ioHandlingDBxBuilder);
            this.WriteOpenDataModeInitializationInSource();

            // Closing before UpdateFile flushes the buffered text, so the temporary file is
            // complete and no longer held open by this writer when it is handed over.
            fileWriter.Close();

            this.UpdateFile(sSourceFilePath, sSourceFilePathTemp);
        }

        private void WriteDynamicMediaAllocation(XmlElement xDevice)
        {
            fileWriter.WriteLine();

            DevTool.xDeviceRoot = xDevice;
            DynamicMediaAllocation.MediasAllocation mediasAllocation = DynamicMediaAllocation.MediasAllocation.Parse(
                DevTool.GetStringProperty("this", "this", "mediaallocation", "dynamicspace"));
            if (mediasAllocation.HasVolatileFlags.Value)
            {
                fileWriter.WriteLine(string.Format("__LAST_VOLATILE_FLAG__ EQU {0}\t\t;Flags between 0 and {0} are volatile", mediasAllocation.LastVolatileFlag.Value.ToString()));
                fileWriter.WriteLine(string.Format("PUBL __LAST_VOLATILE_FLAG__"));
                fileWriter.WriteLine(string.Format("__FIRST_NON_VOLATILE_FLAG__ EQU {0}\t;Flags between {0} and 8191 are nonvolatile", (mediasAllocation.LastVolatileFlag.Value + 1).ToString()));
            }
            else
            {
                fileWriter.WriteLine("__LAST_VOLATILE_FLAG__ EQU -1\t\t;There are no volatile flags");
                fileWriter.WriteLine(string.Format("PUBL __LAST_VOLATILE_FLAG__"));
                fileWriter.WriteLine("__FIRST_NON_VOLATILE_FLAG__ EQU 0\t\t;Flags between 0 and 8191 are nonvolatile");
            }
            fileWriter.WriteLine(string.Format("PUBL __FIRST_NON_VOLATILE_FLAG__"));

            fileWriter.WriteLine("\r\n$group __DYNAMICS__");

            this.WriteDynamicAutoParameter("C", "COUNTER", mediasAllocation.Counters.Values);
            this.WriteDynamicAutoParameter("T", "TIMER", mediasAllocation.Timers.Values);
            this.WriteDynamicAutoParameter("R", "REGISTER", mediasAllocation.Registers.Values);
            this.WriteDynamicAutoParameter("F", "FLAG", mediasAllocation.Flags.Values);
            this.WriteDynamicAutoParameter("TEXT", "TEXT", mediasAllocation.Texts.Values);
            this.WriteDynamicAutoParameter("DB", "DB", mediasAllocation.DataBlocks.Values);
            this.WriteDynamicAutoParameter("TEXT", "RAM_TEXT", mediasAllocation.RAMTexts.Values, true);
            this.WriteDynamicAutoParameter("DB", "RAM_DB", mediasAllocation.RAMDataBlocks.Values, true);

            fileWriter.WriteLine("$endgroup ;__DYNAMICS__");
        }

        private void WriteDynamicAutoParameter(string sMediaType, string sMediaName, DynamicMediaAllocation.Range mediaRange)
        {
            this.WriteDynamicAutoParameter(sMediaType, sMediaName, mediaRange, false);
        }
        private void WriteDynamicAutoParameter(string sMediaType, string sMediaName, DynamicMediaAllocation.Range mediaRange, bool bRAM)
        {
            if (bRAM)
            {
                fileWriter.WriteLine(string.Format("$AUTO RAM {0} {1}[{2}]", sMediaType, mediaRange.FirstValue.ToString(), (mediaRange.LastValue - mediaRange.FirstValue + 1).ToString()));
            }
            else
            {
                fileWriter.WriteLine(string.Format("$AUTO {0} {1}[{2}]", sMediaType, mediaRange.FirstValue.ToString(), (mediaRange.LastValue - mediaRange.FirstValue + 1).ToString()));
            }
            fileWriter.WriteLine(string.Format("__FIRST_{0}__ EQU {1}", sMediaName, mediaRange.FirstValue.ToString()));
            fileWriter.WriteLine(string.Format("__LAST_{0}__ EQU {1}", sMediaName, mediaRange.LastValue.ToString()));
            fileWriter.WriteLine(string.Format("PUBL __FIRST_{0}__, __LAST_{0}__", sMediaName));
        }

        /// <summary>
        /// Adds $use lines that pull in InitODM.src for each Open Data Mode channel whose
        /// initialization is enabled.
        /// </summary>
        private void WriteOpenDataModeInitializationInSource()
        {
            bool bEnableInit;
            bool bEnableInitOn2nd;
            uint nReadTimeout;
            uint nReadTimeoutOn2nd;

            // When DevTool reports no Open Data Mode info, or neither channel is enabled, nothing
            // is written, not even the blank line or the heading comment.
            if (DevTool.GetOpenDataModeInfo(out bEnableInit, out nReadTimeout, out bEnableInitOn2nd, out nReadTimeoutOn2nd))
            {
                if (!bEnableInit && !bEnableInitOn2nd)
                    return;

                fileWriter.WriteLine();
                fileWriter.WriteLine(";Open Data Mode initialization");
                if (bEnableInit)
                {
                    // _sodm_use stands for the first channel and _sodm_use1 for the second. With
                    // both enabled, both lines appear and each names InitODM.src.
                    fileWriter.WriteLine("$use _sodm_use, InitODM.src");
                }
                if (bEnableInitOn2nd)
                {
                    fileWriter.WriteLine("$use _sodm_use1, InitODM.src");
                }
                fileWriter.WriteLine();
            }
        }
        #endregion //Source file generation


        #region Include file generation
        /// <summary>
        /// generate the *.inc file. the file contain all the system predefines and all predefines generated by the CPU.
        /// </summary>
        /// <param name="objectManager">the class where are information about all block of data to predefine</param>
        /// <param name="sIncludeFilePath">the path where we want to build the file</param>
        /// <param name="sIncludeFilePathTemp">the path of the temporary file</param>
        private void GenerateIncludeFile(LanverexObjectManager objectManager, string sCPUName, string sIncludeFilePath, string sIncludeFilePathTemp)
        {
            // Uses the same temporary-file-then-UpdateFile pattern as the source file. The
            // sections follow in this order: starting comments, PCD types, the S.PRJ line and
            // S.CPU group, the IO-definition symbols, then the Open Data Mode groups.
            fileWriter = new StreamWriter(sIncludeFilePathTemp, false, System.Text.Encoding.Default);

            //Writes headers of the include file.
            this.WriteStartingComments(); //Writes comments
            // WritePCDTypes gets the writer as an argument, while the other writers use the
            // fileWriter field; here both refer to the same open stream.
            WritePCDTypes(objectManager, fileWriter); //Writes PCD types

            this.WriteSystemSymbolsFromHardwareSettings(objectManager, sCPUName);
            this.WriteSystemSymbolsFromIODefinition();
            this.WriteOpenDataModeInit();

            fileWriter.Close();

            this.UpdateFile(sIncludeFilePath, sIncludeFilePathTemp);
        }

        private void WriteTimerSettings(DynamicMediaAllocation.MediasAllocation mediasAllocation)
        {
            fileWriter.WriteLine(string.Format("__TIME_BASE__\tEQU {0}\t;Timer timebase in ms", mediasAllocation.TimerTimebase.Value.ToString()));
            fileWriter.WriteLine(string.Format("__LAST_TIMER__\tEQU {0}\t;Last timer number", mediasAllocation.LastTimer.Value.ToString()));
        }

        /// <summary>
        /// Writes one S.PRJ station line for the project CPU. It then writes the S.CPU group
        /// holding the PCD type, system flags, firmware bounds, port options, S-Bus, IP, energy
        /// monitoring and interrupt XOB numbers, read through DevTool lookups.
        /// </summary>
        private void WriteSystemSymbolsFromHardwareSettings(LanverexObjectManager objectManager, string sCPUName)
        {
            fileWriter.WriteLine("\r\n;System symbols");
            fileWriter.WriteLine(";from Hardware Settings");

            //S-Bus
            string sSBusStation = DevTool.GetStringProperty("this", "this", "sbus", "sbusstation");
            // The station string is written as read, without validation, and the same string is
            // reused for SbusStation when S-Bus is enabled. GetCPUSymbolName turns the CPU name
            // built in GenerateFiles into the S.PRJ.<name> part.
            fileWriter.WriteLine(string.Format("S.PRJ.{0}.SbusStation EQU {1}\t\t;S-Bus station number",
                CpuFilesGenerator.GetCPUSymbolName(sCPUName), sSBusStation));

            //S.CPU group
            fileWriter.WriteLine("$GROUP S.CPU");
            // The PCD type constant is looked up by device name in the controller type list of
            // objectManager.
            string sPcdType = objectManager.controllerTypeList.GetPCDTypeConstantFromXml(DevTool.GetDeviceName());
            // A null or empty constant leaves out the PcdType line and is set to string.Empty. The
            // StartsWith and EndsWith tests below then cannot throw and all fail, giving Cpu 0,
            // both system types 0, and NT_System 0 unless the ntsystem property is set.
            if (string.IsNullOrEmpty(sPcdType))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, "Error : PcdType constant not set.");
                sPcdType = string.Empty;
            }
            else
            {
                // The constant is wrapped as __<type>__ to form a symbol name; for PCD2_M480 the
                // line reads PcdType EQU __PCD2_M480__.
                fileWriter.WriteLine(string.Format("PcdType EQU __{0}__\t\t;PCD types, see __PCDx_Mxxx__ symbols", sPcdType));
            }
            fileWriter.WriteLine("Eline_System EQU 0 ;0=not an E-line type");
            // A non-empty ntsystem property wins. Only when it is null or empty is NT_System
            // derived from the PCD type below.
            string s_nt = DevTool.GetStringProperty("this", "this", "system", "ntsystem");
            if (string.IsNullOrEmpty(s_nt))
            {
                // Types starting with PCD3 or PCD2_M5, and exactly PCD2_M480, get 1; any other
                // type, including an empty one, gets 0. All the comparisons are ordinal and
                // case-sensitive, so a lower-case constant would not match.
                if (sPcdType.StartsWith("PCD3") || sPcdType.StartsWith("PCD2_M5") || sPcdType == "PCD2_M480") //Hack for PCD2, PCD3x and PCD RTU
                {
                    s_nt = "1";
                }
                else
                {
                    s_nt = "0";
                }

            }
            fileWriter.WriteLine(string.Format("NT_System EQU {0}\t\t\t\t;1 for new PCD types, 0 for old", s_nt));
            // Only a type ending in _CPU1 gives Cpu 1; every other type gives 0. This line uses
            // the format overload of WriteLine directly instead of string.Format.
            int nCpu = sPcdType.EndsWith("_CPU1") ? 1 : 0;
            fileWriter.WriteLine("Cpu EQU {0}\t\t\t\t;CPU number", nCpu);
            string stringPCD3System = "0";
            // PCD3_System and PCD2M5_System get the same __<type>__ symbol as PcdType when their
            // prefix matches, otherwise 0. The two prefixes exclude each other, so at most one of
            // the two is non-zero.
            if (sPcdType.StartsWith("PCD3"))
            {
                stringPCD3System = string.Format("__{0}__", sPcdType);
            }
            fileWriter.WriteLine(string.Format("PCD3_System EQU {0}\t\t\t;PCD3 type, or 0 if not PCD3", stringPCD3System));
            string stringPCD2M5System = "0";
            if (sPcdType.StartsWith("PCD2_M5"))
            {
                stringPCD2M5System = string.Format("__{0}__", sPcdType);
            }
            fileWriter.WriteLine(string.Format("PCD2M5_System EQU {0}\t\t\t;PCD2_M5 type, or 0 if not PCD2_M5", stringPCD2M5System));


            //Firmware versions
            if (DevTool.IsPropertyDefined("this", "this", "firmware", "firmwareversion"))
            {
                //In system symbols, revision of the firmware version is ignored.
                VersionEx firmwareVersion = VersionEx.Parse(DevTool.GetStringProperty("this", "this", "firmware", "firmwareversion"), '.');
                // Revision is set to -1 before the version is formatted with no separator
                // character, so only the leading parts of the parsed version reach the symbol.
                firmwareVersion.Revision = -1;
                fileWriter.WriteLine(string.Format("MinFWVersion EQU {0}\t\t\t;Min firmware", firmwareVersion.ToString(default(char?), 2)));
            }
            else
            {
                // With no firmwareversion property the minimum falls back to 000000 and an info
                // trace is written. Only the property's presence is checked for the minimum,
                // unlike the maximum below.
                fileWriter.WriteLine("MinFWVersion EQU 000000\t\t\t;Min firmware version not defined");
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : Min firmware version not defined.");
            }

            // The maximum needs the property both defined and non-empty, otherwise 999999 is
            // written. With neither property, the range therefore spans 000000 to 999999.
            if (DevTool.IsPropertyDefined("this", "this", "firmware", "maxfirmwareversion") &&
                !string.IsNullOrEmpty(DevTool.GetStringProperty("this", "this", "firmware", "maxfirmwareversion")))
            {
                //In system symbols, revision of the firmware version is ignored.
                VersionEx maxFirmwareVersion = VersionEx.Parse(DevTool.GetStringProperty("this", "this", "firmware", "maxfirmwareversion"), '.');
                maxFirmwareVersion.Revision = -1;
                fileWriter.WriteLine(string.Format("MaxFWVersion EQU {0}\t\t\t;Max firmware version", maxFirmwareVersion.ToString(default(char?), 2)));
            }
            else
            {
                fileWriter.WriteLine("MaxFWVersion EQU 999999\t\t\t;Max firmware version not defined");
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : Max firmware version not defined.");
            }

            // Both options default to "0" and are overridden only for device names starting with
            // pcd3m, pcd2m5 or pcd1m2. These are compared with lower-case prefixes, unlike the PCD
            // type constants above.
            string sFullHandshake = "0";
            string sXOB1Enable = "0";
            string sDeviceName = DevTool.GetDeviceName();
            if (sDeviceName.StartsWith("pcd3m"))
            {
                if (DevTool.IsPropertyDefined("onboardcomms", "rs232", "general", "fullhandshake"))
                {
                    // On pcd3m the handshake comes from the rs232 port and on pcd2m5 from
                    // rs232rs485. Since pcd1m2 reads only xob1enable, its handshake stays 0.
                    // Values pass through GetIntProperty, so they are written as integers.
                    sFullHandshake = DevTool.GetIntProperty("onboardcomms", "rs232", "general", "fullhandshake").ToString();
                }
                if (DevTool.IsPropertyDefined("this", "this", "options", "xob1enable"))
                {
                    sXOB1Enable = DevTool.GetIntProperty("this", "this", "options", "xob1enable").ToString();
                }
            }
            else if (sDeviceName.StartsWith("pcd2m5"))
            {
                if (DevTool.IsPropertyDefined("onboardcomms", "rs232rs485", "general", "fullhandshake"))
                {
                    sFullHandshake = DevTool.GetIntProperty("onboardcomms", "rs232rs485", "general", "fullhandshake").ToString();
                }
                if (DevTool.IsPropertyDefined("this", "this", "options", "xob1enable"))
                {
                    sXOB1Enable = DevTool.GetIntProperty("this", "this", "options", "xob1enable").ToString();
                }
            }
            else if (sDeviceName.StartsWith("pcd1m2"))
            {
                if (DevTool.IsPropertyDefined("this", "this", "options", "xob1enable"))
                {
                    sXOB1Enable = DevTool.GetIntProperty("this", "this", "options", "xob1enable").ToString();
                }
            }
            // These two lines are written for every device, so both symbols exist even when they
            // keep their default 0.
            fileWriter.WriteLine(string.Format("FullHandshakeOnPort0 EQU {0}\t\t;Full RS-232 handshaking on Port 0", sFullHandshake));
            fileWriter.WriteLine(string.Format("Xob1Enable EQU {0}\t\t\t\t;XOB 1 enabled", sXOB1Enable));


            //S-Bus
            if (DevTool.GetBoolProperty("this", "this", "sbus", "sbusenabled"))
            {
                // The S-Bus block is written only when sbusenabled is true. Otherwise no Sbus*
                // symbol is written inside S.CPU; only the S.PRJ station line above exists.
                fileWriter.WriteLine(string.Format("SbusStation EQU {0}\t\t\t;S-Bus station number", sSBusStation));

                int iSBusPguPort;
                uint nSBusBaudRate;
                string sSBusSerial;
                // When GetSBusInfo returns false only a warning is traced, and the three lines
                // below are still written with whatever values the out parameters hold.
                if (!DevTool.GetSBusInfo(out iSBusPguPort, out nSBusBaudRate, out sSBusSerial))
                {
                    Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning, "Warning : S-Bus info not found.");
                }
                fileWriter.WriteLine(string.Format("SbusPguPort EQU {0}\t\t\t;Serial PGU port number, -1=none", iSBusPguPort.ToString()));
                fileWriter.WriteLine(string.Format("SbusBaudRate EQU {0}\t\t\t;Serial port baud rate", nSBusBaudRate.ToString()));
                // XmlToIniTools.GetSBusMode turns the serial mode string into the numeric mode
                // listed in this line's assembler comment.
                fileWriter.WriteLine(string.Format("SbusMode EQU {0}\t\t\t\t;Serial port mode, 0=Break, 1=Parity, 2=Data", XmlToIniTools.GetSBusMode(sSBusSerial)));

                // The same three variables are reused for the modem port, baud rate and mode, and
                // are overwritten by GetModemInfo.
                DevTool.GetModemInfo(out iSBusPguPort, out nSBusBaudRate, out sSBusSerial);
                fileWriter.WriteLine(string.Format("SbusModemPort EQU {0}\t\t\t;Modem port number, -1=none", iSBusPguPort.ToString()));
                fileWriter.WriteLine(string.Format("SbusModemBaudRate EQU {0}\t\t;Modem baud rate", nSBusBaudRate.ToString()));
                fileWriter.WriteLine(string.Format("SbusModemMode EQU {0}\t\t\t;0=Break, 1=Parity, 2=Data", XmlToIniTools.GetSBusMode(sSBusSerial)));
            }

            //IP
            if (DevTool.GetBoolPropertiesEx("onboardcomms", string.Empty, "tcpip", "enabledtcpip") ||
                DevTool.IsPropertyDefined("onboardcomms", "ethernet", "ethersbus", "ethersbusenabled"))
            {
                // This block runs when GetBoolPropertiesEx reports tcpip enabled for onboardcomms
                // with an empty second name, or when an ethersbusenabled property is defined under
                // ethernet.
                uint iIPNode;
                uint iIPChannel;
                string sIPAddress;
                string sIPSubnetMask;
                string sIPDefaultRouter;
                bool bDoubleIP;
                uint iIPNode2;
                uint iIPChannel2;
                string sIPAddress2;
                string sIPSubnetMask2;
                string sIPDefaultRouter2;
                // GetIPInfo fills both IP modules in one call; the second set is written only when
                // bDoubleIP is true.
                DevTool.GetIPInfo(out iIPNode, out iIPChannel, out sIPAddress, out sIPSubnetMask, out sIPDefaultRouter,
                    out bDoubleIP, out iIPNode2, out iIPChannel2, out sIPAddress2, out sIPSubnetMask2, out sIPDefaultRouter2);
                // Node and channel are always written in this block, while the address lines
                // depend on successful parsing below.
                fileWriter.WriteLine(string.Format("IPNode EQU {0}\t\t\t\t;IP node number", iIPNode.ToString()));
                fileWriter.WriteLine(string.Format("IPChannel EQU {0}\t\t\t\t;IP channel number", iIPChannel.ToString()));

                System.Net.IPAddress ipAddress;
                if (System.Net.IPAddress.TryParse(sIPAddress, out ipAddress))
                {
                    fileWriter.WriteLine(string.Format("IPAddress EQU {0}\t\t;IP address : {1}", IPAddressToIntHex(ipAddress), ipAddress.ToString()));

                    // ipAddress is reused for every parse, since TryParse overwrites it each time.
                    if (System.Net.IPAddress.TryParse(sIPSubnetMask, out ipAddress))
                    {
                        fileWriter.WriteLine(string.Format("IPSubnetMask EQU {0}\t\t;Subnet mask : {1}", IPAddressToIntHex(ipAddress), ipAddress.ToString()));
                    }
                    else
                    {
                        Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning, string.Format("Warning : Invalid subnet mask for node {0} : {1}.", iIPNode.ToString(), sIPSubnetMask));
                    }
                    if (System.Net.IPAddress.TryParse(sIPDefaultRouter, out ipAddress))
                    {
                        fileWriter.WriteLine(string.Format("IPDefaultRouter EQU {0}\t\t;Default router : {1}", IPAddressToIntHex(ipAddress), ipAddress.ToString()));
                    }
                    else
                    {
                        Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning, string.Format("Warning : Invalid default router for node {0} : {1}.", iIPNode.ToString(), sIPDefaultRouter));
                    }
                }
                else
                {
                    Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning, string.Format("Warning : Unvalid IP address for node {0} : {1}.", iIPNode.ToString(), sIPAddress));
                }
                // The second IP module follows the same rules as the first, with 2-suffixed symbol
                // names and the node2 values in its warnings.
                if (bDoubleIP)
                {
                    fileWriter.WriteLine(string.Format("IPNode2 EQU {0}\t\t\t\t;IP node number, IP module 2", iIPNode2.ToString()));
                    fileWriter.WriteLine(string.Format("IPChannel2 EQU {0}\t\t\t;IP channel number, IP module 2", iIPChannel2.ToString()));

                    if (System.Net.IPAddress.TryParse(sIPAddress2, out ipAddress))
                    {
                        fileWriter.WriteLine(string.Format("IPAddress2 EQU {0}\t\t;IP address 2: {1}", IPAddressToIntHex(ipAddress), ipAddress.ToString()));

                        if (System.Net.IPAddress.TryParse(sIPSubnetMask2, out ipAddress))
                        {
                            fileWriter.WriteLine(string.Format("IPSubnetMask2 EQU {0}\t\t;Subnet mask 2: {1}", IPAddressToIntHex(ipAddress), ipAddress.ToString()));
                        }
                        else
                        {
                            Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning, string.Format("Warning : Invalid subnet mask for node {0} : {1}.", iIPNode2.ToString(), sIPSubnetMask2));
                        }
                        if (System.Net.IPAddress.TryParse(sIPDefaultRouter2, out ipAddress))
                        {
                            fileWriter.WriteLine(string.Format("IPDefaultRouter2 EQU {0}\t\t;Default router 2: {1}", IPAddressToIntHex(ipAddress), ipAddress.ToString()));
                        }
                        else
                        {
                            Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning, string.Format("Warning : Invalid default router for node {0} : {1}.", iIPNode2.ToString(), sIPDefaultRouter2));
                        }
                    }
                    else
                    {
                        Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning, string.Format("Warning : Invalid IP address for node {0} : {1}.", iIPNode2.ToString(), sIPAddress2));
                    }
                }
            }

            //Energy monitoring
            string stringEnergyMonitoringEnabled = "0";
            // A 1 needs both the property's presence and a true value; anything else writes 0, so
            // EnergyMonitoringEnabled is always defined.
            if (DevTool.IsPropertyDefined("energyfunction", "energy", "energymonitoring", "enabledenergymonitoring") &&
                DevTool.GetBoolProperty("energyfunction", "energy", "energymonitoring", "enabledenergymonitoring"))
            {
                stringEnergyMonitoringEnabled = "1";
            }
            fileWriter.WriteLine(string.Format("EnergyMonitoringEnabled EQU {0}\t\t;Energy monitoring function enabled", stringEnergyMonitoringEnabled));

            // Interrupts are written last, before $ENDGROUP, so the Interrupt<n>XOB symbols are
            // part of the S.CPU group.
            WriteInterrupts();

            //Ends S.CPU group
            fileWriter.WriteLine("$ENDGROUP\t;S.CPU");
        }

        ///<summary>
        ///This method writes fix interrupt numbers.
        ///</summary>
        ///<remarks>
        ///Interrupts are similar to a XOB executed by an event. Many have a fix number (e.g. interrupt for Ethernet (IP Connection))
        ///and others depend on the hardware and have to be set by the user in the Hardware Settings (e.g. interrupt for timeout).
        ///</remarks>
        private void WriteInterrupts()
        {
            // Reads the device XML root held by DevTool instead of taking a parameter; when that
            // root is null, no interrupt symbols are written.
            XmlElement xDevice = DevTool.xDeviceRoot;
            if (xDevice == null)
                return;

            // i numbers every written Interrupt<n>XOB symbol across both categories, so the
            // configured interrupts continue the numbering after the fixed ones.
            int i = 0;

            //In "system" category we have same settings as "interrupt" category of SPM
            //but with fix number.
            string sCategoryPath = "//Category[@name='system']";
            // The leading // makes XPath search the whole owning document rather than only below
            // xDevice, and the first matching category is used.
            XmlNode xCategory = xDevice.SelectSingleNode(sCategoryPath);
            if (xCategory != null)
            {
                string sItemPath = String.Format("Item[@name='interruptx{0}xob']", i);
                XmlNode xItem = xCategory.SelectSingleNode(sItemPath);
                // Items interruptx0xob, interruptx1xob and so on are read in order until the first
                // missing index, so a gap ends the loop. Each item's inner text is written
                // unchanged as the XOB number.
                while (xItem != null)
                {
                    string sComment = string.Format("Fix Interrupt{0} XOB number", i);
                    fileWriter.WriteLine(string.Format("Interrupt{0}XOB EQU {1} ;{2}", i++, xItem.InnerText, sComment));

                    sItemPath = String.Format("Item[@name='interruptx{0}xob']", i);
                    xItem = xCategory.SelectSingleNode(sItemPath);
                }
            }

            //Later all the "interrupt" settings are written after the fix interrupts.
            XmlNode xInterruptCategory = xDevice.SelectSingleNode("//Category[@name='interrupts']");
            if (xInterruptCategory != null)
            {
                // Two layouts are handled: a start XOB number with lettered enable items, or
                // explicit interruptx<n>xob items.
                XmlNode xStartInterruptXobNode = xInterruptCategory.SelectSingleNode("Item[@name='interruptxob']");
                if (xStartInterruptXobNode != null)
                {
                    //We have a start XOB number
                    int nStartInterruptXob;
                    // A start XOB that is not an integer ends the method, leaving only the fixed
                    // interrupts written.
                    if (!int.TryParse(xStartInterruptXobNode.InnerText, out nStartInterruptXob))
                        return;

                    char c = 'a';
                    string sItemPath = string.Format("Item[@name='interrupt{0}']", c);
                    XmlNode xItem = xInterruptCategory.SelectSingleNode(sItemPath);
                    // Letters run upward from a until an item is missing. Every letter uses up one
                    // XOB number whether it is enabled or not, but only enabled items produce a
                    // symbol. For example, with two fixed interrupts, start 20, interrupta=1,
                    // interruptb=0 and interruptc=1, the output is Interrupt2XOB EQU 20 and
                    // Interrupt3XOB EQU 22.
                    while (xItem != null)
                    {
                        // Any inner text other than exactly "0" counts as enabled.
                        if (!xItem.InnerText.Equals("0"))
                        {
                            //a from 0000b to 1111b interrupt can be enabled (1), disabled (0)
                            //we ignore disabled interrupts.
                            fileWriter.WriteLine(string.Format("Interrupt{0}XOB EQU {1} ;{2}", i++, nStartInterruptXob, "Interrupt XOB number defined in the Device Configurator"));
                        }
                        nStartInterruptXob++;
                        c++;
                        sItemPath = String.Format("Item[@name='interrupt{0}']", c);
                        xItem = xInterruptCategory.SelectSingleNode(sItemPath);
                    }
                }
                else
                {
                    // The lookup starts at the current value of i, so item names here must
                    // continue the numbering left by the system category. After two fixed
                    // interrupts, the first item read is interruptx2xob.
                    string sItemPath = String.Format("Item[@name='interruptx{0}xob']", i);
                    XmlNode xItem = xInterruptCategory.SelectSingleNode(sItemPath);
                    while (xItem != null)
                    {
                        fileWriter.WriteLine(string.Format("Interrupt{0}XOB EQU {1} ;{2}", i++, xItem.InnerText, "Interrupt XOB number defined in the Device Configurator"));

                        sItemPath = String.Format("Item[@name='interruptx{0}xob']", i);
                        xItem = xInterruptCategory.SelectSingleNode(sItemPath);
                    }
                }
            }
        }

        //Not used
        private void WriteSystemSymbolsFromMediaAllocation(DynamicMediaAllocation.MediasAllocation mediasAllocation)
        {
            fileWriter.WriteLine(";from Software Settings");
            fileWriter.WriteLine(string.Format("LastTimer EQU T {0}\t\t\t\t\t;Last timer number", mediasAllocation.LastTimer.Value.ToString()));
            fileWriter.WriteLine(string.Format("TimerTimebase EQU {0}\t\t\t\t;Timer timebase in ms", mediasAllocation.TimerTimebase.Value.ToString()));
            bool bHasVolatileFlags = mediasAllocation.HasVolatileFlags.Value;
            fileWriter.WriteLine(string.Format("HasVolatileFlags EQU {0}\t\t\t\t;1=has volatile Flags", bHasVolatileFlags ? "1" : "0"));
            if (bHasVolatileFlags)
            {
                fileWriter.WriteLine(string.Format("LastVolatileFlag EQU F {0}\t\t\t;Flags between 0 and {0} are volatile", mediasAllocation.LastVolatileFlag.Value.ToString()));
                fileWriter.WriteLine(string.Format("FirstNonvolatileFlag EQU F {0}\t\t;Flags between {0} and 8191 are volatile", (mediasAllocation.LastVolatileFlag.Value + 1).ToString()));
            }
            else
            {
                fileWriter.WriteLine("LastVolatileFlag EQU -1\t\t\t\t;There are no volatile Flags");
                fileWriter.WriteLine("FirstNonvolatileFlag EQU F 0\t\t;Flags between 0 and 8191 are nonvolatile");
            }
            fileWriter.WriteLine(string.Format("FirstDynCounter EQU C {0}\t\t\t;First dynamic Counter address", mediasAllocation.Counters.Values.FirstValue.ToString()));
            fileWriter.WriteLine(string.Format("LastDynCounter EQU C {0}\t\t\t;Last dynamic Counter address", mediasAllocation.Counters.Values.LastValue.ToString()));
            fileWriter.WriteLine(string.Format("FirstDynTimer EQU T {0}\t\t\t\t;First dynamic Timer address", mediasAllocation.Timers.Values.FirstValue.ToString()));
            fileWriter.WriteLine(string.Format("LastDynTimer EQU T {0}\t\t\t\t;Last dynamic Timer address", mediasAllocation.Timers.Values.LastValue.ToString()));
            fileWriter.WriteLine(string.Format("FirstDynRegister EQU R {0}\t\t\t;First dynamic Register address", mediasAllocation.Registers.Values.FirstValue.ToString()));
            fileWriter.WriteLine(string.Format("LastDynRegister EQU R {0}\t\t\t;Last dynamic Register address", mediasAllocation.Registers.Values.LastValue.ToString()));
            fileWriter.WriteLine(string.Format("FirstDynFlag EQU F {0}\t\t\t\t;First dynamic Flag address", mediasAllocation.Flags.Values.FirstValue.ToString()));
            fileWriter.WriteLine(string.Format("LastDynFlag EQU F {0}\t\t\t\t;Last dynamic Flag address", mediasAllocation.Flags.Values.LastValue.ToString()));
            fileWriter.WriteLine(string.Format("FirstDynText EQU TEXT {0}\t\t\t;First dynamic Text address", mediasAllocation.Texts.Values.FirstValue.ToString()));
            fileWriter.WriteLine(string.Format("LastDynText EQU TEXT {0}\t\t\t;Last dynamic Text address", mediasAllocation.Texts.Values.LastValue.ToString()));
            fileWriter.WriteLine(string.Format("FirstDynDB EQU DB {0}\t\t\t\t;First dynamic DB address", mediasAllocation.DataBlocks.Values.FirstValue.ToString()));
            fileWriter.WriteLine(string.Format("LastDynDB EQU DB {0}\t\t\t\t;Last dynamic DB address", mediasAllocation.DataBlocks.Values.LastValue.ToString()));
            fileWriter.WriteLine(string.Format("FirstDynRamText EQU RAM TEXT {0}\t;First dynamic RAM Text address", mediasAllocation.RAMTexts.Values.FirstValue.ToString()));
            fileWriter.WriteLine(string.Format("LastDynRamText EQU RAM TEXT {0}\t;Last dynamic RAM Text address", mediasAllocation.RAMTexts.Values.LastValue.ToString()));
            fileWriter.WriteLine(string.Format("FirstDynRamDB EQU RAM DB {0}\t\t;First dynamic RAM DB address", mediasAllocation.RAMDataBlocks.Values.FirstValue.ToString()));
            fileWriter.WriteLine(string.Format("LastDynRamDB EQU RAM DB {0}\t\t;Last dynamic RAM DB address", mediasAllocation.RAMDataBlocks.Values.LastValue.ToString()));
        }

        private void WriteSystemSymbolsFromIODefinition()
        {
            // SymbolList is read from the builder on which GenerateFiles ran GeneratesData. A null
            // or empty list writes nothing, not even the heading, and only traces an info message.
            List<ElveRo.PG5.SymbolDefinitionBuilder.SymbolDefinition> symbolList = this.ioHandlingDBxBuilder.SymbolList;
            if (null == symbolList || symbolList.Count == 0)
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : IO symbol list not defined or empty.");
                return;
            }

            fileWriter.WriteLine();
            fileWriter.WriteLine(";System symbols from IO definition");
            foreach (ElveRo.PG5.SymbolDefinitionBuilder.SymbolDefinition symbol in symbolList)
            {
                // Each symbol supplies its whole declaration line, and the lines keep the list's
                // order.
                fileWriter.WriteLine(symbol.GetSymbolDeclaration());
            }
        }

        private void WriteOpenDataModeInit()
        {
            bool bEnableInit;
            bool bEnableInitOn2nd;
            uint nReadTimeout;
            uint nReadTimeoutOn2nd;

            // Unlike the source-file counterpart, the S.ODM group is written whenever DevTool
            // returns the info, even with initialization disabled. Initialized is therefore always
            // defined, while ReadTimeout exists only when enabled.
            if (DevTool.GetOpenDataModeInfo(out bEnableInit, out nReadTimeout, out bEnableInitOn2nd, out nReadTimeoutOn2nd))
            {
                fileWriter.WriteLine();
                fileWriter.WriteLine(";System symbols for Open Data Mode");
                fileWriter.WriteLine("$GROUP S.ODM");
                if (bEnableInit)
                {
                    fileWriter.WriteLine("Initialized EQU 1    ;ODM Init has been activated in SPM");
                    fileWriter.WriteLine(string.Format("ReadTimeout EQU {0}  ;Telegram reading timeout", nReadTimeout.ToString()));
                }
                else
                {
                    fileWriter.WriteLine("Initialized EQU 0    ;ODM Init has not been activated in SPM");
                }
                fileWriter.WriteLine("$ENDGROUP        ;S.ODM");

                // The S.ODM1 group for the second channel appears only when that channel is
                // enabled, and then always with Initialized 1 and its own timeout.
                if (bEnableInitOn2nd)
                {
                    fileWriter.WriteLine();
                    fileWriter.WriteLine(";System symbols for Open Data Mode on slot B1");
                    fileWriter.WriteLine("$GROUP S.ODM1");
                    fileWriter.WriteLine("Initialized EQU 1    ;ODM Init has been activated in SPM");
                    fileWriter.WriteLine(string.Format("ReadTimeout EQU {0}  ;Telegram reading timeout", nReadTimeoutOn2nd.ToString()));
                    fileWriter.WriteLine("$ENDGROUP        ;S.ODM1");
                    fileWriter.WriteLine();
                }
            }
        }

        #endregion //Include file generation
    }
}
