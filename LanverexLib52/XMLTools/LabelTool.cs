using System.Xml;

namespace ElveRo.PG5.XMLTools
{
	/// <summary>
	/// Keeps the IO addresses printed on a module's label (set in xLabel) in step with the module's
	/// base address: a label item with an "ioaddress" attribute n shows base address + n.
	/// </summary>
	public static class LabelTool
	{
		public static XmlElement xLabel;

		public static void UpdateLabelText(int baseAddress)
		{
			foreach (XmlElement xItem in xLabel.SelectNodes(".//Item[@ioaddress]"))
			{
				xItem.InnerText = (baseAddress + int.Parse(xItem.GetAttribute("ioaddress"))).ToString();
			}
		}
	}
}
