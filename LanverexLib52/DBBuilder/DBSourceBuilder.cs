using System;
using System.Collections.Generic;
using System.Text;

namespace ElveRo.PG5.DBBuilder
{
	/// <summary>
	/// Versions written into the configurator version structure of the IO-handling data block.
	/// </summary>
	public class DBConfVersion
	{
		public ushort DBXStructureVersion;
		public ushort CfgUtilityVersion;

		public DBConfVersion()
		{
		}
	}

	/// <summary>
	/// Builds the text of a data block (DBx) element by element: bytes, words, dwords, long
	/// integers and zero-terminated strings, each with its comment, in the controller's byte
	/// layout (Size counts the bytes), and the IL code lines that go with it. GetDb gives the
	/// assembler text, GetDbXX7 the STL declaration of the data elements.
	/// </summary>
	public class DBSourceBuilder
	{
		/// <summary>
		/// One element; Type is null for a comment line, "IL" for a line of code.
		/// </summary>
		public class DBElement
		{
			public string Type;
			public int Size;
			public long Value;
			public string Text;
			public string Comment;
		}

		public readonly List<DBElement> dbElementsList = new List<DBElement>();

		private readonly uint dbNumber;
		private readonly bool bBlock;
		private readonly string sTitle;

		/// <summary>
		/// The names of the IL declarations already written for the device being generated.
		/// </summary>
		private static readonly HashSet<string> ilDeclarations = new HashSet<string>();

		/// <summary>
		/// Elements only, with no block around them.
		/// </summary>
		public DBSourceBuilder() : this(0, false)
		{
		}

		public DBSourceBuilder(uint dbNumber, bool bBlock) : this(dbNumber, bBlock, null)
		{
		}

		/// <param name="bBlock">true to enclose the elements in "DBX dbNumber" ... "EDBX"</param>
		public DBSourceBuilder(uint dbNumber, bool bBlock, string sTitle)
		{
			this.dbNumber = dbNumber;
			this.bBlock = bBlock;
			this.sTitle = sTitle;
		}

		/// <summary>
		/// Forgets the IL declarations written so far; called when a device's generation starts.
		/// </summary>
		public static void ResetILDeclaration()
		{
			ilDeclarations.Clear();
		}

		/// <summary>
		/// Size in bytes of the data elements.
		/// </summary>
		public int Size
		{
			get
			{
				int size = 0;
				foreach (DBElement e in dbElementsList)
				{
					size += e.Size;
				}
				return size;
			}
		}

		private void Add(string sType, int size, long value, string sText, string sComment)
		{
			dbElementsList.Add(new DBElement { Type = sType, Size = size, Value = value, Text = sText, Comment = sComment });
		}

		public void AddComment(string sComment)
		{
			Add(null, 0, 0, null, sComment);
		}

		public void AddByte(byte value, string sComment)
		{
			Add("BYTE", 1, value, null, sComment);
		}

		public void AddWord(ushort value, string sComment)
		{
			Add("WORD", 2, value, null, sComment);
		}

		public void AddDWord(uint value)
		{
			AddDWord(value, null);
		}

		public void AddDWord(uint value, string sComment)
		{
			Add("DWORD", 4, value, null, sComment);
		}

		public void AddLInt(int value, string sComment)
		{
			Add("LINT", 4, value, null, sComment);
		}

		public void AddString(string sText)
		{
			AddString(sText, null);
		}

		/// <summary>
		/// Adds the text and its terminating zero byte.
		/// </summary>
		public void AddString(string sText, string sComment)
		{
			Add("STRING", sText.Length + 1, 0, sText, sComment);
		}

		/// <summary>
		/// Adds a line of IL code, unless the declaration of that name was added already since
		/// ResetILDeclaration.
		/// </summary>
		public void AddILDeclaration(string sName, string sCode)
		{
			if (ilDeclarations.Add(sName))
			{
				Add("IL", 0, 0, sCode, null);
			}
		}

		public void AddRange(DBSourceBuilder builder)
		{
			dbElementsList.AddRange(builder.dbElementsList);
		}

		private static string FormatValue(DBElement e)
		{
			switch (e.Type)
			{
				case "STRING":
					return "\"" + e.Text + "\"";
				case "DWORD":
					return "0" + e.Value.ToString("X8") + "H";
				default:
					return e.Value.ToString();
			}
		}

		/// <summary>
		/// The assembler text: the IL code lines first, then one line per element ("\tWORD 22\t;Struct
		/// size"), comment elements as comment lines; in a block, the title and "DBX n" before the
		/// elements and "EDBX" after them.
		/// </summary>
		public string GetDb()
		{
			StringBuilder sb = new StringBuilder();
			foreach (DBElement e in dbElementsList.FindAll(x => x.Type == "IL"))
			{
				sb.Append(e.Text).Append("\r\n");
			}
			if (bBlock)
			{
				if (!string.IsNullOrEmpty(sTitle))
				{
					sb.AppendFormat(";{0}\r\n", sTitle);
				}
				sb.AppendFormat("DBX {0}\r\n", dbNumber);
			}
			foreach (DBElement e in dbElementsList.FindAll(x => x.Type != "IL"))
			{
				if (e.Type == null)
				{
					sb.Append(string.IsNullOrEmpty(e.Comment) ? "\r\n" : string.Format("\t;{0}\r\n", e.Comment));
				}
				else if (string.IsNullOrEmpty(e.Comment))
				{
					sb.AppendFormat("\t{0} {1}\r\n", e.Type, FormatValue(e));
				}
				else
				{
					sb.AppendFormat("\t{0} {1}\t;{2}\r\n", e.Type, FormatValue(e), e.Comment);
				}
			}
			if (bBlock)
			{
				sb.Append("EDBX\r\n");
			}
			return sb.ToString();
		}

		/// <summary>
		/// The STL text of the data elements: header (with {0} the index) first, then one line per
		/// element from itemFormat ({0} name, {1} type, {2} value, {3} index), then footer. The
		/// element names come from the comments, made unique by their position. A header counts
		/// one structure: index is incremented after it.
		/// </summary>
		public string GetDbXX7(string itemFormat, ref int index, string header, string footer)
		{
			StringBuilder sb = new StringBuilder();
			if (header != null)
			{
				sb.AppendFormat(header, index).Append("\r\n");
			}
			int n = 0;
			foreach (DBElement e in dbElementsList)
			{
				if (e.Type == null || e.Type == "IL")
				{
					continue;
				}
				StringBuilder name = new StringBuilder("E" + n++);
				if (!string.IsNullOrEmpty(e.Comment))
				{
					name.Append('_');
					foreach (char c in e.Comment)
					{
						name.Append(char.IsLetterOrDigit(c) ? c : '_');
					}
				}
				string sType, sValue;
				switch (e.Type)
				{
					case "STRING":
						sType = string.Format("STRING[{0}]", e.Text.Length);
						sValue = "'" + e.Text + "'";
						break;
					case "LINT":
						sType = "DINT";
						sValue = "L#" + e.Value;
						break;
					case "BYTE":
						sType = "BYTE";
						sValue = "B#16#" + e.Value.ToString("X2");
						break;
					case "WORD":
						sType = "WORD";
						sValue = "W#16#" + e.Value.ToString("X4");
						break;
					default:
						sType = "DWORD";
						sValue = "DW#16#" + e.Value.ToString("X8");
						break;
				}
				sb.AppendFormat(itemFormat, name, sType, sValue, index).Append("\r\n");
			}
			if (footer != null)
			{
				sb.Append(footer).Append("\r\n");
			}
			if (header != null)
			{
				index++;
			}
			return sb.ToString();
		}
	}
}
