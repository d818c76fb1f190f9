using System.Collections.Generic;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// One element of a document's body: its primitives, printed one below the other.
	/// </summary>
	public class PrintElement
	{
		internal readonly List<IPrintPrimitive> primitives = new List<IPrintPrimitive>();

		public void AddPrimitive(IPrintPrimitive primitive)
		{
			primitives.Add(primitive);
		}
	}

	/// <summary>
	/// A body element whose primitives are the rows of one table (PrimitiveTreeRow).
	/// </summary>
	public class PrintElementTable : PrintElement
	{
	}
}
