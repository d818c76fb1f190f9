/*
 * A view contract for online symbols: it fills a tree from slots, refreshes symbols and the
 * context menu, reports the selected nodes and raises SymbolCommand.
 */
namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues
{
	using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.helper;

	/// <summary>
	/// Summary description for OnlineSymbolView.
	/// </summary>
	internal interface IOnlineSymbolView
	{
		void UpdateSymbols();
		void UpdateContextMenu(SelectionInfo info);
		void FillTree(SlotCollection slots);
		NodeSelection GetSelectedNodes();

		event OnlineValueView.CommandEventHandler SymbolCommand;
	}
}
