namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.treelistview
{
	/// <summary>
	/// Summary description for IUpdate.
	/// </summary>
	internal interface IUpdate
	{
		/// <summary>
		/// Called to make the implementer refresh itself.
		/// </summary>
		void Update();
	}
}
