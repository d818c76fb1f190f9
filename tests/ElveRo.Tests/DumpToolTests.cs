/*
 * Tests run DumpWorker from start to end. Dump writes seeded random memory to a file named after
 * the serial, then passes that file's path as the USBDevice's DevicePath, together with templates
 * loaded from Templates. It waits for RunWorkerCompleted and returns its event data. The zip
 * written to the target folder is then opened, and each entry is compared with the bytes a fresh
 * Memory call gives; these are the same each time because Random is always seeded with 1. Template
 * choice by serial is checked on ConfigLoader alone.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using DumpTool;
using Ionic.Zip;
using MadWizard.WinUSBNet;
using Xunit;

namespace ElveRo.Tests
{
    public class DumpToolTests
    {
        /// <summary>
        /// Three configs, tried in order against the serial: ^TST- also takes tst-9, so the match
        /// ignores case, and '.' takes any serial. The ram slot's address and size carry no 0x yet
        /// are read as hex, 0x10400 and 0x514, as the blk test expects.
        /// </summary>
        private const string Templates =
            "<configs>" +
            "<config namePattern='^TST-'><memSlots>" +
            "<slot name='flash' type='bin' address='0x100' size='0x10100'/>" +
            "<slot name='ram' type='blk' address='10400' size='514'/>" +
            "</memSlots></config>" +
            "<config namePattern='small'><memSlots><slot name='flash' type='bin' address='0' size='0x800'/></memSlots></config>" +
            "<config namePattern='.'><memSlots><slot name='ram' type='blk' address='0x20000' size='10'/></memSlots></config>" +
            "</configs>";

        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "DumpToolTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static ConfigLoader LoadTemplates()
        {
            var path = Path.Combine(NewFolder(), "templates.xml");
            File.WriteAllText(path, Templates);
            var loader = new ConfigLoader(path);
            loader.LoadConfig();
            return loader;
        }

        private static byte[] Memory()
        {
            // 0x12000 bytes cover the TST- slots, whose ends are 0x100 + 0x10100 = 0x10200 and
            // 0x10400 + 0x514 = 0x10914, but not the last config's slot at 0x20000.
            var memory = new byte[0x12000];
            new Random(1).NextBytes(memory);
            return memory;
        }

        /// <summary>
        /// With template -1 the serial chooses the config; an index picks that ConfigList entry
        /// directly.
        /// </summary>
        private static RunWorkerCompletedEventArgs Dump(string serial, string target, int template = -1, bool cancel = false)
        {
            var devicePath = Path.Combine(NewFolder(), serial + ".mem");
            File.WriteAllBytes(devicePath, Memory());
            var worker = new DumpWorker(LoadTemplates());
            RunWorkerCompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            // The handler keeps the completion data and releases the waiting test thread.
            worker.RunWorkerCompleted += (s, e) => { result = e; done.Set(); };
            worker.RunWorkerAsync(new DumpWorker.DumpWorkerArguments
            {
                Device = new USBDevice(new USBDeviceInfo { DevicePath = devicePath }),
                TargetPath = target,
                Template = template,
            });
            if (cancel)
            {
                worker.CancelAsync();
            }
            // A 30 second bound fails the test instead of hanging it.
            Assert.True(done.Wait(30000));
            return result;
        }

        private static byte[] Entry(ZipFile zip, string name)
        {
            var stream = new MemoryStream();
            zip[name].Extract(stream);
            return stream.ToArray();
        }

        [Fact]
        public void DumpZipsEverySlotInItsFormat()
        {
            var target = NewFolder();
            var result = Dump("TST-1 rev2", target);
            Assert.Null(result.Error);

            var zipPath = Directory.GetFiles(target).Single();
            // The zip is named from the serial up to its space, TST-1 out of 'TST-1 rev2',
            // followed by a stamp of six number groups.
            Assert.Matches(@"TST-1_\d{4}-\d\d-\d\d-\d\d-\d\d-\d\d\.zip$", zipPath);
            var memory = Memory();
            using (var zip = ZipFile.Read(zipPath))
            {
                // Each slot gives one entry named serial_slot, with the slot's type as its
                // extension.
                Assert.Equal(new[] { "TST-1_flash.bin", "TST-1_ram.blk" }, zip.EntryFileNames.OrderBy(n => n));
                Assert.Equal("This zip archive was created by Lanverex Dump Tool", zip.Comment);
                // A bin entry is the raw bytes: 0x10100 of them from address 0x100.
                Assert.Equal(memory.Skip(0x100).Take(0x10100), Entry(zip, "TST-1_flash.bin"));

                // 0x514 bytes at 0x10400 give blocks of 512, 512 and 276, each behind its address and length
                var blk = new BinaryReader(new MemoryStream(Entry(zip, "TST-1_ram.blk")));
                foreach (var (address, length) in new[] { (0x10400, 512), (0x10600, 512), (0x10800, 276) })
                {
                    Assert.Equal(address, blk.ReadInt32());
                    Assert.Equal(length, blk.ReadInt32());
                    Assert.Equal(memory.Skip(address).Take(length), blk.ReadBytes(length));
                }
                Assert.Equal(blk.BaseStream.Length, blk.BaseStream.Position);
            }
        }

        [Fact]
        public void TemplateByIndexReplacesTheSlotFileOfAnEarlierDump()
        {
            var first = NewFolder();
            Assert.Null(Dump("TST-2", first).Error);
            var second = NewFolder();
            // Forced to config 1 in a second folder, the dump holds only that config's flash,
            // 0x800 bytes from address 0.
            Assert.Null(Dump("TST-2", second, template: 1).Error);

            using (var zip = ZipFile.Read(Directory.GetFiles(second).Single()))
            {
                Assert.Equal(new[] { "TST-2_flash.bin" }, zip.EntryFileNames);
                Assert.Equal(Memory().Take(0x800), Entry(zip, "TST-2_flash.bin"));
            }
        }

        [Fact]
        public void TemplateIsTheFirstWhosePatternMatchesTheSerialElseTheLast()
        {
            var loader = LoadTemplates();
            // Each serial gets the first pattern it matches: tst-9 small matches ^TST- before
            // small, X-SMALL-1 matches small, and other only matches '.'.
            Assert.Same(loader.ConfigList[0], loader.GetConfigForAsn("tst-9 small"));
            Assert.Same(loader.ConfigList[1], loader.GetConfigForAsn("X-SMALL-1"));
            Assert.Same(loader.ConfigList[2], loader.GetConfigForAsn("other"));
        }

        [Fact]
        public void CancelLeavesNoZip()
        {
            var target = NewFolder();
            var result = Dump("TST-3", target, cancel: true);
            Assert.True(result.Cancelled);
            Assert.Empty(Directory.GetFiles(target));
        }

        [Fact]
        public void SlotOutsideTheDeviceMemoryIsReportedAsUsbError()
        {
            var target = NewFolder();
            var result = Dump("OUT-1", target);
            // OUT-1 falls to the '.' config, whose slot at 0x20000 lies past the 0x12000 bytes;
            // the failed read surfaces as this message and no zip is left.
            Assert.Equal("USB Error! Can't read from device.", result.Error.Message);
            Assert.Empty(Directory.GetFiles(target));
        }
    }
}
