/*
 * Represents one symbol of a slot's media mapping as a tree-list row with name, type, address,
 * comment, scope and tag cells. The values are read from and written to the parent SlotTLVNode's
 * parallel arrays. A render runs in a fixed order: the text setters fill each cell from the
 * arrays, SetEffectToCell picks editors and back brushes, and SetSymbolTLVForeBrushValidation
 * applies error colours last. Cell edits arrive through the Validate* delegates, which record undo
 * actions, push values into the slot node and render again. Range input such as "Motor1..3" and
 * pasted tables are spread over consecutive symbol nodes by the WriteDataStringPerLine overloads,
 * which walk the sibling nodes and then the next slot.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;

using TreeListView;
using ElveRo.PG5.DeviceConfigurator.Main;
using static ElveRo.PG5.XMLTools.PropTool;
using ElveRo.PG5.Build;

namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// Lives as long as its parent slot node. It subscribes to that node's events in the
    /// constructor and disposes itself when the slot raises OnDisposed. The IDisposable
    /// implementation releases those subscriptions and the cell validation delegates, and only the
    /// first call does any work.
    /// </summary>
    public class SymbolTLVNode : Node, IDisposable
    {
        /// <summary>
        /// Supplies the language manager and form name used to look up every localised error
        /// message the validators return.
        /// </summary>
        public ViewFormMediaMapping viewFormMediaMapping;
        /// <summary>
        /// Owner of the data: sSymbols, sAddress, sTypeMedia, bTypeMediaRO and related arrays are
        /// indexed by indexMediaMapping, and its rootTLV holds the shared document state, brushes
        /// and history stack.
        /// </summary>
        public SlotTLVNode slotTLVNode;
        /// <summary>
        /// Selects the media mapping group inside the slot and is the first index into sSymbols,
        /// sAddress, sTypeMedia and bTypeMediaRO.
        /// </summary>
        public int indexMediaMapping;
        /// <summary>
        /// Position of this symbol inside its media mapping. Each array row holds three strings per
        /// symbol, so symbol 2 reads entries 6, 7 and 8: name, comment and tag in sSymbols, and
        /// address, mask and scope in sAddress.
        /// </summary>
        public int indexSymbol;
        /// <summary>
        /// Column order is set by the order of cells.Add in InitializeComponent (type, address,
        /// comment, scope, tag), not by the order of these declarations.
        /// </summary>
        public Cell cellType;
        public Cell cellAddress;
        public Cell cellComment;
        public Cell cellTag;
        public Cell cellScope;

        #region Symbol Regular Expression 
        /// <summary>
        /// Splits one line of symbol input into optional numbered groups, each matched in any
        /// letter case. Group 1 is the name, which may not contain ';' or whitespace and may not
        /// end in '.'. Groups 2/3 hold an EQU, PEQU or EXTN keyword, groups 4/5 a media keyword
        /// such as R, F, I, O, T, C, K or DB, groups 6/7 the expression, and groups 8/9 a comment
        /// after ';'. Example: "Motor1..3 EQU R 100+1 ; valve 1" gives the name "Motor1..3",
        /// keyword "EQU", media "R", expression "100+1" and comment "valve 1".
        /// </summary>
        private static readonly Regex _regexSymbolExpression = new Regex(
            @"^([^; \s]*[^; \s\.])?(\s+([pP]?[eE][qQ][uU]|[eE][xX][tT][nN]))?(\s+([rR]|[rR] [fF][lL][oO][aA][tT]|[fF]|[fF] [vV][oO][lL]|[iI]|[oO]|[tT]|[cC]|[cC][oO][nN][sS][tT]|[kK]|[dD][bB]|[dD][bB] [rR][aA][mM]|[tT][eE][xX][tT]|[tT][eE][xX][tT] [rR][aA][mM]|[cC][oO][bB]|[bB][pP]|[fF][bB]|[sS][bB]|[xX][oO][bB]|[tT][rR]|[sS][tT]))?(\s+([^;\s]|[^;\s][^;]*[^;\s])?\s*)?(;\s*([^\s]|[^\s].*[^\s])?\s*)?$",
            RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Finds a "first..last" range suffix at the end of a name, where the first number is
        /// optional. "Motor1..3" gives 1 and 3, and "Pump..2" gives only 2.
        /// </summary>
        private static readonly Regex _regexSymbolEndWithDigital = new Regex(
            @"(\d+)?\.\.(\d+)$",
            RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Finds a trailing integer, with an optional sign, at the end of an expression, such as
        /// the "+1" of "100+1" or the whole of "-3".
        /// </summary>
        private static readonly Regex _regexExpressionEndWithDigital = new Regex(
            @"\s*(-|\+)?\s*(\d+)$",
            RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Finds the first run of digits in a comment that is followed only by non-digits up to the
        /// end; group 2 captures the trailing text up to its last non-blank character. "valve 1"
        /// captures "1", and "valve 2 open" captures "2" and " open".
        /// </summary>
        private static readonly Regex _regexCommentEndWithDigital = new Regex(
            @"(\d+)([^\d]*[^\s\d])?\s*$",
            RegexOptions.Compiled | RegexOptions.Singleline);
        #endregion
        /// <summary>
        /// Set at the end of Dispose so that later calls skip the teardown.
        /// </summary>
        private bool IsDisposed;
        /// <summary>
        /// Sets only the base node text. No cells, validators or event subscriptions are created on
        /// this path.
        /// </summary>
        private SymbolTLVNode(string text)
            : base(text)
        {
        }

        /// <summary>
        /// The slot's arrays must already hold entries for indexMediaMapping and indexSymbol,
        /// because InitializeComponent reads them at once to fill the cells.
        /// </summary>
        public SymbolTLVNode(SlotTLVNode slotTLVNode, ViewFormMediaMapping viewFormMediaMapping, int indexMediaMapping, int indexSymbol)
            : base("")
        {
            IsDisposed = false;
            this.viewFormMediaMapping = viewFormMediaMapping;
            this.slotTLVNode = slotTLVNode;
            this.indexMediaMapping = indexMediaMapping;
            this.Tag = this.indexMediaMapping; // Use to get correct indexIOHandling when using TreeView (ctrl+C / ctrl+V)
            this.indexSymbol = indexSymbol;
            // Must come after the field assignments, because InitializeComponent reads the slot
            // arrays through these indices.
            this.InitializeComponent();

            // Makes the slot's teardown dispose this node too, which detaches the handlers
            // attached below.
            this.slotTLVNode.OnDisposed += new EventHandler(this.DoDisposeSymbolTLVNode);
            // Only flag mappings follow firmware changes, because the displayed address and scope
            // of a flag depend on FWVersionStat.
            if (this.slotTLVNode.sTypeMedia[this.indexMediaMapping] == "flag")
            {
                this.slotTLVNode.rootTLV.OnFirmwareVersionChange += new EventHandler(this.DoFirmwareVersionChange);
            }

            // In fixed-address configurations each symbol's address is recomputed as base plus
            // indexSymbol whenever the slot's base address changes; see DoBaseAddressChange.
            if (this.slotTLVNode.rootTLV.bNeedFixAddress)
            {
                this.slotTLVNode.OnBaseAddressChange += new EventHandler(this.DoBaseAddressChange);
            }
        }
        /// <summary>
        /// Handler for the slot's OnDisposed event, so the node goes away with its slot.
        /// </summary>
        private void DoDisposeSymbolTLVNode(object sender, EventArgs e)
        {
            this.Dispose();
        }
        public event EventHandler OnDisposed;
        /// <summary>
        /// Reverses the constructor's subscriptions. Removing a newly created EventHandler works
        /// because delegates compare equal by target and method. Removing the firmware handler when
        /// it was never added has no effect, so that line does not check the media type.
        /// </summary>
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                this.slotTLVNode.OnDisposed -= new EventHandler(this.DoDisposeSymbolTLVNode);
                this.slotTLVNode.rootTLV.OnFirmwareVersionChange -= new EventHandler(this.DoFirmwareVersionChange);

                if (this.slotTLVNode.rootTLV.bNeedFixAddress)
                {
                    this.slotTLVNode.OnBaseAddressChange -= new EventHandler(this.DoBaseAddressChange);
                }

                // Clearing the ValidateMethod delegates drops the references the node and its
                // cells hold to this node's methods.
                this.ValidateMethod = null;
                this.cellType.ValidateMethod = null;
                this.cellAddress.ValidateMethod = null;
                this.cellComment.ValidateMethod = null;
                this.cellTag.ValidateMethod = null;
                this.cellScope.ValidateMethod = null;

                if (this.OnDisposed != null)
                    this.OnDisposed(this, new EventArgs());
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Wires one validator per editable column and creates the cells. The order of the
        /// cells.Add calls fixes the column order. InitializeText must run last because it writes
        /// to every cell.
        /// </summary>
        public void InitializeComponent()
        {
            this.ValidateMethod = ValidateSymbolName;

            this.cellType = this.cells.Add(String.Empty);
            this.cellType.ValidateMethod = ValidateType;
            this.cellAddress = this.cells.Add(String.Empty);
            this.cellAddress.ValidateMethod = ValidateAddress;
            this.cellComment = this.cells.Add(String.Empty);
            this.cellComment.ValidateMethod = ValidateComment;
            this.cellScope = this.cells.Add(String.Empty);
            this.cellScope.ValidateMethod = ValidateScope;
            this.cellTag = this.cells.Add(String.Empty);
            this.cellTag.ValidateMethod = ValidateTag;

            this.InitializeText();
        }

        /// <summary>
        /// Rebuilds the whole row from the slot arrays. SetEffectToCell resets every foreground
        /// brush, so SetSymbolTLVForeBrushValidation has to run after it or its error colours would
        /// be overwritten.
        /// </summary>
        public void InitializeText()
        {
            SetSymbolTLVText();
            SetSymbolTLVTypemediaText();
            SetSymbolTLVAddressText();
            SetSymbolTLVCommentText();
            // Returns the effective scope: any stored value other than "Public" comes back as
            // "External".
            string scope = SetSymbolTLVScopeText();
            SetSymbolTLVTagText();

            SetEffectToCell(scope);
            SetSymbolTLVForeBrushValidation();
        }

        private void SetSymbolTLVText()
        {
            // The name is the first of the three strings stored per symbol, at indexSymbol * 3.
            this.Text = this.slotTLVNode.sSymbols[this.indexMediaMapping][this.indexSymbol * 3];
        }

        private void SetSymbolTLVTypemediaText()
        {
            // Offers the two choices F and R in the combo box, separated by ';'.
            this.cellType.ComboBoxText = "F" + ";" + "R";
            switch (slotTLVNode.sTypeMedia[this.indexMediaMapping])
            {
                case "register": this.cellType.Text = "R"; break;
                case "flag": this.cellType.Text = "F"; break;
                // Any other stored type leaves the cell text unchanged and only writes a log line
                // that names this node.
                default: Program.Log("Error: The type '" + slotTLVNode.sTypeMedia[this.indexMediaMapping] + "' into the Item name='typemedia" + this.indexMediaMapping.ToString() + "' is not correct. See " + Text); break;
            }
        }

        private void SetSymbolTLVCommentText()
        {
            // The comment is the second string of the symbol's triple, at indexSymbol * 3 + 1.
            this.cellComment.Text = this.slotTLVNode.sSymbols[this.indexMediaMapping][this.indexSymbol * 3 + 1];
        }

        private void SetSymbolTLVTagText()
        {
            // The tag is the third string of the triple, at indexSymbol * 3 + 2.
            this.cellTag.Text = this.slotTLVNode.sSymbols[this.indexMediaMapping][this.indexSymbol * 3 + 2];
        }

        /// <summary>
        /// Counts case-insensitive matches of the name over every string of every media mapping in
        /// the slot, comments and tags included. The node's own stored name is one match, so a
        /// count above one means some other entry has the same text; "MOTOR" and "motor" count as
        /// equal. An empty name is never a duplicate.
        /// </summary>
        private bool IsDuplicateSymbol(string symbol)
        {
            if (String.IsNullOrEmpty(symbol))
                return false;
            
            int counter = 0;
            foreach (string[] symbols in this.slotTLVNode.sSymbols)
            {
                foreach(string s in symbols)
                {
                    if (String.Compare(s, symbol, StringComparison.OrdinalIgnoreCase) == 0)
                        ++counter;
                }
            }
            return counter > 1;
        }

        /// <summary>
        /// Applies error colours on top of the defaults set by SetEffectToCell. The name, the
        /// address and the tag each get rootTLV.errorBrush when their own check fails.
        /// </summary>
        private void SetSymbolTLVForeBrushValidation()
        {
            // A duplicate name, or one that Sasm52.PcdIsSymbolValid refuses, is shown in the error
            // colour; an empty name stays blue.
            if (IsDuplicateSymbol(this.Text))
            {
                this.ForeBrush = this.slotTLVNode.rootTLV.errorBrush;
            }
            else if (!String.IsNullOrEmpty(this.Text) && Sasm52.PcdIsSymbolValid(this.Text, true) != (int)Sasm52.SYMVALID.Symb_OK)
            {
               this.ForeBrush = this.slotTLVNode.rootTLV.errorBrush;
            }
            else
            {
                this.ForeBrush = Brushes.Blue;
            }
            // An empty address is not checked; for any other text, rootTLV.CheckExpression
            // decides.
            if (!String.IsNullOrEmpty(this.cellAddress.Text) && !this.slotTLVNode.rootTLV.CheckExpression(this.cellAddress.Text))
            {
                this.cellAddress.ForeBrush = this.slotTLVNode.rootTLV.errorBrush;
            }
            else
            {
                this.cellAddress.ForeBrush = SystemBrushes.WindowText;
            }
            int address;
            // When the name is empty, an address that is not a plain integer is marked as an error
            // even if CheckExpression accepted it. For example, "12" passes and "Base + 1" is
            // marked.
            if (String.IsNullOrEmpty(this.Text) && !Int32.TryParse(this.cellAddress.Text, out address))
            {
                this.cellAddress.ForeBrush = this.slotTLVNode.rootTLV.errorBrush;
            }
            // checkTag returns null when every word is valid, so a non-null result means the tag
            // has an error.
            if (!String.IsNullOrEmpty(this.cellTag.Text) && checkTag(this.cellTag.Text) != null)
            {
                this.cellTag.ForeBrush = this.slotTLVNode.rootTLV.errorBrush;
            }
            else
            {
                this.cellTag.ForeBrush = SystemBrushes.WindowText;
            }
        }

        /// <summary>
        /// Chooses what the address cell shows. The address is computed as base symbol plus index
        /// only for a flag mapping with no fixed address, FWVersionStat 0, and neither bIsEline nor
        /// bIsIrm set; for example, base "FBase" and symbol 3 show "FBase + 3". Every other case
        /// shows the stored address string.
        /// </summary>
        private void SetSymbolTLVAddressText()
        {
            if (!this.slotTLVNode.rootTLV.bNeedFixAddress)
            {
                if (this.slotTLVNode.rootTLV.FWVersionStat == 0)
                {
                    if (this.slotTLVNode.sTypeMedia[this.indexMediaMapping] == "flag")
                    {
                        if (!this.slotTLVNode.rootTLV.bIsEline && !this.slotTLVNode.rootTLV.bIsIrm)
                        {
                            this.cellAddress.Text = String.Format("{0} + {1}", this.slotTLVNode.sBaseSymbols[this.indexMediaMapping], this.indexSymbol);
                        }
                        else
                        {
                            this.cellAddress.Text = this.slotTLVNode.sAddress[this.indexMediaMapping][this.indexSymbol * 3];
                        }
                    }
                    else
                    {
                        this.cellAddress.Text = this.slotTLVNode.sAddress[this.indexMediaMapping][this.indexSymbol * 3];
                    }
                }
                else
                {
                    this.cellAddress.Text = this.slotTLVNode.sAddress[this.indexMediaMapping][this.indexSymbol * 3];
                }
            }
            else
            {
                this.cellAddress.Text = this.slotTLVNode.sAddress[this.indexMediaMapping][this.indexSymbol * 3];
            }

            // An External symbol shows an empty address cell whatever the stored address holds;
            // the stored value is not changed.
            if (this.slotTLVNode.sAddress[this.indexMediaMapping][this.indexSymbol * 3 + 2] == "External")
            {
                this.cellAddress.Text = String.Empty;
            }
        }

        /// <summary>
        /// Sets the scope cell and returns the effective scope for SetEffectToCell. A flag with no
        /// fixed address under FWVersionStat 0 shows "Public" whatever is stored. Otherwise the
        /// stored scope is shown, and any value other than "Public", including an empty one, is
        /// returned as "External".
        /// </summary>
        private string SetSymbolTLVScopeText()
        {
            this.cellScope.ComboBoxText = "Public" + ";" + "External";
            if (!this.slotTLVNode.rootTLV.bNeedFixAddress &&
                this.slotTLVNode.rootTLV.FWVersionStat == 0 &&
                this.slotTLVNode.sTypeMedia[this.indexMediaMapping] == "flag")
            {
                this.cellScope.Text = "Public";
            }
            else
            {
                this.cellScope.Text = this.slotTLVNode.sAddress[this.indexMediaMapping][this.indexSymbol * 3 + 2];
                if (this.cellScope.Text != "Public")
                {
                    return "External";
                }
            }
            return this.cellScope.Text;
        }

        /// <summary>
        /// Resets the default foreground brushes, then picks editors and back brushes. Callers run
        /// SetSymbolTLVForeBrushValidation afterwards to restore the error colours.
        /// </summary>
        private void SetEffectToCell(string scope)
        {
            this.ForeBrush = Brushes.Blue;
            this.cellType.ForeBrush = SystemBrushes.WindowText;
            this.cellAddress.ForeBrush = SystemBrushes.WindowText;
            this.cellScope.ForeBrush = SystemBrushes.WindowText;
            this.cellComment.ForeBrush = Brushes.Green;
            this.cellTag.ForeBrush = SystemBrushes.WindowText;
            // The whole row is locked when the document is read-only, when addresses are fixed, or
            // when the symbol's mask entry (sAddress at indexSymbol * 3 + 1) is "0".
            if (this.slotTLVNode.rootTLV.document.ReadOnly || this.slotTLVNode.rootTLV.bNeedFixAddress
                || this.slotTLVNode.sAddress[this.indexMediaMapping][this.indexSymbol * 3 + 1] == "0")
            {
                this.Editor = Editor.None;
                this.cellType.Editor = Editor.None;
                this.cellAddress.Editor = Editor.None;
                this.cellScope.Editor = Editor.None;
                this.cellComment.Editor = Editor.None;
                this.cellTag.Editor = Editor.None;

                this.BackBrush = slotTLVNode.rootTLV.readOnlyBackBrush;
                this.cellType.BackBrush = slotTLVNode.rootTLV.readOnlyBackBrush;
                this.cellAddress.BackBrush = slotTLVNode.rootTLV.readOnlyBackBrush;
                this.cellScope.BackBrush = slotTLVNode.rootTLV.readOnlyBackBrush;
                this.cellComment.BackBrush = slotTLVNode.rootTLV.readOnlyBackBrush;
                this.cellTag.BackBrush = slotTLVNode.rootTLV.readOnlyBackBrush;
                return;
            }

            // bTypeMediaRO locks only the type column; the other cells follow the scope rules
            // below.
            if (this.slotTLVNode.bTypeMediaRO[this.indexMediaMapping] == true)
            {
                this.cellType.Editor = Editor.None;
                this.cellType.BackBrush = this.slotTLVNode.rootTLV.readOnlyBackBrush;
            }
            else
            {
                this.cellType.Editor = Editor.ComboBox;
                this.cellType.BackBrush = this.slotTLVNode.rootTLV.symbolBackBrush;
            }

            if (scope == "Public") // Public
            {
                this.Editor = Editor.Text;
                this.BackBrush = this.slotTLVNode.rootTLV.symbolBackBrush;
                // Because && binds tighter than ||, this reads as (FWVersionStat 0 and flag) or
                // bNeedArrayTransfer. Either case makes address and scope read-only. The first
                // case is also the one in which the address cell shows the computed "base + index"
                // text.
                if (
                    this.slotTLVNode.rootTLV.FWVersionStat == 0 &&
                    this.slotTLVNode.sTypeMedia[this.indexMediaMapping] == "flag" ||
                    this.slotTLVNode.rootTLV.bNeedArrayTransfer)
                {
                    this.cellAddress.Editor = Editor.None;
                    this.cellAddress.BackBrush = this.slotTLVNode.rootTLV.readOnlyBackBrush;

                    this.cellScope.Editor = Editor.None;
                    this.cellScope.BackBrush = this.slotTLVNode.rootTLV.readOnlyBackBrush;
                }
                else
                {
                    this.cellAddress.Editor = Editor.Text;
                    this.cellAddress.BackBrush = this.slotTLVNode.rootTLV.symbolBackBrush;

                    this.cellScope.Editor = Editor.ComboBox;
                    this.cellScope.BackBrush = this.slotTLVNode.rootTLV.symbolBackBrush;
                }

                this.cellComment.Editor = Editor.Text;
                this.cellComment.BackBrush = this.slotTLVNode.rootTLV.symbolBackBrush;

                this.cellTag.Editor = Editor.Text;
                this.cellTag.BackBrush = this.slotTLVNode.rootTLV.symbolBackBrush;

                // Reads the stored tag again, because the External branch blanks the tag cell and
                // a switch back to Public must show it again.
                SetSymbolTLVTagText();
            }
            else // External
            {
                this.Editor = Editor.Text;
                this.BackBrush = this.slotTLVNode.rootTLV.symbolBackBrush;

                // Only the cell is blanked; the tag stored in the slot is not changed here.
                this.cellTag.Text = "";

                this.cellAddress.Editor = Editor.None;
                this.cellAddress.BackBrush = this.slotTLVNode.rootTLV.readOnlyBackBrush;

                // Scope stays changeable for External symbols, except for flags under
                // FWVersionStat 0, whose scope display is forced to Public.
                if (
                    this.slotTLVNode.rootTLV.FWVersionStat == 0 &&
                    this.slotTLVNode.sTypeMedia[this.indexMediaMapping] == "flag")
                {
                    this.cellScope.Editor = Editor.None;
                    this.cellScope.BackBrush = this.slotTLVNode.rootTLV.readOnlyBackBrush;
                }
                else
                {
                    this.cellScope.Editor = Editor.ComboBox;
                    this.cellScope.BackBrush = this.slotTLVNode.rootTLV.symbolBackBrush;
                }

                // Comment and tag cannot be edited while the symbol is External.
                this.cellComment.Editor = Editor.None;
                this.cellComment.BackBrush = this.slotTLVNode.rootTLV.readOnlyBackBrush;

                this.cellTag.Editor = Editor.None;
                this.cellTag.BackBrush = this.slotTLVNode.rootTLV.readOnlyBackBrush;
            }
        }

        /// <summary>
        /// Simply remove this symbol.
        /// </summary>
        /// <param name="symbolDefinitionList"></param>
        /// <param name="mediaMappingGroupsWithPartialSymbolDefinition"></param>
        public void Delete(ref List<SymbolDefinitionInfo> symbolDefinitionList, ref List<KeyValuePair<int, int>> mediaMappingGroupsWithPartialSymbolDefinition)
        {
            // Only symbols whose mask entry is "1" are saved and cleared; any other symbol is left
            // as it is. The snapshot holds the displayed values, so an External symbol is saved
            // with an empty address.
            if (this.slotTLVNode.sAddress[this.indexMediaMapping][this.indexSymbol*3 + 1] == "1")
            {
                // Save initial symbol values.
                SymbolDefinitionInfo symbolDefinition = new SymbolDefinitionInfo(
                    this.slotTLVNode.slotIndex,
                    this.indexMediaMapping,
                    this.indexSymbol,
                    this.Text,
                    this.cellAddress.Text,
                    this.cellComment.Text,
                    this.cellScope.Text,
                    this.cellTag.Text);

                // Created when the caller passes null; through the ref parameter the caller's
                // variable receives the new list.
                if (symbolDefinitionList == null)
                {
                    symbolDefinitionList = new List<SymbolDefinitionInfo>();
                }
                symbolDefinitionList.Add(symbolDefinition);

                // Groups are keyed by slot index and media mapping index. Contains compares
                // KeyValuePair values field by field, so each group is added once however many of
                // its symbols are deleted.
                KeyValuePair<int, int> mediaMappingGroup = new KeyValuePair<int,int>(this.slotTLVNode.slotIndex, this.indexMediaMapping);
                if (mediaMappingGroupsWithPartialSymbolDefinition == null)
                {
                    mediaMappingGroupsWithPartialSymbolDefinition = new List<KeyValuePair<int, int>>();
                }
                if (!mediaMappingGroupsWithPartialSymbolDefinition.Contains(mediaMappingGroup))
                {
                    mediaMappingGroupsWithPartialSymbolDefinition.Add(mediaMappingGroup);
                }

                // Clear symbol values.
                this.SetSymbolSpec(String.Empty, String.Empty, String.Empty, "Public", String.Empty, "1");
            }
        }

        /// <summary>
        /// Writes name, comment and tag in one slot call, and address, mask and scope in another.
        /// It then refreshes every cell in the same order as InitializeText, passing the requested
        /// scope to SetEffectToCell. No undo action is recorded, and the result is true in every
        /// case.
        /// </summary>
        public bool SetSymbolSpec(
            string symbolName, string address, string comment, 
            string scope, string tag, string mask)
        {
            this.slotTLVNode.UpdateSymbolNameCommentTag(
                this.indexMediaMapping, this.indexSymbol,
                symbolName, comment, tag);

            this.slotTLVNode.UpdateSymbolAddressMaskScope(
                this.indexMediaMapping, this.indexSymbol,
                address, mask, scope);

            this.SetSymbolTLVText();
            this.SetSymbolTLVTypemediaText();
            this.SetSymbolTLVAddressText();
            this.SetSymbolTLVCommentText();
            this.SetSymbolTLVScopeText();
            this.SetSymbolTLVTagText();
            this.SetEffectToCell(scope); // scope
            this.SetSymbolTLVForeBrushValidation();

            return true;
        }
        /// <summary>
        /// Returns whatever UpdateSymbolName reports. Name and error colours are refreshed only
        /// when it succeeds.
        /// </summary>
        public bool SetSymbolName(string symbolName)
        {
            if (this.slotTLVNode.UpdateSymbolName(this.indexMediaMapping, this.indexSymbol, symbolName))
            {
                this.SetSymbolTLVText();
                this.SetSymbolTLVForeBrushValidation();
                return true;
            }
            return false;
        }
        public bool SetAddress(string address)
        {
            // Compares with the stored address, not the displayed text, so an unchanged value
            // causes no update. The result is true either way.
            if(this.slotTLVNode.sAddress[this.indexMediaMapping][this.indexSymbol*3] != address)
            {
                this.slotTLVNode.UpdateAddress(this.indexMediaMapping, this.indexSymbol, address);
                SetSymbolTLVAddressText();
            }
            return true;
        }
        /// <summary>
        /// The error colouring does not look at comments, so it is not run again here.
        /// </summary>
        public bool SetComment(string comment)
        {
            this.slotTLVNode.UpdateComment(this.indexMediaMapping, this.indexSymbol, comment);
            SetSymbolTLVCommentText();
            return true;
        }
        /// <summary>
        /// The tag feeds the error colouring through checkTag, so colours are refreshed after the
        /// update.
        /// </summary>
        public bool SetTag(string tag)
        {
            this.slotTLVNode.UpdateTag(this.indexMediaMapping, this.indexSymbol, tag);
            SetSymbolTLVTagText();
            SetSymbolTLVForeBrushValidation();
            return true;
        }

        /// <summary>
        /// Validates a typed name line, which may be spread over several symbols. A char Value
        /// comes from a key press: printable characters pass with null, and control characters are
        /// refused with an empty string. A string Value is parsed with _regexSymbolExpression.
        /// Usable parts are written from this node onward by the 13-parameter
        /// WriteDataStringPerLine; otherwise the whole trimmed text becomes this symbol's name.
        /// Returns null on success or a localised message.
        /// </summary>
        private string ValidateSymbolName(ref object Value, object Tag, int Index, bool bModified)
        {
            // Special case for the KeyPress event on the cell.
            if (Value.GetType() == typeof(char))
            {
                char key = (char)Value;
                if ((int)key >= (int)' ')
                {
                    return null; // Character allowed
                }
                else
                {
                    return ""; // Invalid character
                }
            }

            // Validate Message.
            string errorMessage = null;

            // Remove TAB and trim.
            string newSymbolDesc = ((string)Value).Replace('\t', ' ').Trim();
            // Writing back through the ref parameter hands the tab-free, trimmed text back to the
            // cell.
            Value = newSymbolDesc;
            string symbol = newSymbolDesc;

            Match regexMatch = _regexSymbolExpression.Match(symbol);
            // Holds the parsed parts. Null means "not given", so later steps leave that column as
            // it is, while an empty string means given but blank.
            int? firstSymbolIndex = null, lastSymbolIndex = null;
            string newScope = null, newMediaType = null;
            string address = null, commentStart = null, commentEnd = null;
            int? firstExpressionIndex = null, firstCommentIndex = null;
            // When the pattern does not match, every part stays null and the trimmed text is used
            // as the name as typed.
            if (regexMatch.Success)
            {
                // Process Symbol
                if (regexMatch.Groups[1].Success)
                {
                    symbol = regexMatch.Groups[1].Value;
                    Match regexSEDMatch = _regexSymbolEndWithDigital.Match(symbol);
                    // Range suffix: "Motor1..3" leaves the base "Motor" with first 1 and last 3,
                    // and "Pump..2" leaves "Pump" with only last 2.
                    if (regexSEDMatch.Success)
                    {
                        if (regexSEDMatch.Groups[1].Success)
                        {
                            firstSymbolIndex = Int32.Parse(regexSEDMatch.Groups[1].Value);
                        }
                        lastSymbolIndex = Int32.Parse(regexSEDMatch.Groups[2].Value);
                        // A reversed range collapses to a single item: "A5..2" becomes 5..5.
                        if (firstSymbolIndex.HasValue && lastSymbolIndex.Value < firstSymbolIndex.Value)
                        {
                            lastSymbolIndex = firstSymbolIndex.Value;
                        }
                        // Removes the whole matched suffix, including the optional first number.
                        symbol = symbol.Substring(0, symbol.Length - regexSEDMatch.Value.Length);
                    }
                }
                else
                {
                    symbol = String.Empty;
                }

                // Process Scope
                if (regexMatch.Groups[2].Success)
                {
                    // EXTN gives External, while EQU and PEQU give Public. Without a keyword,
                    // newScope stays null and the scope is not touched.
                    if(regexMatch.Groups[3].Value.Equals("extn",StringComparison.OrdinalIgnoreCase))
					  newScope = "External";
                    else
                         newScope = "Public";
                }

                // Process MediaType
                if (regexMatch.Groups[4].Success)
                {
                    if (regexMatch.Groups[5].Value.Equals("r", StringComparison.OrdinalIgnoreCase))
                    {
                        newMediaType = "register";
                    }
                    else if (regexMatch.Groups[5].Value.Equals("f", StringComparison.OrdinalIgnoreCase))
                    {
                        newMediaType = "flag";
                    }
                    else
                    {
                        newMediaType = String.Empty;
                    }
                }

                // Process Expression
                if (regexMatch.Groups[6].Success)
                {
                    // An expression that is present but blank becomes an empty address, which
                    // clears the stored address.
                    address = String.Empty;
                    if (regexMatch.Groups[7].Success)
                    {
                        address = regexMatch.Groups[7].Value;
                        // With a range, a trailing number of the expression becomes the per-item
                        // offset. It is split off only if it is the whole expression or carries a
                        // sign: "100+1" gives "100" and 1, "-3" gives "" and -3, but "Base 5"
                        // stays whole.
                        if (lastSymbolIndex.HasValue)
                        {
                            Match regexEEDMatch = _regexExpressionEndWithDigital.Match(address);
                            if (regexEEDMatch.Success)
                            {
                                if (regexEEDMatch.Value.Length == address.Length
                                    || regexEEDMatch.Groups[1].Success)
                                {
                                    address = address.Substring(0, address.Length - regexEEDMatch.Value.Length);
                                    firstExpressionIndex = Int32.Parse(regexEEDMatch.Groups[2].Value);
                                    if (regexEEDMatch.Groups[1].Success && regexEEDMatch.Groups[1].Value == "-")
                                    {
                                        firstExpressionIndex = -firstExpressionIndex;
                                    }
                                    // An expression that is only a negative number marks the parse
                                    // as unusable through an empty media type.
                                    if (address.Length == 0 && firstExpressionIndex < 0)
                                    {
                                        newMediaType = String.Empty;
                                    }
                                }
                            }
                        }
                    }
                }

                // Process Comment
                if (regexMatch.Groups[8].Success)
                {
                    if (regexMatch.Groups[9].Success)
                    {
                        commentStart = regexMatch.Groups[9].Value;
                        // With a range, the comment's last number becomes the per-item counter.
                        // "valve 1" gives the start "valve " and 1, and "valve 2 open" gives
                        // "valve ", 2 and the end " open".
                        if (lastSymbolIndex.HasValue)
                        {
                            Match regexCEDMatch = _regexCommentEndWithDigital.Match(commentStart);
                            if (regexCEDMatch.Success)
                            {
                                firstCommentIndex = Int32.Parse(regexCEDMatch.Groups[1].Value);
                                commentStart = commentStart.Substring(0, commentStart.Length - regexCEDMatch.Value.Length);
                                if (regexCEDMatch.Groups[2].Success)
                                {
                                    commentEnd = regexCEDMatch.Groups[2].Value;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A bare ';' gives an empty comment, which clears the stored comment.
                        commentStart = String.Empty;
                    }
                }
            }
            
            // The checks below work on the first generated name, not on the bare base.
            string firstSymbol = symbol;
            // Valide FirstSymbol
            if (!String.IsNullOrEmpty(firstSymbol))
            {
                // A base that still ends in '.' after the range is removed rejects the parse; for
                // example, "Motor...3" leaves "Motor.".
                if (firstSymbol[firstSymbol.Length - 1] == '.')
                {
                    newMediaType = String.Empty;
                }
                else if (lastSymbolIndex.HasValue)
                {
                    // Without a first index, the base itself must also pass PcdIsSymbolValid, and
                    // the first item is then checked as the base plus "0", e.g. "Pump0".
                    if (!firstSymbolIndex.HasValue)
                    {
                        Sasm52.SYMVALID symbolValid = (Sasm52.SYMVALID)Sasm52.PcdIsSymbolValid(firstSymbol, true);
                        switch (symbolValid)
                        {
                            case Sasm52.SYMVALID.Symb_OK:
                                break;
                            case Sasm52.SYMVALID.Symb_NotChar:
                            case Sasm52.SYMVALID.Symb_TooLong:
                            case Sasm52.SYMVALID.Symb_foundCompilerKeyword:
                            case Sasm52.SYMVALID.Symb_foundHardwareReg:
                            case Sasm52.SYMVALID.Symb_foundOpCode:
                                // Each refusal reason maps to the message keyed by its enum name,
                                // and clearing newMediaType sends the input to the fallback below.
                                errorMessage = viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, symbolValid.ToString());
                                newMediaType = String.Empty;
                                break;
                            default:
                                errorMessage = viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "SymbolInvalid");
                                newMediaType = String.Empty;
                                break;
                        }
                        firstSymbol += "0";
                    }
                    else
                    {
                        // With an explicit first index the check uses that number, so "Motor" and
                        // 1 give "Motor1".
                        firstSymbol += firstSymbolIndex.Value;
                    }
                }


                // Each refusal reason from Sasm52 maps to a message keyed by the enum name; any
                // other result uses the generic SymbolInvalid message. Every refusal also clears
                // newMediaType, which forces the fallback below.
                Sasm52.SYMVALID newSymbolValid = (Sasm52.SYMVALID)Sasm52.PcdIsSymbolValid(firstSymbol, true);
                switch (newSymbolValid)
                {
                    case Sasm52.SYMVALID.Symb_OK:
                        break;
                    case Sasm52.SYMVALID.Symb_NotChar:
                    case Sasm52.SYMVALID.Symb_TooLong:
                    case Sasm52.SYMVALID.Symb_foundCompilerKeyword:
                    case Sasm52.SYMVALID.Symb_foundHardwareReg:
                    case Sasm52.SYMVALID.Symb_foundOpCode:
                        errorMessage = viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, newSymbolValid.ToString());
                        newMediaType = String.Empty;
                        break;
                    default:
                        errorMessage = viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "SymbolInvalid");
                        newMediaType = String.Empty;
                        break;
                }
            }
            
            // The parse is discarded when it was marked unusable, or when it asks for a different
            // media type that cannot be set here because the type is read-only or this is not the
            // mapping's first symbol. Example: "X F" typed on symbol 1 of a register mapping is
            // kept whole as the plain name "X F".
            if (newMediaType != null)
            {
                if (newMediaType.Length == 0 ||
                    (slotTLVNode.sTypeMedia[indexMediaMapping] != newMediaType &&
                    (this.slotTLVNode.bTypeMediaRO[this.indexMediaMapping] || this.indexSymbol != 0)))
                {
                    // Every part is cleared, so the write below stores the typed line as a single
                    // name.
                    symbol = newSymbolDesc;
                    firstSymbolIndex = null;
                    lastSymbolIndex = null;
                    newScope = null;
                    newMediaType = null;
                    address = null;
                    commentStart = null;
                    commentEnd = null;
                    firstCommentIndex = null;
                    firstExpressionIndex = null;

                    // A name refused by the assembler keeps the reason found above.
                    errorMessage = errorMessage ?? viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "SymbolInvalid") + ": " + (string)Value;
                }
            }

            // Update cell content
            int startColumn = (firstSymbolIndex.HasValue) ? firstSymbolIndex.Value : 0;
            // A single symbol uses the range 0..0. "Motor1..3" uses 1..3 and so touches three
            // consecutive symbols, starting with this one.
            int endColumn = (lastSymbolIndex.HasValue) ? lastSymbolIndex.Value : startColumn;
            // Writes this node and, for a range, the symbol nodes that follow.
            string cellErrorMessage = this.WriteDataStringPerLine(startColumn, endColumn, startColumn, ref symbol, ref firstSymbolIndex, ref lastSymbolIndex,
                ref newScope, ref newMediaType, ref address, ref firstExpressionIndex, ref commentStart, ref commentEnd, ref firstCommentIndex);

            // An error found during parsing takes precedence over one reported by the write.
            if (errorMessage == null)
            {
                errorMessage = cellErrorMessage;
            }

            // The returned Value is the name actually stored, so the cell shows a generated name
            // such as "Motor1" rather than the typed line.
            Value = this.Text;
            this.Text = (string)Value;
            SetSymbolTLVForeBrushValidation();

            // A duplicate is reported only when nothing else was wrong.
            if (errorMessage == null && IsDuplicateSymbol(this.Text))
            {
                errorMessage = viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "DuplicateSymbol") + ": " + this.Text;
            }

            return errorMessage;
        }

        /// <summary>
        /// A string value switches the mapping's media type by its first letter through
        /// slotTLVNode.SetTypeMedia, and only when it differs from the stored type. A non-string
        /// value, or any other first letter, returns the text "bug".
        /// </summary>
        private string ValidateType(ref object Value, object Tag, int Index, bool bModified)
        {
            // Special case for the KeyPress event on the cell.
            if (Value.GetType() == typeof(char))
            {
                // Key presses accept only r or f, in either case.
                char key = Char.ToLower((char)Value);
                if (key == 'r' || key == 'f')
                {
                    return null; // Character allowed
                }
                else
                {
                    return ""; // Invalid character
                }
            }

            // Validate Value.
            string errorMessage = null;
            if (!(Value is string))
            {
                return "bug";
            }

            switch (Char.ToLower(((string)Value)[0]))
            {
                case 'f':
                    if (slotTLVNode.sTypeMedia[this.indexMediaMapping] != "flag")
                    {
                        slotTLVNode.SetTypeMedia("flag", this.indexMediaMapping);
                    }
                    break;
                case 'r':
                    if (slotTLVNode.sTypeMedia[this.indexMediaMapping] != "register")
                    {
                        slotTLVNode.SetTypeMedia("register", this.indexMediaMapping);
                    }
                    break;
                default:
                    return "bug";
            }
            return errorMessage;
        }
        /// <summary>
        /// Key presses are refused only for control characters. A changed, trimmed address is
        /// pushed onto the history stack as an ActionUpdateSymbolAddress with its new and old text
        /// before the slot is updated. The store is updated even when CheckExpression then rejects
        /// the text; the rejection is reported only in the returned message.
        /// </summary>
        private string ValidateAddress(ref object Value, object Tag, int Index, bool bModified)
        {
            // Special case for the KeyPress event on the cell.
            if (Value.GetType() == typeof(char))
            {
                char key = (char)Value;
                if ((int)key >= (int)' ')
                {
                    return null; // Character allowed
                }
                else
                {
                    return ""; // Invalid character
                }
            }

            // Remove TAB and trim.
            string newAddress = Value as string;
            if (newAddress == null)
            {
                return "bug";
            }
            
            newAddress = newAddress.Replace('\t', ' ').Trim();
            Value = newAddress;
            // No history entry is added when the text did not change.
            if (newAddress != this.cellAddress.Text)
            {
                SymbolInfo symbolInfo = new SymbolInfo(this.slotTLVNode.slotIndex, this.indexMediaMapping, this.indexSymbol, newAddress, cellAddress.Text);
                slotTLVNode.rootTLV.viewForm.HistoryStack.AddAction(
                    new ActionUpdateSymbolAddress(symbolInfo, true, slotTLVNode.rootTLV.UndoUpdateSymbolAddress, slotTLVNode.rootTLV.RedoUpdateSymbolAddress));
            }

            // Stored even when unchanged, then mirrored into the cell.
            slotTLVNode.UpdateAddress(this.indexMediaMapping, this.indexSymbol, newAddress);
            cellAddress.Text = (string)Value;
            this.Modified = false;
            SetSymbolTLVForeBrushValidation();
            
            if (!slotTLVNode.rootTLV.CheckExpression(newAddress))
            {
                return viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "ExpressionInvalid") + ": " + newAddress;
            }

            return null;
        }
        /// <summary>
        /// Every key is accepted and every text is valid. The only work is trimming, recording an
        /// undo action when the text changed, and storing the comment.
        /// </summary>
        private string ValidateComment(ref object Value, object Tag, int Index, bool bModified)
        {
            // Special case for the KeyPress event on the cell.
            if (Value.GetType() == typeof(char))
            {
                //No invalid character for comment.
                return null; // Character allowed
            }

            // Remove TAB and trim.
            string newComment = ((string)Value).Replace('\t', ' ').Trim();
            Value = newComment;

            if (newComment != this.cellComment.Text)
            {
                SymbolInfo symbolInfo = new SymbolInfo(this.slotTLVNode.slotIndex, this.indexMediaMapping, this.indexSymbol, newComment, cellComment.Text);
                slotTLVNode.rootTLV.viewForm.HistoryStack.AddAction(
                    new ActionUpdateSymbolComment(symbolInfo, true, slotTLVNode.rootTLV.UndoUpdateSymbolComment, slotTLVNode.rootTLV.RedoUpdateSymbolComment));
            }

            slotTLVNode.UpdateComment(this.indexMediaMapping, this.indexSymbol, newComment);
            this.Modified = false;
            return null;
        }
        /// <summary>
        /// Stores the trimmed tag and records undo in the same way as the address validator, then
        /// reports the first invalid word found by checkTag. An empty tag is accepted without
        /// checks.
        /// </summary>
        private string ValidateTag(ref object Value, object Tag, int Index, bool bModified)
        {
            // Special case for the KeyPress event on the cell.
            if (Value.GetType() == typeof(char))
            {
                char key = (char)Value;
                if ((int)key >= (int)' ')
                {
                    return null; // Character allowed
                }
                else
                {
                    return ""; // Invalid character
                }
            }

            // Remove TAB and trim.
            string newTag = Value as string;
            if (newTag == null)
            {
                return "bug";
            }
            
            newTag = newTag.Replace('\t', ' ').Trim();
            Value = newTag;
            if (newTag != this.cellTag.Text)
            {
                SymbolInfo symbolInfo = new SymbolInfo(this.slotTLVNode.slotIndex, this.indexMediaMapping, this.indexSymbol, newTag, cellTag.Text);
                slotTLVNode.rootTLV.viewForm.HistoryStack.AddAction(
                    new ActionUpdateSymbolTag(symbolInfo, true, slotTLVNode.rootTLV.UndoUpdateSymbolTag, slotTLVNode.rootTLV.RedoUpdateSymbolTag));
            }

            slotTLVNode.UpdateTag(this.indexMediaMapping, this.indexSymbol, newTag);
            this.Modified = false;
            this.cellTag.Text = newTag;
            SetSymbolTLVForeBrushValidation();

            if (!String.IsNullOrEmpty(newTag))
            {
                return checkTag(newTag);
            }
            return null;
        }

        /// <summary>
        /// Splits on commas and checks each trimmed word with Sasm52.PcdIsSymbolValid; empty
        /// pieces, as in "A,,B", are skipped. Returns the localised message that names the first
        /// refused word, or null.
        /// </summary>
        private string checkTag(string tag)
        {
            foreach (String word in tag.Split(','))
            {
                String cleanWord = word.Trim();
               
                if (!String.IsNullOrEmpty(cleanWord) && Sasm52.PcdIsSymbolValid(cleanWord, true) != (int)Sasm52.SYMVALID.Symb_OK)
                {
                    return viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "TagInvalidUnknown") + ": " + cleanWord;
                }
            }
            return null;
        }

        /// <summary>
        /// Key presses accept p or e. The new scope is recorded for undo and stored. Address,
        /// comment and tag are then read again, because the External display blanks the address and
        /// tag, and the editors are reset for the new scope.
        /// </summary>
        private string ValidateScope(ref object Value, object Tag, int Index, bool bModified)
        {
            // Special case for the KeyPress event on the cell.
            if (Value.GetType() == typeof(char))
            {
                char key = Char.ToLower((char)Value);
                if (key == 'p' || key == 'e')
                {
                    return null; // Character allowed
                }
                else
                {
                    return ""; // Invalid character
                }
            }

            // No history entry is added when the scope is unchanged.
            if ((string)Value != this.cellScope.Text)
            {
                SymbolInfo symbolInfo = new SymbolInfo(this.slotTLVNode.slotIndex, this.indexMediaMapping, this.indexSymbol, (string)Value, cellScope.Text);
                slotTLVNode.rootTLV.viewForm.HistoryStack.AddAction(
                    new ActionUpdateSymbolScope(symbolInfo, true, slotTLVNode.rootTLV.UndoUpdateSymbolScope, slotTLVNode.rootTLV.RedoUpdateSymbolScope));
            }

            slotTLVNode.UpdateScope(this.indexMediaMapping, this.indexSymbol, (string)Value);

            this.Modified = false;
            
            string scope = (string)Value;

            SetSymbolTLVAddressText();
            SetSymbolTLVCommentText();
            SetSymbolTLVTagText();

            SetEffectToCell(scope); // scope == "Public"
            SetSymbolTLVForeBrushValidation();
            return null;
        }

        /// <summary>
        /// Checks a pasted or dropped table before anything is written, one row per symbol whose
        /// mask is "1". Rows come from rootTLV._prevValidateDataStringTable, starting at
        /// currentLine. After this node the walk goes to the next symbol node in the slot, then to
        /// rootTLV.ValidateDataStringPerLineNextSlot. Returns false with a status message on a
        /// media type clash, and true once the rows run out.
        /// </summary>
        public bool ValidateDataStringPerLine(int startColumn, int currentLine, int indexChild)
        {
            string[][] ds = slotTLVNode.rootTLV._prevValidateDataStringTable;
            int iLine = currentLine;

            // Skip the line that corresponds to the media mapping
            if (slotTLVNode.sAddress[indexMediaMapping][indexSymbol * 3 + 1] == "1")
            {
                // // Check if content of column TypeMedia match with the current value of symbol
                {// Here is replaced by new validation rule. Because different sytax structure.
                    // Checked only when the source is marked _prevValidateDataSourceSEdit and the
                    // pasted columns cover column 1, the type column. With startColumn 0 a row
                    // needs at least 2 cells; with startColumn 1 it needs at least 1.
                    if (slotTLVNode.rootTLV._prevValidateDataSourceSEdit &&
                        startColumn <= 1 && ds[currentLine].Length + startColumn >= 2)
                    {
                        // Rows shorter than 3 cells, or whose cells 0 and 2 are not both empty,
                        // are checked. A longer row with empty cells 0 and 2 is passed over.
                        if (ds[currentLine].Length < 3 ||
                            (!String.IsNullOrEmpty(ds[currentLine][0]) ||
                            !String.IsNullOrEmpty(ds[currentLine][2])))
                        {
                            // The type cell sits at 1 - startColumn. "F" on a register mapping, or
                            // "R" on a flag mapping, stops the whole operation.
                            if ((slotTLVNode.sTypeMedia[this.indexMediaMapping] == "register" && ds[currentLine][1 - startColumn] == "F") ||
                                (slotTLVNode.sTypeMedia[this.indexMediaMapping] == "flag" && ds[currentLine][1 - startColumn] == "R"))
                            {
                                slotTLVNode.rootTLV._prevValidateDataStringStatusMessage = viewFormMediaMapping.languageManager.GetMessage("ViewFormMediaMapping", "DragDropDataDiffMediaType");
                                return false;
                            }
                        }// else ignore.
                    }// else ignore due to no revalidate required at columns Media and Scope.
                }
                // A symbol with mask "1" consumes one row; any other symbol is skipped without
                // consuming one.
                iLine++;
            }

            if (iLine < ds.Length)
            {
                // Iterate symbol child
                int iChild = indexChild + 1;
                // indexChild < 0 marks the first call for this slot. A starting child index is
                // then derived from the symbol counts in iNumberMedia.
                if (indexChild < 0)
                {
                    iChild = 0;
                    for (int i = 0; i < indexMediaMapping && i < slotTLVNode.iNumberMedia.Count; i++)
                    {
                        iChild += slotTLVNode.iNumberMedia[i];
                    }
                    iChild += indexSymbol + 1;
                }
                // Skips non-symbol children, symbols of a lower mapping, and symbols of the same
                // mapping whose index is not higher, then hands the next row to the first symbol
                // after this one.
                while (iChild < slotTLVNode.ChildNodes.Count)
                {
                    if (!(slotTLVNode.ChildNodes[iChild] is SymbolTLVNode) || ((slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexMediaMapping < indexMediaMapping) ||
                        ((slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexMediaMapping == indexMediaMapping && (slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexSymbol <= indexSymbol))
                    {
                        iChild++;
                    }
                    else
                    {
                        return (slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).ValidateDataStringPerLine(startColumn, iLine, iChild);
                    }
                }

                // No later symbol in this slot, so the root continues with the next slot.
                return slotTLVNode.rootTLV.ValidateDataStringPerLineNextSlot(startColumn, iLine, slotTLVNode.slotIndex + 1);
            }
            return true;
        }

        /// <summary>
        /// Writes the validated table into the symbols, one row per mask-"1" symbol, using the same
        /// walk as ValidateDataStringPerLine. Columns are 0 name, 1 type (not written here), 2
        /// expression, 3 comment, 4 scope and 5 tag, and the cell for column c sits at c -
        /// startColumn. The old and new values of each symbol are collected in a
        /// SymbolDefinitionModificationInfo, which is added to the list only when something
        /// changed.
        /// </summary>
        public bool WriteDataStringPerLine(int startColumn, int currentLine, int indexChild, ref List<SymbolDefinitionModificationInfo> symbolDefinitionModificationInfoList)
        {
            // symbolDefinitionModificationInfoList -- parameter for storing the old data.

            string[][] ds = slotTLVNode.rootTLV._prevValidateDataStringTable;
            // Starts from the current scope, which columns 2 or 4 may replace. Address columns are
            // ignored when the address cell is not editable or the scope is External.
            string newScope = cellScope.Text;
            
            // Ignore address and scope if address is redonly (not expression data.
            bool bROAddress = cellAddress.Editor == Editor.None || newScope == "External";            
            int iLine = currentLine;

            // Skip the line that corresponds to the media mapping
            if (this.slotTLVNode.sAddress[this.indexMediaMapping][this.indexSymbol * 3 + 1] == "1")
            {
                // Save initial symbol values.
                SymbolDefinitionModificationInfo symbolDefinitionModificationInfo = new SymbolDefinitionModificationInfo();
                symbolDefinitionModificationInfo.SlotIndex = this.slotTLVNode.slotIndex;
                symbolDefinitionModificationInfo.MediaMappingIndex = this.indexMediaMapping;
                symbolDefinitionModificationInfo.SymbolIndex = this.indexSymbol;

                bool bName = false, bAddress = false, bComment = false, bScope = false, bTag = false;

                // Walks columns from startColumn up to 5 while the row still has cells. Example:
                // startColumn 2 and the row ["X + 1", "hello"] visit column 2 with cell 0 as the
                // address and column 3 with cell 1 as the comment.
                for (int iColumn = startColumn; iColumn < 6 && (iColumn - startColumn) < ds[iLine].Length; iColumn++)
                {
                    string newName, newComment, newTag, newAddress;
                    // Validate Column Value.
                    switch (iColumn)
                    {
                        case 0: // Column 0 - Name
                            newName = ds[iLine][0];

                            // A row of up to 3 cells writes only the name. A longer row also
                            // writes the comment from cell 3 and the tag from cell 5 when that
                            // cell exists, keeping the current tag otherwise.
                            if (ds[iLine].Length <= 3) // TypeMedia Name Scope
                            {
                                // Keep current value of column Comment and Tag.
                                symbolDefinitionModificationInfo.OldName = this.Text;
                                symbolDefinitionModificationInfo.Name = newName;
                                bName = true;
                                if (newName != this.Text)
                                {
                                    this.slotTLVNode.UpdateSymbolName(this.indexMediaMapping, this.indexSymbol, newName);
                                }
                            }
                            else // TypeMedia Symbol Scope Expression Comment
                            {
                                string newComment2 = ds[iLine][3];

                                // Keep current value of column Tag
                                string newTag2 = this.cellTag.Text;
                                if (ds[iLine].Length > 5)
                                {
                                    newTag2 = ds[iLine][5];
                                }

                                // Update symbol name, comment and tag.
                                symbolDefinitionModificationInfo.OldName = this.Text;
                                symbolDefinitionModificationInfo.Name = newName;
                                bName = true;
                                symbolDefinitionModificationInfo.OldComment = this.cellComment.Text;
                                symbolDefinitionModificationInfo.Comment = newComment2;
                                bComment = true;
                                symbolDefinitionModificationInfo.OldTag = this.cellTag.Text;
                                symbolDefinitionModificationInfo.Tag = newTag2;
                                bTag = true;

                                if (newName != this.Text || newComment2 != this.cellComment.Text || newTag2 != this.cellTag.Text)
                                {
                                    this.slotTLVNode.UpdateSymbolNameCommentTag(
                                    this.indexMediaMapping, this.indexSymbol, newName, newComment2, newTag2);
                                }
                            }
                            break;
                        case 2: // Column 2 - Expression - Address
                            if (!bROAddress)
                            {
                                newAddress = ds[iLine][2-startColumn];
                                // When the row ends before the scope column, only the address is
                                // written. Otherwise the scope cell at 4 - startColumn is read,
                                // and address and scope are written together with mask "1".
                                if (ds[iLine].Length <= 4-startColumn)
                                {
                                    symbolDefinitionModificationInfo.OldAddress = this.cellAddress.Text;
                                    symbolDefinitionModificationInfo.Address = newAddress;
                                    bAddress = true;
                                    
                                    if (newAddress != this.cellAddress.Text)
                                    {
                                        this.slotTLVNode.UpdateAddress(
                                        this.indexMediaMapping, this.indexSymbol, newAddress);
                                    }
                                }
                                else
                                {
                                    // Scope codes: "0" or "Local" give Public, and "2" or
                                    // "External" give External. "1" or "Public" give External only
                                    // when rootTLV._prevValidateDataStringChangeToExternal is set.
                                    // Any other text keeps the current scope.
                                    switch (ds[iLine][4 - startColumn])
                                    {
                                        case "0":
                                        case "Local":
                                            newScope = "Public"; break;
                                        case "1":
                                        case "Public":
                                            newScope = slotTLVNode.rootTLV._prevValidateDataStringChangeToExternal ? "External" : "Public"; break;
                                        case "2":
                                        case "External":
                                            newScope = "External"; break;
                                    }

                                    // When dragdrop/copypaste Public -> External, no need to change and update external valued (save from original array expression).
                                    if (newAddress != this.cellAddress.Text || newScope != this.cellScope.Text)
                                    {
                                        symbolDefinitionModificationInfo.OldAddress = this.cellAddress.Text;
                                        symbolDefinitionModificationInfo.Address = newAddress;
                                        bAddress = true;

                                        symbolDefinitionModificationInfo.OldScope = this.cellScope.Text;
                                        symbolDefinitionModificationInfo.Scope = newScope;
                                        bScope = true;

                                        // Both values go to the slot in one call, and only when
                                        // either differs from what is shown.
                                        this.slotTLVNode.UpdateSymbolAddressMaskScope(
                                            this.indexMediaMapping, this.indexSymbol, newAddress, "1", newScope);
                                    }
                                }
                            }
                            break;
                        case 3: // Column 3 - Comment
                            // Column 3 is handled here only when the paste starts after the name.
                            // A paste from column 0 has already written the comment together with
                            // the name.
                            if (startColumn > 0)
                                // 0 - Name, -1 is valid but out of scope due to these coloumns are ignore when dragdrop.
                            {
                                newComment = ds[iLine][3 - startColumn];
                                // Update symbol comment.
                                if (ds[iLine].Length <= 5-startColumn)
                                {
                                    symbolDefinitionModificationInfo.OldComment = this.cellComment.Text;
                                    symbolDefinitionModificationInfo.Comment = newComment;
                                    bComment = true;
                                    if (newComment != this.cellComment.Text)
                                    {
                                        this.slotTLVNode.UpdateComment(
                                            this.indexMediaMapping, this.indexSymbol, newComment);
                                    }
                                }
                                else
                                {
                                    // A row that reaches the tag column writes comment and tag
                                    // together, passing the current name through unchanged.
                                    newName = this.Text;
                                    string newTag2 = ds[iLine][5 - startColumn];

                                    // Update symbol name, comment and tag.
                                    symbolDefinitionModificationInfo.OldName = this.Text;
                                    symbolDefinitionModificationInfo.Name = newName;
                                    bName = true;
                                    symbolDefinitionModificationInfo.OldComment = this.cellComment.Text;
                                    symbolDefinitionModificationInfo.Comment = newComment;
                                    bComment = true;
                                    symbolDefinitionModificationInfo.OldTag = this.cellTag.Text;
                                    symbolDefinitionModificationInfo.Tag = newTag2;
                                    bTag = true;
                                    
                                    if (newName != this.Text || newComment != this.cellComment.Text || newTag2 != this.cellTag.Text)
                                    {
                                        this.slotTLVNode.UpdateSymbolNameCommentTag(
                                        this.indexMediaMapping, this.indexSymbol, newName, newComment, newTag2);
                                    }
                                }
                            }
                            break;
                        case 4: // Column 4 - externaladdress
                            // Column 4 is handled here only for pastes that start at column 3 or
                            // later. From earlier columns, the scope is taken together with the
                            // address in column 2.
                            if (startColumn > 2)
                                // 0 - Name, 2 - Expression, could not intergrate in coloumn 2 due to they contains old address.
                            {
                                switch (ds[iLine][4 - startColumn])
                                {
                                    case "0":
                                    case "Local":
                                        newScope = "Public"; break;
                                    case "1":
                                    case "Public":
                                        newScope = slotTLVNode.rootTLV._prevValidateDataStringChangeToExternal ? "External" : "Public"; break;
                                    case "2":
                                    case "External":
                                        newScope = "External"; break;
                                }

                                symbolDefinitionModificationInfo.OldScope = this.cellScope.Text;
                                symbolDefinitionModificationInfo.Scope = newScope;
                                bScope = true;
                                
                                if (newScope != this.cellScope.Text)
                                {
                                    this.slotTLVNode.UpdateScope(
                                        this.indexMediaMapping, this.indexSymbol, newScope);
                                }
                            }
                            break;
                        case 5: // Column 5 - Tag
                            // Column 5 is handled here only for pastes that start at column 4 or
                            // 5. Earlier starts write the tag together with the comment or the
                            // name.
                            if (startColumn > 3) // 0 - Name, 3 - Comment
                            {
                                newTag = ds[iLine][5 - startColumn];
                                symbolDefinitionModificationInfo.OldTag = this.cellTag.Text;
                                symbolDefinitionModificationInfo.Tag = newTag;
                                bTag = true;
                                
                                if (newTag != this.cellTag.Text)
                                {
                                    this.slotTLVNode.UpdateTag(
                                        this.indexMediaMapping, this.indexSymbol, newTag);
                                }
                            }
                            break;
                    }
                }

                // Untouched fields get identical old and new values, so IsNewSameAsOld compares
                // only what the row changed.
                if(!bName)
                {
                    symbolDefinitionModificationInfo.OldName = this.Text;
                    symbolDefinitionModificationInfo.Name = this.Text;
                }
                if(!bAddress)
                {
                    symbolDefinitionModificationInfo.OldAddress = this.cellAddress.Text;
                    symbolDefinitionModificationInfo.Address = this.cellAddress.Text;
                }
                if(!bComment)
                {
                    symbolDefinitionModificationInfo.OldComment = this.cellComment.Text;
                    symbolDefinitionModificationInfo.Comment = this.cellComment.Text;
                }
                if(!bScope)
                {
                    symbolDefinitionModificationInfo.OldScope = this.cellScope.Text;
                    symbolDefinitionModificationInfo.Scope = this.cellScope.Text;
                }
                if(!bTag)
                {
                    symbolDefinitionModificationInfo.OldTag = this.cellTag.Text;
                    symbolDefinitionModificationInfo.Tag = this.cellTag.Text;
                }

                if (!symbolDefinitionModificationInfo.IsNewSameAsOld())
                {
                    // The list is created when the caller passes null, and the ref parameter hands
                    // it back.
                    if (symbolDefinitionModificationInfoList == null)
                    {
                        symbolDefinitionModificationInfoList = new List<SymbolDefinitionModificationInfo>();
                    }
                    symbolDefinitionModificationInfoList.Add(symbolDefinitionModificationInfo);
                }
                
                // Refreshes the row after every column has been stored, with the error colours
                // applied last.
                this.SetSymbolTLVText();
                this.SetSymbolTLVTypemediaText();
                this.SetSymbolTLVAddressText();
                this.SetSymbolTLVCommentText();
                this.SetSymbolTLVScopeText();
                this.SetSymbolTLVTagText();
                SetEffectToCell(newScope); // scope
                this.SetSymbolTLVForeBrushValidation();
                
                iLine++;
            }

            if (iLine < ds.Length)
            {
                // Iterate symbol child
                int iChild = indexChild + 1;
                // Starting child for the first call in this slot. The loop below moves forward
                // from it past anything that is not a later symbol.
                if (indexChild < 0)
                {
                    iChild = 0;
                    for (int i = 0; i < indexMediaMapping && i < slotTLVNode.iNumberMedia.Count; i++)
                    {
                        iChild += slotTLVNode.iNumberMedia[i] + 1;
                    }
                    iChild += indexSymbol + 1;
                }
                while (iChild < slotTLVNode.ChildNodes.Count)
                {
                    if (!(slotTLVNode.ChildNodes[iChild] is SymbolTLVNode) || ((slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexMediaMapping < indexMediaMapping) ||
                        ((slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexMediaMapping == indexMediaMapping && (slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexSymbol <= indexSymbol))
                    {
                        iChild++;
                    }
                    else
                    {
                        return (slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).WriteDataStringPerLine(startColumn, iLine, iChild, ref symbolDefinitionModificationInfoList);
                    }
                }
                // No later symbol in this slot, so the root continues the write with the next
                // slot.
                return slotTLVNode.rootTLV.WriteDataStringPerLineNextSlot(startColumn, iLine, slotTLVNode.slotIndex + 1, ref symbolDefinitionModificationInfoList);
            }
            return true;
        }

        /// <summary>
        /// Applies one item of a parsed name range to this node, then to the following symbol nodes
        /// until iCurrent passes iEnd, moving into the next slot when needed. iStart and iEnd come
        /// from the range (0 and 0 for a single name), and iCurrent is this node's position in it.
        /// The ref parts are shared by every item. Returns the first error message met along the
        /// chain.
        /// </summary>
        public string WriteDataStringPerLine(int iStart, int iEnd, int iCurrent,
            ref string symbol, ref int? firstIndexSymb, ref int? lastIndexSymb,
            ref string scope, ref string mediatype, ref string firstAddress,
            ref int? firstIndexAddress, ref string commentStart,
            ref string commentEnd, ref int? firstIndexComment)
        {
            // Expression parts are ignored when the address cell is locked or the requested scope
            // is External.
            bool bROAddress = cellAddress.Editor == Editor.None || scope == "External";
            string errorMessage = null;

            // Update MediaType
            if (mediatype != null && slotTLVNode.sTypeMedia[indexMediaMapping] != mediatype)
            {
                if (!this.slotTLVNode.bTypeMediaRO[this.indexMediaMapping])
                {
                    this.slotTLVNode.SetTypeMedia(mediatype, this.indexMediaMapping);

                    // Iterate untill symbols childnodes
                    int iChild = 0;
                    while (iChild < slotTLVNode.ChildNodes.Count)
                    {
                        if (!(slotTLVNode.ChildNodes[iChild] is SymbolTLVNode) || ((slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexMediaMapping < indexMediaMapping) ||
                            ((slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexMediaMapping == indexMediaMapping && (slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexSymbol < indexSymbol))
                        {
                            iChild++;
                        }
                        else
                        {
                            return (slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).WriteDataStringPerLine(
                                iStart, iEnd, iCurrent, ref symbol, ref firstIndexSymb, ref lastIndexSymb,
                                ref scope, ref mediatype, ref firstAddress,
                                ref firstIndexAddress, ref commentStart,
                                ref commentEnd, ref firstIndexComment);
                        }
                    }
                    // No symbol node at or after this position, so nothing is written.
                    return null;
                }
                else
                {
                    return null;
                }
            }

            string fullName = symbol;

            // Name per item: the base plus iCurrent, except for the first item of a range given
            // without a first index. "Motor" with 1..3 gives Motor1, Motor2 and Motor3; "Pump"
            // with ..2 gives Pump, Pump1 and Pump2.
            if (!String.IsNullOrEmpty(fullName) && lastIndexSymb.HasValue )
            {
                if (iCurrent != iStart || firstIndexSymb.HasValue)
                {
                    fullName += iCurrent;
                }
            }

            // The name change is recorded for undo. This action gets the document's IsModified
            // state, where the cell validators pass true.
            if (fullName != this.Text)
            {
                SymbolInfo symbolInfo = new SymbolInfo(this.slotTLVNode.slotIndex, this.indexMediaMapping, this.indexSymbol, fullName, Text);
                slotTLVNode.rootTLV.viewForm.HistoryStack.AddAction(
                    new ActionUpdateSymbolName(symbolInfo, slotTLVNode.rootTLV.viewForm.Document.IsModified, slotTLVNode.rootTLV.UndoUpdateSymbolName, slotTLVNode.rootTLV.RedoUpdateSymbolName));

                this.slotTLVNode.UpdateSymbolName(this.indexMediaMapping, this.indexSymbol, fullName);
            }

            // Update name color depend on value validation
            if (!String.IsNullOrEmpty(fullName))
            {
                // A trailing '.' or a refusal by PcdIsSymbolValid produces a message. A valid or
                // empty name clears ForeBrush, which SetSymbolTLVForeBrushValidation sets again
                // below.
                if(fullName[fullName.Length - 1] == '.')
                {
                    errorMessage = viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "SymbolInvalid");
                }
                else
                {
                    Sasm52.SYMVALID symbolValid = (Sasm52.SYMVALID)Sasm52.PcdIsSymbolValid(fullName, true);
                    switch (symbolValid)
                    {
                        case Sasm52.SYMVALID.Symb_OK:
                            this.ForeBrush = null;
                            break;
                        case Sasm52.SYMVALID.Symb_NotChar:
                        case Sasm52.SYMVALID.Symb_TooLong:
                        case Sasm52.SYMVALID.Symb_foundCompilerKeyword:
                        case Sasm52.SYMVALID.Symb_foundHardwareReg:
                        case Sasm52.SYMVALID.Symb_foundOpCode:
                            errorMessage = viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, symbolValid.ToString());
                            break;
                        default:
                           errorMessage = viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "SymbolInvalid");
                            break;
                    }
                }
            }
            else
            {
                this.ForeBrush = null;
            }

            // Update scope validation
            if (scope != null && scope != this.cellScope.Text)
            {
                // Scope is written only when it was given and differs from the cell.
                this.slotTLVNode.UpdateScope(this.indexMediaMapping, this.indexSymbol, scope);
            }

            // Update address depend on base address
            if (firstAddress != null && !bROAddress)
            {
                // Builds this item's address from the base expression and an offset of
                // firstIndexAddress + iCurrent - iStart. With base "100" and first offset 1, items
                // 1..3 give "100 + 1", "100 + 2" and "100 + 3". A negative total gives "Base - 3",
                // or "- 3" with an empty base. A zero total leaves the base as it is, or gives "0"
                // if the base is empty. Without an offset, the first item keeps the base and later
                // items add iCurrent - iStart.
                string iAddress = firstAddress;
                if (firstIndexAddress.HasValue)
                {
                    if (firstIndexAddress.Value + iCurrent - iStart < 0)
                    {
                        if (iAddress.Length > 0)
                        {
                            iAddress += " - ";
                        }
                        else
                            iAddress += "- ";
                        iAddress += -(firstIndexAddress.Value + iCurrent - iStart);
                    }
                    else if (firstIndexAddress.Value + iCurrent - iStart != 0)
                    {
                        if (iAddress.Length > 0)
                        {
                            iAddress += " + ";
                        }
                        iAddress += (firstIndexAddress.Value + iCurrent - iStart);   
                    }
                    else if (iAddress.Length == 0)
                    {
                        iAddress = "0";
                    }
                }
                else if (iAddress.Length > 0 && iCurrent - iStart != 0)
                {
                        iAddress += " + " + (iCurrent - iStart);
                }
                slotTLVNode.UpdateAddress(this.indexMediaMapping, this.indexSymbol, iAddress);
            }

            // Update comment index
            if (commentStart != null)
            {
                // Comment per item: the start text, then firstIndexComment + iCurrent - iStart
                // when given, then the end text. "valve " with 1 over 1..3 gives "valve 1", "valve
                // 2" and "valve 3".
                string iComment = commentStart;

                if (firstIndexComment.HasValue)
                {
                    iComment += firstIndexComment.Value + iCurrent - iStart;
                }

                if (commentEnd != null)
                {
                    iComment += commentEnd;
                }
                this.slotTLVNode.UpdateComment(this.indexMediaMapping, this.indexSymbol, iComment);
            }
            
            // Refreshes the row from the stored data; the effective scope comes from the scope
            // cell just refreshed.
            this.SetSymbolTLVText();
            this.SetSymbolTLVTypemediaText();
            this.SetSymbolTLVAddressText();
            this.SetSymbolTLVCommentText();
            this.SetSymbolTLVScopeText();
            this.SetSymbolTLVTagText();
            SetEffectToCell(this.cellScope.Text); // scope
            this.SetSymbolTLVForeBrushValidation();

            iCurrent++;
            // More items remain: the next symbol node after this one in the slot is found,
            // scanning from child 1, and the write continues there.
            if (iCurrent <= iEnd)
            {
                int iChild = 1;

                // Iterate untill symbols childnodes
                while (iChild < slotTLVNode.ChildNodes.Count)
                {
                    if (!(slotTLVNode.ChildNodes[iChild] is SymbolTLVNode) || ((slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexMediaMapping < indexMediaMapping) ||
                        ((slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexMediaMapping == indexMediaMapping && (slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).indexSymbol <= indexSymbol))
                    {
                        iChild++;
                    }
                    else
                    {
                        string returnMessage = (slotTLVNode.ChildNodes[iChild] as SymbolTLVNode).WriteDataStringPerLine(
                            iStart, iEnd, iCurrent, ref symbol, ref firstIndexSymb, ref lastIndexSymb,
                            ref scope, ref mediatype, ref firstAddress,
                            ref firstIndexAddress, ref commentStart,
                            ref commentEnd, ref firstIndexComment);
                        // This node's own error, if any, is kept over one from later items.
                        if (errorMessage == null)
                            errorMessage = returnMessage;
                        break;
                    }
                }
                // No later symbol in this slot, so the write continues with the first symbol node
                // of the slot returned by rootTLV.GetSymbolTLVNode for the next index.
                if (errorMessage == null && iChild == slotTLVNode.ChildNodes.Count)
                {
                    string returnMessage = null;

                    SlotTLVNode switchSlot = slotTLVNode.rootTLV.GetSymbolTLVNode(slotTLVNode.slotIndex + 1);
                    for (int i = 0; i < switchSlot.ChildNodes.Count; i++)
                    {
                        if (switchSlot.ChildNodes[i] is SymbolTLVNode)
                        {
                            returnMessage = (switchSlot.ChildNodes[i] as SymbolTLVNode).WriteDataStringPerLine(
                                iStart, iEnd, iCurrent, ref symbol, ref firstIndexSymb, ref lastIndexSymb,
                                ref scope, ref mediatype, ref firstAddress,
                                ref firstIndexAddress, ref commentStart,
                                ref commentEnd, ref firstIndexComment);
                            break;
                        }
                    }
                    if (errorMessage == null)
                        errorMessage = returnMessage;
                }
            }
            return errorMessage;
        }

        /// <summary>
        /// Reacts only to a media type change of this node's mapping; events for other mappings are
        /// ignored. Scope, type, address and editors are refreshed, but the error colouring is not
        /// run here.
        /// </summary>
        public void DoMediaTypeSymbolChange(object obj, XMLTools.PropTool.PropToolEventArgs e)
        {
            if (indexMediaMapping != e.iIndexIOHandling)
            {
                return;
            }

            string scope = SetSymbolTLVScopeText();
            SetSymbolTLVTypemediaText();
            SetSymbolTLVAddressText();
            SetEffectToCell(scope);
            // Attaches the firmware handler for a flag and detaches it otherwise, so only flag
            // symbols follow FWVersionStat.
            if (slotTLVNode.sTypeMedia[indexMediaMapping] == "flag")
            {
                this.slotTLVNode.rootTLV.OnFirmwareVersionChange += new EventHandler(this.DoFirmwareVersionChange);
            }
            else
            {
                this.slotTLVNode.rootTLV.OnFirmwareVersionChange -= new EventHandler(this.DoFirmwareVersionChange);
            }
        }
        /// <summary>
        /// A firmware change alters whether a flag's address is computed and whether its scope is
        /// forced, so address, scope and editors are refreshed.
        /// </summary>
        public void DoFirmwareVersionChange(object obj, EventArgs e)
        {
            this.SetSymbolTLVAddressText();
            string scope = this.SetSymbolTLVScopeText();
            this.SetEffectToCell(scope);
        }
        /// <summary>
        /// sender carries the changed mapping index as a boxed int. For a numeric base, the address
        /// becomes base + indexSymbol; for example, base "200" and symbol 3 give "203". A base that
        /// does not parse leaves the address unchanged.
        /// </summary>
        public void DoBaseAddressChange(object sender, EventArgs e)
        {
            int address;
            
            if (slotTLVNode.rootTLV.bNeedFixAddress && (int)sender == indexMediaMapping
                && Int32.TryParse(slotTLVNode.sBaseAddress[indexMediaMapping], out address))
            {
                SetAddress((address + indexSymbol).ToString());
            }
        }

        public void DoLanguageChange(object obj, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the scope in code. Unlike ValidateScope it adds no history action, but it refreshes
        /// the dependent cells, editors and colours in the same way.
        /// </summary>
        public void UpdateScope(string scope)
        {
            this.cellScope.Text = scope;
            this.slotTLVNode.UpdateScope(this.indexMediaMapping, this.indexSymbol, scope);
            this.Modified = false;
            
            this.SetSymbolTLVAddressText();
            this.SetSymbolTLVCommentText();
            this.SetSymbolTLVTagText();

            this.SetEffectToCell(scope);
            this.SetSymbolTLVForeBrushValidation();
        }
    }
}
