/*
 * Builds and maintains one slot row of a tree-list view of media mapping, with up to four numbered
 * blocks (mediamapping0 to mediamapping3) read from a device XML object and its module template.
 * Construction reads each block into parallel per-block lists and adds child rows: one placeholder
 * row for a disabled block, or a base-address row followed by one symbol row per entry whose mask
 * field is "1" for an enabled block. Document events for enabling a block, changing its media type
 * or changing its base address are filtered by object id and rebuild or patch only that block's
 * rows, which are found by the block index held in each child's Tag. The Set and Update methods
 * work the other way: they change the cached tab-separated lists, write the joined text into the
 * document object found by id and, when the property grid shows this slot, into the grid's copy as
 * well. The node drops all its event subscriptions when disposed, which also happens when the root
 * view is disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using TreeListView;
using ElveRo.PG5.XMLTools;
using static ElveRo.PG5.XMLTools.PropTool;
using ElveRo.PG5.XmlTemplateManager;


namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// Tree-list row for one slot; its children are the rows of all its media mapping blocks, kept
    /// in block order.
    /// </summary>
    public class SlotTLVNode : Node, IDisposable
    {
        /// <summary>
        /// Shared context set in the constructor; document is taken from the root view, so every
        /// read and write here goes through the root view's document.
        /// </summary>
        public ViewFormMediaMapping viewFormMediaMapping;
        public ViewForm viewForm;
        public RootTLV rootTLV;
        public DevDocument document;

        /// <summary>
        /// Object id of the media mapping object. Every later lookup of the object in the document
        /// uses it, and document events carrying a different id are ignored. It stays 0 if the id
        /// text does not parse.
        /// </summary>
        public int idObject;
        /// <summary>
        /// Set only in SetSlotTLVText: the base address divided by 16 for a "Slot." first column
        /// with digits in its text, or -1 when the base address is missing.
        /// </summary>
        public int slotNumber;
        /// <summary>
        /// Read from the slot container's ioslotindex attribute, staying 0 when the text does not
        /// parse; it goes into each SymbolDefinitionInfo built by
        /// DeleteMediaMappingSymbolDefinition.
        /// </summary>
        public int slotIndex;
        /// <summary>
        /// Per-block lists, all indexed by block number and padded together in
        /// InitializeSlotNodeIOHandlings, so once a block's category has been found its index is
        /// valid in every list.
        /// </summary>
        public List<int> iNumberMedia;
        public List<string> sDirectionMediaMapping;
        public List<string> sTypeMedia;
        public List<bool> bTypeMediaRO;
        /// <summary>
        /// True only when the block's enabledmediamapping item reads exactly "1".
        /// </summary>
        public List<bool> bMediaMappinEnabled;
        /// <summary>
        /// Set for a disabled block whose enable item is read-only in the template; no code in this
        /// class resets it to false.
        /// </summary>
        public List<bool> bMediaMappinDisableAndReadOnly;
        /// <summary>
        /// Tab-split address lists with three fields per media entry: address at 0, mask at 1 and
        /// scope at 2, as UpdateAddress, UpdateSymbolAddressMaskScope and UpdateScope write them.
        /// Only entries whose mask is "1" get a symbol row.
        /// </summary>
        public List<string[]> sAddress;
        /// <summary>
        /// Tab-split symbol lists with three fields per entry: name at 0, comment at 1 and tag at
        /// 2, matching the positions used by UpdateSymbols.
        /// </summary>
        public List<string[]> sSymbols;
        /// <summary>
        /// Default symbol list per block, read from the Default element of the template's symbols
        /// item for the block's type.
        /// </summary>
        public List<string[]> sDefaultSymbols;

        /// <summary>
        /// Per-block basesymbols text and addressmedia text; the base address is empty when the
        /// document item has no content.
        /// </summary>
        public List<string> sBaseSymbols;
        public List<string> sBaseAddress;

        /// <summary>
        /// Guards Dispose so that unsubscribing and raising OnDisposed happen only once.
        /// </summary>
        private bool bIsDisposed;

        /// <summary>
        /// Builds a bare node carrying only its text, with no lists created and no event
        /// subscriptions.
        /// </summary>
        private SlotTLVNode(string text)
            : base(text)
        {

        }

        /// <summary>
        /// The lists are created before InitializeComponent fills them, and the event subscriptions
        /// come after it; Dispose removes each of them again.
        /// </summary>
        public SlotTLVNode(RootTLV rootTLV, ViewFormMediaMapping viewFormMediaMapping, ViewForm viewForm, XmlNode xMediamappingObject, XmlNode xSlotContainer, XmlNode xObjectContainer)
            :base("")
        {
            this.viewFormMediaMapping = viewFormMediaMapping;
            this.viewForm = viewForm;
            this.rootTLV = rootTLV;
            this.document = rootTLV.document;
            bIsDisposed = false;
            this.BackBrush = rootTLV.moduleBackBrush;

            iNumberMedia = new List<int>();
            sDirectionMediaMapping = new List<string>();
            sTypeMedia = new List<string>();
            bTypeMediaRO = new List<bool>();
            bMediaMappinEnabled = new List<bool>();
            bMediaMappinDisableAndReadOnly = new List<bool>();
            sAddress = new List<string[]>();
            sSymbols = new List<string[]>();
            sDefaultSymbols = new List<string[]>();
            sBaseSymbols = new List<string>();
            sBaseAddress = new List<string>();

            // Reads the object id and slot index, sets the slot text and then builds the child
            // rows of every block.
            InitializeComponent(xMediamappingObject, xSlotContainer, xObjectContainer);
            viewFormMediaMapping.OnLanguageChange += new EventHandler(DoLanguageChange);
            document.OnMediaMappingEnableChanged += new PropToolEventHandler(DoMediaMappingEnableChange);
            document.OnMediaTypeChanged += new PropToolEventHandler(DoMediaTypeChange);
            document.OnBaseAddressChanged += new PropToolEventHandler(DoBaseAddressChange);
            // Ties this node's lifetime to the root view: when the root raises OnDisposed, this
            // node disposes itself.
            rootTLV.OnDisposed += new EventHandler(DoDisposeSlotTLVNode);
            // Each expand or collapse of this row is recorded in the root view under this slot's
            // object id.
            this.OnExpandCollapse += new EventHandler(DoExpandCollapseSlot);
		}

        public bool IsDisposed
        {
            get { return bIsDisposed; }
        }

        private void DoDisposeSlotTLVNode(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Raised once from Dispose, before the disposed flag is set, so handlers still read
        /// IsDisposed as false.
        /// </summary>
        public event EventHandler OnDisposed;

        public void Dispose()
        {
            // Removing a newly created delegate works because delegates compare equal when they
            // wrap the same method on the same instance.
            if (!bIsDisposed)
            {
                viewFormMediaMapping.OnLanguageChange -= new EventHandler(DoLanguageChange);
                document.OnMediaMappingEnableChanged -= new PropToolEventHandler(DoMediaMappingEnableChange);
                document.OnMediaTypeChanged -= new PropToolEventHandler(DoMediaTypeChange);
                document.OnBaseAddressChanged -= new PropToolEventHandler(DoBaseAddressChange);
                rootTLV.OnDisposed -= new EventHandler(DoDisposeSlotTLVNode);
                this.OnExpandCollapse -= new EventHandler(DoExpandCollapseSlot);

                if (OnDisposed != null)
                    OnDisposed(this, new EventArgs());

                bIsDisposed = true;
            }
        }

        /// <summary>
        /// Points DevTool.xDeviceRoot at the current device element before the id lookup. The slot
        /// text is set before the block rows are built.
        /// </summary>
        private void InitializeComponent(XmlNode xMediamappingObject, XmlNode xSlotContainer, XmlNode xObjectContainer)
        {
            DevTool.xDeviceRoot = document.GetDeviceElement();
            Int32.TryParse((string)DevTool.GetObjectId(null, xMediamappingObject, true), out idObject);
            slotIndex = 0;
            Int32.TryParse(xSlotContainer.Attributes["ioslotindex"].Value, out slotIndex);

            SetSlotTLVText(xMediamappingObject, xObjectContainer);
            InitializeSlotNodeIOHandlings(xMediamappingObject);
        }

        /// <summary>
        /// Walks blocks 0 to 3 and stops at the first block with no category, so a gap in the
        /// numbering hides every later block. Each found block first grows all per-block lists to
        /// cover its index, then adds its rows after the existing children, so rows end up in block
        /// order.
        /// </summary>
        private void InitializeSlotNodeIOHandlings(XmlNode xMediamappingObject)
        {
            // The template is looked up by the object's name attribute and is needed for read-only
            // flags, default symbols and placeholder texts.
            XmlNode xModuleTemplate        = document.ObjectManager.GetTemplateNode(xMediamappingObject.Attributes["name"].Value, ".");

            for (int i = 0; i < 4; i++)
            {
                XmlNode xMediamappingCat   = xMediamappingObject.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']", i));

                if (xMediamappingCat == null)
                    return;

                // Pads all eleven lists together, using sSymbols.Count as the length of each; this
                // holds because this loop is the only place in this class that adds to them.
                while (sSymbols.Count <= i)
                {
                    iNumberMedia.Add(0);
                    sDirectionMediaMapping.Add(string.Empty);
                    sTypeMedia.Add(string.Empty);
                    bTypeMediaRO.Add(false);
                    bMediaMappinEnabled.Add(false);
                    bMediaMappinDisableAndReadOnly.Add(false);
                    sAddress.Add(new string[0]);
                    sSymbols.Add(new string[0]);
                    sDefaultSymbols.Add(new string[0]);
                    sBaseSymbols.Add(string.Empty);
                    sBaseAddress.Add(string.Empty);
                }

                // The item may hold its text directly or inside a Value element; both layouts are
                // read.
                XmlNode xEnable = xMediamappingCat.SelectSingleNode(string.Format(".//Item[@name='enabledmediamapping{0}']", i));
                if (xEnable["Value"] != null)
                    xEnable = xEnable["Value"];
                // Any other text, including "true" or "0", leaves the block disabled.
                bMediaMappinEnabled[i] = ((xEnable.FirstChild.Value == "1" && xEnable.FirstChild.Value.ToLower() != "false") ? true : false);

                if (bMediaMappinEnabled[i])
                {
                    // A null child list counts as empty, so the first block's rows start at index
                    // 0.
                    if (this.ChildNodes == null)
                        InitializeSlotNodeMediaMappingEnable(xModuleTemplate, xMediamappingCat, i, 0);
                    else
                        InitializeSlotNodeMediaMappingEnable(xModuleTemplate, xMediamappingCat, i, this.ChildNodes.Count);
                }
                else
                {
                    if (this.ChildNodes == null)
                        InitializeSlotNodeMediaMappingDisable(xModuleTemplate, i, 0);
                    else
                        InitializeSlotNodeMediaMappingDisable(xModuleTemplate, i, this.ChildNodes.Count);
                }
            }
        }

        /// <summary>
        /// Adds or inserts a single placeholder row for a disabled block at indexInsert and tags it
        /// with the block index, which the event handlers use to find and replace the block's rows
        /// later.
        /// </summary>
        private void InitializeSlotNodeMediaMappingDisable(XmlNode xModuleTemplate, int indexMediaMapping, int indexInsert)
        {
            Node node = null;

            if (this.ChildNodes == null || indexInsert == this.ChildNodes.Count)
                node = this.AddChildNode("MediaMapping Disable");
            else
                node = this.ChildNodes.Insert(indexInsert, "MediaMapping Disable");

            // The row must already sit at indexInsert, because the text is set through ChildNodes
            // at that index.
            SetSlotNodeMediaMappingDisableText(xModuleTemplate, indexMediaMapping, indexInsert);
            node.Tag = indexMediaMapping;
            node.BackBrush = rootTLV.dataTransferBackBrush;
        }

        /// <summary>
        /// Reads one enabled block from xMediamappingCat into the per-block lists and inserts its
        /// rows starting at indexInsert: the base-address row first, then the symbol rows in entry
        /// order. A missing or non-integer numbermedia returns quietly with no rows added; any
        /// other missing item throws an Exception naming the slot text and the XPath.
        /// </summary>
        private void InitializeSlotNodeMediaMappingEnable(XmlNode xModuleTemplate, XmlNode xMediamappingCat, int indexMediaMapping, int indexInsert)
        {
            string sXPath = string.Format(".//Item[@name='numbermedia{0}']", indexMediaMapping);
            XmlNode xNumbermedia = xMediamappingCat.SelectSingleNode(sXPath);
            if (xNumbermedia == null)
                return;
            // A null Value on the first child means it is an element rather than text, so the
            // Value child element is read instead; the same check recurs for each item below.
            if (xNumbermedia.FirstChild.Value == null)
                xNumbermedia = xNumbermedia.SelectSingleNode("Value");
            int i = 0;
            if (!Int32.TryParse(xNumbermedia.FirstChild.Value, out i))
            {
                Trace.WriteLine(string.Format("Error: A value to the Item name='numbermedia{0}' is not an integer. See {1}", indexMediaMapping, this.Text));
                return;
            }
            // The count is stored before the other items are checked, so it stays updated even if
            // a later item throws.
            iNumberMedia[indexMediaMapping] = i;

            sXPath = string.Format(".//Item[@name='directionmediamapping{0}']", indexMediaMapping);
            XmlNode xDirectionMediamapping = xMediamappingCat.SelectSingleNode(sXPath);
            if (xDirectionMediamapping == null)
                throw new Exception(string.Format("Location -> {0}\nXmlNode missing -> {1}", this.Text, sXPath));
            if (xDirectionMediamapping.FirstChild.Value == null)
                xDirectionMediamapping = xDirectionMediamapping.SelectSingleNode("Value");
            sDirectionMediaMapping[indexMediaMapping] = xDirectionMediamapping.FirstChild.Value;

            sXPath = string.Format(".//Item[@name='typemedia{0}']", indexMediaMapping);
            XmlNode xTypemedia = xMediamappingCat.SelectSingleNode(sXPath);
            if (xTypemedia == null)
                throw new Exception(string.Format("Location -> {0}\nXmlNode missing -> {1}", this.Text, sXPath));
            if (xTypemedia.FirstChild.Value == null)
                xTypemedia = xTypemedia.SelectSingleNode("Value");
            sTypeMedia[indexMediaMapping] = xTypemedia.FirstChild.Value;

            // Any type other than flag or register is only traced; reading goes on and the type
            // text is still used to build the item names below.
            if (sTypeMedia[indexMediaMapping] != "flag" &&
                sTypeMedia[indexMediaMapping] != "register")
                Trace.WriteLine(string.Format("Error: A value to the Item name='typemedia{0}' is not valide ({2}). See {1}", indexMediaMapping, this.Text, sTypeMedia[indexMediaMapping]));

            // The template's typemedia item decides whether the type is read-only: any ro
            // attribute value other than "false", including "0", counts as read-only.
            sXPath = string.Format(".//Category[@name='mediamapping{0}']/Item[@name='typemedia{0}']", indexMediaMapping);
            XmlNode xMediamappingModule = xModuleTemplate.SelectSingleNode(sXPath);
            if (xMediamappingModule == null)
                throw new Exception(string.Format("Location -> {0}\nXmlNode missing -> {1}", this.Text, sXPath));
            bTypeMediaRO[indexMediaMapping] = (xMediamappingModule.Attributes["ro"] != null && xMediamappingModule.Attributes["ro"].Value != "false");

            // Item names combine type and block; for example type "register" on block 2 reads
            // registeraddress2 here and registersymbols2 below.
            sXPath = string.Format(".//Item[@name='{1}address{0}']", indexMediaMapping, sTypeMedia[indexMediaMapping]);
            XmlNode xAddress = xMediamappingCat.SelectSingleNode(sXPath);
            if (xAddress == null)
                throw new Exception(string.Format("Location -> {0}\nXmlNode missing -> {1}", this.Text, sXPath));
            if (xAddress.FirstChild.Value == null)
                xAddress = xAddress.SelectSingleNode("Value");
            sAddress[indexMediaMapping] = xAddress.FirstChild.Value.Split('\t');

            // Three fields are expected per entry, so numbermedia 4 needs 12 tab-separated fields.
            // A mismatch is only traced and the arrays are kept as split.
            if (iNumberMedia[indexMediaMapping] * 3 != sAddress[indexMediaMapping].Length)
                Trace.WriteLine(string.Format("Error: The count of value into the Item name='{2}address{0}' is not correct. See {1}", indexMediaMapping, this.Text, sTypeMedia[indexMediaMapping]));

            sXPath = string.Format(".//Item[@name='{1}symbols{0}']", indexMediaMapping, sTypeMedia[indexMediaMapping]);
            XmlNode xSymbols = xMediamappingCat.SelectSingleNode(sXPath);
            if (xSymbols == null)
                throw new Exception(string.Format("Location -> {0}\nXmlNode missing -> {1}", this.Text, sXPath));
            if (xSymbols.FirstChild.Value == null)
                xSymbols = xSymbols.SelectSingleNode("Value");
            sSymbols[indexMediaMapping] = xSymbols.FirstChild.Value.Split('\t');

            if (iNumberMedia[indexMediaMapping] * 3 != sSymbols[indexMediaMapping].Length)
                Trace.WriteLine(string.Format("Error: The count of value into the Item name='{2}symbols{0}' is not correct. See {1}", indexMediaMapping, this.Text, sTypeMedia[indexMediaMapping]));

            sXPath = string.Format(".//Item[@name='basesymbols{0}']", indexMediaMapping);
            XmlNode xBaseSymbols = xMediamappingCat.SelectSingleNode(sXPath);
            if (xBaseSymbols == null)
                throw new Exception(string.Format("Location -> {0}\nXmlNode missing -> {1}", this.Text, sXPath));
            if (xBaseSymbols.FirstChild.Value == null)
                xBaseSymbols = xBaseSymbols.SelectSingleNode("Value");
            sBaseSymbols[indexMediaMapping] = xBaseSymbols.FirstChild.Value;

            sXPath = string.Format(".//Item[@name='addressmedia{0}']", indexMediaMapping);
            XmlNode xBaseAddress = xMediamappingCat.SelectSingleNode(sXPath);
            if (xBaseAddress == null)
                throw new Exception(string.Format("Location -> {0}\nXmlNode missing -> {1}", this.Text, sXPath));
            // An empty addressmedia item has no child at all, which is stored as an empty base
            // address.
            if (xBaseAddress.FirstChild == null)
                sBaseAddress[indexMediaMapping] = string.Empty;
            else
            {
                if (xBaseAddress.FirstChild.Value == null)
                    xBaseAddress = xBaseAddress.SelectSingleNode("Value");
                sBaseAddress[indexMediaMapping] = xBaseAddress.FirstChild.Value;
            }

            // Default symbols come from the template's Default element for the block's current
            // type.
            sXPath = string.Format(".//Category[@name='mediamapping{0}']/Item[@name='{1}symbols{0}']/Default", indexMediaMapping, sTypeMedia[indexMediaMapping]);
            XmlNode xSymbolsDefault = xModuleTemplate.SelectSingleNode(sXPath);
            sDefaultSymbols[indexMediaMapping] = xSymbolsDefault.FirstChild.Value.Split('\t');

            // The base-address row always comes first in the block; incrementing indexInsert makes
            // the symbol rows follow it.
            BaseAddressTLVNode nodeBaseAddress = new BaseAddressTLVNode(this, viewFormMediaMapping, indexMediaMapping);
            if (this.ChildNodes == null || indexInsert == this.ChildNodes.Count)
                this.AddChildNode(nodeBaseAddress);
            else
                this.ChildNodes.Insert(indexInsert, nodeBaseAddress);
            indexInsert++;

            // The loop runs up to numbermedia, not the array length. For example, numbermedia 2
            // with address fields "A0\t1\tPublic\tA1\t0\tPublic" gives one symbol row, for entry
            // 0, because entry 1's mask is "0".
            for (int j = 0; j < iNumberMedia[indexMediaMapping]; j++)
            {
                // Stops once the mask field of entry j would lie past the end of the array; rows
                // added before that stay in place.
                if (j * 3 + 1 >= sAddress[indexMediaMapping].Length)
                {
                    Program.Log("InitializeSlotNodeMediaMappingEnable() : Address and symbol arrays have different lengths");
                    return;
                }
                if (sAddress[indexMediaMapping][j * 3 + 1] == "1")
                {
                    SymbolTLVNode node = new SymbolTLVNode(this, viewFormMediaMapping, indexMediaMapping, j);
                    if (this.ChildNodes == null || indexInsert == this.ChildNodes.Count)
                        this.AddChildNode(node);
                    else
                        this.ChildNodes.Insert(indexInsert, node);
                    indexInsert++;
                }
            }
        }

        /// <summary>
        /// Builds the text of cell 1 from the slot's column definitions: the first column's text,
        /// the second column's text and, when a third column is defined, its comment text, joined
        /// by ", ". The row and slot positions passed to GetSlotData are counted from preceding XML
        /// siblings.
        /// </summary>
        private void SetSlotTLVText(XmlNode xMediamappingObject, XmlNode xObjectContainer)
        {
            string objectName = xObjectContainer.Attributes["name"].Value;
            // This local shadows the slotIndex field, which keeps the value read from ioslotindex.
            int    slotIndex  = 0;

            DevTool.xDeviceRoot = document.GetDeviceElement();
            // Finds the objects in the container that carry this object's id; the slot object is
            // the parent of a match.
            XmlNodeList list = DevTool.GetObjectsFromObjectId(xObjectContainer, xMediamappingObject.Attributes["idobject"].FirstChild.Value);

            // With no match the text is left as it was.
            if (list.Count < 1)
                return;

            XmlNode slotObject       = list[0].ParentNode;

            // While a card is being moved the id can match twice; when the first match lies under
            // the move source, the second match is used.
            if ((rootTLV.bCardIsMoving) && (slotObject == rootTLV.xMoveSlotSource))
                slotObject = list[1].ParentNode;

            // Counting preceding siblings gives zero-based positions: a slot object with two
            // earlier siblings is at position 2. The row position one level up is counted the same
            // way.
            XmlNode sibling          = slotObject;
            //Level 2
            while (sibling.PreviousSibling != null)
            {
                sibling = sibling.PreviousSibling;
                slotIndex++;
            }

            int rowIndex = 0;
            XmlNode slot = slotObject.ParentNode;
            sibling = slot;
            //Level 3
            while (sibling.PreviousSibling != null)
            {
                sibling = sibling.PreviousSibling;
                rowIndex++;
            }

            SlotColumnData slotColumnData = document.ObjectManager.GetSlotColumnData(objectName, slot.Attributes["name"].Value);
            LanverexObjectData slotData       = document.ObjectManager.GetSlotData(objectName, rowIndex, slotIndex);

            string content = "";
            if (slotData != null)
                content = document.GetSlotColumnText(objectName, slotObject, slotData, (string)slotColumnData.Contents[0], viewFormMediaMapping.languageManager.CurrentLanguage);

            // For "Slot." columns the last run of digits in the text is replaced with the base
            // address divided by 16. For example, text "Slot 3" with baseaddress 64 becomes "Slot
            // 4" and slotNumber becomes 4. Text without digits stays as it is and slotNumber keeps
            // its earlier value; a non-integer base address parses to 0.
            if (((string)slotColumnData.Contents[0]).StartsWith("Slot."))
            {
                XmlNode xBaseAddress = xMediamappingObject.SelectSingleNode("./PropertyList/Category/Item[@name='baseaddress']");
                if (xBaseAddress == null || xBaseAddress.FirstChild.Value == null)
                    slotNumber = -1;
                else
                {
                    // Group 1 captures the last digit run, because only non-digits may follow it
                    // before the end of the string.
                    MatchCollection collection = Regex.Matches(content, @"\D*(\d+)\D*$");

                    if (collection.Count > 0)
                    {
                        int startAddress = 0;
                        Int32.TryParse(xBaseAddress.FirstChild.Value, out startAddress);
                        content = String.Format("{0}{1}{2}", content.Substring(0, collection[0].Groups[1].Index), (startAddress / 16).ToString(), content.Substring(collection[0].Groups[1].Index + collection[0].Groups[1].Length));
                        slotNumber = startAddress / 16;
                    }
                }
            }
            // The second column is always appended, even when slotData is null and the first part
            // is empty.
            content = String.Format("{0}, {1}", content, document.GetSlotColumnText(objectName, slotObject, slotData, (string)slotColumnData.Contents[1], viewFormMediaMapping.languageManager.CurrentLanguage));

            string comment = string.Empty;
            if (slotColumnData.Contents.Count > 2)
            {
                comment = document.GetSlotColumnText(objectName, slotObject, slotData, (string)slotColumnData.Contents[2], viewFormMediaMapping.languageManager.CurrentLanguage);
                cells[1].Text = String.Format("{0}, {1}", content, comment);
            }
            else
                cells[1].Text = content;
        }

        /// <summary>
        /// Sets the placeholder row text at ChildNodes[indexNode]. When the template's enable item
        /// has no ro attribute, or ro is "false" or "0", the text is the localized
        /// MediaMappingDisable message with the block index and the category description; otherwise
        /// it is the MediaMappingDisableRO message and the read-only flag is set.
        /// </summary>
        private void SetSlotNodeMediaMappingDisableText(XmlNode xModuleTemplate, int indexMediaMapping, int indexNode)
        {
            XmlNode xMediamappingModul = xModuleTemplate.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']", indexMediaMapping));
            XmlNode xEnable = xMediamappingModul.SelectSingleNode(string.Format("Item[@name='enabledmediamapping{0}']/@ro", indexMediaMapping));

            if (xEnable == null || xEnable.Value == "false" || xEnable.Value == "0")
            {
                // Switches to the category's Desc node for the current language before its trimmed
                // text is read.
                xMediamappingModul = viewFormMediaMapping.languageManager.GetXmlNode(xMediamappingModul, "Desc");
                this.ChildNodes[indexNode].Text = string.Format(viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "MediaMappingDisable"), indexMediaMapping, xMediamappingModul.FirstChild.Value.Trim());
            }
            else
            {
                this.ChildNodes[indexNode].Text = string.Format(viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "MediaMappingDisableRO"), indexMediaMapping);
                bMediaMappinDisableAndReadOnly[indexMediaMapping] = true;
            }
        }
        
		/// <summary>
		/// Records the expanded state in the root view under this slot's object id.
		/// </summary>
		public void DoExpandCollapseSlot(object sender, EventArgs e)
		{
			rootTLV.SetExpanded(idObject, Expanded);
		}

        /// <summary>
        /// All slot nodes share the same document event, so the object id check keeps only the slot
        /// named in the event, and a value equal to the cached state does nothing. Otherwise the
        /// block's rows are removed and rebuilt at the same position between BeginUpdate and
        /// EndUpdate.
        /// </summary>
        public void DoMediaMappingEnableChange(object obj, PropToolEventArgs propToolEventArgs)
        {
            string slotFullPath = propToolEventArgs.sCurrentSlotFullPath;
            XmlNode xMediaMappingObject = DevTool.GetSlotObject(slotFullPath).FirstChild;

            if (!CheckObjectID(xMediaMappingObject))
                return;

            int iIOHandling = propToolEventArgs.iIndexIOHandling;
            if (bMediaMappinEnabled[iIOHandling] == (bool)propToolEventArgs.value)
                return;

            bMediaMappinEnabled[iIOHandling] = (bool)propToolEventArgs.value;

            rootTLV.BeginUpdate();

            XmlNode xModuleTemplate = document.ObjectManager.GetTemplateNode(xMediaMappingObject.Attributes["name"].Value, ".");
            
            int indexNodeStart;
            // Finds the first row of the block by Tag; every child's Tag must hold an int block
            // index or the cast throws. If the block has no rows, the index ends at Count and the
            // new rows are appended.
            for (indexNodeStart = 0; indexNodeStart < this.ChildNodes.Count; indexNodeStart++)
            {
                if ((int)this.ChildNodes[indexNodeStart].Tag == iIOHandling)
                    break;
            }
            // A block's rows are contiguous, so removal stops at the first row of another block.
            // Each row is disposed before removal when it implements IDisposable.
            while (indexNodeStart < this.ChildNodes.Count && (int)this.ChildNodes[indexNodeStart].Tag == iIOHandling)
            {
                if (this.ChildNodes[indexNodeStart] is IDisposable)
                    (this.ChildNodes[indexNodeStart] as IDisposable).Dispose();
                this.ChildNodes.RemoveAt(indexNodeStart);
            }

            if ((bool)propToolEventArgs.value == true)
            {
                // With no property list root in the event, the filled object replaces the stored
                // one only when it is not null; with a root, the filled result is used as it is.
                if (propToolEventArgs.xPropertyListRoot == null)//Use the loaded document
                {
                    XmlNode xObjectFilled = rootTLV.GetObjectFilledWithPropertyGrid(xMediaMappingObject, slotFullPath);
                    if (xObjectFilled != null)
                        xMediaMappingObject = xObjectFilled;
                }
                else//Use xPropertyListRoot
                    xMediaMappingObject = rootTLV.GetObjectFilledWithPropertyGrid(xMediaMappingObject, (XmlNode)propToolEventArgs.xPropertyListRoot);

                // The block is rebuilt from the filled category, so its rows show the values
                // merged from the property grid.
                XmlNode xMediamappingCatFilled = xMediaMappingObject.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']", iIOHandling));

                InitializeSlotNodeMediaMappingEnable(xModuleTemplate, xMediamappingCatFilled, iIOHandling, indexNodeStart);
            }
            else
                InitializeSlotNodeMediaMappingDisable(xModuleTemplate, iIOHandling, indexNodeStart);

            // Toggles an expanded slot closed and open again so the rebuilt child rows are shown
            // under it.
            if (this.Expanded)
            {
                this.Expanded = false;
                this.Expanded = true;
            }

            rootTLV.EndUpdate();
        }

        /// <summary>
        /// Acts only for this slot's id, for an enabled block and for a type that differs from the
        /// cached one. It re-reads numbermedia, addresses and symbols for the new type from the
        /// filled object, then replaces the block's rows through
        /// InitializeSlotNodeMediaMappingEnable, which reads the whole category again.
        /// </summary>
        public void DoMediaTypeChange(object obj, PropToolEventArgs propToolEventArgs)
        {
            string slotFullPath = propToolEventArgs.sCurrentSlotFullPath;
            XmlNode xMediaMappingObject = DevTool.GetSlotObject(slotFullPath).FirstChild;

            if (!CheckObjectID(xMediaMappingObject))
                return;

            int iIOHandling = propToolEventArgs.iIndexIOHandling;
            // A disabled block has no symbol rows to rebuild, so the type change is ignored here.
            if (!bMediaMappinEnabled[iIOHandling])
                return;
            if (sTypeMedia[iIOHandling] == (string)propToolEventArgs.value)
                return;

            if (propToolEventArgs.xPropertyListRoot == null)//Use the loaded document
            {
                XmlNode xObjectFilled = rootTLV.GetObjectFilledWithPropertyGrid(xMediaMappingObject);
                if (xObjectFilled != null)
                    xMediaMappingObject = xObjectFilled;
            }
            else//Use xPropertyListRoot
                xMediaMappingObject = rootTLV.GetObjectFilledWithPropertyGrid(xMediaMappingObject,(XmlNode)propToolEventArgs.xPropertyListRoot);

            XmlNode xMediaMappingCat = xMediaMappingObject.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']", iIOHandling));

            XmlNode xNumbermedia = xMediaMappingCat.SelectSingleNode(string.Format(".//Item[@name='numbermedia{0}']", iIOHandling));
            if (xNumbermedia.FirstChild.Value == null)
                xNumbermedia = xNumbermedia.SelectSingleNode("Value");
            int i = 0;
            if (!Int32.TryParse(xNumbermedia.FirstChild.Value, out i))
            {
                Trace.WriteLine(string.Format("Error: A value to the Item name='numbermedia{0}' is not an integer. See {1}", iIOHandling, this.Text));
                return;
            }
            this.iNumberMedia[iIOHandling] = i;

            // The cached type takes the event value before the address and symbols item names
            // below are built from it.
            this.sTypeMedia[iIOHandling] = (string)propToolEventArgs.value;
            if (sTypeMedia[iIOHandling] != "flag" &&
                sTypeMedia[iIOHandling] != "register")
                Trace.WriteLine(string.Format("Error: A value to the Item name='typemedia{0}' is not valide ({2}). See {1}", iIOHandling, this.Text, sTypeMedia[iIOHandling]));

            XmlNode xAddress = xMediaMappingCat.SelectSingleNode(string.Format(".//Item[@name='{1}address{0}']", iIOHandling, sTypeMedia[iIOHandling]));
            if (xAddress.FirstChild.Value == null)
                xAddress = xAddress.SelectSingleNode("Value");
            // A mismatch between numbermedia and the field count is only traced, as in the build
            // path.
            this.sAddress[iIOHandling] = xAddress.FirstChild.Value.Split('\t');
            if (this.iNumberMedia[iIOHandling] * 3 != this.sAddress[iIOHandling].Length)
                Trace.WriteLine(string.Format("Error: The count of value into the Item name='{2}address{0}' is not correct. See {1}", iIOHandling, this.Text, sTypeMedia[iIOHandling]));

            XmlNode xSymbols = xMediaMappingCat.SelectSingleNode(string.Format(".//Item[@name='{1}symbols{0}']", iIOHandling, sTypeMedia[iIOHandling]));
            if (xSymbols.FirstChild.Value == null)
                xSymbols = xSymbols.SelectSingleNode("Value");
            this.sSymbols[iIOHandling] = xSymbols.FirstChild.Value.Split('\t');
            if (this.iNumberMedia[iIOHandling] * 3 != this.sSymbols[iIOHandling].Length)
                Trace.WriteLine(string.Format("Error: The count of value into the Item name='{2}symbols{0}' is not correct. See {1}", iIOHandling, this.Text, sTypeMedia[iIOHandling]));

            // Same search as in DoMediaMappingEnableChange: the first child whose Tag equals the
            // block index.
            int indexNodeStart;
            for (indexNodeStart = 0; indexNodeStart < this.ChildNodes.Count; indexNodeStart++)
            {
                if ((int)this.ChildNodes[indexNodeStart].Tag == iIOHandling)
                    break;
            }

            rootTLV.BeginUpdate();

            while (indexNodeStart < this.ChildNodes.Count && (int)this.ChildNodes[indexNodeStart].Tag == iIOHandling)
            {
                if (this.ChildNodes[indexNodeStart] is IDisposable)
                    (this.ChildNodes[indexNodeStart] as IDisposable).Dispose();
                this.ChildNodes.RemoveAt(indexNodeStart);
            }

            // The template is looked up again for the read-only flag and default symbols of the
            // new type.
            XmlNode xModuleTemplate = document.ObjectManager.GetTemplateNode(xMediaMappingObject.Attributes["name"].Value, ".");

            InitializeSlotNodeMediaMappingEnable(xModuleTemplate, xMediaMappingCat, iIOHandling, indexNodeStart);

            if (this.Expanded)
            {
                this.Expanded = false;
                this.Expanded = true;
            }

            rootTLV.EndUpdate();
        }

        /// <summary>
        /// The new base address goes to the first row of the block whose address changed, which is
        /// a BaseAddressTLVNode when that block is enabled and a plain row otherwise.
        /// </summary>
        public void DoBaseAddressChange(object obj, PropToolEventArgs propToolEventArgs)
        {
            string slotFullPath = propToolEventArgs.sCurrentSlotFullPath;
            XmlNode xMediaMappingObject = DevTool.GetSlotObject(slotFullPath).FirstChild;

            if (!CheckObjectID(xMediaMappingObject))
                return;

            // The value is stored trimmed, and a value equal to the cached one returns before any
            // row is touched.
            int iBlock = propToolEventArgs.iIndexIOHandling;
            string value = ((string)propToolEventArgs.value).Trim();
            string oldValue = sBaseAddress[iBlock];
            if (value == oldValue)
                return;

            sBaseAddress[iBlock] = value;
            int iRow = 0;
            // The walk has no upper bound, so it relies on the block having at least one row.
            while ((int)this.ChildNodes[iRow].Tag != iBlock)
                iRow++;
            if (this.ChildNodes[iRow] is BaseAddressTLVNode)
                (this.ChildNodes[iRow] as BaseAddressTLVNode).SetBaseAddressSpec(value);
            else
                this.ChildNodes[iRow].Cells[3].Text = value;
        }

        /// <summary>
        /// True when the object's id parses to this slot's idObject; an id that does not parse
        /// counts as 0.
        /// </summary>
        private bool CheckObjectID(XmlNode xMediaMappingObject)
        {
            int id = 0;
            Int32.TryParse((string)DevTool.GetObjectId(null, xMediaMappingObject, true), out id);

            return id == idObject;
        }

        /// <summary>
        /// Rebuilds the slot text for the new language from the object found by id, preferring the
        /// property-grid-filled copy. The container passed along is four parent levels above the
        /// media mapping object.
        /// </summary>
        public void DoLanguageChange(object obj, EventArgs e)
        {
            rootTLV.BeginUpdate();
            XmlNode xMediaMappingObject = DevTool.GetObjectFromObjectId(document.XmlDoc, idObject.ToString());

            XmlNode xMediaMappingObjectFilled = rootTLV.GetObjectFilledWithPropertyGrid(xMediaMappingObject);
            if (xMediaMappingObjectFilled != null)
                SetSlotTLVText(xMediaMappingObjectFilled, xMediaMappingObject.ParentNode.ParentNode.ParentNode.ParentNode);
            else
                SetSlotTLVText(xMediaMappingObject, xMediaMappingObject.ParentNode.ParentNode.ParentNode.ParentNode);
            XmlNode xModuleTemplate = document.ObjectManager.GetTemplateNode(xMediaMappingObject.Attributes["name"].Value, ".");

            // Rows are refreshed by their position i, which SetSlotNodeMediaMappingDisableText
            // uses to set the text.
            for(int i = 0; i < this.ChildNodes.Count; i++)
            {
				// Only the placeholder rows of disabled blocks are refreshed here; symbol and
				// base-address rows are skipped.
				if (!(this.ChildNodes[i] is SymbolTLVNode) && !(this.ChildNodes[i] is BaseAddressTLVNode))
					SetSlotNodeMediaMappingDisableText(xModuleTemplate, (int)this.ChildNodes[i].Tag, i);
			}
            rootTLV.EndUpdate();
        }

        /// <summary>
        /// Applies the setting to blocks 0, 1, 2 and so on, stopping at the first index with no
        /// enable item; the per-block change flag is not used.
        /// </summary>
        public void SetMediaMappingEnable(bool enable)
        {
            bool bStatusChanged;
            for (int i = 0; SetMediaMappingEnable(enable, i, out bStatusChanged); ++i)
            { }
        }

        /// <summary>
        /// Writes "1" or "0" to the block's enable item in the document and, if the property grid
        /// shows this slot, to the grid's Value as well. It returns false only when the block has
        /// no enable item, which ends the loop in the overload above; a found item returns true
        /// whether or not anything changed.
        /// </summary>
        public bool SetMediaMappingEnable(bool enable, int indexMediaMapping, out bool mediaMappingStatusChanged)
        {
            string value = "0";
            if (enable)
                value = "1";
            mediaMappingStatusChanged = false;

            string name = string.Format("enabledmediamapping{0}", indexMediaMapping);

            XmlNode xMediaMappingObject = DevTool.GetObjectFromObjectId(document.XmlDoc, idObject.ToString());
            XmlNode xMMEnable = xMediaMappingObject.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']/Item[@name='{1}']", indexMediaMapping, name));

            if (xMMEnable == null)
                return false; //no more mediamapping ios ?

            // The document item's text is its first child, without a Value element.
            bool change = (xMMEnable.FirstChild.Value != value);
            if (change)
            {
                xMMEnable.FirstChild.Value = value;
                mediaMappingStatusChanged = true;
            }

            string slotFullPath = DevTool.GetSlotFullPathFromSlotNode(xMediaMappingObject.ParentNode);
            //Update propertygrid
            bool update = rootTLV.IsActivePropertyGridFromSlotFullPath(slotFullPath);

            // The grid holds its own copy of the properties, so that copy is updated separately
            // and the active view is marked as having modified properties.
            if (update)
            {
                xMMEnable = viewFormMediaMapping.mainForm.xmlPropertyGrid1.xPropManager.GetPropertyFromSlotFullPath((string)slotFullPath);
                xMMEnable = xMMEnable.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']/Item[@name='{1}']/Value", indexMediaMapping, name));
                if (xMMEnable.FirstChild.Value != value)
                {
                    xMMEnable.FirstChild.Value = value;
                    (viewFormMediaMapping.mainForm.ActiveMdiChild as ViewForm).PropertiesModified = true;
                    change = true;
                }
            }

            // With nothing changed in either place, no script runs and the document is not marked
            // modified.
            if (!change)
                return true;

            //Update document
            if (update)
            {
                // The change goes through the item's notification script: via the grid manager,
                // which also refreshes its table, when the grid shows this slot, or otherwise via
                // the document using the slot's module and slot names.
                viewFormMediaMapping.mainForm.xmlPropertyGrid1.xPropManager.RunNotificationScript(name);
                viewFormMediaMapping.mainForm.xmlPropertyGrid1.xPropManager.RefreshPropertiesTable();
            }
            else
            {
                // The module name comes from two levels above the object and the slot name from
                // its parent.
                string sModuleName = xMediaMappingObject.ParentNode.ParentNode.Attributes["name"].Value;
                string sSlotName = xMediaMappingObject.ParentNode.Attributes["name"].Value;
                this.rootTLV.document.RunNotificationScriptForUpdatingObjectProperties(xMediaMappingObject.ParentNode, sModuleName, sSlotName, name);
            }

            document.IsModified = true;
            return true;
        }

        /// <summary>
        /// Same flow as SetMediaMappingEnable for the block's typemedia item, except that it
        /// returns false both when the item is missing and when the value was already equal in the
        /// document and the grid.
        /// </summary>
        public bool SetTypeMedia(string sTypeMedia, int indexMediaMapping)
        {
            string name = string.Format("typemedia{0}", indexMediaMapping);

            XmlNode xMediaMappingObject = DevTool.GetObjectFromObjectId(document.XmlDoc, idObject.ToString());
            XmlNode xMMTypeMedia = xMediaMappingObject.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']/Item[@name='{1}']", indexMediaMapping, name));

            if (xMMTypeMedia == null)
                return false; //no more mediamapping ios ?

            bool change = (xMMTypeMedia.FirstChild.Value != sTypeMedia);
            if (change)
                xMMTypeMedia.FirstChild.Value = sTypeMedia;


            // The slot path decides whether the grid currently shows this slot.
            string slotFullPath = DevTool.GetSlotFullPathFromSlotNode(xMediaMappingObject.ParentNode);
            //Update propertygrid
            bool update = rootTLV.IsActivePropertyGridFromSlotFullPath(slotFullPath);

            if (update)
            {
                xMMTypeMedia = viewFormMediaMapping.mainForm.xmlPropertyGrid1.xPropManager.GetPropertyFromSlotFullPath((string)slotFullPath);
                xMMTypeMedia = xMMTypeMedia.SelectSingleNode(string.Format(".//Category[@name='mediamapping{0}']/Item[@name='{1}']/Value", indexMediaMapping, name));
                if (xMMTypeMedia.FirstChild.Value != sTypeMedia)
                {
                    xMMTypeMedia.FirstChild.Value = sTypeMedia;
                    (viewFormMediaMapping.mainForm.ActiveMdiChild as ViewForm).PropertiesModified = true;
                    change = true;
                }
            }

            if (!change)
                return false;

            //Update document
            if (update)
            {
                viewFormMediaMapping.mainForm.xmlPropertyGrid1.xPropManager.RunNotificationScript(name);
                viewFormMediaMapping.mainForm.xmlPropertyGrid1.xPropManager.RefreshPropertiesTable();
            }
            else
            {
                string sModuleName = xMediaMappingObject.ParentNode.ParentNode.Attributes["name"].Value;
                string sSlotName = xMediaMappingObject.ParentNode.Attributes["name"].Value;
                this.rootTLV.document.RunNotificationScriptForUpdatingObjectProperties(xMediaMappingObject.ParentNode, sModuleName, sSlotName, name);
            }
            document.IsModified = true;
            return true;
        }

        /// <summary>
        /// Moves the definitions of every shown entry (mask "1") of a block into
        /// symbolDefinitionList, creating the list when it is null, and blanks them in the cache:
        /// name, comment and address become empty, tag becomes S_IO and scope Public, while the
        /// mask stays. Both lists are then written back and every symbol row redraws its text;
        /// SetMediaMappingSymbolsDefinition takes such a list back.
        /// </summary>
        public void DeleteMediaMappingSymbolDefinition(int mediaMappingIndex, ref List<SymbolDefinitionInfo> symbolDefinitionList)
        {
            // The loop is bounded by the symbols length but also indexes the address array, so
            // both arrays must have the same length.
            for (int j = 0; j * 3 < sSymbols[mediaMappingIndex].Length; j++)
            {
                if (sAddress[mediaMappingIndex][j * 3 + 1] != "1")
					continue;//Address is not relevant

                // Entry j is recorded with the slot index, the block and its position, so the
                // definition can later be written back at the same place.
                SymbolDefinitionInfo symbolDefinition = new SymbolDefinitionInfo(slotIndex, mediaMappingIndex, j,
                    sSymbols[mediaMappingIndex][j * 3], sAddress[mediaMappingIndex][j * 3], sSymbols[mediaMappingIndex][j * 3 + 1], sAddress[mediaMappingIndex][j * 3 + 2], sSymbols[mediaMappingIndex][j * 3 + 2]);
                if (symbolDefinitionList == null)
                    symbolDefinitionList = new List<SymbolDefinitionInfo>();
                symbolDefinitionList.Add(symbolDefinition);

                // Blanking happens after the record is taken, so the list holds the old values.
                sSymbols[mediaMappingIndex][j * 3] = string.Empty;
                sSymbols[mediaMappingIndex][j * 3 + 1] = string.Empty;
                sSymbols[mediaMappingIndex][j * 3 + 2] = "S_IO";
                sAddress[mediaMappingIndex][j * 3] = string.Empty;
                sAddress[mediaMappingIndex][j * 3 + 2] = "Public";
            }

            //Update symbol in Document  
            UpdateProperty(mediaMappingIndex, string.Format("{1}symbols{0}", mediaMappingIndex, sTypeMedia[mediaMappingIndex]), string.Join("\t", sSymbols[mediaMappingIndex]));
            UpdateProperty(mediaMappingIndex, string.Format("{1}address{0}", mediaMappingIndex, sTypeMedia[mediaMappingIndex]), string.Join("\t", sAddress[mediaMappingIndex]));

            for(int i = 0; i < this.ChildNodes.Count; i++)
            {
                SymbolTLVNode symbolTLVNode = ChildNodes[i] as SymbolTLVNode;
                if (symbolTLVNode != null)
                    symbolTLVNode.InitializeText();
            }
        }        
        
        /// <summary>
        /// Writes each definition back at its SymbolIndex triplet in both arrays, leaving masks
        /// unchanged; each index must fit the current arrays. Both joined lists are then written to
        /// the document and the symbol rows redraw.
        /// </summary>
        public void SetMediaMappingSymbolsDefinition(int mediaMappingIndex, List<SymbolDefinitionInfo> symbolDefinitionList)
		{
			foreach (SymbolDefinitionInfo symbolDefinition in symbolDefinitionList)
			{
				sSymbols[mediaMappingIndex][symbolDefinition.SymbolIndex * 3] = symbolDefinition.Name;
				sSymbols[mediaMappingIndex][symbolDefinition.SymbolIndex * 3 + 1] = symbolDefinition.Comment;
				sSymbols[mediaMappingIndex][symbolDefinition.SymbolIndex * 3 + 2] = symbolDefinition.Tag;
				sAddress[mediaMappingIndex][symbolDefinition.SymbolIndex * 3] = symbolDefinition.Address;
				sAddress[mediaMappingIndex][symbolDefinition.SymbolIndex * 3 + 2] = symbolDefinition.Scope;
			}

			//Update symbol in Document  
			UpdateProperty(mediaMappingIndex, string.Format("{1}symbols{0}", mediaMappingIndex, sTypeMedia[mediaMappingIndex]), string.Join("\t", sSymbols[mediaMappingIndex]));
			UpdateProperty(mediaMappingIndex, string.Format("{1}address{0}", mediaMappingIndex, sTypeMedia[mediaMappingIndex]), string.Join("\t", sAddress[mediaMappingIndex]));

            for (int i = 0; i < this.ChildNodes.Count; i++)
            {
                SymbolTLVNode symbolTLVNode = ChildNodes[i] as SymbolTLVNode;
                if (symbolTLVNode != null)
                    symbolTLVNode.InitializeText();
            }
        }  
       
        /// <summary>
        /// Returns false when the name was already equal, in which case nothing is written.
        /// </summary>
        public bool UpdateSymbolName(int indexMediaMapping, int symbolIndex, string symbolName)
        {
            return UpdateSymbols(indexMediaMapping, symbolIndex, 0, symbolName);
        }       
        
        public void UpdateComment(int indexMediaMapping, int symbolIndex, string comment)
        {
            UpdateSymbols(indexMediaMapping, symbolIndex, 1, comment);
        }        
        
        public void UpdateTag(int indexMediaMapping, int symbolIndex, string tag)
        {
            UpdateSymbols(indexMediaMapping, symbolIndex, 2, tag);
        }        
        
        /// <summary>
        /// Name, comment and tag are set in place, then written to the document together, even
        /// when the tag is unchanged.
        /// </summary>
        public void UpdateSymbolNameCommentTag(int indexMediaMapping, int symbolIndex, string symbolName, string comment, string tag)
        {
            // The three fields are set without comparing to the old values, and the whole joined
            // symbols list is written once.
            sSymbols[indexMediaMapping][symbolIndex * 3] = symbolName;
            sSymbols[indexMediaMapping][symbolIndex * 3 + 1] = comment;
            sSymbols[indexMediaMapping][symbolIndex * 3 + 2] = tag;
            UpdateProperty(indexMediaMapping, string.Format("{1}symbols{0}", indexMediaMapping, sTypeMedia[indexMediaMapping]), string.Join("\t", sSymbols[indexMediaMapping]));
        }

        /// <summary>
        /// Position selects the field within the entry's triplet: 0 name, 1 comment, 2 tag; for
        /// example entry 2 at position 1 is field 7. An unchanged value returns false without
        /// touching the document; otherwise the whole joined list is written.
        /// </summary>
        private bool UpdateSymbols(int indexMediaMapping, int symbolIndex, int position, string value)
        {
            if (sSymbols[indexMediaMapping][symbolIndex * 3 + position] == value)
                return false;

            sSymbols[indexMediaMapping][symbolIndex * 3 + position] = value;

            //Update symbol in Document  
            UpdateProperty(indexMediaMapping, string.Format("{1}symbols{0}", indexMediaMapping, sTypeMedia[indexMediaMapping]), string.Join("\t", sSymbols[indexMediaMapping]));
            return true;
        }

        /// <summary>
        /// Unlike the symbol setters, address and scope writes always reach the document, even when
        /// the value is unchanged.
        /// </summary>
        public void UpdateAddress(int indexMediaMapping, int symbolIndex, string address)
        {
            UpdateAddress(indexMediaMapping, symbolIndex, 0, address);
        }        
        
        public void UpdateScope(int indexMediaMapping, int symbolIndex, string scope)
        {
            UpdateAddress(indexMediaMapping, symbolIndex, 2, scope);
        }      
        
        /// <summary>
        /// Address and mask are set directly so that the single write through UpdateAddress carries
        /// all three fields.
        /// </summary>
        public void UpdateSymbolAddressMaskScope(int indexMediaMapping, int symbolIndex, string address, string mask, string scope)
        {
            sAddress[indexMediaMapping][symbolIndex * 3] = address;
            sAddress[indexMediaMapping][symbolIndex * 3 + 1] = mask;
            UpdateAddress(indexMediaMapping, symbolIndex, 2, scope);
        }

        /// <summary>
        /// Position 0 is the address and 2 the scope; for example entry 1 at position 2 is field 5.
        /// The whole joined address list is written each time.
        /// </summary>
        private void UpdateAddress(int indexMediaMapping, int symbolIndex, int position, string value)
        {
            sAddress[indexMediaMapping][symbolIndex * 3 + position] = value;
            UpdateProperty(indexMediaMapping, string.Format("{1}address{0}", indexMediaMapping, sTypeMedia[indexMediaMapping]), string.Join("\t", sAddress[indexMediaMapping]));
        }

        /// <summary>
        /// Writes a whole joined list into the block's document item, whose text is its first
        /// child, and, when the grid shows this slot, into the grid item's Value element. The item
        /// must already have a first child.
        /// </summary>
        private void UpdateProperty(int indexMediaMapping, string propertyName, string value)
        {
            XmlNode xMediaMappingObject = DevTool.GetObjectFromObjectId(document.XmlDoc, idObject.ToString());
            string sXPath = string.Format(".//Category[@name='mediamapping{0}']/Item[@name='{1}']", indexMediaMapping, propertyName);            
            XmlNode xProperty = xMediaMappingObject.SelectSingleNode(sXPath);
            xProperty.FirstChild.Value = value;

            // xml:space="preserve" marks the text as whitespace-significant under the XML
            // standard; a joined list starts or ends with a tab when its first or last field is
            // empty.
            if (xProperty.Attributes["xml:space"] == null)
            {
                XmlAttribute attr = xProperty.OwnerDocument.CreateAttribute("xml:space");
                attr.Value = "preserve";
                xProperty.Attributes.Append(attr);
            }

            string slotFullPath = DevTool.GetSlotFullPathFromSlotNode(xMediaMappingObject.ParentNode);
            //Update propertygrid
            if (rootTLV.IsActivePropertyGridFromSlotFullPath(slotFullPath))
            {
                sXPath += "/Value";
                XmlNode xPGProperty = rootTLV.viewFormMediaMapping.mainForm.xmlPropertyGrid1.xPropManager.GetPropertyFromSlotFullPath(slotFullPath);
                xPGProperty = xPGProperty.SelectSingleNode(sXPath);
                xPGProperty.FirstChild.Value = xProperty.FirstChild.Value;
            }

            // Every call marks the document modified, whether or not the text differed.
            document.IsModified = true;
        }

        /// <summary>
        /// Raised from UpdateBaseAddress only when the root view's bNeedFixAddress is set; the
        /// sender is the block index as a boxed int.
        /// </summary>
        public event EventHandler OnBaseAddressChange;

        /// <summary>
        /// Caches the new base address and writes it into the document item, creating the text node
        /// when the item is empty. When the grid shows this slot, its copy gets the same text and
        /// its table is refreshed.
        /// </summary>
        public void UpdateBaseAddress(int indexMediaMapping, string address)
        {
            sBaseAddress[indexMediaMapping] = address;

            XmlNode xMediaMappingObject = DevTool.GetObjectFromObjectId(document.XmlDoc, idObject.ToString());
            string sXPathBaseAddress = string.Format(".//Category[@name='mediamapping{0}']/Item[@name='addressmedia{0}']", indexMediaMapping);
            XmlNode xBaseAddress = xMediaMappingObject.SelectSingleNode(sXPathBaseAddress);
            if (xBaseAddress.FirstChild == null)
                xBaseAddress.AppendChild(xBaseAddress.OwnerDocument.CreateTextNode(address));
            else
                xBaseAddress.FirstChild.Value = address;

            string slotFullPath = DevTool.GetSlotFullPathFromSlotNode(xMediaMappingObject.ParentNode);
            //Update propertygrid
            if (rootTLV.IsActivePropertyGridFromSlotFullPath(slotFullPath))
            {
                sXPathBaseAddress += "/Value";
                XmlNode xPGProperty = rootTLV.viewFormMediaMapping.mainForm.xmlPropertyGrid1.xPropManager.GetPropertyFromSlotFullPath(slotFullPath);
                XmlNode xPGBaseAddreses = xPGProperty.SelectSingleNode(sXPathBaseAddress);
                // The grid's copy takes its text from the document item just written, so both hold
                // the same value.
                if (xPGBaseAddreses.FirstChild == null)
                    xPGBaseAddreses.AppendChild(xPGBaseAddreses.OwnerDocument.CreateTextNode(address));
                else
                    xPGBaseAddreses.FirstChild.Value = xBaseAddress.FirstChild.Value;
                viewFormMediaMapping.mainForm.xmlPropertyGrid1.xPropManager.RefreshPropertiesTable();
            }

            if (rootTLV.bNeedFixAddress)
                if (OnBaseAddressChange != null)
                    OnBaseAddressChange(indexMediaMapping, new EventArgs());

            document.IsModified = true;
        }
    }
}
