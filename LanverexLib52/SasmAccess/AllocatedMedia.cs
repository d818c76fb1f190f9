namespace ElveRo.PG5.SasmAccess
{
	/// <summary>
	/// How many dynamic addresses of each media type the built program uses, as its program file
	/// (.pcd) records them in [AllocatedMedia]: Registers, Texts, DBs, RAMTexts, RAMDBs, Timers,
	/// Counters, VolatileFlags, Flags.
	/// </summary>
	public class AllocatedMedia
	{
		public int UsedRegisters, UsedTexts, UsedDBs, UsedRAMTexts, UsedRAMDBs, UsedTimers, UsedCounters, UsedVolatileFlags, UsedFlags;

		/// <returns>false when the program file can't be read or records no allocation</returns>
		public bool GetAllocatedMedia(string sAppDir, string sPcdFilePath)
		{
			Lanverex.IniFile ini = new Lanverex.IniFile();
			int section = ini.Read(sPcdFilePath) ? ini.GetSectionIndex("AllocatedMedia") : -1;
			if (section < 0)
			{
				return false;
			}
			int.TryParse(ini.GetEntryValue(section, "Registers"), out UsedRegisters);
			int.TryParse(ini.GetEntryValue(section, "Texts"), out UsedTexts);
			int.TryParse(ini.GetEntryValue(section, "DBs"), out UsedDBs);
			int.TryParse(ini.GetEntryValue(section, "RAMTexts"), out UsedRAMTexts);
			int.TryParse(ini.GetEntryValue(section, "RAMDBs"), out UsedRAMDBs);
			int.TryParse(ini.GetEntryValue(section, "Timers"), out UsedTimers);
			int.TryParse(ini.GetEntryValue(section, "Counters"), out UsedCounters);
			int.TryParse(ini.GetEntryValue(section, "VolatileFlags"), out UsedVolatileFlags);
			int.TryParse(ini.GetEntryValue(section, "Flags"), out UsedFlags);
			return true;
		}
	}
}
