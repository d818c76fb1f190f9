using System.Collections.Generic;

namespace ElveRo.PG5.PropertyHandling
{
	/// <summary>
	/// One property of an object in a slot: its category, name, type and value, and whether the
	/// template lets it be changed.
	/// </summary>
	public class Property
	{
		public string Category;
		public string Name;
		public string Type;
		public string Value;
		public bool ReadOnly;
	}

	/// <summary>
	/// The properties of an object in a slot, in the order of its template.
	/// </summary>
	public class PropertyList : List<Property>
	{
	}
}
