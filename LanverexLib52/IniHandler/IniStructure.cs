using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ElveRo.PG5.IniHandler
{
	/// <summary>
	/// The settings of an INI file (.5hw, PCD.SCFG) held in memory, categories and keys in the
	/// order they were read or added; names compare without case.
	/// </summary>
	public class IniStructure
	{
		private readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> categories =
			new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

		public IniStructure()
		{
		}

		/// <summary>
		/// Reads "[Category]" and "Key=Value" lines; lines starting with ';' are comments.
		/// </summary>
		/// <returns>null when the file can't be read</returns>
		public static IniStructure ReadIni(string sPath)
		{
			string[] lines;
			try
			{
				lines = File.ReadAllLines(sPath, Encoding.Default);
			}
			catch (Exception)
			{
				return null;
			}
			IniStructure ini = new IniStructure();
			string sCategory = null;
			foreach (string sLine in lines)
			{
				string s = sLine.Trim();
				if (s.Length == 0 || s[0] == ';')
				{
					continue;
				}
				if (s[0] == '[' && s.EndsWith("]"))
				{
					sCategory = s.Substring(1, s.Length - 2).Trim();
					ini.AddCategory(sCategory);
					continue;
				}
				int pos = s.IndexOf('=');
				if (sCategory != null && pos > 0)
				{
					ini.ModifyValue(sCategory, s.Substring(0, pos).Trim(), s.Substring(pos + 1).Trim(), true);
				}
			}
			return ini;
		}

		public static bool WriteIni(IniStructure ini, string sPath)
		{
			StringBuilder sb = new StringBuilder();
			foreach (var category in ini.categories)
			{
				sb.AppendFormat("[{0}]\r\n", category.Key);
				foreach (var entry in category.Value)
				{
					sb.AppendFormat("{0}={1}\r\n", entry.Key, entry.Value);
				}
				sb.Append("\r\n");
			}
			try
			{
				File.WriteAllText(sPath, sb.ToString(), Encoding.Default);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private List<KeyValuePair<string, string>> Find(string sCategory)
		{
			return categories.FirstOrDefault(c => string.Equals(c.Key, sCategory, StringComparison.OrdinalIgnoreCase)).Value;
		}

		private static int IndexOf(List<KeyValuePair<string, string>> entries, string sKey)
		{
			return entries.FindIndex(e => string.Equals(e.Key, sKey, StringComparison.OrdinalIgnoreCase));
		}

		public bool CategoryExist(string sCategory)
		{
			return Find(sCategory) != null;
		}

		/// <returns>false when the category is there already (it is kept as it is)</returns>
		public bool AddCategory(string sCategory)
		{
			if (CategoryExist(sCategory))
			{
				return false;
			}
			categories.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(sCategory, new List<KeyValuePair<string, string>>()));
			return true;
		}

		public string[] GetCategories()
		{
			return categories.Select(c => c.Key).ToArray();
		}

		/// <returns>the keys of the category, none when it is absent</returns>
		public string[] GetKeys(string sCategory)
		{
			var entries = Find(sCategory);
			return entries == null ? new string[0] : entries.Select(e => e.Key).ToArray();
		}

		/// <returns>the value, or null when the category or the key is absent</returns>
		public string GetValue(string sCategory, string sKey)
		{
			var entries = Find(sCategory);
			int i = entries == null ? -1 : IndexOf(entries, sKey);
			return i < 0 ? null : entries[i].Value;
		}

		/// <returns>false when the category is absent or already holds the key</returns>
		public bool AddValue(string sCategory, string sKey, string sValue)
		{
			var entries = Find(sCategory);
			if (entries == null || IndexOf(entries, sKey) >= 0)
			{
				return false;
			}
			entries.Add(new KeyValuePair<string, string>(sKey, sValue));
			return true;
		}

		public bool ModifyValue(string sCategory, string sKey, string sValue)
		{
			return ModifyValue(sCategory, sKey, sValue, false);
		}

		/// <param name="bCreate">adds the category and the key when they are absent</param>
		/// <returns>false when the key is absent and bCreate is false</returns>
		public bool ModifyValue(string sCategory, string sKey, string sValue, bool bCreate)
		{
			if (bCreate)
			{
				AddCategory(sCategory);
			}
			var entries = Find(sCategory);
			int i = entries == null ? -1 : IndexOf(entries, sKey);
			if (i >= 0)
			{
				entries[i] = new KeyValuePair<string, string>(entries[i].Key, sValue);
				return true;
			}
			return bCreate && AddValue(sCategory, sKey, sValue);
		}
	}
}
