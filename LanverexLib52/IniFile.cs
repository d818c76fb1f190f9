using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Lanverex
{
	/// <summary>
	/// An INI file read into memory: sections by index, entries by name. Section and entry names
	/// compare without case; an absent entry gives "".
	/// </summary>
	public partial class IniFile
	{
		private class Section
		{
			public string Name;
			public List<string> Keys = new List<string>();
			public List<string> Values = new List<string>();
		}

		private List<Section> m_sections = new List<Section>();

		public IniFile()
		{
		}

		/// <summary>
		/// Reads the file; lines are "[Section]", "Key=Value" or comments starting with ';'.
		/// </summary>
		/// <returns>false if the file can't be read</returns>
		public bool Read(string sFilePath)
		{
			m_sections.Clear();
			string[] lines;
			try
			{
				lines = File.ReadAllLines(sFilePath, Encoding.Default);
			}
			catch (Exception)
			{
				return false;
			}

			Section section = null;
			foreach (string sLine in lines)
			{
				string s = sLine.Trim();
				if (s.Length == 0 || s[0] == ';')
				{
					continue;
				}
				if (s[0] == '[' && s.IndexOf(']') > 0)
				{
					section = new Section();
					section.Name = s.Substring(1, s.IndexOf(']') - 1).Trim();
					m_sections.Add(section);
					continue;
				}
				int pos = s.IndexOf('=');
				if (section == null || pos <= 0)
				{
					continue;
				}
				section.Keys.Add(s.Substring(0, pos).Trim());
				section.Values.Add(s.Substring(pos + 1).Trim());
			}
			return true;
		}

		/// <returns>the index of the section, or -1 if there is none of that name</returns>
		public int GetSectionIndex(string sSection)
		{
			return m_sections.FindIndex(x => String.Compare(x.Name, sSection, StringComparison.OrdinalIgnoreCase) == 0);
		}

		/// <returns>the value of the entry, or "" if the section or the entry is absent</returns>
		public string GetEntryValue(int sectionIndex, string sEntry)
		{
			if (sectionIndex < 0 || sectionIndex >= m_sections.Count)
			{
				return "";
			}
			Section section = m_sections[sectionIndex];
			int i = section.Keys.FindIndex(x => String.Compare(x, sEntry, StringComparison.OrdinalIgnoreCase) == 0);
			return i < 0 ? "" : section.Values[i];
		}
	}
}
