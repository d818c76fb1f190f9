namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.formatter
{
	/// <summary>
	/// Summary description for Formatter.
	/// </summary>
	internal interface IFormatter
	{
		/// <summary>
		/// FormatValue and GetValue convert in opposite directions, so a value should survive a
		/// round trip.
		/// </summary>
		string FormatValue(int value);
		int GetValue(string valueStr);
	}
}
