using System.ComponentModel;
using System.Drawing;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// The text a font property keeps in the XML: the invariant form of the font converter, such
	/// as "Arial, 8pt, style=Bold".
	/// </summary>
	public static class FontPropConverter
	{
		private static readonly TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));

		/// <exception cref="System.Exception">the text names no font</exception>
		public static Font FontObjectFromString(string sFont)
		{
			return (Font)converter.ConvertFromInvariantString(sFont);
		}

		internal static string FontToString(Font font)
		{
			return converter.ConvertToInvariantString(font);
		}
	}
}
