namespace ElveRo.PG5.DeviceConfigurator.Main.Export
{
	using System.Xml;

	/// <summary>
	/// Formats the number of a slot for the export.
	/// </summary>
	internal interface ISlotNbFormatter
	{
		/// <summary>
		/// Returns the slot number text for the given slot node in the export.
		/// </summary>
		string GetSlotNb(XmlNode slotNode);
	}
}
