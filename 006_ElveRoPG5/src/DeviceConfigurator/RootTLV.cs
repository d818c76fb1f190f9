using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.Build;
using ElveRo.PG5.DeviceConfigurator.Main;
using ElveRo.PG5.XMLTools;
using TreeListView;

namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// The media mapping of one device view: a row per module whose media (flags or registers) can
    /// be mapped (SlotTLVNode), holding per mapping block a base-address row (BaseAddressTLVNode)
    /// and a row per symbol (SymbolTLVNode), whose name, address, comment, scope and tag are edited
    /// in place. The rows keep the document and the property grid in step; the undo records of
    /// their edits call back here.
    /// </summary>
    public class RootTLV : TreeListView.TreeListView
    {
        public ViewFormMediaMapping viewFormMediaMapping;
        public ViewForm viewForm;
        public DevDocument document;

        public Brush moduleBackBrush = new SolidBrush(Color.FromArgb(225, 232, 245));
        public Brush baseAddsBackBrush = new SolidBrush(Color.FromArgb(250, 245, 215));
        public Brush symbolBackBrush = Brushes.White;
        public Brush dataTransferBackBrush = new SolidBrush(Color.FromArgb(235, 235, 235));
        public Brush readOnlyBackBrush = new SolidBrush(Color.FromArgb(242, 242, 242));
        public Brush errorBrush = Brushes.Red;

        /// <summary>
        /// The device is an E-line or IRM controller.
        /// </summary>
        public bool bIsEline;
        public bool bIsIrm;
        /// <summary>
        /// The media addresses are fixed by the device (E-line, IRM): each symbol's address is its
        /// block's base address plus its index, and an address can't be left empty.
        /// </summary>
        public bool bNeedFixAddress;
        /// <summary>
        /// The media are transferred as whole arrays (Ethernet remote IO), so a symbol's address and
        /// scope follow its block.
        /// </summary>
        public bool bNeedArrayTransfer;
        /// <summary>
        /// An empty base address is left to the build to allocate. The templates' IO handling needs
        /// numbers, so no device accepts it.
        /// </summary>
        public bool bAcceptDynamic;
        /// <summary>
        /// 0: the firmware transfers flags as whole blocks (the only transfer the templates' IO
        /// handling writes), so a flag symbol is addressed as its block's base symbol + index.
        /// </summary>
        public int FWVersionStat;

        /// <summary>
        /// A card is being moved; xMoveSlotSource is the slot it leaves.
        /// </summary>
        public bool bCardIsMoving;
        public XmlNode xMoveSlotSource;

        /// <summary>
        /// The lines (cells split at tabs) of a paste, with where they come from: an editor's text
        /// (so the type column is checked), whether a Public symbol becomes External, and the
        /// reason a check failed.
        /// </summary>
        public string[][] _prevValidateDataStringTable;
        public bool _prevValidateDataSourceSEdit;
        public bool _prevValidateDataStringChangeToExternal;
        public string _prevValidateDataStringStatusMessage;

        private readonly Dictionary<int, bool> expandedSlots = new Dictionary<int, bool>();

        public event EventHandler OnDisposed;
        public event EventHandler OnFirmwareVersionChange;

        public RootTLV(ViewFormMediaMapping viewFormMediaMapping, ViewForm viewForm)
        {
            this.viewFormMediaMapping = viewFormMediaMapping;
            this.viewForm = viewForm;
            this.document = viewForm.Document;

            Dock = DockStyle.Fill;
            NoButtonColumn = true;
            foreach (string sColumn in new string[] { "ColumnSymbol", "ColumnType", "ColumnAddress", "ColumnComment", "ColumnScope", "ColumnTag" })
            {
                Columns.Add(viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, sColumn), sColumn == "ColumnSymbol" ? 260 : 130);
            }

            Fill();
            // The commands of the selected rows, named as their undo records.
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Add(viewFormMediaMapping.languageManager.GetMessage("@Device_EnableMediaMapping"), null, (s, e) => SetMediaMappingEnable(true));
            ContextMenuStrip.Items.Add(viewFormMediaMapping.languageManager.GetMessage("@Device_DisableMediaMapping"), null, (s, e) => SetMediaMappingEnable(false));
            ContextMenuStrip.Items.Add(viewFormMediaMapping.languageManager.GetMessage("@Device_UpdateTypeOfSymbolsToFlag"), null, (s, e) => SetTypeOfSymbols(false));
            ContextMenuStrip.Items.Add(viewFormMediaMapping.languageManager.GetMessage("@Device_UpdateTypeOfSymbolsToRegister"), null, (s, e) => SetTypeOfSymbols(true));
            ContextMenuStrip.Items.Add(viewFormMediaMapping.languageManager.GetMessage("@Device_SetDefaultSymbolName"), null, (s, e) => SetDefaultSymbolNames());
            document.OnUpdateMediaMappingSpec += Document_OnUpdateMediaMappingSpec;
            document.OnFirmwareVersionChanged += Document_OnFirmwareVersionChanged;
        }

        public bool IsConstructing { get; private set; }

        /// <summary>
        /// Builds the rows from the document: one per slot whose module has media mappings.
        /// </summary>
        private void Fill()
        {
            IsConstructing = true;
            string sCategory = document.DeviceCategory;
            bIsEline = sCategory == DevDocument.sCONTROLLER_ELINE;
            bIsIrm = sCategory == DevDocument.sCONTROLLER_IRM;
            bNeedFixAddress = bIsEline || bIsIrm;
            bNeedArrayTransfer = sCategory == DevDocument.sCONTROLLER_ETHERNETRIO;

            BeginUpdate();
            foreach (SlotTLVNode slot in Nodes.OfType<SlotTLVNode>().ToList())
            {
                slot.Dispose();
            }
            Nodes.RemoveAll();
            XmlElement xDevice = document.GetDeviceElement();
            DevTool.xDeviceRoot = xDevice;
            List<XmlNode> slots = new List<XmlNode>();
            DevTool.GetMediaMappingSlotList(ref slots);
            foreach (XmlNode xSlot in slots)
            {
                XmlNode xObject = xSlot.SelectSingleNode("Object");
                DevTool.GetObjectId(null, xObject, true);
                SlotTLVNode slot = new SlotTLVNode(this, viewFormMediaMapping, viewForm, xObject, xSlot, xSlot.ParentNode.ParentNode.ParentNode);
                Nodes.Add(slot);
                bool bExpanded;
                slot.Expanded = !expandedSlots.TryGetValue(slot.idObject, out bExpanded) || bExpanded;
            }
            EndUpdate();
            IsConstructing = false;
        }

        private void Document_OnUpdateMediaMappingSpec(object sender, EventArgs e)
        {
            Fill();
        }

        private void Document_OnFirmwareVersionChanged(object sender, PropTool.PropToolEventArgs e)
        {
            if (OnFirmwareVersionChange != null)
            {
                OnFirmwareVersionChange(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                document.OnUpdateMediaMappingSpec -= Document_OnUpdateMediaMappingSpec;
                document.OnFirmwareVersionChanged -= Document_OnFirmwareVersionChanged;
                if (OnDisposed != null)
                {
                    OnDisposed(this, EventArgs.Empty);
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Keeps a slot row expanded or collapsed when the rows are built again.
        /// </summary>
        public void SetExpanded(int idObject, bool bExpanded)
        {
            expandedSlots[idObject] = bExpanded;
        }

        /// <returns>true when an address is a valid expression of the assembler</returns>
        public bool CheckExpression(string sExpression)
        {
            return Utils.CheckExpression(sExpression);
        }

        #region Rows

        private IEnumerable<SlotTLVNode> SlotNodes
        {
            get { return Nodes.OfType<SlotTLVNode>(); }
        }

        /// <returns>the slot row of that IO slot index, else the next one after it, else null</returns>
        public SlotTLVNode GetSymbolTLVNode(int slotIndex)
        {
            return SlotNodes.Where(s => s.slotIndex >= slotIndex).OrderBy(s => s.slotIndex).FirstOrDefault();
        }

        private SymbolTLVNode FindSymbol(SymbolLocation location)
        {
            SlotTLVNode slot = SlotNodes.FirstOrDefault(s => s.slotIndex == location.SlotIndex);
            return slot == null || slot.ChildNodes == null ? null : slot.ChildNodes.OfType<SymbolTLVNode>().FirstOrDefault(n => n.indexMediaMapping == location.MediaMappingIndex && n.indexSymbol == location.SymbolIndex);
        }

        private BaseAddressTLVNode FindBaseAddress(SymbolLocation location)
        {
            SlotTLVNode slot = SlotNodes.FirstOrDefault(s => s.slotIndex == location.SlotIndex);
            return slot == null || slot.ChildNodes == null ? null : slot.ChildNodes.OfType<BaseAddressTLVNode>().FirstOrDefault(n => n.indexMediaMapping == location.MediaMappingIndex);
        }

        private static int ChildIndex(SlotTLVNode slot, Node child)
        {
            return slot.ChildNodes.TakeWhile(n => n != child).Count();
        }

        private List<Node> SelectedNodes
        {
            get { return SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).OfType<Node>().ToList(); }
        }

        private List<SymbolTLVNode> SelectedSymbols
        {
            get { return SelectedNodes.OfType<SymbolTLVNode>().ToList(); }
        }

        /// <summary>
        /// Shows and selects the row of a symbol or base symbol, found by its name.
        /// </summary>
        public void FocusAndSelectSymbolDefinition(string sIOSymbolName)
        {
            foreach (SlotTLVNode slot in SlotNodes.Where(s => s.ChildNodes != null))
            {
                Node node = slot.ChildNodes.FirstOrDefault(n => (n is SymbolTLVNode || n is BaseAddressTLVNode) && string.Compare(n.Text, sIOSymbolName, true) == 0);
                if (node != null)
                {
                    FocusedNode = node;
                    Focus();
                    return;
                }
            }
        }

        #endregion

        #region Property grid

        /// <summary>
        /// The grid shows the properties of that slot of this view's device.
        /// </summary>
        public bool IsActivePropertyGridFromSlotFullPath(string sSlotFullPath)
        {
            MainForm mainForm = viewFormMediaMapping.mainForm;
            return mainForm.ActiveView == viewForm && mainForm.xmlPropertyGrid1.xPropManager.GetPropertyFromSlotFullPath(sSlotFullPath) != null;
        }

        /// <returns>a copy of the object with the property values the grid shows for its slot, null
        /// when the grid shows another slot</returns>
        public XmlNode GetObjectFilledWithPropertyGrid(XmlNode xObject)
        {
            return GetObjectFilledWithPropertyGrid(xObject, DevTool.GetSlotFullPathFromSlotNode(xObject.ParentNode));
        }

        public XmlNode GetObjectFilledWithPropertyGrid(XmlNode xObject, string sSlotFullPath)
        {
            if (!IsActivePropertyGridFromSlotFullPath(sSlotFullPath))
            {
                return null;
            }
            return GetObjectFilledWithPropertyGrid(xObject, viewFormMediaMapping.mainForm.xmlPropertyGrid1.xPropManager.CurrentProperties);
        }

        /// <returns>a copy of the object holding the property list xPropertyListRoot</returns>
        public XmlNode GetObjectFilledWithPropertyGrid(XmlNode xObject, XmlNode xPropertyListRoot)
        {
            XmlNode xFilled = xObject.CloneNode(true);
            XmlNode xList = xFilled.OwnerDocument.ImportNode(xPropertyListRoot, true);
            XmlNode xOld = xFilled.SelectSingleNode("PropertyList");
            if (xOld != null)
            {
                xFilled.ReplaceChild(xList, xOld);
            }
            else
            {
                xFilled.AppendChild(xList);
            }
            return xFilled;
        }

        #endregion

        #region Undo and redo of the rows' edits

        public void UndoUpdateBaseAddress(SymbolInfo symbolInfo, bool isModified)
        {
            SetBaseAddress(symbolInfo, symbolInfo.OldInfo);
            document.IsModified = isModified;
        }

        public void RedoUpdateBaseAddress(SymbolInfo symbolInfo)
        {
            SetBaseAddress(symbolInfo, symbolInfo.NewInfo);
        }

        private void SetBaseAddress(SymbolInfo symbolInfo, string sAddress)
        {
            BaseAddressTLVNode node = FindBaseAddress(symbolInfo);
            if (node != null)
            {
                node.SetBaseAddressSpec(sAddress);
            }
        }

        private void SetSymbol(SymbolInfo symbolInfo, string sValue, Action<SymbolTLVNode, string> set)
        {
            SymbolTLVNode node = FindSymbol(symbolInfo);
            if (node != null)
            {
                set(node, sValue);
            }
        }

        public void UndoUpdateSymbolName(SymbolInfo symbolInfo, bool isModified)
        {
            SetSymbol(symbolInfo, symbolInfo.OldInfo, (n, s) => n.SetSymbolName(s));
            document.IsModified = isModified;
        }

        public void RedoUpdateSymbolName(SymbolInfo symbolInfo)
        {
            SetSymbol(symbolInfo, symbolInfo.NewInfo, (n, s) => n.SetSymbolName(s));
        }

        public void UndoUpdateSymbolAddress(SymbolInfo symbolInfo, bool isModified)
        {
            SetSymbol(symbolInfo, symbolInfo.OldInfo, (n, s) => n.SetAddress(s));
            document.IsModified = isModified;
        }

        public void RedoUpdateSymbolAddress(SymbolInfo symbolInfo)
        {
            SetSymbol(symbolInfo, symbolInfo.NewInfo, (n, s) => n.SetAddress(s));
        }

        public void UndoUpdateSymbolComment(SymbolInfo symbolInfo, bool isModified)
        {
            SetSymbol(symbolInfo, symbolInfo.OldInfo, (n, s) => n.SetComment(s));
            document.IsModified = isModified;
        }

        public void RedoUpdateSymbolComment(SymbolInfo symbolInfo)
        {
            SetSymbol(symbolInfo, symbolInfo.NewInfo, (n, s) => n.SetComment(s));
        }

        public void UndoUpdateSymbolTag(SymbolInfo symbolInfo, bool isModified)
        {
            SetSymbol(symbolInfo, symbolInfo.OldInfo, (n, s) => n.SetTag(s));
            document.IsModified = isModified;
        }

        public void RedoUpdateSymbolTag(SymbolInfo symbolInfo)
        {
            SetSymbol(symbolInfo, symbolInfo.NewInfo, (n, s) => n.SetTag(s));
        }

        public void UndoUpdateSymbolScope(SymbolInfo symbolInfo, bool isModified)
        {
            SetSymbol(symbolInfo, symbolInfo.OldInfo, (n, s) => n.UpdateScope(s));
            document.IsModified = isModified;
        }

        public void RedoUpdateSymbolScope(SymbolInfo symbolInfo)
        {
            SetSymbol(symbolInfo, symbolInfo.NewInfo, (n, s) => n.UpdateScope(s));
        }

        #endregion

        #region Copy, cut, paste and delete of symbol definitions

        /// <summary>
        /// Copies the selected symbols as text, a line each: name, type, address, comment, scope
        /// and tag, separated by tabs.
        /// </summary>
        public void EditCopy_Click(object sender, EventArgs e)
        {
            List<SymbolTLVNode> symbols = SelectedSymbols;
            if (symbols.Count > 0)
            {
                Clipboard.SetText(string.Join("\r\n", symbols.Select(n => string.Join("\t", n.Text, n.cellType.Text, n.cellAddress.Text, n.cellComment.Text, n.cellScope.Text, n.cellTag.Text))));
            }
        }

        public void EditCut_Click(object sender, EventArgs e)
        {
            EditCopy_Click(sender, e);
            DeleteSelectedSymbols(true);
        }

        public void EditDelete_Click(object sender, EventArgs e)
        {
            DeleteSelectedSymbols(false);
        }

        private void DeleteSelectedSymbols(bool bCut)
        {
            List<SymbolDefinitionInfo> deleted = null;
            List<KeyValuePair<int, int>> groups = null;
            bool bWasModified = document.IsModified;
            foreach (SymbolTLVNode node in SelectedSymbols)
            {
                node.Delete(ref deleted, ref groups);
            }
            if (deleted != null)
            {
                viewForm.HistoryStack.AddAction(new ActionDeleteSymbolDefinitions(deleted, groups, bCut, bWasModified, UndoDeleteSymbolDefinitions, RedoDeleteSymbolDefinitions));
            }
        }

        private void UndoDeleteSymbolDefinitions(List<SymbolDefinitionInfo> symbols, bool isModified)
        {
            foreach (SymbolDefinitionInfo symbol in symbols)
            {
                SymbolTLVNode node = FindSymbol(symbol);
                if (node != null)
                {
                    node.SetSymbolSpec(symbol.Name, symbol.Address, symbol.Comment, symbol.Scope, symbol.Tag, "1");
                }
            }
            document.IsModified = isModified;
        }

        private void RedoDeleteSymbolDefinitions(List<SymbolDefinitionInfo> symbols, List<KeyValuePair<int, int>> groups)
        {
            List<SymbolDefinitionInfo> deleted = null;
            List<KeyValuePair<int, int>> deletedGroups = null;
            foreach (SymbolDefinitionInfo symbol in symbols)
            {
                SymbolTLVNode node = FindSymbol(symbol);
                if (node != null)
                {
                    node.Delete(ref deleted, ref deletedGroups);
                }
            }
        }

        /// <summary>
        /// Pastes the lines of the clipboard's text into the focused symbol and the ones after
        /// it, a line each (the columns as EditCopy_Click writes them), once all lines are checked.
        /// </summary>
        public void EditPast_Click(object sender, EventArgs e)
        {
            SymbolTLVNode node = FocusedNode as SymbolTLVNode;
            string sText = Clipboard.GetText();
            if (node == null || string.IsNullOrEmpty(sText))
            {
                return;
            }
            _prevValidateDataStringTable = sText.Replace("\r\n", "\n").TrimEnd('\n').Split('\n').Select(l => l.Split('\t')).ToArray();
            _prevValidateDataSourceSEdit = true;
            _prevValidateDataStringChangeToExternal = false;
            _prevValidateDataStringStatusMessage = null;
            int iChild = ChildIndex(node.slotTLVNode, node);
            if (!node.ValidateDataStringPerLine(0, 0, iChild))
            {
                viewFormMediaMapping.mainForm.SetStatusBarMessage(_prevValidateDataStringStatusMessage, true);
                return;
            }
            bool bWasModified = document.IsModified;
            List<SymbolDefinitionModificationInfo> changes = null;
            node.WriteDataStringPerLine(0, 0, iChild, ref changes);
            if (changes != null)
            {
                viewForm.HistoryStack.AddAction(new ActionPasteSymbolDefinitions(changes, bWasModified, UndoPasteSymbolDefinitions, RedoPasteSymbolDefinitions));
            }
        }

        private void UndoPasteSymbolDefinitions(List<SymbolDefinitionModificationInfo> changes, bool isModified)
        {
            foreach (SymbolDefinitionModificationInfo change in changes)
            {
                SymbolTLVNode node = FindSymbol(change);
                if (node != null)
                {
                    node.SetSymbolSpec(change.OldName, change.OldAddress, change.OldComment, change.OldScope, change.OldTag, "1");
                }
            }
            document.IsModified = isModified;
        }

        private void RedoPasteSymbolDefinitions(List<SymbolDefinitionModificationInfo> changes)
        {
            foreach (SymbolDefinitionModificationInfo change in changes)
            {
                SymbolTLVNode node = FindSymbol(change);
                if (node != null)
                {
                    node.SetSymbolSpec(change.Name, change.Address, change.Comment, change.Scope, change.Tag, "1");
                }
            }
        }

        /// <summary>
        /// Checks the lines of a paste that go past the last row of a slot in the next slot's rows.
        /// </summary>
        public bool ValidateDataStringPerLineNextSlot(int startColumn, int currentLine, int slotIndex)
        {
            SlotTLVNode slot = GetSymbolTLVNode(slotIndex);
            SymbolTLVNode first = slot == null || slot.ChildNodes == null ? null : slot.ChildNodes.OfType<SymbolTLVNode>().FirstOrDefault();
            return first == null || first.ValidateDataStringPerLine(startColumn, currentLine, ChildIndex(slot, first));
        }

        /// <summary>
        /// Writes the lines of a paste that go past the last row of a slot into the next slot's rows.
        /// </summary>
        public bool WriteDataStringPerLineNextSlot(int startColumn, int currentLine, int slotIndex, ref List<SymbolDefinitionModificationInfo> symbolDefinitionModificationInfoList)
        {
            SlotTLVNode slot = GetSymbolTLVNode(slotIndex);
            SymbolTLVNode first = slot == null || slot.ChildNodes == null ? null : slot.ChildNodes.OfType<SymbolTLVNode>().FirstOrDefault();
            return first == null || first.WriteDataStringPerLine(startColumn, currentLine, ChildIndex(slot, first), ref symbolDefinitionModificationInfoList);
        }

        #endregion

        #region Media mapping, media type and default names of the selected rows

        /// <summary>
        /// The mapping blocks of the selected rows, by slot row: every block of a selected slot
        /// row, the block of any other row.
        /// </summary>
        private Dictionary<SlotTLVNode, List<int>> SelectedBlocks()
        {
            Dictionary<SlotTLVNode, List<int>> blocks = new Dictionary<SlotTLVNode, List<int>>();
            foreach (Node node in SelectedNodes)
            {
                SlotTLVNode slot = node as SlotTLVNode ?? node.ParentNode as SlotTLVNode;
                if (slot == null)
                {
                    continue;
                }
                if (!blocks.ContainsKey(slot))
                {
                    blocks[slot] = new List<int>();
                }
                IEnumerable<int> indexes = node == slot ? Enumerable.Range(0, slot.bMediaMappinEnabled.Count) : new int[] { (int)node.Tag };
                blocks[slot].AddRange(indexes.Except(blocks[slot]).ToList());
            }
            return blocks;
        }

        private SlotTLVNode FindSlot(int slotIndex)
        {
            return SlotNodes.FirstOrDefault(s => s.slotIndex == slotIndex);
        }

        private static void AddBlock(Dictionary<int, List<int>> blocks, int slotIndex, int indexMediaMapping)
        {
            if (!blocks.ContainsKey(slotIndex))
            {
                blocks[slotIndex] = new List<int>();
            }
            blocks[slotIndex].Add(indexMediaMapping);
        }

        /// <summary>
        /// Enables or disables the media mapping of the selected blocks whose template lets it
        /// change; the rows are built again from the document.
        /// </summary>
        public void SetMediaMappingEnable(bool bEnable)
        {
            bool bWasModified = document.IsModified;
            Dictionary<int, List<int>> changed = new Dictionary<int, List<int>>();
            foreach (KeyValuePair<SlotTLVNode, List<int>> block in SelectedBlocks())
            {
                string sObjectName = DevTool.GetObjectFromObjectId(document.XmlDoc, block.Key.idObject.ToString()).Attributes["name"].Value;
                foreach (int i in block.Value)
                {
                    bool bChanged;
                    if (!document.ObjectManager.IsPropertyReadOnly(sObjectName, "mediamapping" + i, "enabledmediamapping" + i)
                        && block.Key.SetMediaMappingEnable(bEnable, i, out bChanged) && bChanged)
                    {
                        AddBlock(changed, block.Key.slotIndex, i);
                    }
                }
            }
            if (changed.Count > 0)
            {
                viewForm.HistoryStack.AddAction(bEnable
                    ? (ActionData)new ActionEnableMediaMapping(changed, bWasModified, UndoMediaMapping, RedoMediaMapping)
                    : new ActionDisableMediaMapping(changed, bWasModified, UndoMediaMapping, RedoMediaMapping));
                viewForm.UpdateAfterPropertiesChange();
            }
        }

        private void UndoMediaMapping(Dictionary<int, List<int>> mediaMappings, bool bEnable, bool isModified)
        {
            RedoMediaMapping(mediaMappings, bEnable);
            document.IsModified = isModified;
        }

        private void RedoMediaMapping(Dictionary<int, List<int>> mediaMappings, bool bEnable)
        {
            bool bChanged;
            foreach (KeyValuePair<int, List<int>> block in mediaMappings)
            {
                block.Value.ForEach(i => FindSlot(block.Key).SetMediaMappingEnable(bEnable, i, out bChanged));
            }
            viewForm.UpdateAfterPropertiesChange();
        }

        /// <summary>
        /// Maps the selected enabled blocks whose media type can change to registers, or to flags.
        /// </summary>
        public void SetTypeOfSymbols(bool bRegister)
        {
            bool bWasModified = document.IsModified;
            Dictionary<int, List<int>> changed = new Dictionary<int, List<int>>();
            foreach (KeyValuePair<SlotTLVNode, List<int>> block in SelectedBlocks())
            {
                foreach (int i in block.Value.Where(i => block.Key.bMediaMappinEnabled[i] && !block.Key.bTypeMediaRO[i]))
                {
                    if (block.Key.SetTypeMedia(bRegister ? "register" : "flag", i))
                    {
                        AddBlock(changed, block.Key.slotIndex, i);
                    }
                }
            }
            if (changed.Count > 0)
            {
                viewForm.HistoryStack.AddAction(new ActionUpdateTypeOfSymbols(changed, bRegister, bWasModified, UndoTypeOfSymbols, RedoTypeOfSymbols));
                viewForm.UpdateAfterPropertiesChange();
            }
        }

        private void UndoTypeOfSymbols(Dictionary<int, List<int>> mediaMappingList, bool bNewTypeIsRegister, bool isModified)
        {
            RedoTypeOfSymbols(mediaMappingList, !bNewTypeIsRegister);
            document.IsModified = isModified;
        }

        private void RedoTypeOfSymbols(Dictionary<int, List<int>> mediaMappingList, bool bRegister)
        {
            foreach (KeyValuePair<int, List<int>> block in mediaMappingList)
            {
                block.Value.ForEach(i => FindSlot(block.Key).SetTypeMedia(bRegister ? "register" : "flag", i));
            }
            viewForm.UpdateAfterPropertiesChange();
        }

        /// <summary>
        /// Gives the selected symbols (all of a selected slot row, a base-address row's block) the
        /// name their module's template gives them, numbered for the module's slot.
        /// </summary>
        public void SetDefaultSymbolNames()
        {
            bool bWasModified = document.IsModified;
            List<SymbolInfo> changed = new List<SymbolInfo>();
            List<Node> selected = SelectedNodes;
            foreach (SymbolTLVNode node in SlotNodes.Where(s => s.ChildNodes != null).SelectMany(s => s.ChildNodes.OfType<SymbolTLVNode>()).ToList())
            {
                SlotTLVNode slot = node.slotTLVNode;
                if (!selected.Any(n => n == node || n == slot || (n is BaseAddressTLVNode && n.ParentNode == slot && (int)n.Tag == node.indexMediaMapping)))
                {
                    continue;
                }
                string sDefault = slot.sDefaultSymbols[node.indexMediaMapping][node.indexSymbol * 3];
                if (slot.slotNumber >= 0)
                {
                    sDefault = Regex.Replace(sDefault, @"^IO\.Slot\d+\.", string.Format("IO.Slot{0}.", slot.slotNumber));
                }
                string sOld = node.Text;
                if (node.SetSymbolName(sDefault))
                {
                    changed.Add(new SymbolInfo(slot.slotIndex, node.indexMediaMapping, node.indexSymbol, sDefault, sOld));
                }
            }
            if (changed.Count > 0)
            {
                viewForm.HistoryStack.AddAction(new ActionSetDefaultSymbolName(changed, bWasModified, UndoSetDefaultSymbolName, RedoSetDefaultSymbolName));
            }
        }

        private void UndoSetDefaultSymbolName(List<SymbolInfo> symbolChangedList, bool isModified)
        {
            symbolChangedList.ForEach(symbolInfo => SetSymbol(symbolInfo, symbolInfo.OldInfo, (n, s) => n.SetSymbolName(s)));
            document.IsModified = isModified;
        }

        private void RedoSetDefaultSymbolName(List<SymbolInfo> symbolChangedList)
        {
            symbolChangedList.ForEach(symbolInfo => SetSymbol(symbolInfo, symbolInfo.NewInfo, (n, s) => n.SetSymbolName(s)));
        }

        #endregion

        #region Renumbering

        /// <summary>
        /// Asks for the first address of the flag and register inputs and outputs (RenumAddsForm),
        /// then renumbers.
        /// </summary>
        public void RenumberAddresses()
        {
            int[] counts = new int[4];
            int[] firsts = { -1, -1, -1, -1 };
            foreach (var block in MediaBlocks())
            {
                counts[block.Item3] += block.Item1.iNumberMedia[block.Item2];
                int iBase;
                if (int.TryParse(block.Item1.sBaseAddress[block.Item2], out iBase) && (firsts[block.Item3] < 0 || iBase < firsts[block.Item3]))
                {
                    firsts[block.Item3] = iBase;
                }
            }
            using (RenumAddsForm form = new RenumAddsForm())
            {
                form.HelpManager = viewFormMediaMapping.mainForm.helpManager;
                form.bAcceptDynamic = bAcceptDynamic && !bNeedFixAddress;
                form.AddressAssignment = bNeedFixAddress ? RenumAddsForm.AddressAssignmentType.fixedAssigned : RenumAddsForm.AddressAssignmentType.freelyDefinable;
                form.NumberOfFlagInput = counts[0];
                form.NumberOfFlagOutput = counts[1];
                form.NumberOfRegisterInput = counts[2];
                form.NumberOfRegisterOutput = counts[3];
                form.FirstFlagAddressInput = firsts[0];
                form.FirstFlagAddressOutput = firsts[1];
                form.FirstRegisterAddressInput = firsts[2];
                form.FirstRegisterAddressOutput = firsts[3];
                if (form.ShowDialog(viewForm) == DialogResult.OK)
                {
                    RenumberAddresses(new int[] { form.FirstFlagAddressInput, form.FirstFlagAddressOutput, form.FirstRegisterAddressInput, form.FirstRegisterAddressOutput }, form.AssignEachAddress);
                }
            }
        }

        /// <summary>
        /// Gives the enabled mapping blocks, in their rows' order, consecutive base addresses: those
        /// of flag inputs from firsts[0], flag outputs from firsts[1], register inputs from
        /// firsts[2], register outputs from firsts[3] (-1: left empty). With bAssignEachAddress each
        /// register symbol also gets its address, base + index (a flag's is its block's base symbol
        /// + index). Each change is undone on its own.
        /// </summary>
        public void RenumberAddresses(int[] firsts, bool bAssignEachAddress)
        {
            int[] next = (int[])firsts.Clone();
            foreach (var block in MediaBlocks())
            {
                SlotTLVNode slot = block.Item1;
                int i = block.Item2;
                string sBase = next[block.Item3] < 0 ? string.Empty : next[block.Item3].ToString();
                BaseAddressTLVNode baseNode = slot.ChildNodes.OfType<BaseAddressTLVNode>().FirstOrDefault(n => n.indexMediaMapping == i);
                if (baseNode != null && sBase != slot.sBaseAddress[i])
                {
                    viewForm.HistoryStack.AddAction(new ActionUpdateSymbolBaseAddress(new SymbolInfo(slot.slotIndex, i, 0, sBase, slot.sBaseAddress[i]), document.IsModified, UndoUpdateBaseAddress, RedoUpdateBaseAddress));
                    baseNode.SetBaseAddressSpec(sBase);
                }
                if (bAssignEachAddress && next[block.Item3] >= 0 && slot.sTypeMedia[i] == "register")
                {
                    foreach (SymbolTLVNode symbol in slot.ChildNodes.OfType<SymbolTLVNode>().Where(n => n.indexMediaMapping == i).ToList())
                    {
                        string sAddress = (next[block.Item3] + symbol.indexSymbol).ToString();
                        string sOld = slot.sAddress[i][symbol.indexSymbol * 3];
                        if (sAddress != sOld)
                        {
                            viewForm.HistoryStack.AddAction(new ActionUpdateSymbolAddress(new SymbolInfo(slot.slotIndex, i, symbol.indexSymbol, sAddress, sOld), document.IsModified, UndoUpdateSymbolAddress, RedoUpdateSymbolAddress));
                            symbol.SetAddress(sAddress);
                        }
                    }
                }
                if (next[block.Item3] >= 0)
                {
                    next[block.Item3] += slot.iNumberMedia[i];
                }
            }
        }

        /// <summary>
        /// The enabled mapping blocks: slot row, block index, and kind (0 flag inputs, 1 flag
        /// outputs, 2 register inputs, 3 register outputs).
        /// </summary>
        private IEnumerable<Tuple<SlotTLVNode, int, int>> MediaBlocks()
        {
            foreach (SlotTLVNode slot in SlotNodes.ToList())
            {
                for (int i = 0; i < slot.bMediaMappinEnabled.Count; i++)
                {
                    if (slot.bMediaMappinEnabled[i])
                    {
                        int kind = (slot.sTypeMedia[i] == "register" ? 2 : 0) + (slot.sDirectionMediaMapping[i] == "peripheraltomedia" ? 0 : 1);
                        yield return Tuple.Create(slot, i, kind);
                    }
                }
            }
        }

        #endregion
    }
}
