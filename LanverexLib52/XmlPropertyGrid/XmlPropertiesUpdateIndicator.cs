namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// Handed to a property's dialog: the dialog sets PropertyUpdated when it changed other
	/// properties of the list than the one it returns, so that the grid shows them anew.
	/// </summary>
	public class XmlPropertiesUpdateIndicator
	{
		public bool PropertyUpdated { get; set; }
	}
}
