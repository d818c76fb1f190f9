using System.Collections.Generic;
using System.IO;

namespace ElveRo.PG5.SNetConfigReading
{
	/// <summary>
	/// Reads an S-Net configuration file: an INI file with the bus settings in [BusSettings]
	/// (Profile and BaudRate as codes, the timing as numbers), the master in [Master] and the
	/// slaves in [Slave1], [Slave2]... Each device has a Name, an Address and the Path of its CPU
	/// file (.lanverex5pc), taken relative to the folder of the configuration file.
	/// </summary>
	public class SNetConfigReader
	{
		public class Device
		{
			public string sName;
			public int iAddress;
			public string sPath;
		}

		public class SNetBusSetting
		{
			public int iProfile, iBaudRate, iSlotTime, iMinTsdr, iMaxTsdr, iQuietTime, iSetupTime, iGAP, iHSA, iRetries;
		}

		public bool ConfigValid;
		public Device Master = new Device();
		public List<Device> SlaveList = new List<Device>();
		public SNetBusSetting BusSettings = new SNetBusSetting();

		/// <returns>false when the file can't be read or holds no bus settings</returns>
		public bool Read(string sPath)
		{
			Lanverex.IniFile ini = new Lanverex.IniFile();
			int bus = ini.Read(sPath) ? ini.GetSectionIndex("BusSettings") : -1;
			ConfigValid = bus >= 0;
			if (!ConfigValid)
			{
				return false;
			}
			string sDir = Path.GetDirectoryName(Path.GetFullPath(sPath));
			BusSettings.iProfile = GetInt(ini, bus, "Profile");
			BusSettings.iBaudRate = GetInt(ini, bus, "BaudRate");
			BusSettings.iSlotTime = GetInt(ini, bus, "SlotTime");
			BusSettings.iMinTsdr = GetInt(ini, bus, "MinTsdr");
			BusSettings.iMaxTsdr = GetInt(ini, bus, "MaxTsdr");
			BusSettings.iQuietTime = GetInt(ini, bus, "QuietTime");
			BusSettings.iSetupTime = GetInt(ini, bus, "SetupTime");
			BusSettings.iGAP = GetInt(ini, bus, "GAP");
			BusSettings.iHSA = GetInt(ini, bus, "HSA");
			BusSettings.iRetries = GetInt(ini, bus, "Retries");
			Master = GetDevice(ini, ini.GetSectionIndex("Master"), sDir);
			SlaveList.Clear();
			for (int i = 1, section; (section = ini.GetSectionIndex("Slave" + i)) >= 0; i++)
			{
				SlaveList.Add(GetDevice(ini, section, sDir));
			}
			return true;
		}

		private static int GetInt(Lanverex.IniFile ini, int section, string sKey)
		{
			int i;
			int.TryParse(ini.GetEntryValue(section, sKey), out i);
			return i;
		}

		private static Device GetDevice(Lanverex.IniFile ini, int section, string sDir)
		{
			Device device = new Device();
			device.sName = ini.GetEntryValue(section, "Name");
			device.iAddress = GetInt(ini, section, "Address");
			string sPath = ini.GetEntryValue(section, "Path");
			device.sPath = sPath.Length == 0 ? sPath : LanverexLib.GetFullPath(sDir, sPath);
			return device;
		}
	}
}
