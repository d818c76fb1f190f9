using System;
using System.IO;
using System.Text;

/// <summary>
/// The helpers of the device configurator and its dialogs: files, paths and the installation
/// settings. What an installed system keeps in the registry comes from Settings.ini in the
/// program folder ([Settings] and [SPMOptions]).
/// </summary>
public static partial class LanverexLib
{
	private static Lanverex.IniFile m_settings = null;

	private const uint MAX_FLAGS = 16384;
	private const uint MAX_REGISTERS = 16384;

	private static string GetSetting(string sSection, string sEntry)
	{
		if (m_settings == null)
		{
			m_settings = new Lanverex.IniFile();
			m_settings.Read(Path.Combine(GetLanverexPG5ApplicationDirectory(), "Settings.ini"));
		}
		return m_settings.GetEntryValue(m_settings.GetSectionIndex(sSection), sEntry);
	}

	/// <returns>the program folder, where this library lies</returns>
	public static string GetLanverexPG5ApplicationDirectory()
	{
		return Path.GetDirectoryName(typeof(LanverexLib).Assembly.Location);
	}

	/// <returns>the projects folder of the settings, else the user's documents folder</returns>
	public static string GetLanverexPG5ProjectsDirectory()
	{
		string s = GetSetting("Settings", "ProjectsDirectory");
		return s.Length > 0 ? s : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
	}

	/// <returns>the device file new devices are made from, Default.saiadev in the program folder
	/// unless the settings name another</returns>
	public static string GetDefaultDeviceConfigurationFilePath()
	{
		string s = GetSetting("Settings", "DefaultDeviceConfigurationFile");
		return s.Length > 0 ? s : Path.Combine(GetLanverexPG5ApplicationDirectory(), "Default.saiadev");
	}

	/// <returns>the language of the texts ("en" when the settings give none)</returns>
	public static string GetAppLanguage()
	{
		string s = GetSetting("Settings", "Language");
		return s.Length > 0 ? s : "en";
	}

	/// <returns>an option of the project manager, "" when it is not set</returns>
	public static string GetSPMOption(string sOption)
	{
		return GetSetting("SPMOptions", sOption);
	}

	/// <returns>true when the BUES driver is installed</returns>
	public static bool IsBUESEnabled()
	{
		return GetSetting("Settings", "BUESEnabled") == "1";
	}

	/// <returns>false when no user is registered</returns>
	public static bool SPGGetRegisteredUserName(StringBuilder sbUserName)
	{
		string s = GetSetting("Settings", "RegisteredUserName");
		sbUserName.Length = 0;
		sbUserName.Append(s);
		return s.Length > 0;
	}

	/// <summary>
	/// The path with another extension (sExtension with its dot).
	/// </summary>
	public static string ChangeFileExtension(string sPath, string sExtension)
	{
		return Path.ChangeExtension(sPath, sExtension);
	}

	/// <returns>the folder of a file</returns>
	public static string GetParentDir(string sPath)
	{
		return Path.GetDirectoryName(sPath);
	}

	/// <returns>the path of sFile relative to the folder sDir</returns>
	public static string GetRelativePath(string sDir, string sFile)
	{
		Uri dir = new Uri(Path.GetFullPath(sDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
		string s = Uri.UnescapeDataString(dir.MakeRelativeUri(new Uri(Path.GetFullPath(sFile))).ToString());
		return s.Replace('/', Path.DirectorySeparatorChar);
	}

	/// <summary>
	/// The path to show for sPath: relative to sBasePath when it lies below it, else as it is.
	/// </summary>
	public static void SPGSubstAppPathTagsEx(string sPath, string sBasePath, string sTags, StringBuilder sbResult)
	{
		sbResult.Length = 0;
		bool bBelow = !string.IsNullOrEmpty(sBasePath) && Path.GetFullPath(sPath).StartsWith(Path.GetFullPath(sBasePath), StringComparison.OrdinalIgnoreCase);
		sbResult.Append(bBelow ? GetRelativePath(sBasePath, sPath) : sPath);
	}

	public static bool IsReadOnly(string sPath)
	{
		return File.Exists(sPath) && (File.GetAttributes(sPath) & FileAttributes.ReadOnly) != 0;
	}

	/// <returns>true when both files exist and hold the same bytes</returns>
	public static bool FileCompare(string sFile1, string sFile2)
	{
		if (!File.Exists(sFile1) || !File.Exists(sFile2))
		{
			return false;
		}
		byte[] a = File.ReadAllBytes(sFile1);
		byte[] b = File.ReadAllBytes(sFile2);
		if (a.Length != b.Length)
		{
			return false;
		}
		for (int i = 0; i < a.Length; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A register's address in a data block is its number, below the number of registers.
	/// </summary>
	public static bool TryToConvertRegisterNumberFromAddress(uint address, out uint registerNumber)
	{
		registerNumber = address;
		return address < MAX_REGISTERS;
	}

	/// <summary>
	/// A flag's address in a data block is its number, below the number of flags.
	/// </summary>
	public static bool TryToConvertFlagNumberFromAddress(uint address, out uint flagNumber)
	{
		flagNumber = address;
		return address < MAX_FLAGS;
	}
}
