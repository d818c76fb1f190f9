using System;
using System.Xml;

namespace Lanverex
{
	/// <summary>
	/// Entries by index, and the whole file as XML.
	/// </summary>
	public partial class IniFile
	{
		/// <returns>the index of the entry in the section, or -1 if there is none of that name</returns>
		public int GetEntryIndex(int sectionIndex, string sEntry)
		{
			if (sectionIndex < 0 || sectionIndex >= m_sections.Count)
			{
				return -1;
			}
			return m_sections[sectionIndex].Keys.FindIndex(x => String.Compare(x, sEntry, StringComparison.OrdinalIgnoreCase) == 0);
		}

		/// <returns>the value of the entry, or "" if the section or the entry is absent</returns>
		public string GetEntryValue(int sectionIndex, int entryIndex)
		{
			if (sectionIndex < 0 || sectionIndex >= m_sections.Count || entryIndex < 0 || entryIndex >= m_sections[sectionIndex].Values.Count)
			{
				return "";
			}
			return m_sections[sectionIndex].Values[entryIndex];
		}

		/// <summary>
		/// The file as &lt;ini&gt;&lt;section&gt;&lt;name&gt;Section&lt;/name&gt;&lt;entry name="Key"&gt;Value&lt;/entry&gt;...
		/// </summary>
		public XmlDocument IniFile2XML()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement xIni = (XmlElement)doc.AppendChild(doc.CreateElement("ini"));
			foreach (Section section in m_sections)
			{
				XmlElement xSection = (XmlElement)xIni.AppendChild(doc.CreateElement("section"));
				xSection.AppendChild(doc.CreateElement("name")).AppendChild(doc.CreateTextNode(section.Name));
				for (int i = 0; i < section.Keys.Count; i++)
				{
					XmlElement xEntry = (XmlElement)xSection.AppendChild(doc.CreateElement("entry"));
					xEntry.SetAttribute("name", section.Keys[i]);
					xEntry.AppendChild(doc.CreateTextNode(section.Values[i]));
				}
			}
			return doc;
		}
	}
}
