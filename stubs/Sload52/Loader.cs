// STAND-IN for the loader program Sload52.exe and the controller behind it, which can't be had
// here. One simulated controller keeps what is downloaded to it as files in the folder that
// Sload52.ini beside this program names ([Controller] Folder, relative to the program folder):
// Device.5hw (its hardware settings), DBX<n>.bin (the data blocks of its user program), Config\
// (its configuration files), Files\ (the files downloaded one by one) and PCD.saiadev (the copy
// of the device file). Its firmware version is [Controller] Firmware of Sload52.ini.
// libSload52.so (Sload52.c) answers the online calls from the same folder.
//
// Start: Sload52 "DEVICE.5hw" switches. /ONLINE=5HW: the connection is the [GoOnline] section of
// the .5hw; without a Channel entry the controller can't be reached.
// Download (the controller takes the type of the device, [General] and [Pcd], at each download):
//   /DNHW[=MEM,SBUS,PWRD]  stores the settings of the chosen items (MEM: [MediaAssignment], PWRD:
//                          [ProgPassword], SBUS: the other sections but [GoOnline]; bare: all), and
//                          the data blocks of the user program, which the project manager downloads
//                          with the program: here the DBX blocks of the generated source __DEVICE.src
//   /DELSCFG="pattern"     deletes configuration files; /DNSCFG="file" stores one
//   /DNLDFILE="file",type,id  stores a file
//   /CHKFWVER=version[,max]   the controller runs the firmware the device is made for: the
//                          version (none: any) or a later one, and not later than max; else
//                          the download stores nothing
//   /ZIPSAIADEV            keeps a copy of DEVICE.saiadev (a download without it drops the copy)
// Upload:
//   /UPHW                  writes the stored settings into the .5hw, the stored files beside it
//   /UPLDBLK=DBXn,"file"   writes a data block (empty when the program has none)
//   /UPSCFG="name","dir"   writes a configuration file, if there is one
//   /RDONBOARDINFO="file"  writes the onboard information (the firmware version)
//   /ZIPSAIADEV            puts the device file copy, if there is one, into %TEMP%\SBC\PCD.saiadev
// /PASSWORD=ASK, /SILENT, /WARN and /RESTART change nothing: the simulated controller has no
// password and needs no restart. Exit code 0 when done, 5 when the controller can't be reached,
// runs another firmware than the device is made for or holds nothing to upload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Sload52
{
    public static class Loader
    {
        private const int TransferFailed = 5;

        private class Section
        {
            public string Name;
            public List<string> Lines = new List<string>();
        }

        public static int Main(string[] args)
        {
            string hw = args[0];
            var switches = args.Skip(1).Select(a => a.Split(new[] { '=' }, 2)).ToList();
            Func<string, string> value = name => switches.Where(s => s[0] == name).Select(s => s.Length > 1 ? s[1] : "").FirstOrDefault();
            string firmware;
            string folder = ControllerFolder(out firmware);
            Directory.CreateDirectory(Path.Combine(folder, "Config"));
            Directory.CreateDirectory(Path.Combine(folder, "Files"));

            if (value("/ONLINE") != null && Setting(ReadIni(hw), "GoOnline", "Channel") == "")
                return Fail("No online channel in " + hw);
            string[] asked = value("/CHKFWVER")?.Split(',');
            Version runs = Version.Parse(firmware);
            if (asked != null && (asked[0] != "" && Version.Parse(asked[0]) > runs || asked.Length > 1 && Version.Parse(asked[1]) < runs))
                return Fail("The controller runs the firmware " + firmware + ", the device is made for " + value("/CHKFWVER"));
            bool download = value("/DNHW") != null || value("/DNLDFILE") != null || value("/DNSCFG") != null;
            if (download)
            {
                StoreSettings(hw, Path.Combine(folder, "Device.5hw"), value("/DNHW"));
                string saiadev = Path.Combine(folder, "PCD.saiadev");
                File.Delete(saiadev);
                if (value("/ZIPSAIADEV") != null && File.Exists(Path.ChangeExtension(hw, ".saiadev")))
                    File.Copy(Path.ChangeExtension(hw, ".saiadev"), saiadev);
            }
            if (value("/DNHW") != null)
                StoreDataBlocks(Path.Combine(Path.GetDirectoryName(hw), "__" + Path.GetFileNameWithoutExtension(hw) + ".src"), folder);
            foreach (var s in switches)
            {
                switch (s[0])
                {
                    case "/DELSCFG":
                        foreach (string f in Directory.GetFiles(Path.Combine(folder, "Config"), s[1]))
                            File.Delete(f);
                        break;
                    case "/DNSCFG":
                        File.Copy(s[1], Path.Combine(folder, "Config", Path.GetFileName(s[1])), true);
                        break;
                    case "/DNLDFILE":
                        string file = s[1].Substring(0, s[1].LastIndexOf(',', s[1].LastIndexOf(',') - 1));
                        File.Copy(file, Path.Combine(folder, "Files", Path.GetFileName(file)), true);
                        break;
                }
            }
            if (download)
                return 0;

            if (value("/UPHW") != null)
            {
                if (!File.Exists(Path.Combine(folder, "Device.5hw")))
                    return Fail("The controller holds no settings");
                var settings = ReadIni(hw);
                foreach (Section stored in ReadIni(Path.Combine(folder, "Device.5hw")))
                {
                    settings.RemoveAll(x => x.Name == stored.Name);
                    settings.Add(stored);
                }
                WriteIni(hw, settings);
                foreach (string f in Directory.GetFiles(Path.Combine(folder, "Files")))
                    File.Copy(f, Path.Combine(Path.GetDirectoryName(hw), Path.GetFileName(f)), true);
            }
            string block = value("/UPLDBLK");
            if (block != null)
            {
                string[] parts = block.Split(new[] { ',' }, 2);
                string stored = Path.Combine(folder, parts[0] + ".bin");
                File.WriteAllBytes(parts[1], File.Exists(stored) ? File.ReadAllBytes(stored) : new byte[0]);
            }
            string config = value("/UPSCFG");
            if (config != null)
            {
                string[] parts = config.Split(new[] { ',' }, 2);
                string stored = Path.Combine(folder, "Config", parts[0]);
                if (File.Exists(stored))
                    File.Copy(stored, Path.Combine(parts[1], parts[0]), true);
            }
            string info = value("/RDONBOARDINFO");
            if (info != null)
                File.WriteAllText(info, "[OnboardSysInfo]\r\nszFWVersion=" + firmware + "\r\n");
            if (value("/UPHW") != null && value("/ZIPSAIADEV") != null)
            {
                string copy = Path.Combine(Path.GetTempPath(), "SBC", "PCD.saiadev");
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Delete(copy);
                if (File.Exists(Path.Combine(folder, "PCD.saiadev")))
                    File.Copy(Path.Combine(folder, "PCD.saiadev"), copy);
            }
            return 0;
        }

        private static int Fail(string message)
        {
            Console.Error.WriteLine("Sload52: " + message);
            return TransferFailed;
        }

        private static string ControllerFolder(out string firmware)
        {
            // the program folder, also when this program was started as "folder\Sload52.exe"
            string dir = Path.GetDirectoryName(typeof(Loader).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar));
            var settings = ReadIni(Path.Combine(dir, "Sload52.ini"));
            firmware = Setting(settings, "Controller", "Firmware");
            return Path.Combine(dir, Setting(settings, "Controller", "Folder"));
        }

        /// <summary>
        /// Stores the controller type and the sections of the .5hw that the chosen items hold
        /// (items "": all, null: none).
        /// </summary>
        private static void StoreSettings(string hw, string device, string items)
        {
            var stored = ReadIni(device);
            foreach (Section s in ReadIni(hw))
            {
                string item = s.Name == "MediaAssignment" ? "MEM" : s.Name == "ProgPassword" ? "PWRD" : "SBUS";
                bool chosen = items == "" || items != null && items.Split(',').Contains(item) || s.Name == "General" || s.Name == "Pcd";
                if (s.Name == "GoOnline" || !chosen)
                    continue;
                stored.RemoveAll(x => x.Name == s.Name);
                stored.Add(s);
            }
            WriteIni(device, stored);
        }

        /// <summary>
        /// The data blocks "DBX n" ... "EDBX" of an assembler source, one element a line: BYTE,
        /// WORD, DWORD (hex with H), LINT, STRING (zero-ended); numbers with the high byte first.
        /// </summary>
        private static void StoreDataBlocks(string source, string folder)
        {
            if (!File.Exists(source))
                return;
            List<byte> block = null;
            string number = null;
            foreach (string line in File.ReadAllLines(source))
            {
                Match m;
                if ((m = Regex.Match(line, @"^DBX (\d+)")).Success)
                {
                    block = new List<byte>();
                    number = m.Groups[1].Value;
                }
                else if (block != null && line.StartsWith("EDBX"))
                {
                    File.WriteAllBytes(Path.Combine(folder, "DBX" + number + ".bin"), block.ToArray());
                    block = null;
                }
                else if (block != null && (m = Regex.Match(line, "^\t(BYTE|WORD|DWORD|LINT|STRING) (\"[^\"]*\"|\\S+)")).Success)
                {
                    string v = m.Groups[2].Value;
                    switch (m.Groups[1].Value)
                    {
                        case "BYTE": block.Add(byte.Parse(v)); break;
                        case "WORD": block.AddRange(BitConverter.GetBytes(ushort.Parse(v)).Reverse()); break;
                        case "DWORD": block.AddRange(BitConverter.GetBytes(Convert.ToUInt32(v.TrimEnd('H'), 16)).Reverse()); break;
                        case "LINT": block.AddRange(BitConverter.GetBytes(int.Parse(v)).Reverse()); break;
                        default: block.AddRange(Encoding.ASCII.GetBytes(v.Trim('"') + "\0")); break;
                    }
                }
            }
        }

        private static List<Section> ReadIni(string path)
        {
            var sections = new List<Section>();
            if (!File.Exists(path))
                return sections;
            foreach (string line in File.ReadAllLines(path))
            {
                string s = line.Trim();
                if (s.StartsWith("[") && s.EndsWith("]"))
                    sections.Add(new Section { Name = s.Substring(1, s.Length - 2) });
                else if (sections.Count > 0 && s.Contains("="))
                    sections[sections.Count - 1].Lines.Add(s);
            }
            return sections;
        }

        private static void WriteIni(string path, List<Section> sections)
        {
            var sb = new StringBuilder();
            foreach (Section s in sections)
                sb.Append("[" + s.Name + "]\r\n" + string.Concat(s.Lines.Select(l => l + "\r\n")));
            File.WriteAllText(path, sb.ToString());
        }

        private static string Setting(List<Section> ini, string section, string key)
        {
            return ini.Where(s => s.Name == section).SelectMany(s => s.Lines)
                .Where(l => l.Split('=')[0].Trim() == key).Select(l => l.Substring(l.IndexOf('=') + 1).Trim()).FirstOrDefault() ?? "";
        }
    }
}
