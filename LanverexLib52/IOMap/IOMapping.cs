namespace ElveRo.PG5.IOMap
{
	/// <summary>
	/// How one IO of a module is mapped to the controller's media: the slot and module, the IO's
	/// number in the module, and the symbol, media type ("F" flag, "R" register), address, comment
	/// and tags it is mapped to.
	/// </summary>
	public class IOMapping
	{
		public string SlotFullPath;
		public string Module;
		public int IONumber;
		public string Symbol;
		public string MediaType;
		public string Address;
		public string Comment;
		public string Tags;
	}
}
