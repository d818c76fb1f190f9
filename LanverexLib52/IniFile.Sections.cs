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
