using System.Windows.Forms;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.treelistview
{
    /// <summary>
    /// Base class for symbol nodes that will be added into the treelistview control.
    /// Holds an onlineSymbol and the appropriate features for navigating through a
    /// symbol group.
    /// </summary>
    internal abstract class AbstractSymbolNode : TreeListView.Node, IUpdate
    {
        protected internal OnlineSymbol Sym { get; private set; }

        protected internal IRootView RootView { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="onlineSymbol"></param>
        /// <param name="rootView"></param>
        protected AbstractSymbolNode(OnlineSymbol onlineSymbol, IRootView rootView)
                : base(onlineSymbol.Name)
        {
            Sym = onlineSymbol;
            RootView = rootView;
        }

        /// <summary>
        /// This enumeration declares the column indexes that matche the form.
        /// </summary>
        protected enum CellIdexes
        {
            /// <summary>
            /// Numbering starts at 1, not 0.
            /// </summary>
            SymbolName = 1,
            Address = 2,
            Value = 3,
            WriteValue = 4
        }

        /// <summary>
        /// Gets called when the symbol node has gotten a new value. Needs to be implemented
        /// in the derived classes.
        /// </summary>
        public abstract void Update();
    }
}
