/*
 * Copies the sections held in memory into an XmlDocument: an ini root, one section element per
 * section with a name child, and one entry element per key, holding the key as its name attribute
 * and the value as its text.
 */
using System.Xml;

namespace Lanverex
{
	/// <summary>
	/// The whole file as XML.
	/// </summary>
	public partial class IniFile
	{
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
					// Attribute values and text nodes are escaped when the document is saved, so
					// keys or values containing '<' or '&' still give well-formed XML.
					xEntry.SetAttribute("name", section.Keys[i]);
					xEntry.AppendChild(doc.CreateTextNode(section.Values[i]));
				}
			}
			return doc;
		}
	}
}
