using ElveRo.PG5.IniHandler;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
	/// <summary>
	/// Reads values of a .5hw settings file (set in iniConfig) and turns its codes into the values
	/// the device properties hold.
	/// </summary>
	public static class IniToXmlTools
	{
		public static IniStructure iniConfig;

		private static readonly string[] profiSBusBaudRates = { "9600", "19200", "38400", "93750", "187500", "500000", "1500000" };
		private static readonly string[] busProfiles = { "sbus", "dp", "sbusdp" };

		private static int GetPort(string sSection, string sKey)
		{
			int port;
			return int.TryParse(iniConfig.GetValue(sSection, sKey), out port) ? port : -1;
		}

		/// <returns>the serial port of the S-Bus PGU ([SbusPgu] Port), -1 when none</returns>
		public static int GetSBUSPGUPort()
		{
			return GetPort("SbusPgu", "Port");
		}

		/// <returns>the master port of the S-Bus gateway ([SbusGateway] MasterPort), -1 when none</returns>
		public static int GetGatewayMasterPort()
		{
			return GetPort("SbusGateway", "MasterPort");
		}

		private static string FromCode(string[] values, string sCode)
		{
			int i;
			return int.TryParse(sCode, out i) && i >= 0 && i < values.Length ? values[i] : string.Empty;
		}

		/// <returns>the Profi-S-Bus baud rate of a baud rate code, "" for an unknown code</returns>
		public static string GetBaudRateProfiSBusFromCode(string sCode)
		{
			return FromCode(profiSBusBaudRates, sCode);
		}

		/// <returns>the bus profile of a profile id, "" for an unknown id</returns>
		public static string GetProfileFromProfileID(string sId)
		{
			return FromCode(busProfiles, sId);
		}
	}

	/// <summary>
	/// Turns device property values into the codes of the settings files.
	/// </summary>
	public static class XmlToIniTools
	{
		/// <returns>the code of an S-Bus mode: 0 break, 1 parity, 2 data (also for an unknown mode)</returns>
		public static int GetSBusMode(string sMode)
		{
			switch ((sMode ?? string.Empty).ToLower())
			{
				case "break":
					return 0;
				case "parity":
					return 1;
				default:
					return 2;
			}
		}
	}
}
