/*
 * Drives the IDevConfAuto automation from start to end: creating, saving and reopening device
 * documents, filling slots within the power the device supplies, writing communication and
 * property settings, validating, setting remote IO addresses, downloading through the
 * configurator's own dialog, and mapping IO symbols. Each test gets a fresh temporary folder,
 * created in the constructor and deleted in Dispose, so files saved by one test are never seen by
 * another. The Collection attribute puts the class in the DevTool collection, whose tests xUnit
 * does not run in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElveRo.PG5.DevConfAuto;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.IOMap;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// The automation of device configurations, group by group of its members.
    /// </summary>
    [Collection("DevTool")]
    public class DevConfAutoTests : IDisposable
    {
        private const string Classic = "pcd3.controller.pcd3m5540";
        private readonly IDevConfAuto auto = new DevConfAuto();
        /// <summary>
        /// A GUID in the folder name keeps repeated or concurrent runs from sharing files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "i11-" + Guid.NewGuid().ToString("N"));

        public DevConfAutoTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Deleting recursively also removes the settings, include and source files that Save
            // writes beside the document.
            Directory.Delete(folder, true);
        }

        private string Value(DevDocument doc, string slotPath, string category, string property)
        {
            return auto.GetPropertyValue(doc, slotPath, category, property);
        }

        [Fact]
        public void DeviceIsCreatedSavedWithItsSettingsFileAndOpenedAgain()
        {
            Assert.Contains(Classic, auto.GetDeviceList());
            // An unknown type gives null rather than an exception.
            Assert.Null(auto.CreateDevice("pcd3.controller.none"));
            string path = Path.Combine(folder, "Plant.saiadev");
            // With these two flags Save writes the settings file Plant.5hw beside the document but
            // not the __Plant.src source.
            Assert.True(auto.Save(auto.CreateDevice(Classic), path, true, false));
            Assert.True(File.Exists(Path.Combine(folder, "Plant.5hw")));
            Assert.False(File.Exists(Path.Combine(folder, "__Plant.src")));

            // Opening by path gives back a document of the saved type; a path with no file gives
            // null.
            Assert.Equal(Classic, auto.GetDeviceType(auto.Open(path)));
            Assert.Null(auto.Open(Path.Combine(folder, "None.saiadev")));
            bool notSupported;
            // OpenFromDeviceIni rebuilds a document from the .5hw file alone, mapping its contents
            // back to the device type.
            Assert.Equal(Classic, auto.GetDeviceType(auto.OpenFromDeviceIni(Path.Combine(folder, "Plant.5hw"), out notSupported)));
            // the PCD1 models share a type number: the system id tells them apart
            File.WriteAllText(Path.Combine(folder, "Pcd1.5hw"), "[Pcd]\r\nPcdType=6\r\nSystemID=M125\r\n");
            Assert.Equal("pcd1.controller.pcd1m125", auto.GetDeviceType(auto.OpenFromDeviceIni(Path.Combine(folder, "Pcd1.5hw"), out notSupported)));
            File.WriteAllText(Path.Combine(folder, "Unknown.5hw"), "[Pcd]\r\nPcdType=99\r\n");
            // A PcdType the automation does not know gives null.
            Assert.Null(auto.OpenFromDeviceIni(Path.Combine(folder, "Unknown.5hw"), out notSupported));
        }

        [Fact]
        public void ObjectsArePutIntoAllowedEmptySlotsWithinThePowerSupplyAndRemoved()
        {
            DevDocument doc = auto.CreateDevice(Classic);
            // Position 0 resolves to the first onboard slot.
            Assert.Equal("onboardslots.slot0", auto.GetCompleteSlotPathFromOnboardSlotPosition(doc, 0));
            Assert.Contains("pcd3.module.pcd3e110", auto.GetObjectListForSlot(doc, 0));
            // The slot's object list decides what may be put there: the communication object is
            // not offered, so putting it fails.
            Assert.DoesNotContain("pcd3.comm.pcd7f110", auto.GetObjectListForSlot(doc, 0));
            Assert.False(auto.PutObjectInSlot(doc, "pcd3.comm.pcd7f110", 0));
            Assert.True(auto.PutObjectInSlot(doc, "pcd3.module.pcd3e110", 0));
            // An occupied slot refuses a second object.
            Assert.False(auto.PutObjectInSlot(doc, "pcd3.module.pcd3a400", 0));
            Assert.Equal("pcd3.module.pcd3e110", auto.GetSlotOccupationList(doc)["onboardslots.slot0"]);

            string fixedObject;
            // The onboard IO slot is fixed to its object, so removing from it fails.
            Assert.True(auto.IsFixedSlot(doc, "onboardio.slot0", out fixedObject));
            Assert.Equal("pcd3.onboardio.di4", fixedObject);
            Assert.False(auto.RemoveObjectFromSlot(doc, "onboardio.slot0"));

            // the slots of an expansion follow the onboard ones
            Assert.True(auto.HasExpansionSlot(Classic));
            Assert.Equal(4, auto.GetNumberOfIOSlots("pcd3.module.pcd3c100"));
            Assert.True(auto.PutObjectInSlot(doc, "pcd3.module.pcd3c100", "onboardslots.expansion"));
            // Position 4 landing on the expansion's slot0 means onboard positions run from 0 to 3
            // once the expansion is placed.
            Assert.Equal("onboardslots.expansion.slots.slot0", auto.GetCompleteSlotPathFromOnboardSlotPosition(doc, 4));

            // 600 mA supplied, 39 mA drawn: five more modules of 100 mA fit, the sixth is refused
            for (int position = 1; position <= 5; position++)
            {
                Assert.True(auto.PutObjectInSlot(doc, "pcd3.module.pcd3a400", position));
            }
            // At 39 + 5 × 100 = 539 mA the draw is within the 600 mA supply, so no power message
            // is reported; position 6 would bring it to 639 mA.
            Assert.Empty(auto.CheckPowerConsumption(doc));
            Assert.False(auto.PutObjectInSlot(doc, "pcd3.module.pcd3a400", 6));
            // The refused module leaves the expansion's third slot empty, which the occupation
            // list shows as "".
            Assert.Equal("", auto.GetSlotOccupationList(doc)["onboardslots.expansion.slots.slot2"]);

            Assert.True(auto.RemoveObjectFromSlot(doc, 0));
            // Removing from a slot that is already empty fails.
            Assert.False(auto.RemoveObjectFromSlot(doc, 0));
            Assert.Equal("", auto.GetSlotOccupationList(doc)["onboardslots.slot0"]);

            bool nameNotValid, familyNotValid;
            Assert.True(auto.IsObjectDefined("pcd3.module.pcd3e110", out nameNotValid, out familyNotValid));
            Assert.False(auto.IsObjectDefined("pcd3.module.none", out nameNotValid, out familyNotValid));
            // A known family with an unknown name sets nameNotValid.
            Assert.True(nameNotValid);
            Assert.False(auto.IsObjectDefined("pcd9.module.none", out nameNotValid, out familyNotValid));
            // An unknown family sets familyNotValid.
            Assert.True(familyNotValid);
        }

        [Fact]
        public void CommunicationSettingsGoIntoTheSlotsThatHaveThem()
        {
            DevDocument doc = auto.CreateDevice(Classic);
            Assert.True(auto.SetSBusSettings(doc, true, 12));
            // The station number is stored as text in the sbus category of the device itself.
            Assert.Equal("12", Value(doc, "this.this", "sbus", "sbusstation"));

            // Port settings on socketA need a communication object in that socket first.
            Assert.True(auto.PutObjectInSlot(doc, "pcd3.comm.pcd7f110", "onboardcomms.socketA"));
            // The last argument is read back below as tndelay.
            Assert.True(auto.SetSerialCommunicationTiming(doc, "onboardcomms", "socketA", "parity", 38400, 10, 2, 3));
            Assert.Equal("parity", Value(doc, "onboardcomms.socketA", "port", "mode"));
            Assert.Equal("3", Value(doc, "onboardcomms.socketA", "port", "tndelay"));
            // a mode the port doesn't offer, a port it doesn't have
            Assert.False(auto.SetSerialCommunicationTiming(doc, "onboardcomms", "socketA", "fast", 38400, 10, 2, 3));
            Assert.False(auto.SetSerialPGU(doc, "onboardcomms", "socketA", 1, true));
            Assert.True(auto.SetModemPGU(doc, "onboardcomms", "socketA", true, "Modem A"));
            // The second number is read back as the gateway's last station.
            Assert.True(auto.SetSerialGatewaySettings(doc, "onboardcomms", "socketA", 1, 5));
            Assert.Equal("5", Value(doc, "onboardcomms.socketA", "port", "laststation"));

            // TCP/IP is always on for this Ethernet port
            Assert.True(auto.SetTCPIP(doc, "onboardcomms", "ethernet", true));
            Assert.False(auto.SetTCPIP(doc, "onboardcomms", "ethernet", false));
            // The address given here is read back from the tcpip category of the ethernet slot.
            Assert.True(auto.SetTCPIPSettings(doc, "onboardcomms", "ethernet", 2, false, "10.1.1.2", "255.255.0.0", "10.1.1.1", true));
            Assert.Equal("10.1.1.2", Value(doc, "onboardcomms.ethernet", "tcpip", "ipaddress"));
            Assert.True(auto.SetTCPIPGatewaySettings(doc, "onboardcomms", "ethernet", 1, 20, 500));

            // Only the slot that offers Profi-S-Bus is listed.
            Assert.Equal(new[] { "onboardcomms.profisbus" }, auto.GetProfiSBusSlotsName(doc));
            Assert.True(auto.SetProfiSBus(doc, "onboardcomms", "profisbus", true, false, 7, true, "Net.snet", 500000, "dp"));
            // a baud rate the bus doesn't offer: nothing is written
            Assert.False(auto.SetProfiSBus(doc, "onboardcomms", "profisbus", true, false, 9, true, "Net.snet", 12345, "dp"));
            bool enabled, pgu, useSNet;
            uint address;
            string snetFile, profile;
            int baudRate;
            Assert.True(auto.GetProfiSBus(doc, "onboardcomms", "profisbus", out enabled, out pgu, out address, out useSNet, out snetFile, out baudRate, out profile));
            // The earlier successful call's address 7 is kept, not the 9 of the refused call.
            Assert.Equal(7u, address);
            Assert.Equal(500000, baudRate);
            Assert.Equal("dp", profile);
            // The ethernet slot has no Profi-S-Bus, so the getter reports false.
            Assert.False(auto.GetProfiSBus(doc, "onboardcomms", "ethernet", out enabled, out pgu, out address, out useSNet, out snetFile, out baudRate, out profile));
        }

        [Fact]
        public void PropertiesAreListedReadAndWrittenWithinTheirTemplate()
        {
            DevDocument doc = auto.CreateDevice(Classic);
            var station = auto.GetPropertyList(doc, "this.this").Single(p => p.Name == "sbusstation");
            Assert.Equal("sbus", station.Category);
            // A fresh device starts with station "10", and the value can be written.
            Assert.Equal("10", station.Value);
            Assert.False(station.ReadOnly);
            Assert.True(auto.GetPropertyList(doc, "this.this").Single(p => p.Name == "pcdtype").ReadOnly);

            auto.PutObjectInSlot(doc, "pcd3.module.pcd3e110", 0);
            string objectName;
            // Properties can also be read by position; the out argument names the object in that
            // slot.
            Assert.Equal("8", auto.GetPropertyNameValueList(doc, 0, out objectName)["filter"]);
            Assert.Equal("pcd3.module.pcd3e110", objectName);
            Assert.True(auto.SetPropertyValue(doc, "onboardslots.slot0", "module", "filter", "16"));
            Assert.Equal("16", Value(doc, "onboardslots.slot0", "module", "filter"));
            // A successful write marks the document modified.
            Assert.True(doc.IsModified);
            // read-only, absent, or not in the property's list of values
            Assert.False(auto.SetPropertyValue(doc, "onboardslots.slot0", "module", "baseaddress", "0"));
            Assert.False(auto.SetPropertyValue(doc, "onboardslots.slot0", "module", "none", "0"));
            Assert.False(auto.SetPropertyValue(doc, "this", "this", "iohandling", "peripheraladdressdefinition", "none"));
            Assert.True(auto.SetPropertyValue(doc, "this", "this", "iohandling", "peripheraladdressdefinition", "userdef"));

            string value;
            // The empty slot has no such property: the try form returns false and sets value to
            // null.
            Assert.False(auto.TryGetPropertyValue(doc, "onboardslots.slot1", "module", "filter", out value));
            Assert.Null(value);
        }

        [Fact]
        public void ValidationReportsModulesThatDrawMorePowerThanTheDeviceSupplies()
        {
            DevDocument doc = auto.CreateDevice(Classic);
            // A fresh device validates with no messages.
            Assert.Empty(auto.ValidateConfiguration(doc));
            for (int position = 0; position < 7; position++)
            {
                // With the trailing false each of the seven puts succeeds, even past the supply
                // that refused the sixth module in the slot test.
                Assert.True(auto.PutObjectInSlot(doc, position == 4 ? "pcd3.module.pcd3c100" : "pcd3.module.pcd3a400",
                    position == 4 ? "onboardslots.expansion" : auto.GetCompleteSlotPathFromOnboardSlotPosition(doc, position), false));
            }
            // Exactly one message is reported, and it quotes 615 mA.
            Assert.Contains("615 mA", Assert.Single(auto.ValidateConfiguration(doc)));
            // The string form gives the same text as the first message of the list.
            Assert.Equal(auto.ValidateConfiguration(doc)[0], auto.ValidateConfigurationStr(doc));
        }

        [Fact]
        public void RemoteIOStationsHaveTheirAddressesAndControllersGiveTheirsAsMaster()
        {
            DevDocument rio = auto.CreateDevice("pcd3.controllerethernetrio.pcd3t665");
            Assert.True(auto.RIOSetIPParameters(rio, "10.0.0.5", "255.0.0.0", "10.0.0.1"));
            Assert.Equal("10.0.0.5", auto.RIOGetIPAddress(rio));
            string address, mask, router;
            Assert.True(auto.RIOGetIPParameters(rio, out address, out mask, out router));
            Assert.Equal("10.0.0.1", router);
            // A remote IO station has no master parameters to give.
            Assert.False(auto.GetMasterParameters(rio, out address, out mask));

            DevDocument controller = auto.CreateDevice(Classic);
            // A controller is not a remote IO station, so setting its RIO address fails.
            Assert.False(auto.RIOSetIPAddress(controller, "10.0.0.6"));
            Assert.True(auto.GetMasterParameters(controller, out address, out mask));
            // A fresh controller gives these default master address and mask.
            Assert.Equal("192.168.10.100", address);
            Assert.Equal("255.255.255.0", mask);
        }

        [Fact]
        public void DownloadConfigShowsTheDownloadDialogAndTheSettingsComeBackByUpload()
        {
            // Clearing the simulated controller's folder makes sure the Device.5hw read afterwards
            // comes from this download.
            string controller = Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "SimulatedController");
            if (Directory.Exists(controller))
            {
                Directory.Delete(controller, true);
            }
            DevDocument doc = auto.CreateDevice(Classic);
            auto.SetSBusSettings(doc, true, 42);
            string path = Path.Combine(folder, "Plant.saiadev");
            auto.Save(doc, path, true, false);
            // The appended section gives the settings file a channel and station to go online
            // with, while the document's own S-Bus station is 42.
            File.AppendAllText(Path.Combine(folder, "Plant.5hw"), "[GoOnline]\r\nChannel=S-Bus USB\r\nStation=10\r\n");

            // SDevConf52 Plant.saiadev /downloadconfig, its dialog's Download clicked
            Timer timer = new Timer { Interval = 100 };
            // A Windows Forms timer ticks only through the message loop of its thread, so these
            // ticks fire while Main has the dialog up; the timer stops before clicking, so
            // Download is pressed just once.
            timer.Tick += (s, e) =>
            {
                DownloadForm form = Application.OpenForms.OfType<DownloadForm>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    ((Button)form.Controls.Find("buttonDownload", true).Single()).PerformClick();
                }
            };
            timer.Start();
            // Main is a non-public static method of the configurator, so it is found and called by
            // reflection; 0 is its success result.
            MethodInfo main = typeof(MainForm).Assembly.GetType("ElveRo.PG5.DeviceConfigurator.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(0, main.Invoke(null, new object[] { new[] { path, "/downloadconfig" } }));
            timer.Dispose();
            // The controller's settings file holds the station set in the document, not the 10
            // from the GoOnline section.
            Assert.Contains("Station=42", File.ReadAllText(Path.Combine(controller, "Device.5hw")));

            DevDocument uploaded;
            int error;
            // Uploading for the saved path builds a new document whose station is the downloaded
            // 42.
            Assert.True(auto.UploadDeviceSettings(path, out uploaded, out error));
            Assert.Equal("42", Value(uploaded, "this.this", "sbus", "sbusstation"));
        }

        [Fact]
        public void IOMappingListsTheSymbolsOfEachIOAndTheDataBlockDescribesTheModules()
        {
            DevDocument doc = auto.CreateDevice(Classic);
            auto.PutObjectInSlot(doc, "pcd3.module.pcd3e110", 0);
            auto.PutObjectInSlot(doc, "pcd3.module.pcd3a400", 1);
            auto.PutObjectInSlot(doc, "pcd3.module.pcd3w340", 2);
            var slot = new SlotInfo
            {
                SlotFullPath = "onboardslots.slot0",
                Module = "pcd3.module.pcd3e110",
                IoSymbols = new List<IOSymbolInfo> { new IOSymbolInfo { Name = "DoorOpen", Type = "F", Address = "1500", Comment = "door" } },
            };
            // a flag's address is its block's base symbol + index
            Assert.False(auto.SetIOSymbolsForSlot(doc, slot));
            // Without an explicit address the flag gets its place in the module's block.
            slot.IoSymbols[0].Address = null;
            Assert.True(auto.SetIOSymbolsForSlot(doc, slot));
            slot.Module = "pcd3.module.pcd3a400";
            // Slot0 holds pcd3e110, so symbols named for another module are refused.
            Assert.False(auto.SetIOSymbolsForSlot(doc, slot));
            // Module and Type may be left out; the register keeps its explicit address 1200.
            Assert.True(auto.SetIOSymbolsForSlot(doc, new SlotInfo { SlotFullPath = "onboardslots.slot2", IoSymbols = new List<IOSymbolInfo> { new IOSymbolInfo { Name = "Level", Address = "1200" } } }));

            var inputs = new List<IOMapping>();
            var outputs = new List<IOMapping>();
            Assert.True(auto.GetIOMapping(doc, ref inputs, ref outputs));
            Assert.Equal(4 + 8 + 8, inputs.Count);
            Assert.Equal(8, outputs.Count);
            IOMapping door = inputs.Single(m => m.Symbol == "DoorOpen");
            Assert.Equal("onboardslots.slot0", door.SlotFullPath);
            Assert.Equal(0, door.IONumber);
            // The block is named one above the slot index, so slot0's first input is
            // IO.Slot1.Inputs + 0.
            Assert.Equal("IO.Slot1.Inputs + 0", door.Address);
            Assert.Equal("door", door.Comment);
            Assert.Equal("1200", inputs.Single(m => m.Symbol == "Level").Address);
            // Slot1's last unnamed output takes the default name IO.Slot2.Output7, following the
            // same one-above naming.
            Assert.Equal("IO.Slot2.Output7", outputs.Last().Symbol);
            // the sources define them there
            Assert.True(auto.Save(doc, Path.Combine(folder, "Plant.saiadev")));
            // Save with no flags writes the __Plant.inc include file beside the document.
            string[] inc = File.ReadAllLines(Path.Combine(folder, "__Plant.inc"));
            // In the include file the flag is resolved to F 1000, with its comment after a tab.
            Assert.Contains("DoorOpen EQU F 1000\t;door", inc);
            Assert.Contains("Level EQU R 1200", inc);

            string dbx;
            int size;
            // The data block text names PIO.CONFIGURATION, and its size comes back positive.
            Assert.True(auto.GetIOConfigurationDBx(doc, out dbx, out size));
            Assert.Contains("PIO.CONFIGURATION", dbx);
            Assert.True(size > 0);
        }
    }
}
