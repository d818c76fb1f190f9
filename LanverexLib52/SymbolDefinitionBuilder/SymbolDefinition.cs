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
		/// The include-file line, e.g. "IO.Slot0.Inputs EQU F 100[8] ;comment".
		/// </summary>
		public string GetSymbolDeclaration()
		{
			string s = string.Format("{0} EQU {1} {2}", Name, Type == SymbolType.Flag ? "F" : "R", Address);
			if (Count > 1)
			{
				s += string.Format("[{0}]", Count);
			}
			return string.IsNullOrEmpty(Comment) ? s : s + "\t;" + Comment;
		}
	}
}
