/*
 * Collects the tree nodes the user has selected and answers two questions about them: which online
 * symbols the selection stands for, and a summary of their kinds, writability and display formats.
 * Nodes are added one at a time. When only slots are selected, GetSelectedSymbols returns every
 * symbol of those slots; otherwise it returns only the directly selected symbol nodes and drops
 * any slot nodes. GetSelectionInfo walks the same nodes, goes into slot children only when the
 * whole selection is slots, and raises flags in a SelectionInfo whose Only* properties combine
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.formatter;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.treelistview;
using TreeListView;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.helper
{
    public class NodeSelection
    {
        /// <summary>
        /// Created in the constructor. Order follows the Add calls, and duplicates are kept.
        /// </summary>
        private readonly List<Node> _selectedNodes;

        internal bool NoneSelected
        {
            get { return _selectedNodes == null || _selectedNodes.Count <= 0; }
        }

        /// <summary>
        /// Returns true if no nodes of another type than SlotNode are present. True is also returned if no nodes are added.
        /// </summary>
        internal bool OnlySlots
        {
            get { return OnlyOneType(typeof (SlotNode)); }
        }

        internal NodeSelection()
        {
            _selectedNodes = new List<Node>();
        }

        internal void Add(Node selectedNode)
        {
            _selectedNodes.Add(selectedNode);
        }

        internal List<OnlineSymbol> GetSelectedSymbols()
        {
            // An empty selection counts as only slots, because All is true on an empty list, so it
            // takes the slot path.
            if (OnlySlots)
            {
                return GetSymbolsFromSlots();
            }

            return GetOnlySymbols();
        }

        private List<OnlineSymbol> GetOnlySymbols()
        {
            var symbols = new List<OnlineSymbol>();
            // In a mixed selection, slot nodes are skipped rather than expanded, so only the
            // directly selected symbols come back.
            foreach (Node selectedNode in _selectedNodes)
            {
                if (selectedNode is AbstractSymbolNode)
                {
                    var abstractSymbolNode = selectedNode as AbstractSymbolNode;
                    symbols.Add(abstractSymbolNode.Sym);
                }
            }
            return symbols;
        }

        private List<OnlineSymbol> GetSymbolsFromSlots()
        {
            var slotColl = new SlotCollection();
            foreach (Node selectedNode in _selectedNodes)
            {
                // Every node here is a SlotNode, since OnlySlots held. The type test only guards
                // the cast.
                if (selectedNode is SlotNode)
                {
                    var slotNode = selectedNode as SlotNode;
                    slotColl.Add(slotNode.Slot);
                }
            }
            return slotColl.GetAllSymbols();
        }

        internal SelectionInfo GetSelectionInfo()
        {
            var info = new SelectionInfo();
            // An empty selection returns every flag false, OnlySlots included, whereas the
            // OnlySlots property is true when no nodes are present.
            if (NoneSelected)
            {
                return info;
            }

            // This must be set before FillSelecitonInfo, because the recursion reads it to decide
            // whether to descend into slot children.
            info.OnlySlots = OnlyOneType(typeof (SlotNode));
            FillSelecitonInfo(info);

            return info;
        }

        private bool OnlyOneType(System.Type type)
        {
            // Compares exact runtime types, so subclasses of the given type do not match. The
            // result is true for an empty list.
            return _selectedNodes.All(node => node.GetType() == type);
        }

        private void FillSelecitonInfo(SelectionInfo info)
        {
            foreach (Node selectedNode in _selectedNodes)
            {
                FillSelectionInfoRec(info, selectedNode);
            }
        }

        /// <summary>
        /// Symbol nodes raise flags directly. Slot nodes count only through their children, and
        /// only when the whole selection is slots, so a slot in a mixed selection adds nothing.
        /// Flags are only ever set to true, so they accumulate across nodes.
        /// </summary>
        private void FillSelectionInfoRec(SelectionInfo info, Node selectedNode)
        {
            if (selectedNode is AbstractSymbolNode)
            {
                // A symbol node that is neither a flag nor a register still counts toward the
                // read-only and format flags.
                if (selectedNode is FlagNode)
                {
                    info.HasFlags = true;
                }
                else if (selectedNode is RegisterNode)
                {
                    info.HasRegisters = true;
                }

                OnlineSymbol onlineSymbol = (selectedNode as AbstractSymbolNode).Sym;
                if (!onlineSymbol.IsWritable)
                {
                    info.HasReadOnly = true;
                }

                // Hex and binary are tested as alternatives, and decimal is tested separately. A
                // formatter of none of these three types raises no format flag.
                if (onlineSymbol.Formatter is HexFormatter)
                {
                    info.HasHexFormat = true;
                }
                else if (onlineSymbol.Formatter is BinFormatter)
                {
                    info.HasBinFormat = true;
                }

                if (onlineSymbol.Formatter is DecFormatter)
                {
                    info.HasDecFormat = true;
                    // Each distinct decimal place among the selected decimal symbols raises its
                    // own flag, so SelectionInfo can tell a uniform place from a mix.
                    DecFormatter.DecimalPlace decimalPlace = (onlineSymbol.Formatter as DecFormatter).DecimalPoint;
                    if (decimalPlace == DecFormatter.DecimalPlace.Zero)
                    {
                        info.HasDecZero = true;
                    }
                    else if (decimalPlace == DecFormatter.DecimalPlace.One)
                    {
                        info.HasDecOne = true;
                    }
                    else if (decimalPlace == DecFormatter.DecimalPlace.Two)
                    {
                        info.HasDecTwo = true;
                    }
                    else if (decimalPlace == DecFormatter.DecimalPlace.Three)
                    {
                        info.HasDecThree = true;
                    }
                }
            }
            else if (selectedNode is SlotNode)
            {
                if (selectedNode.ChildNodes != null)
                {
                    if (info.OnlySlots)
                    {
                        // Each child gets its own recursive call: symbol children take the branch
                        // above, and slot children would descend further.
                        for (int i = 0; i < selectedNode.ChildNodes.Count; i++)
                        {
                            FillSelectionInfoRec(info, selectedNode.ChildNodes[i]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Summary of a selection. All flags start false, and each Has* flag records whether at least
    /// one selected symbol has that property.
    /// </summary>
    public class SelectionInfo
    {
        internal bool OnlySlots { get; set; }
        internal bool HasReadOnly { get; set; }
        internal bool HasFlags { get; set; }
        internal bool HasRegisters { get; set; }
        internal bool HasDecFormat { get; set; }
        internal bool HasHexFormat { get; set; }
        internal bool HasBinFormat { get; set; }
        internal bool HasDecZero { get; set; }
        internal bool HasDecOne { get; set; }
        internal bool HasDecTwo { get; set; }
        internal bool HasDecThree { get; set; }

        /// <summary>
        /// Each Only* value is true when exactly one of its related flags is set. For example,
        /// decimal and hex symbols together make both OnlyDecFormat and OnlyHexFormat false, and
        /// with no flag set all of them are false.
        /// </summary>
        internal bool OnlyDecFormat { get { return HasDecFormat && !HasHexFormat && !HasBinFormat; } }
        internal bool OnlyHexFormat { get { return !HasDecFormat && HasHexFormat && !HasBinFormat; } }
        internal bool OnlyBinFormat { get { return !HasDecFormat && !HasHexFormat && HasBinFormat; } }
        /// <summary>
        /// A selection without decimal symbols leaves every OnlyDec* false.
        /// </summary>
        internal bool OnlyDecZero { get { return HasDecZero && !HasDecOne && !HasDecTwo && !HasDecThree; } }
        internal bool OnlyDecOne { get { return !HasDecZero && HasDecOne && !HasDecTwo && !HasDecThree; } }
        internal bool OnlyDecTwo { get { return !HasDecZero && !HasDecOne && HasDecTwo && !HasDecThree; } }
        internal bool OnlyDecThree { get { return !HasDecZero && !HasDecOne && !HasDecTwo && HasDecThree; } }
    }
}
