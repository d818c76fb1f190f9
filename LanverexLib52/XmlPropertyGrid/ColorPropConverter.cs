using System.Drawing;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// The text a color property keeps in the XML: a color name ("Red") or "#RRGGBB".
	/// </summary>
	public static class ColorPropConverter
	{
		/// <returns>the color of the text, defaultColor when the text names none</returns>
		public static Color ColorFromXmlText(string sColor, Color defaultColor)
		{
			try
			{
				return sColor.Trim().Length == 0 ? defaultColor : ColorTranslator.FromHtml(sColor.Trim());
			}
			catch (System.Exception)
			{
				return defaultColor;
			}
		}

		internal static string ColorToXmlText(Color color)
		{
			return ColorTranslator.ToHtml(color);
		}
	}
}
