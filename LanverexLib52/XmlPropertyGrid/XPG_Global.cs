namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// Names of the property grid: the device's own slot and object, and its firmware properties.
	/// </summary>
	public static class XPG_Global
	{
		public const string sPROP_THIS = "this";
		public const string sPROP_FIRMWARE = "firmware";
		public const string sPROP_FIRMWAREVERSION = "firmwareversion";
	}
}
