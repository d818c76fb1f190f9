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
	/// The addresses the assembler may give to symbols of one media type (Values), the addresses
	/// the device has (Range) and how many of them the built program uses (Used).
	/// </summary>
	public class DynamicMedia
	{
		public Range Values = new Range();
		public Range Range = new Range { LastValue = int.MaxValue };
		public int Used;
	}

	/// <summary>
	/// One number of the allocation settings, and the range it must lie in.
	/// </summary>
	public class AllocationValue<T>
	{
		public T Value;
		public Range Range = new Range { LastValue = int.MaxValue };
	}

	/// <summary>
	/// The dynamic media allocation of a device (property "dynamicspace"): a text of
	/// "key=value" pairs split by ';', where counters, timers, registers, volatileflags, flags, texts,
	/// datablocks, ramtexts and ramdatablocks take a range "first-last", and timebase, lasttimer and
	/// lastvolatileflag a number (lastvolatileflag -1: no volatile flags).
	/// </summary>
	public class MediasAllocation
	{
		public DynamicMedia Counters = new DynamicMedia();
		public DynamicMedia Timers = new DynamicMedia();
		public DynamicMedia Registers = new DynamicMedia();
		public DynamicMedia VolatileFlags = new DynamicMedia();
		public DynamicMedia Flags = new DynamicMedia();
		public DynamicMedia Texts = new DynamicMedia();
		public DynamicMedia DataBlocks = new DynamicMedia();
		public DynamicMedia RAMTexts = new DynamicMedia();
		public DynamicMedia RAMDataBlocks = new DynamicMedia();
		public AllocationValue<int> TimerTimebase = new AllocationValue<int>();
		public AllocationValue<int> LastTimer = new AllocationValue<int>();
		public AllocationValue<int> LastVolatileFlag = new AllocationValue<int> { Value = -1 };
		public AllocationValue<bool> HasVolatileFlags = new AllocationValue<bool>();

		private Dictionary<string, DynamicMedia> GetRanges()
		{
			return new Dictionary<string, DynamicMedia>
			{
				{ "counters", Counters }, { "timers", Timers }, { "registers", Registers }, { "volatileflags", VolatileFlags }, { "flags", Flags },
				{ "texts", Texts }, { "datablocks", DataBlocks }, { "ramtexts", RAMTexts }, { "ramdatablocks", RAMDataBlocks }
			};
		}

		public static MediasAllocation Parse(string sValue)
		{
			bool bValid;
			return Parse(sValue, out bValid);
		}

		/// <returns>the allocation of sValue, else of sDefault, null when neither is a valid
		/// allocation text (one with known keys and numbers only)</returns>
		public static MediasAllocation Parse(string sValue, string sDefault)
		{
			bool bValid;
			MediasAllocation m = Parse(sValue, out bValid);
			if (!bValid)
			{
				m = Parse(sDefault, out bValid);
			}
			return bValid ? m : null;
		}

		private static MediasAllocation Parse(string sValue, out bool bValid)
		{
			MediasAllocation m = new MediasAllocation();
			Dictionary<string, DynamicMedia> ranges = m.GetRanges();
			bValid = !string.IsNullOrEmpty(sValue);
			foreach (string sPair in (sValue ?? string.Empty).Split(';'))
			{
				string[] kv = sPair.Split('=');
				if (kv.Length != 2)
				{
					bValid &= sPair.Trim().Length == 0;
					continue;
				}
				string sKey = kv[0].Trim().ToLower();
				DynamicMedia media;
				if (ranges.TryGetValue(sKey, out media))
				{
					string[] ends = kv[1].Split('-');
					bValid &= int.TryParse(ends[0], out media.Values.FirstValue);
					bValid &= int.TryParse(ends[ends.Length - 1], out media.Values.LastValue);
				}
				else if (sKey == "timebase")
				{
					bValid &= int.TryParse(kv[1], out m.TimerTimebase.Value);
				}
				else if (sKey == "lasttimer")
				{
					bValid &= int.TryParse(kv[1], out m.LastTimer.Value);
				}
				else if (sKey == "lastvolatileflag")
				{
					bValid &= int.TryParse(kv[1], out m.LastVolatileFlag.Value);
				}
				else
				{
					bValid = false;
				}
			}
			m.HasVolatileFlags.Value = m.LastVolatileFlag.Value >= 0;
			return m;
		}

		/// <returns>the allocation text that Parse reads</returns>
		public override string ToString()
		{
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, DynamicMedia> range in GetRanges())
			{
				pairs.Add(string.Format("{0}={1}-{2}", range.Key, range.Value.Values.FirstValue, range.Value.Values.LastValue));
			}
			pairs.Add("timebase=" + TimerTimebase.Value);
			pairs.Add("lasttimer=" + LastTimer.Value);
			pairs.Add("lastvolatileflag=" + LastVolatileFlag.Value);
			return string.Join(";", pairs);
		}
	}
}
