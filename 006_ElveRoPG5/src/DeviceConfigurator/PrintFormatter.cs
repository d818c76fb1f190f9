/*
 * Turns a device's XML configuration into a flat list of indented, font-styled PrimitiveTreeRow
 * entries for printing, appending them to the list passed into PrintFormatter. Run walks the root
 * object's slot categories and slots through the object manager. For each, it prints a category
 * heading, one heading per distinct slot name, the slot's column texts and then its properties.
 * Afterwards it recurses into sub-objects that have slots of their own. Property rows come from
 * CProperties.List, which reads the Category and Item elements of the merged property XML. Symbol
 * tables are assembled from several properties that must appear in order, and CPrintParams carries
 * one deferred slot between calls.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using ElveRo.PG5.Printing;
using ElveRo.PG5.PropertyScript;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// State lives in fields shared by all methods, so an instance serves one pass:
    /// _slotNameToPrint, _savePrintParams and _reentered carry over from one slot to the next and
    /// are not reset by Run.
    /// </summary>
    class PrintFormatter
    {
        /// <summary>
        /// Name of the slot category that the recursion pass skips; its slots are still printed in
        /// the first pass.
        /// </summary>
        private const string ThisDevice = "this";
        LanverexObjectManager _manager;
        DevDocument _document;
        string _language;
        /// <summary>
        /// Output list owned by the caller; every row produced is appended here in print order.
        /// </summary>
        List<PrimitiveTreeRow> _treeRows;
        DevConfSpecificPrintSettings _specificPrintSettings;
        /// <summary>
        /// Slot name whose heading was printed last; a following slot with the same name adds no
        /// new heading row.
        /// </summary>
        string _slotNameToPrint;
        /// <summary>
        /// Arguments of a slot whose name column read "+", held back until the next PrintSlotData
        /// call prints it.
        /// </summary>
        CPrintParams _savePrintParams;
        /// <summary>
        /// True only while that held-back slot is being printed, so it is not deferred a second
        /// time.
        /// </summary>
        bool _reentered;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="treeRows">list to set LLayout.DataRows</param>
        /// <param name="document">DevDocument for this object.</param>
        /// <param name="specificPrintSettings">Device specific print settings.</param>
        public PrintFormatter(List<PrimitiveTreeRow> treeRows, DevDocument document, DevConfSpecificPrintSettings specificPrintSettings)
        {
            _document = document;
            _manager = _document.ObjectManager;
            // Language passed to every GetSlotColumnText call.
            _language = _document.ObjectManager.Language;
            _treeRows = treeRows;
            _specificPrintSettings = specificPrintSettings;
            _slotNameToPrint = string.Empty;
            _savePrintParams = null;
            _reentered = false;
        }

        /// <summary>
        /// Create print Information
        /// </summary>
        /// <param name="objectNode">Configuration data</param>
        public void Run(XmlNode objectNode)
        {
            // A null configuration produces no rows.
            if (objectNode == null)
            {
                return;
            }

            ProcessSlotCategories(_document.ObjectData.Name, objectNode, 0);
        }

        /// <summary>
        /// Process the slot categories.
        /// </summary>
        /// <param name="objectName">name of the object (window, group...)</param>
        /// <param name="objectNode">Configuration data</param>
        /// <param name="identlevel">Identlevel in the treeview</param>
        private void ProcessSlotCategories(string objectName, XmlNode objectNode, int identlevel)
        {
            LanverexObjectData slotCategoryData;
            int slotCategoryIndex = 0;
            // GetSlotData with slot index -1 returns the category itself; categories and slots are
            // walked by index until the manager returns null, so the first null ends the loop.
            while ((slotCategoryData = _manager.GetSlotData(objectName, slotCategoryIndex, -1)) != null)
            {
                SlotColumnData slotColumnData = _manager.GetSlotColumnData(objectName, slotCategoryData.Name);
                // Categories without column data, or absent from the XML, are skipped entirely,
                // heading included.
                if (slotColumnData != null)
                {
                    XmlNode slotCategory = DevDocument.GetSlotCategoryNode(objectNode, slotCategoryData.Name);
                    if (slotCategory != null)
                    {
                        // The category heading goes at the current indent; PrintSlotData indents
                        // slots below it.
                        AddPrintInformation(slotCategoryData.Desc, identlevel);
                        int slotIndex = 0;
                        LanverexObjectData slotData;
                        while ((slotData = _manager.GetSlotData(objectName, slotCategoryIndex, slotIndex)) != null)
                        {
                            XmlNode slotNode = DevDocument.GetSlotNode(slotCategory, slotData.Name);
                            if (slotNode != null)
                            {
                                PrintSlotData(slotNode, objectName,  slotColumnData, slotData, objectNode, slotCategoryData, identlevel);
                            }
                            ++slotIndex;
                        }
                    }
                }
                ++slotCategoryIndex;
            }

            // Second pass: the walk descends into sub-objects only after all slots of this object
            // are printed, so child content follows the parent's whole listing.
            slotCategoryIndex = 0;
            while ((slotCategoryData = _manager.GetSlotData(objectName, slotCategoryIndex, -1)) != null)
            {
                if (slotCategoryData.Name == ThisDevice)
                {
                    ++slotCategoryIndex;
                    continue;
                }

                XmlNode slotCategory = DevDocument.GetSlotCategoryNode(objectNode, slotCategoryData.Name);
                if (slotCategory != null)
                {
                    int slotIndex = 0;
                    LanverexObjectData slotData;
                    while ((slotData = _manager.GetSlotData(objectName, slotCategoryIndex, slotIndex)) != null)
                    {
                        XmlNode slotNode = DevDocument.GetSlotNode(slotCategory, slotData.Name);

                        string objtectName;
                        XmlNode objectProperties;
                        XmlNode objectData;
                        XmlNode objectTemplate;
                        // Descends only when the slot has contents and the object placed in it has
                        // slot definitions of its own; the child's Object element is processed at
                        // the same indent.
                        if (slotNode != null && _document.GetSlotContents(slotNode, out objtectName, out objectProperties, out objectData, out objectTemplate) && _manager.HasSlots(objtectName))
                        {
                            XmlNode subObject = slotNode.SelectSingleNode("Object");
                            ProcessSlotCategories(objtectName, subObject, identlevel);
                        }
                        ++slotIndex;
                    }
                }
                ++slotCategoryIndex;
            }
        }

        /// <summary>
        /// Print slot data.
        /// </summary>
        /// <param name="slotNode">Slot informtion.</param>
        /// <param name="objectName">name of the object (window, group...)</param>
        /// <param name="slotColumnData">Slot column data objet.</param>
        /// <param name="slotData">Slot data of the slot.</param>
        /// <param name="objectNode">Configuration data</param>
        /// <param name="slotCategoryData">slot category data object</param>
        /// <param name="identlevel">Identlevel in the treeview</param>
        private void PrintSlotData(XmlNode slotNode, string objectName, SlotColumnData slotColumnData, LanverexObjectData slotData, XmlNode objectNode, LanverexObjectData slotCategoryData, int identlevel)
        {
            // A slot deferred by an earlier call is printed first, before this slot, using its own
            // saved arguments.
            if (_savePrintParams != null)
            {
                _reentered = true;
                CPrintParams saveParamList = _savePrintParams;
                _savePrintParams = null;
                PrintSlotData(saveParamList.slotNode, saveParamList.objectName, saveParamList.slotColumnData, saveParamList.slotData, saveParamList.objectNode, saveParamList.slotCategoryData, saveParamList.identlevel);
            }

            // Column 0 of the slot column data gives the slot's name; the remaining columns give
            // its detail text.
            string slotName = _document.GetSlotColumnText(objectName, slotNode, slotData, (string)slotColumnData.Contents[0], _language);
            // A slot named "+" is stored and not printed now. For example, slots A, +, B still
            // come out in that order, but + is printed when B's call arrives and gets no heading,
            // so its rows follow A's.
            if ((!_reentered) && (slotName.CompareTo("+") == 0))
            {
                _savePrintParams = new CPrintParams(slotNode, objectName,  slotName,  slotColumnData,  slotData,  objectNode,  slotCategoryData,  identlevel);
                return;
            }

            // Recording the held-back slot's name here, before the heading check below, is what
            // suppresses its heading.
            if (_reentered)
            {
                _reentered = false;
                _slotNameToPrint = slotName;
            }

            List<string> text = new List<string>();
            
            // Empty column texts are dropped; the rest become one newline-separated row, which is
            // added even when every column was empty.
            for (int i = 1; i < slotColumnData.Contents.Count; i++)
            {
                string columnText = _document.GetSlotColumnText(objectName, slotNode, slotData, (string)slotColumnData.Contents[i], _language);
                if (columnText.Length > 0)
                {
                    text.Add(columnText);
                }
            }

            //Next slot
            if (slotName != _slotNameToPrint)
            {
                AddPrintInformation(slotName, identlevel + 1);
                _slotNameToPrint = slotName;
            }

            //Print slot properties
            string linetext = string.Join("\n", text.ToArray());
            AddPrintInformation(linetext, identlevel + 2);
            // Properties receive the slot's base indent and add their own offsets of +3 and +4.
            PrintProperties(slotNode, objectNode, slotCategoryData, slotData, identlevel);
        }

        /// <summary>
        /// Add Slot properties to data rows.
        /// </summary>
        /// <param name="slotNode">Slot Xml node</param>
        /// <param name="objectNode">Object parent Xml node</param>
        /// <param name="slotCategoryData">Slot category data.</param>
        /// <param name="slotData">Slot data of the slot.</param>
        /// <param name="identlevel">Identlevel in the treeview</param>
        private void PrintProperties(XmlNode slotNode, XmlNode objectNode, LanverexObjectData slotCategoryData, LanverexObjectData slotData, int identlevel)
        {
            // With HideProperties set, slots print only headings and column text.
            if (_specificPrintSettings.HideProperties)
            {
                return;
            }

            string objectName;
            XmlNode objectProperties;
            XmlNode objectData;
            XmlNode objectTemplate;
            if (_document.GetSlotContents(slotNode, out objectName, out objectProperties, out objectData, out objectTemplate))
            {
                // Printed properties are the object's definition merged with the slot's stored
                // values; a null merge prints nothing.
                XmlNode slotProperties = _manager.MergePropertiesAndData(objectName, objectProperties);

                if (slotProperties != null)
                {
                    // The property script is loaded from the merged element, and its notification
                    // is run with the category name, slot name and full path before any row is
                    // read from that element.
                    PropertyScriptManager scriptManager = new PropertyScriptManager();
                    scriptManager.SetScript((XmlElement)slotProperties);
                    string slotFullPath = DevTool.GetSlotFullPathFromSlotNode(slotNode);
                    string slotName = DevTool.GetSlotFromSlotFullPath(slotFullPath);
                    scriptManager.RunNotification((XmlElement)slotProperties, "", (XmlElement)objectNode, slotCategoryData.Name, slotName, slotFullPath);

                    // State carried across rows: a pending category heading, the last built symbol
                    // rows, and the media type, address and mapping flag gathered from earlier
                    // rows.
                    string categoryText = string.Empty;
                    List<PrimitiveTreeRow> symbols = new List<PrimitiveTreeRow>();
                    string sMediaType = string.Empty;
                    bool bMediaInfoAvailable = true;
                    int iMediaAddress = -1;

                    foreach (var row in CProperties.List(slotProperties))
                    {
                        // A category heading is only remembered here. It prints before the first
                        // shown row of its category, so a category whose rows are all hidden gets
                        // no heading.
                        if (row.IsNewCategory)
                        {
                            categoryText = row.Category;
                        }

                        // Hidden disabled rows still record the media type, since a later symbols
                        // row may need it; other hidden rows, including addressmedia and
                        // enabledmediamapping, are ignored.
                        if (_specificPrintSettings.HideDisabled && !row.IsEnabled)
                        {
                            if (row.Name.StartsWith("typemedia"))
                            {
                                if(row.Value.StartsWith("F"))
                                {
                                    sMediaType = "F";
                                }
                                else
                                {
                                    sMediaType = "R";
                                }
                            }
                            continue;
                        }

                        if (categoryText != string.Empty)
                        {
                            AddPrintInformation(categoryText, identlevel + 3);
                            categoryText = string.Empty;
                        }

                        // These special names only adjust values or state; the rows themselves
                        // fall through to the final else below and print as a description and
                        // value pair.
                        if (row.Name.Equals("dynamicspace"))
                        {
                            row.Value = ReformatString(row.Value);
                        }
                        else if (row.Name.StartsWith("enabledmediamapping"))
                        {
                            // The untrimmed value is compared, so only exactly "1" enables media
                            // info; any other value suppresses the following symbol and address
                            // tables.
                            bMediaInfoAvailable = (row.OriginalValue.Equals("1"));
                        }
                        else if (row.Name.StartsWith("typemedia"))
                        {
                            // Any value starting with F becomes "F"; everything else, empty
                            // included, becomes "R".
                            if(row.Value.StartsWith("F"))
                            {
                                sMediaType = "F";
                            }
                            else
                            {
                                sMediaType = "R";
                            }
                        }
                        else if (row.Name.StartsWith("addressmedia"))
                        {
                            int iAddr;

                            // A value that is not an integer leaves the previous address in place.
                            if (int.TryParse(row.Value, out iAddr))
                            {
                                iMediaAddress = iAddr;
                            }
                        }

                        // Symbol rows are built now but held in symbols until the matching address
                        // row arrives; only the caption row is added here. Media type and address
                        // are consumed and reset, so each table uses only values read since the
                        // previous one.
                        if (row.Name.StartsWith("flagsymbols") || row.Name.StartsWith("registersymbols"))
                        {
                            if (bMediaInfoAvailable)
                            {
                                symbols = GetSymbolTableRows(row.OriginalValue, sMediaType, iMediaAddress, identlevel + 4);
                                sMediaType = string.Empty;
                                iMediaAddress = -1;

                                List<PrimitiveCell> celldata = new List<PrimitiveCell>();
                                Font font = new Font(_specificPrintSettings.FontName, 7, FontStyle.Bold);
                                celldata.Add(new PrimitiveCell(row.Desc + ":", 1.0F));
                                PrimitiveTreeRow lasttreerow = new PrimitiveTreeRow(font, celldata, identlevel + 4);
                                _treeRows.Add(lasttreerow);
                            }
                        }
                        else if (row.Name.StartsWith("flagaddress") || row.Name.StartsWith("registeraddress"))
                        {
                            if (bMediaInfoAvailable)
                            {
                                // Addresses come in tab-separated triples. For example, the fields
                                // 10, 1, x, 11, 0, y give two triples: with two symbols held,
                                // symbol 0 gets address 10 and stays, while symbol 1 gets 11 and
                                // is dropped because its second field is "0".
                                string[] addresses = row.OriginalValue.Split(new[] { '\t' });
                                int max = addresses.Length / 3;

                                // If the triple count differs from the held symbol count, none of
                                // the symbol rows are printed, though their caption row already
                                // was.
                                if (max == symbols.Count)
                                {
                                    // Rows to drop are collected first and removed after the loop,
                                    // so indices into symbols stay aligned with the address
                                    // triples.
                                    List<PrimitiveTreeRow> lstRemove = new List<PrimitiveTreeRow>();
                                    for (int i = 0; i < max; i++)
                                    {
                                        if (addresses[i * 3 + 1] == "0") { lstRemove.Add(symbols[i]); }
                                        // Cell 2 is the computed address cell from
                                        // GetSymbolTableRows, replaced here by the address from
                                        // this row.
                                        symbols[i].Cells[2].Text = addresses[i * 3];
                                    }

                                    foreach (PrimitiveTreeRow pRow in lstRemove)
                                    {
                                        symbols.Remove(pRow);
                                    }

                                    _treeRows.AddRange(symbols);
                                }
                            }
                        }
                        else
                        {
                            // Ordinary rows print as description and value side by side.
                            List<string> txt = new List<string>(new[] { row.Desc, row.Value });
                            AddPrintInformation(txt, identlevel + 4);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Add print information
        /// </summary>
        /// <param name="text">List of text.</param>
        /// <param name="ident">ident level.</param>
        private void AddPrintInformation(List<string> text, int ident)
        {
            string[] arr = text.ToArray();
            int dimension = arr.Length;
            // No text, no row.
            if (dimension == 0)
            {
                return;
            }
            // A single text becomes a bold full-width row whose size shrinks with depth: indent 4
            // gives 12 - 4 = 8 points.
            if (dimension == 1)
            {
                List<PrimitiveCell> celldata = new List<PrimitiveCell>();
                Font font = new Font(_specificPrintSettings.FontName, 12 - ident, FontStyle.Bold);
                celldata.Add(new PrimitiveCell(arr[0], 1.0F));
                PrimitiveTreeRow treerow = new PrimitiveTreeRow(font, celldata, ident);
                _treeRows.Add(treerow);
            }
            else
            {
                // With two or more texts, the first fills 60% of the width and the rest, joined by
                // newlines, fill 40%, in regular 7-point type.
                string content = string.Join("\n", arr, 1, arr.Length - 1);
                List<PrimitiveCell> celldata = new List<PrimitiveCell>();
                Font font = new Font(_specificPrintSettings.FontName, 7);
                celldata.Add(new PrimitiveCell(arr[0], 0.6f));
                celldata.Add(new PrimitiveCell(content, 0.4f));
                PrimitiveTreeRow treerow = new PrimitiveTreeRow(font, celldata, ident);
                _treeRows.Add(treerow);
            }
        }

        /// <summary>
        /// Add print information
        /// </summary>
        /// <param name="text">Text to print.</param>
        /// <param name="ident">ident level.</param>
        private void AddPrintInformation(string text, int ident)
        {
            // One bold 7-point full-width cell, added even for an empty string; used for headings,
            // slot column text and category names.
            List<PrimitiveCell> celldata = new List<PrimitiveCell>();
            Font font = new Font(_specificPrintSettings.FontName, 7, FontStyle.Bold);
            celldata.Add(new PrimitiveCell(text, 1.0F));
            PrimitiveTreeRow treerow = new PrimitiveTreeRow(font, celldata, ident);
            _treeRows.Add(treerow);
        }

        /// <summary>
        /// Process the symbols from a symbol list
        /// </summary>
        /// <returns>List of PrimitiveTreeRows of the symbols</returns>
        private List<PrimitiveTreeRow> GetSymbolTableRows(string sSymbols, string sMediaType, int iMediaAddress, int identlevel)
        {
            // Symbols are tab-separated triples. A field count not divisible by three yields no
            // rows, and an empty string splits into one field, so it yields none either.
            string[] symbols = sSymbols.Split(new[] { '\t' });
            List<PrimitiveTreeRow> rows = new List<PrimitiveTreeRow>();

            if(symbols.Length % 3 != 0)
                return rows;

            int amount = symbols.Length / 3;
            Font font = new Font(_specificPrintSettings.FontName, 7);

            for(int i = 0; i < amount; i++)
            {
                List<PrimitiveCell> data = new List<PrimitiveCell>();
                data.Add(new PrimitiveCell(symbols[i * 3], 0.34f));
                // The media type cell is 0.06 wide when a type is known and a blank 0.1 cell
                // otherwise.
                data.Add(sMediaType != string.Empty ? new PrimitiveCell(sMediaType, 0.06f) : new PrimitiveCell("", 0.1f));
                // The address counts up from the media address: with address 100, the third symbol
                // shows 102; -1 leaves the cell blank.
                data.Add(iMediaAddress != -1 ? new PrimitiveCell((iMediaAddress + i).ToString(), 0.24f) : new PrimitiveCell("", 0.24f));
                // The triple's second and third fields fill the last two cells.
                data.Add(new PrimitiveCell(symbols[i * 3 + 1], 0.2f));
                data.Add(new PrimitiveCell(symbols[i * 3 + 2], 0.06f));
                PrimitiveTreeRow treerow = new PrimitiveTreeRow(font, data, identlevel);
                rows.Add(treerow);
            }

            return rows;
        }

        /// <summary>
        /// Reformat from MODBUS zoom to table
        /// </summary>
        /// <param name="str">Semicolon separated values.</param>
        /// <returns>Value pairs, one per line.</returns>
        private string ReformatString(string str)
        {
            char[] delimiterChars = { ';' };
            // Semicolon-separated values are paired: "a;b;c" gives a table size of (3 + 1) / 2 =
            // 2, with lines "a, b" and "c"; an empty string gives one empty line.
            string[] splitStr = str.Split(delimiterChars);

            string[] table = new string[(splitStr.GetLength(0) + 1) / 2];
            int i = 0;
            int j = 0;

            for (; i < table.GetLength(0); i++)
            {
                table[i] = splitStr[j++];
                if (j < splitStr.GetLength(0))
                {
                    table[i] += ", " + splitStr[j++];
                }
            }

            return string.Join("\n", table);
        }
    }

    /// <summary>
    /// One printable property row read from an Item element, with its category context, display
    /// value and enabled flags.
    /// </summary>
    public sealed class CProperties
    {
        public string Category;
        public string Type;
        public string Desc;
        public string Value;
        /// <summary>
        /// Raw inner text of Value, kept untrimmed; Value itself may later be trimmed, defaulted,
        /// looked up or masked.
        /// </summary>
        public string OriginalValue;
        public string Name;
        public bool IsNewCategory;
        public bool IsDefaultValue;
        public bool IsEnabled;
        public bool IsCatEnabled;

        public CProperties()
        {
            Category = string.Empty;
            Type = string.Empty;
            Desc = string.Empty;
            Value = string.Empty;
            OriginalValue = string.Empty;
            Name = string.Empty;
            IsNewCategory = false;
            IsDefaultValue = false;
            IsEnabled = true;
            IsCatEnabled = true;
        }

        /// <summary>
        /// Yields rows lazily, category by category in document order. Items need type and name
        /// attributes plus Value and Desc children, and categories need a Desc child.
        /// </summary>
        public static IEnumerable<CProperties> List(XmlNode root)
        {
            foreach (XmlNode category in root.SelectNodes("Category"))
            {
                bool firstitem = true;
                var cats = category.SelectSingleNode("Desc").InnerText.Trim();
                bool enabledCat = true;
                // A category with ro="true" is read-only: all its items are marked disabled and
                // IsCatEnabled false. An error while reading the attribute leaves the category
                // enabled.
                try
                {
                    var att = category.Attributes["ro"];
                    if (att != null)
                    {
                        enabledCat = !(att.Value == "true");
                    }
                }
                catch { }

                foreach (XmlNode item in category.SelectNodes("Item"))
                {
                    CProperties p = new CProperties();
                    p.IsCatEnabled = true;
                    p.Category = cats;
                    // Only the first item of each category is flagged as starting it;
                    // PrintProperties uses this flag to print the category heading.
                    p.IsNewCategory = firstitem;
                    firstitem = false;
                    p.Type = item.Attributes["type"].Value;
                    p.Name = item.Attributes["name"].Value;
                    p.Value = item.SelectSingleNode("Value").InnerText.Trim();
                    p.OriginalValue = item.SelectSingleNode("Value").InnerText;
                    p.Desc = item.SelectSingleNode("Desc").InnerText.Trim();
                    if (enabledCat)
                    {
                        try
                        {
                            // Items in an enabled category stay enabled unless their own ro
                            // attribute is exactly "true".
                            var att = item.Attributes["ro"];
                            if (att != null)
                            {
                                p.IsEnabled = !(att.Value == "true");
                            }
                        }
                        catch
                        {
                            p.IsEnabled = true;
                        }
                    }
                    else
                    {
                        p.IsEnabled = false;
                        p.IsCatEnabled = false;
                    }

                    // An empty trimmed value falls back to the Default child's trimmed text and
                    // marks the row as a default.
                    if (p.Value.Length == 0)
                    {
                        p.Value = item.SelectSingleNode("Default").InnerText.Trim();
                        p.IsDefaultValue = true;
                    }
                    // For stringlist items, the value and the item's StringList element are passed
                    // to CStringItem.Find, and the value is replaced by its result.
                    if (p.Type == "stringlist")
                    {
                        XmlNode val = item.SelectSingleNode("StringList");
                        p.Value = CStringItem.Find(p.Value, val);
                    }
                    if (p.Type == "saiapassword")
                    {
                        // Password values are masked whether the item is enabled or not.
                        p.Value = "*****";
                    }
                    yield return p;
                }
            }
        }
    }

        /// <summary>
        /// Snapshot of a PrintSlotData call's arguments, used to print a deferred "+" slot on the
        /// following call.
        /// </summary>
        internal sealed class CPrintParams
    {
        public XmlNode slotNode;
        public string objectName;
        public string slotName;
        public SlotColumnData slotColumnData;
        public LanverexObjectData slotData;
        public XmlNode objectNode;
        public LanverexObjectData slotCategoryData;
        public int identlevel;

        public CPrintParams(XmlNode slotNode, string objectName, string slotName, SlotColumnData slotColumnData, LanverexObjectData slotData, XmlNode objectNode, LanverexObjectData slotCategoryData, int identlevel)
        {
            this.slotNode = slotNode;
            this.objectName = objectName;
            this.slotName = slotName;
            this.slotColumnData = slotColumnData;
            this.slotData = slotData;
            this.objectNode = objectNode;
            this.slotCategoryData = slotCategoryData;
            this.identlevel = identlevel;
        }
    }
}
