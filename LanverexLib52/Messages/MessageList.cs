using System.Collections.Generic;

namespace ElveRo.PG5.Messages
{
	/// <summary>
	/// The messages a check of a device gives, one text each.
	/// </summary>
	public class MessageList : List<string>
	{
	}
}
