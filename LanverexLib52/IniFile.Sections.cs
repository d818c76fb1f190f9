using System;
using System.IO;
using System.Text;

namespace Lanverex
{
	/// <summary>
	/// Changing and writing an INI file read into memory.
	/// </summary>
	public partial class IniFile
	{
		/// <summary>
		/// Sets the value of the entry, adding the section and the entry when they are absent.
		/// </summary>
		public void SetEntryValue(string sSection, string sEntry, string sValue)
		{
			int index = GetSectionIndex(sSection);
			if (index < 0)
			{
				m_sections.Add(new Section { Name = sSection });
				index = m_sections.Count - 1;
			}
			Section section = m_sections[index];
			int i = section.Keys.FindIndex(x => String.Compare(x, sEntry, StringComparison.OrdinalIgnoreCase) == 0);
			if (i < 0)
			{
				section.Keys.Add(sEntry);
				section.Values.Add(sValue);
			}
			else
			{
				section.Values[i] = sValue;
			}
		}

		/// <returns>the index of the new section</returns>
		public int AddSection(string sSection)
		{
			m_sections.Add(new Section { Name = sSection });
			return m_sections.Count - 1;
		}

		public void RemoveSection(int sectionIndex)
		{
			m_sections.RemoveAt(sectionIndex);
		}

		public int GetNumSections()
		{
			return m_sections.Count;
		}

		public string GetSectionName(int sectionIndex)
		{
			return m_sections[sectionIndex].Name;
		}

		public int GetNumEntries(int sectionIndex)
		{
			return m_sections[sectionIndex].Keys.Count;
		}

		/// <returns>the index of the entry in the section, or -1 if there is none of that name</returns>
		public int GetEntryIndex(int sectionIndex, string sEntry)
		{
			return sectionIndex < 0 ? -1 : m_sections[sectionIndex].Keys.FindIndex(x => String.Compare(x, sEntry, StringComparison.OrdinalIgnoreCase) == 0);
		}

		public string GetEntryName(int sectionIndex, int entryIndex)
		{
			return m_sections[sectionIndex].Keys[entryIndex];
		}

		/// <returns>the value of the entry, or "" if the section or the entry is absent</returns>
		public string GetEntryValue(int sectionIndex, int entryIndex)
		{
			return sectionIndex < 0 || entryIndex < 0 ? "" : m_sections[sectionIndex].Values[entryIndex];
		}

		/// <summary>
		/// Sets the value of the entry of the section, adding the entry when it is absent.
		/// </summary>
		public void SetEntryValue(int sectionIndex, string sEntry, string sValue)
		{
			SetEntryValue(m_sections[sectionIndex].Name, sEntry, sValue);
		}

		public void SetEntryValue(int sectionIndex, int entryIndex, string sValue)
		{
			m_sections[sectionIndex].Values[entryIndex] = sValue;
		}

		/// <returns>false if the file can't be written</returns>
		public bool Write(string sFilePath)
		{
			StringBuilder sb = new StringBuilder();
			foreach (Section section in m_sections)
			{
				sb.AppendFormat("[{0}]\r\n", section.Name);
				for (int i = 0; i < section.Keys.Count; i++)
				{
					sb.AppendFormat("{0}={1}\r\n", section.Keys[i], section.Values[i]);
				}
			}
			try
			{
				File.WriteAllText(sFilePath, sb.ToString(), Encoding.Default);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
