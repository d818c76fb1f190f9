using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.SymbolDefinitionBuilder
{
	public enum SymbolType
	{
		Register,
		Flag
	}

	/// <summary>
	/// A symbol an IO-handling script defines for a module's media, written into the generated
	/// include file.
	/// </summary>
	public class SymbolDefinition
	{
		public string Name;
		public SymbolType Type;
		public uint Address;
		public int Count;
		public string Comment;
		/// <summary>
		/// The address as the media mapping holds it ("300", "Other.Symbol + 2") in place of
		/// Address; null for Address.
		/// </summary>
		public string Expression;
		/// <summary>
		/// The symbol is defined in another file: declared without an address.
		/// </summary>
		public bool External;

		/// <param name="count">the number of media from address on (1 for one flag or register)</param>
		public SymbolDefinition(string name, SymbolType type, uint address, int count, string comment)
		{
			Name = name;
			Type = type;
			Address = address;
			Count = count;
			Comment = comment;
		}

		/// <summary>
		/// The include-file line, e.g. "IO.Slot0.Inputs EQU F 100[8] ;comment", or for an External
		/// symbol "EXTN Pressure R ;comment".
		/// </summary>
		public string GetSymbolDeclaration()
		{
			string sType = Type == SymbolType.Flag ? "F" : "R";
			string s = External ? string.Format("EXTN {0} {1}", Name, sType) : string.Format("{0} EQU {1} {2}", Name, sType, Expression ?? Address.ToString());
			if (Count > 1)
			{
				s += string.Format("[{0}]", Count);
			}
			return string.IsNullOrEmpty(Comment) ? s : s + "\t;" + Comment;
		}

		/// <summary>
		/// Adds the symbols of the slot's media mapping block index: its base symbol over the block
		/// from firstAddress, and each named medium at the address the media mapping shows: a flag
		/// at its base symbol + index (firstAddress + index), a register at the address it holds
		/// (the base symbol + n is firstAddress + n), or declared External without one.
		/// </summary>
		public static void AddMediaMappingSymbols(List<SymbolDefinition> symbolDefinitionList, XmlNode xSlot, int index, SymbolType type, uint firstAddress, string comment)
		{
			string sType = type == SymbolType.Flag ? "flag" : "register";
			string[] names, comments, tags, addresses, used, scopes;
			int n = DevTool.GetPropertyValueSymbolsFromSlot(xSlot, sType + "symbols" + index, out names, out comments, out tags);
			DevTool.GetPropertyValueSymbolsAddrFromSlot(xSlot, sType + "address" + index, out addresses, out used, out scopes);
			string sBase = DevTool.GetPropertyValueStringFromSlot(xSlot, "basesymbols" + index);
			if (sBase.Length > 0) symbolDefinitionList.Add(new SymbolDefinition(sBase, type, firstAddress, n, comment));
			Regex baseAndIndex = new Regex("^" + Regex.Escape(sBase) + @" \+ (\d+)$");
			for (int i = 0; i < n; i++)
			{
				if (names[i].Length == 0) continue;
				SymbolDefinition symbol = new SymbolDefinition(names[i], type, firstAddress + (uint)i, 1, comments[i]);
				if (type == SymbolType.Register)
				{
					Match match = baseAndIndex.Match(addresses[i]);
					symbol.External = scopes[i] == "External";
					if (match.Success) symbol.Address = firstAddress + uint.Parse(match.Groups[1].Value);
					else symbol.Expression = addresses[i];
				}
				symbolDefinitionList.Add(symbol);
			}
		}
	}
}
