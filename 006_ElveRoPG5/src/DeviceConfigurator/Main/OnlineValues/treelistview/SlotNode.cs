/*
 * Tree row for one slot, built with one child row per symbol in slot order. Flag symbols become
 * toggle rows and every other type becomes a register row. Expanding or collapsing the row stores
 * the new state on the slot and launches the visible symbols command through the root view. Update
 * refreshes every symbol child.
 */
using System;
using System.Drawing;
using TreeListView;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.treelistview
{
    internal class SlotNode : Node, IUpdate
    {
        private readonly IRootView _rootView;

        internal Slot Slot { get; private set; }

        internal SlotNode(Slot slot, IRootView rootView)
            : base(slot.Description)
        {
            Slot = slot;
            _rootView = rootView;

            BackBrush = new SolidBrush(Color.Moccasin);

            for (int i = 0; i < Slot.NbOfSymbols; i++)
            {
                OnlineSymbol onlineSymbol = Slot.GetSymbol(i);
                Node symbolNode;
                if (onlineSymbol.SymType == OnlineSymbol.Type.Flag)
                {
                    symbolNode = new FlagNode(onlineSymbol, rootView);
                }
                else
                {
                    symbolNode = new RegisterNode(onlineSymbol, rootView);
                }
                AddChildNode(symbolNode);
            }

            OnExpandCollapse += ExpandCollapse;
        }

        private void ExpandCollapse(object sender, EventArgs e)
        {
            // Only events sent by a SlotNode are handled. The expanded state is read from the
            // sender but stored on this node's own slot.
            var node = sender as SlotNode;
            if (node != null)
            {
                Slot.Expanded = node.Expanded;

                _rootView.OnLaunchCommand(typeof(VisibleSymbolsChangedCmd).FullName);
            }
        }

        public void Update()
        {
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                // Children that are not symbol nodes are skipped.
                var node = ChildNodes[i] as AbstractSymbolNode;
                if (node != null)
                {
                    node.Update();
                }
            }
        }
    }
}
