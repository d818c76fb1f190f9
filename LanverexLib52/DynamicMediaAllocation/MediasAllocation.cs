using System.Collections.Generic;

namespace ElveRo.PG5.DynamicMediaAllocation
{
	/// <summary>
	/// A range of media addresses, both ends included.
	/// </summary>
	public class Range
	{
		public int FirstValue;
		public int LastValue;
	}

	/// <summary>
	/// The addresses the assembler may give to symbols of one media type.
	/// </summary>
	public class DynamicMedia
	{
		public Range Values = new Range();
	}

	/// <summary>
	/// One number of the allocation settings.
	/// </summary>
	public class AllocationValue<T>
	{
		public T Value;
	}

	/// <summary>
	/// The dynamic media allocation of a device (property "dynamicspace"): a text of
	/// "key=value" pairs split by ';', where counters, timers, registers, flags, texts, datablocks,
	/// ramtexts and ramdatablocks take a range "first-last", and timebase, lasttimer and
	/// lastvolatileflag a number (lastvolatileflag -1: no volatile flags).
	/// </summary>
	public class MediasAllocation
	{
		public DynamicMedia Counters = new DynamicMedia();
		public DynamicMedia Timers = new DynamicMedia();
		public DynamicMedia Registers = new DynamicMedia();
		public DynamicMedia Flags = new DynamicMedia();
		public DynamicMedia Texts = new DynamicMedia();
		public DynamicMedia DataBlocks = new DynamicMedia();
		public DynamicMedia RAMTexts = new DynamicMedia();
		public DynamicMedia RAMDataBlocks = new DynamicMedia();
		public AllocationValue<int> TimerTimebase = new AllocationValue<int>();
		public AllocationValue<int> LastTimer = new AllocationValue<int>();
		public AllocationValue<int> LastVolatileFlag = new AllocationValue<int> { Value = -1 };
		public AllocationValue<bool> HasVolatileFlags = new AllocationValue<bool>();

		public static MediasAllocation Parse(string sValue)
		{
			MediasAllocation m = new MediasAllocation();
			Dictionary<string, DynamicMedia> ranges = new Dictionary<string, DynamicMedia>
			{
				{ "counters", m.Counters }, { "timers", m.Timers }, { "registers", m.Registers }, { "flags", m.Flags },
				{ "texts", m.Texts }, { "datablocks", m.DataBlocks }, { "ramtexts", m.RAMTexts }, { "ramdatablocks", m.RAMDataBlocks }
			};
			foreach (string sPair in (sValue ?? string.Empty).Split(';'))
			{
				string[] kv = sPair.Split('=');
				if (kv.Length != 2)
				{
					continue;
				}
				string sKey = kv[0].Trim().ToLower();
				DynamicMedia media;
				if (ranges.TryGetValue(sKey, out media))
				{
					string[] ends = kv[1].Split('-');
					int.TryParse(ends[0], out media.Values.FirstValue);
					int.TryParse(ends[ends.Length - 1], out media.Values.LastValue);
				}
				else if (sKey == "timebase")
				{
					int.TryParse(kv[1], out m.TimerTimebase.Value);
				}
				else if (sKey == "lasttimer")
				{
					int.TryParse(kv[1], out m.LastTimer.Value);
				}
				else if (sKey == "lastvolatileflag")
				{
					int.TryParse(kv[1], out m.LastVolatileFlag.Value);
				}
			}
			m.HasVolatileFlags.Value = m.LastVolatileFlag.Value >= 0;
			return m;
		}
	}
}
