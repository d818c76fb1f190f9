/*
 * Builds device XML from the shared template set, fills slots and properties through the static
 * DevTool, saves each device into a fresh temporary folder and runs a CPU-files generator over it.
 * The checks then read the generated source, include, settings and data-block text. NewDevice
 * makes the new device DevTool's root, so Insert and the property setters that follow act on the
 * device made last. DataBytes turns a data block's BYTE, WORD, DWORD, LINT and STRING lines back
 * into the controller's byte sequence. Structures walks those bytes as a chain of size-prefixed
 * records, checking their types and that they fill the block exactly. The Eline and IRM tests
 * write their files and then read them into a new device, comparing every Item that carries a
 * section and attrib.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using ElveRo.PG5.ConfigurationConversion;
using ElveRo.PG5.IOHandlingDBxScript;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.SourceCodeCreater;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// The source files each CPU-files generator writes for a device made from the templates.
    /// </summary>
    // DevTool works on one static device: the tests using it run one after the other.
    [Collection("DevTool")]
    public class SourceCodeCreaterTests
    {
        /// <summary>
        /// Loaded once and shared by every test of the class.
        /// </summary>
        private static readonly LanverexObjectManager templates = ProgramStart.Templates();

        /// <summary>
        /// A new device document of the type, as the configurator makes it.
        /// </summary>
        private static XmlElement NewDevice(string type)
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("LanverexObjectData");
            doc.AppendChild(root);
            // The root gets the node versions for the type before the device object is created
            // under it.
            templates.SetLanverexObjectDataNodeVersions(type, root);
            // The created object becomes DevTool's static root, which GetSlotObject,
            // SetStringProperty and UpdateIOSymbolNames use afterwards.
            DevTool.xDeviceRoot = (XmlElement)templates.CreateObjectNode(type, root);
            return DevTool.xDeviceRoot;
        }

        /// <summary>
        /// Puts a module into a slot at a base address, with its default symbol names numbered.
        /// </summary>
        private static void Insert(string slotPath, string module, int baseAddress)
        {
            // The dotted slot path is resolved under DevTool.xDeviceRoot, so it only finds slots
            // of the device NewDevice made last.
            var slot = DevTool.GetSlotObject(slotPath);
            templates.SetObjectInSlotNode(slot, module);
            ((XmlElement)slot).SetAttribute("baseaddress", baseAddress.ToString());
            // Base address / 16 is the number used in the symbol names: 16 → 1, 32 → 2 and 96 → 6,
            // which match IO.Slot1, IO.Slot2 and IO.Slot6 in the classic include file.
            DevTool.UpdateIOSymbolNames(slot, baseAddress / 16);
        }

        private static string Save(XmlElement device, string name)
        {
            // Each device is saved into its own new folder, and the generators write beside it, so
            // Output never reads another test's files.
            var dir = Path.Combine(Path.GetTempPath(), "i6-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name + ".saiadev");
            device.OwnerDocument.Save(path);
            return path;
        }

        private static string Output(string devicePath, string fileName)
        {
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(devicePath), fileName));
        }

        /// <summary>
        /// The bytes a data block text holds, in the controller's order.
        /// </summary>
        private static List<byte> DataBytes(string text)
        {
            var bytes = new List<byte>();
            // Multiline lets ^ match each line start; a value runs from the keyword up to the next
            // tab or carriage return, so a trailing ";comment" is left out.
            foreach (Match m in Regex.Matches(text, "^\t(BYTE|WORD|DWORD|LINT|STRING) ([^\t\r]*)", RegexOptions.Multiline))
            {
                string value = m.Groups[2].Value;
                switch (m.Groups[1].Value)
                {
                    case "BYTE": bytes.Add(byte.Parse(value)); break;
                    // BitConverter returns the bytes least significant first on a little-endian
                    // host; reversing them puts the most significant first, so WORD 5 becomes
                    // 0x00, 0x05.
                    case "WORD": bytes.AddRange(Enumerable.Reverse(BitConverter.GetBytes(ushort.Parse(value)))); break;
                    // DWORD values are hex with a trailing H: 000000060H is trimmed to 000000060,
                    // parsed as 0x60 = 96 and added as 00 00 00 60.
                    case "DWORD": bytes.AddRange(Enumerable.Reverse(BitConverter.GetBytes(Convert.ToUInt32(value.Trim('H'), 16)))); break;
                    case "LINT": bytes.AddRange(Enumerable.Reverse(BitConverter.GetBytes(int.Parse(value)))); break;
                    // STRING: the quotes are trimmed, each character is added as one byte, and a
                    // zero terminator follows.
                    default: bytes.AddRange(value.Trim('"').Select(c => (byte)c)); bytes.Add(0); break;
                }
            }
            return bytes;
        }

        /// <summary>
        /// The structures of a data block, each {size, type}: their types, and the offset of each.
        /// </summary>
        private static List<KeyValuePair<int, int>> Structures(List<byte> bytes)
        {
            var structures = new List<KeyValuePair<int, int>>();
            // Each structure starts with a 16-bit big-endian size and a 16-bit type, and the size
            // counts those four bytes, so the next structure begins size bytes further on; each
            // pair is (offset, type).
            for (int offset = 0; offset < bytes.Count;)
            {
                int size = (bytes[offset] << 8) | bytes[offset + 1];
                structures.Add(new KeyValuePair<int, int>(offset, (bytes[offset + 2] << 8) | bytes[offset + 3]));
                // A size below 4 fails here, which also stops the loop from staying at one offset
                // forever.
                Assert.True(size >= 4, "structure size at " + offset);
                offset += size;
                // The loop ends only when offset reaches Count exactly; a structure running past
                // the end fails here.
                Assert.True(offset <= bytes.Count, "structure past the end at " + offset);
            }
            return structures;
        }

        [Fact]
        public void ClassicGeneratorWritesTheIOHandlingDataBlockAndTheSymbols()
        {
            var device = NewDevice("pcd3.controller.pcd3m5540");
            Insert("onboardslots.slot0", "pcd3.module.pcd3e110", 16);
            Insert("onboardslots.slot1", "pcd3.module.pcd3a400", 32);
            Insert("onboardcomms.socketA", "pcd3.comm.pcd7f110", 0);
            Insert("onboardslots.expansion", "pcd3.module.pcd3c100", 80);
            Insert("onboardslots.expansion.slots.slot1", "pcd3.module.pcd3w340", 96);
            var path = Save(device, "Plant 1");

            // All files are written beside the saved device file, named after it with a "__"
            // prefix.
            new ClassicCpuFilesGenerator().GenerateFiles(path, device, templates);

            string src = Output(path, "__Plant 1.src");
            Assert.Contains("S.Socket0.Port EQU 1\t;Serial port of the socket\r\n;IOHandling configuration DBx\r\nDBX 13\r\n", src);
            Assert.Contains("$use _sodm_use, InitODM.src", src);
            // The data block text runs from "DBX 13" up to the first "EDBX".
            string db = src.Substring(src.IndexOf("DBX 13"), src.IndexOf("EDBX") - src.IndexOf("DBX 13"));
            var bytes = DataBytes(db);
            var structures = Structures(bytes);
            // header, version, onboard IO, IO slots, sockets, area, 3 inputs and 1 output, settings,
            // then the descriptions: onboard IO, 2 slots, expansion, its slot, socket
            Assert.Equal(new[] { 0, 1, 3, 2, 4, 8, 10, 10, 10, 10, 11, 13, 13, 13, 12, 13, 13 }, structures.Select(s => s.Value));
            // The area structure (type 8) holds, in its bytes 4 and 5 just after size and type,
            // the offset of the first type-10 structure within the block.
            int area = structures.First(s => s.Value == 8).Key;
            Assert.Equal(structures.First(s => s.Value == 10).Key, (bytes[area + 4] << 8) | bytes[area + 5]);
            // the analogue module in the expansion is IO slot 5, at its base address, to register 100
            Assert.Contains("\tWORD 5\t;IO slot number\r\n\tBYTE 0\t;Range\r\n\tBYTE 1\t;Wiring check", src);
            // 0x60 = 96 is the base address given to Insert for that module, and 0x64 = 100 is the
            // register named in the comment above.
            Assert.Contains("\tDWORD 000000060H\t;Peripheral address\r\n\tDWORD 000000064H\t;First register", src);

            string inc = Output(path, "__Plant 1.inc");
            Assert.Contains("__PCD3_M5540__ EQU 1\t\t;PCD3.M5540", inc);
            Assert.Contains("S.PRJ.Plant_1.SbusStation EQU 10", inc);
            Assert.Contains("PcdType EQU __PCD3_M5540__", inc);
            Assert.Contains("MinFWVersion EQU 012467", inc);
            Assert.Contains("IPAddress EQU 0c0a80a64H\t\t;IP address : 192.168.10.100", inc);
            Assert.Contains("Interrupt1XOB EQU 21 ;", inc);
            Assert.Contains("IO.Slot1.Inputs EQU F 1000[8]\t;Inputs of pcd3.module.pcd3e110", inc);
            Assert.Contains("IO.Slot2.Output7 EQU F 2007", inc);
            Assert.Contains("IO.Slot6.Analog3 EQU R 103", inc);
        }

        [Fact]
        public void SettingsFileIsWrittenFromTheDeviceProperties()
        {
            var device = NewDevice("pcd3.controller.pcd3m5540");
            // "this", "this" addresses the device's own properties; station 42 must reappear in
            // the SBus section of the settings file.
            DevTool.SetStringProperty("this", "this", "sbus", "sbusstation", "42");
            var path = Save(device, "Plant");
            // The settings file is written beside the device file with the .5hw extension.
            var ini = Path.ChangeExtension(path, ".5hw");

            Assert.True(new LanverexXmlToSPM5hw(templates).XmlToIni(path, ini));

            var settings = IniStructure.ReadIni(ini);
            Assert.Equal("2", settings.GetValue("General", "Version"));
            Assert.Equal("1", settings.GetValue("Pcd", "PcdType"));
            Assert.Equal("42", settings.GetValue("SBus", "Station"));
        }

        [Fact]
        public void EthernetRIOGeneratorWritesHeaderDataBlockAndCode()
        {
            var device = NewDevice("pcd3.controllerethernetrio.pcd3t665");
            Insert("onboardslots.slot0", "pcd3.module.pcd3e110", 0);
            Insert("onboardslots.slot3", "pcd3.module.pcd3a400", 48);
            DevTool.SetStringProperty("onboardcomms", "ethernet", "tcpip", "ipaddress", "10.1.2.3");
            var path = Save(device, "Station");

            new EthernetRIOCpuFilesGenerator().GenerateFiles(path, device, templates);

            string rio = Output(path, "__Station.srcrio");
            // The srcrio file holds three parts in this order: a header block, the configuration
            // block from ";DBx Header" and the code block from ";Code.DBX Header".
            int pio = rio.IndexOf("\t;DBx Header");
            int code = rio.IndexOf("\t;Code.DBX Header");
            Assert.True(pio > 0 && code > pio);
            var header = DataBytes(rio.Substring(0, pio));
            Assert.Equal(new[] { 0, 1, 0x1001 }, Structures(header).Select(s => s.Value));
            // The IP address set on the onboard Ethernet appears as four raw bytes at offset 38 of
            // the header.
            Assert.Equal(new byte[] { 10, 1, 2, 3 }, header.Skip(34 + 4).Take(4));
            // the configuration size the header gives is the size of the data block that follows
            int configSize = (header[48] << 24) | (header[49] << 16) | (header[50] << 8) | header[51];
            var config = DataBytes(rio.Substring(pio, code - pio));
            Assert.Equal(config.Count, configSize);
            Assert.Equal(new[] { 0, 1, 2, 8, 10, 10, 11, 13, 13 }, Structures(config).Select(s => s.Value));
            // The code part holds 36 bytes of data.
            Assert.Equal(36, DataBytes(rio.Substring(code)).Count);
        }

        [Fact]
        public void XX7GeneratorDeclaresAndSetsEachModule()
        {
            var device = NewDevice("pcd3.controllerxx7.pcd3m6340");
            Insert("onboardslots.slot0", "pcd3.module.pcd3w340", 0);
            Insert("onboardslots.slot1", "pcd3.module.pcd3e110", 16);
            var path = Save(device, "Xx7");

            new XX7CpuFilesGenerator().GenerateFiles(path, device, templates);

            string awl = Output(path, "__Xx7.awl");
            Assert.Contains("DATA_BLOCK DB10\r\n", awl);
            Assert.Contains("Identificator : STRING  [12] := 'LANVEREX EPD';", awl);
            Assert.Contains("    Modul0 : STRUCT\r\n      E0_Module_ident : WORD := W#16#0340;", awl);
            Assert.Contains("      E4_Wiring_check : BYTE := B#16#01;\r\n    END_STRUCT;", awl);
            Assert.Contains("    Modul1.E0_Module_ident := W#16#0110;", awl);
            // every member declared is set, under the structure it is declared in
            var declared = Regex.Matches(awl, @"Modul(\d) : STRUCT\r\n((?:      \w+ : .*\r\n)*)").Cast<Match>()
                .SelectMany(m => Regex.Matches(m.Groups[2].Value, @"(\w+) : \w+ := ([^;]*);").Cast<Match>()
                    .Select(d => "Modul" + m.Groups[1].Value + "." + d.Groups[1].Value + " := " + d.Groups[2].Value));
            // Only assignment lines match, because the pattern needs "ModulN." with a dot, which
            // the declarations lack; Assert.Equal then compares the two sequences in order.
            var set = Regex.Matches(awl, @"    (Modul\d\.\w+ := [^;]*);").Cast<Match>().Select(m => m.Groups[1].Value);
            Assert.Equal(declared, set);
            Assert.Equal(10, set.Count());
        }

        /// <summary>
        /// The Items that carry settings of the binary files, by section and key.
        /// </summary>
        private static Dictionary<string, string> Settings(XmlElement device)
        {
            // Keys are "section/attrib"; ToDictionary throws if two Items share a key.
            return device.SelectNodes(".//Item[@section and @attrib]").Cast<XmlElement>()
                .ToDictionary(x => x.GetAttribute("section") + "/" + x.GetAttribute("attrib"), x => x.InnerText);
        }

        [Fact]
        public void ElineFilesAreWrittenAndReadBackIntoTheSameConfiguration()
        {
            var device = NewDevice("pcd1eline.controllereline.pcd1g1100");
            DevTool.SetStringProperty("this", "this", "sbus", "sbusstation", "17");
            DevTool.SetStringProperty("this", "this", "pcd", "safestateenable", "1");
            DevTool.SetStringProperty("onboardcomms", "snet", "timingserialsbus", "baudrateserialsbus", "38400");
            DevTool.SetStringProperty("onboardcomms", "snet", "timingserialsbus", "tndelay", "5");
            DevTool.SetStringProperty("onboardio", "slot0", "digitalinputs", "filtertime03", "9");
            DevTool.SetStringProperty("onboardio", "slot0", "digitalinputs", "swtype2", "1");
            DevTool.SetStringProperty("onboardio", "slot0", "digitaloutputs", "dosafestate1", "1");
            DevTool.SetStringProperty("onboardio", "slot0", "analogueinputs", "aitype0", "pt1000");
            DevTool.SetStringProperty("onboardio", "slot0", "analogueinputs", "aiminscale0", "-500");
            DevTool.SetStringProperty("onboardio", "slot0", "triacoutputs", "pwmtime1", "250");
            var path = Save(device, "Room");

            new ElineCpuFilesGenerator().GenerateFiles(path, device, templates);

            string src = Output(path, "__Room.src");
            Assert.Contains("IO.Slot0.Inputs PEQU F 500[32]", src);
            Assert.Contains("IO.Slot0.Input0 PEQU F 500 ;", src);
            Assert.Contains("IO.Slot0.Analogs PEQU R 50[16]", src);
            string inc = Output(path, "__Room.inc");
            Assert.Contains("S.PRJ.Room.SbusStation EQU 17", inc);
            Assert.Contains("Eline_System EQU 1", inc);
            Assert.Contains("SbusBaudRate EQU 38400", inc);
            Assert.Contains("EXTN IO.Slot0.Input3 F ;", inc);

            // NewDevice moves DevTool's root to the new device, while Settings(device) still reads
            // the first document directly.
            var readBack = NewDevice("pcd1eline.controllereline.pcd1g1100");
            var generator = new ElineCpuFilesGenerator();
            // Both reads take the folder the generator wrote into, not the device file itself.
            generator.SetDeviceConfiguration(Path.GetDirectoryName(path), readBack);
            generator.UpdateConfigurationWithIoConfiguration(Path.GetDirectoryName(path), readBack);
            Assert.Equal(Settings(device), Settings(readBack));
        }

        [Fact]
        public void IrmFilesAreWrittenAndReadBackIntoTheSameConfiguration()
        {
            var device = NewDevice("pcd7irm.controllerirm.irm100");
            DevTool.SetStringProperty("this", "this", "sbus", "sbusstation", "33");
            DevTool.SetStringProperty("this", "this", "password", "password", "1A2B");
            DevTool.SetStringProperty("this", "this", "password", "passwordenabled", "1");
            DevTool.SetStringProperty("this", "this", "rtc", "timezoneid", "America/New_York");
            DevTool.SetStringProperty("onboardcomms", "snet", "port1", "laststation1", "31");
            DevTool.SetStringProperty("onboardio", "slot0", "relayoutputs", "relaysafestate1", "1");
            DevTool.SetStringProperty("onboardio", "slot0", "universalinputs", "uimaxscale1", "-20");
            var path = Save(device, "Irm");

            new IrmCpuFilesGenerator().GenerateFiles(path, device, templates);

            Assert.Contains("IO.Slot0.Relays PEQU F 600[16]", Output(path, "__Irm.src"));
            Assert.Contains("Irm_System EQU 1 ;1 for Irm types", Output(path, "__Irm.inc"));

            var readBack = NewDevice("pcd7irm.controllerirm.irm100");
            new IrmCpuFilesGenerator().SetDeviceConfiguration(Path.GetDirectoryName(path), readBack);
            Assert.Equal(Settings(device), Settings(readBack));
            // DevTool's root is now readBack, so this reads the time zone name that reading the
            // files back filled in; Settings leaves it out because that Item has no section and
            // attrib.
            Assert.NotEqual(string.Empty, DevTool.GetStringProperty("this", "this", "rtc", "timezonename"));
        }

        [Fact]
        public void IOHandlingScriptSnippetsFollowTheFirmwareVersion()
        {
            var device = NewDevice("pcd3.controller.pcd3m5540");
            Insert("onboardslots.slot0", "pcd3.module.pcd3w340", 16);
            // the wiring check snippet is for firmware from 1.10.0 on
            DevTool.SetStringProperty("this", "this", "firmware", "firmwareversion", "1.08.0");
            var path = Save(device, "Old");

            new ClassicCpuFilesGenerator().GenerateFiles(path, device, templates);

            // With firmware 1.08.0 the wiring check byte is 0, while the classic test, which
            // leaves the firmware property unset, gets 1 for the same module type.
            Assert.Contains("\tBYTE 0\t;Range\r\n\tBYTE 0\t;Wiring check", Output(path, "__Old.src"));
        }

        [Fact]
        public void IOHandlingScriptWithAnErrorIsRefusedWithItsLine()
        {
            var doc = new XmlDocument();
            // The second statement, after the "\n", uses an undefined name.
            doc.LoadXml("<IOHandlingToDBx><Script>slotConfiguration.AddWord(1, \"ok\");\nundefinedName = 1;</Script></IOHandlingToDBx>");
            var manager = new IOHandlingDBxScriptManager { ObjectName = "broken" };

            // Throws<Exception> passes only if the exception's type is exactly Exception, not a
            // derived type.
            var e = Assert.Throws<Exception>(() => manager.CheckIOHandlingToDBxScript(doc.DocumentElement.SelectNodes("Script")));

            Assert.Contains("Line 2", e.Message);
            // A refused check leaves the manager not ready to run.
            Assert.False(manager.ReadyToRun);
        }
    }
}
