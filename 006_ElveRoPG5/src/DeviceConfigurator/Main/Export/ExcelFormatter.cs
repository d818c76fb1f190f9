using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.DeviceConfigurator.Main.Export
{
    /// <summary>
    ///     Responsible for formatting data of the Xml according to the specified formatting options
    /// </summary>
    public class ExcelFormatter
    {
        #region Constants

        /// <summary>
        ///     The maximum number of mediamapping categories
        /// </summary>
        private const int MaxMediaMappingPerSlot = 4;

        /// <summary>
        ///     The category index to call the method
        /// </summary>
        private const int CategoryIndexForExpansion = 0;

        #endregion

        #region Fields

        /// <summary>
        ///     The filedial document
        /// </summary>
        private readonly DevDocument _document;

        /// <summary>
        ///     The template manager
        /// </summary>
        private readonly LanverexObjectManager _manager;

        /// <summary>
        ///     The exporting options
        /// </summary>
        private readonly ExportOptions _options;

        /// <summary>
        ///     The project name
        /// </summary>
        private readonly string _projName;

        /// <summary>
        ///     The device name
        /// </summary>
        private readonly string _devName;

        /// <summary>
        ///     Contains the cpu or extension name and type
        /// </summary>
        private string _cpuOrExtName;

        /// <summary>
        ///     Contains the table to be filled with data
        /// </summary>
        private List<string[]> _table;

        /// <summary>
        ///     The slot nb formatter
        /// </summary>
        private ISlotNbFormatter _slotFormatter;

        #endregion

        #region Constructor

        /// <summary>
        ///     Creates a new instance of the <see cref="ExcelFormatter" /> class
        /// </summary>
        /// <param name="document">The device document reference </param>
        /// <param name="options">The specified options</param>
        public ExcelFormatter(DevDocument document, ExportOptions options)
        {
            _document = document;
            _manager = _document.ObjectManager;
            _options = options;
            // GetDeviceName and GetProjectName both read _document, so it must be assigned before
            // these calls.
            _devName = GetDeviceName();
            _projName = GetProjectName();
        }

        #endregion

        #region Private methods

        /// <summary>
        ///     Gets the name of the device
        /// </summary>
        /// <returns>The device name</returns>
        private string GetDeviceName()
        {
            if (string.IsNullOrEmpty(_document.filePath))
                return "Untitled";
            // The device name is the folder that holds the file. For example, ...\Proj\Dev\file
            // gives "Dev".
            var fileInfo = new FileInfo(_document.filePath);
            return fileInfo.Directory != null ? fileInfo.Directory.Name : "Untitled";
        }

        /// <summary>
        ///     Gets the name of the project
        /// </summary>
        /// <returns></returns>
        private string GetProjectName()
        {
            if (string.IsNullOrEmpty(_document.filePath))
                return "Untitled";
            var fileInfo = new FileInfo(_document.filePath);
            if (fileInfo.Directory == null)
                return "Untitled";
            DirectoryInfo path = fileInfo.Directory;
            // The project name is the folder above the device folder. A device folder at a drive
            // root has no parent and gives an empty name, and GetDefaultFilePath then returns
            // empty.
            return path.Parent != null ? path.Parent.Name : string.Empty;
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Gets the default file path
        /// </summary>
        /// <returns>The default file path</returns>
        public string GetDefaultFilePath()
        {
            // "Untitled" is not empty, so only an empty project name leads to this early return.
            if (string.IsNullOrEmpty(_projName) || string.IsNullOrEmpty(_devName))
                return string.Empty;
            // Only the part of Desc before the first '.' is used; for example, "A.B" gives "A".
            string deviceName = _document.ObjectData.Desc.Split(new[] { '.' })[0];
            string filename = string.Format("{0}_{1}_{2}", _projName, _devName, deviceName);
            // Path.GetDirectoryName returns null for a root path, and the projects directory is
            // used instead.
            return Path.Combine(Path.GetDirectoryName(_document.FilePath) ?? LanverexLib.GetLanverexPG5ProjectsDirectory(),
                filename);
        }

        /// <summary>
        ///     Fills the table to be used for export with the data of the specified node
        /// </summary>
        /// <param name="table">The table</param>
        /// <param name="objectNode">The obejctNode</param>
        public void FillTable(List<string[]> table, XmlNode objectNode)
        {
            // With a null argument, the caller's table is left as it was and is not cleared.
            if (table == null || objectNode == null)
                return;

            table.Clear();
            // The caller's list is kept by reference, so every row that AddRowToTable adds lands
            // in it.
            _table = table;
            // This value labels every row from here on. LoopSlots overwrites it while it walks an
            // expansion module and restores it afterwards.
            _cpuOrExtName = _document.ObjectData.Desc;

            // if we are here, the device category is already unopened and set as current dev definition
            DevTool.xDeviceRoot = _document.GetDeviceElement();
            XmlNodeList categories = DevTool.GetSlotCategoryList();

            // The position i in the category list is also passed to GetSlotData as the category
            // index, so both orderings must match.
            for (int i = 0; i < categories.Count; i++)
            {
                XmlNode slotCategory = categories.Item(i);
                SetFormatter(slotCategory);
                // Categories with no formatter are skipped whole: unknown names, and memory slots
                // when that option is off.
                if (_slotFormatter == null) continue;

                LanverexObjectData slotCategoryData = _manager.GetSlotData(_document.ObjectData.Name, i);
                LoopSlots(slotCategory, slotCategoryData, _document.ObjectData.Name, i);
            }

            // Only the first row carries the project and device names. With no rows at all, one
            // 10-column row with the names and the CPU/extension text is added so the sheet is
            // never empty.
            if (_table.Count > 0 && _table[0].Length > 1)
            {
                _table[0][0] = _projName;
                _table[0][1] = _devName;
            }
            else
                table.Add(new[]
                          {
                              _projName, _devName, _cpuOrExtName, string.Empty, string.Empty, string.Empty,
                              string.Empty, string.Empty, string.Empty, string.Empty,
                          });
        }

        /// <summary>
        ///     Sets the correct format related to the specified nodes
        /// </summary>
        /// <param name="category">The category to be used to determinte the slotnbformatter</param>
        private void SetFormatter(XmlNode category)
        {
            string name = GetAttribute(category, "name");

            // Names are compared exactly and case-sensitively. The formatter is a field, so the
            // one chosen here also serves rows added during the recursion into expansion modules.
            if (name.Equals("onboardslots"))
                _slotFormatter = new OnboardSlotFormatter();
            else if (name.Equals("onboardio"))
                _slotFormatter = new OnboardIoFormatter();
            else if (name.Equals("memoryslots") && _options.MemorySlots)
                _slotFormatter = new MemorySlotFormatter();
            else
                _slotFormatter = null;
        }

        /// <summary>
        ///     Loops over all the available children of the current category/slot
        /// </summary>
        /// <param name="slotCategoryNode">The slot category node</param>
        /// <param name="slotCategoryData">The slot category data</param>
        /// <param name="objectName">The object name</param>
        /// <param name="categoryIndex">the category index</param>
        private void LoopSlots(XmlNode slotCategoryNode, LanverexObjectData slotCategoryData, string objectName,
                               int categoryIndex)
        {
            if (slotCategoryNode == null || slotCategoryData == null || objectName == null || categoryIndex < 0)
                return;

            int slotIndex = 0;
            // Slots are enumerated by index until GetSlotData returns null. A slot with no
            // matching XML node adds no row but still advances the index.
            while (true)
            {
                LanverexObjectData slotData = _manager.GetSlotData(objectName, categoryIndex, slotIndex);
                if (slotData == null)
                    break;

                XmlNode slotNode = DevDocument.GetSlotNode(slotCategoryNode, slotData.Name);
                if (slotNode != null)
                {
                    string module;
                    XmlNode slotDataPropNode, slotContentsNode, slotDeviceNode;

                    bool onboard = _document.GetSlotContents(slotNode, out module, out slotDataPropNode, out slotContentsNode,
                                                out slotDeviceNode);
                    bool isExpansion = IsExpanisionSlot(slotNode);
                    bool hasChild = _manager.HasSlots(module);

                    // if we are an expansion slot that contains nothing, don't show 
                    // onboard cpu or other expansion modules also don't show on a warning
                    if (onboard == false && hasChild == false && isExpansion)
                        break;

                    // if we are an expansion module that has a child and contains something,
                    // do not show the expansion module itself
                    if (onboard && hasChild && isExpansion)
                    {
                        // This is set before recursing, so rows from the fitted module carry the
                        // expansion's text.
                        string outerCpuOrExtName = _cpuOrExtName;
                        _cpuOrExtName = GetModuleOrExtText(slotNode, slotData, slotCategoryData, objectName);

                        // This relies on GetSlotContents giving a contents node whenever it
                        // returns true.
                        XmlNode moduleCategory = slotContentsNode.SelectSingleNode("Category");
                        if (moduleCategory != null)
                        {
                            // The first category will always be at the first level
                            LanverexObjectData firstInModule = _manager.GetSlotData(module, CategoryIndexForExpansion);
                            // Only the module's first Category is walked, always as index 0. The
                            // break below then skips the remaining slots of this category.
                            LoopSlots(moduleCategory, firstInModule, module, CategoryIndexForExpansion);
                        }
                        _cpuOrExtName = outerCpuOrExtName;
                        break;
                    }
                    //For all the normal stuff
                    string slotModuleName = GetModuleOrExtText(slotNode, slotData, slotCategoryData, objectName);
                    // This covers non-expansion slots and expansion slots whose module has no
                    // slots of its own.
                    AddSlotToTable(slotDataPropNode, slotNode, slotModuleName);
                }
                slotIndex++;
            }
        }

        /// <summary>
        ///     Adds all the slot data to the table which will be used in the export process
        /// </summary>
        /// <param name="slotDataPropNode">The slot data prop node</param>
        /// <param name="slotNode">The slot node</param>
        /// <param name="slotModuleName">The slot module name</param>
        private void AddSlotToTable(XmlNode slotDataPropNode, XmlNode slotNode, string slotModuleName)
        {
            if (_slotFormatter == null)
                return;

            // The slot number is computed once and reused for every row of this slot.
            string baseAddress = _slotFormatter.GetSlotNb(slotNode);
            List<MediaMappingInfo> symbols = GetSymbolInfo(slotDataPropNode, slotNode);
            // A slot with no exportable mapping still gets one row, holding the slot and module
            // only.
            if (symbols.Count == 0)
                AddRowToTable(baseAddress, slotModuleName);

            foreach (MediaMappingInfo mapping in symbols)
            {
                for (int i = 0; i < mapping.NbIos; i++)
                {
                    // Each used IO gets its own row. If the first mapping is disabled or its IO 0
                    // is unused, a bare row is added once so the module still appears.
                    if (mapping.MediaMappingEnabled && mapping.IsUsed(i))
                        AddRowToTable(baseAddress, slotModuleName, mapping, i);
                    else if (i == 0 && symbols.IndexOf(mapping) == 0)
                        AddRowToTable(baseAddress, slotModuleName);
                }
            }
        }

        /// <summary>
        ///     Gets the mediamapping info for the specified node
        /// </summary>
        /// <param name="slotDataPropNode">The slot data prop node</param>
        /// <param name="slotNode">The slot node</param>
        /// <returns>The mediamapping info for the specified node</returns>
        private List<MediaMappingInfo> GetSymbolInfo(XmlNode slotDataPropNode, XmlNode slotNode)
        {
            var mappingInfo = new List<MediaMappingInfo>();
            // When IO symbols are off, the empty list makes AddSlotToTable write one bare row per
            // slot.
            if (!_options.IoSymbols || slotDataPropNode == null)
                return mappingInfo;

            // mediamapping0 to mediamapping3 are checked in order, and the search stops at the
            // first missing one. If only 0 and 2 exist, only 0 is seen.
            for (int i = 0; i < MaxMediaMappingPerSlot; i++)
            {
                string xpath = string.Format("Category[@name='mediamapping{0}']", i);
                if (slotDataPropNode.SelectSingleNode(xpath) == null)
                    break;

                // A category that exists but is not exportable is skipped without ending the
                // search.
                if (DevTool.IsMediaMappingExportable(slotNode, i))
                    mappingInfo.Add(new MediaMappingInfo(slotNode, i));
            }
            return mappingInfo;
        }

        /// <summary>
        ///     Adds a row to the table which is used for export
        /// </summary>
        /// <param name="slotNb">The slot nb</param>
        /// <param name="slotModule">The slot module</param>
        /// <param name="mediaMapping">The media mapping info</param>
        /// <param name="symNb">The symbol index</param>
        private void AddRowToTable(string slotNb, string slotModule, MediaMappingInfo mediaMapping = null, int symNb = 0)
        {
            // Symbol name and type are always filled when a mapping is given; address, comment and
            // tag also depend on their options.
            string symbolName = mediaMapping != null ? mediaMapping.GetSymbolName(symNb) : string.Empty;
            string symbolType = mediaMapping != null ? mediaMapping.SymbolType : string.Empty;
            string address = (mediaMapping != null && _options.Addresses) ? mediaMapping.GetAddress(symNb) : string.Empty;
            string comment = (mediaMapping != null && _options.Comments) ? mediaMapping.GetComment(symNb) : string.Empty;
            string tag = (mediaMapping != null && _options.Tags) ? mediaMapping.GetTag(symNb) : string.Empty;
            // The column order is project, device, CPU/extension, slot, module, symbol, type,
            // address, comment, tag. It must match the 10-column row in FillTable and the exported
            // header.
            _table.Add(new[]
                       {
                           string.Empty, string.Empty, _cpuOrExtName, slotNb.ToString(CultureInfo.InvariantCulture),
                           slotModule, symbolName, symbolType, address, comment, tag
                       });
        }

        /// <summary>
        ///     Gets the module or extension name that is visible in the view of the linkmap (used in the table)!
        /// </summary>
        /// <param name="slotNode">The current slot node</param>
        /// <param name="slotData">The current slot data</param>
        /// <param name="slotCategoryData">The current slot category</param>
        /// <param name="objectName">The object name</param>
        /// <returns>The module or extension name in the same fashion as it is in the linkmap</returns>
        private string GetModuleOrExtText(XmlNode slotNode, LanverexObjectData slotData, LanverexObjectData slotCategoryData,
                                          string objectName)
        {
            // With no column data the module text is empty.
            SlotColumnData columnData = _manager.GetSlotColumnData(objectName, slotCategoryData.Name);
            if (columnData == null)
                return string.Empty;
            // Contents must have at least two entries, and its second entry must be a string.
            return _document.GetSlotColumnText(objectName, slotNode, slotData, (string) columnData.Contents[1],
                                               _manager.Language);
        }

        /// <summary>
        ///     Returns true is the slotNode is an expansion slot
        /// </summary>
        /// <param name="slotNode">The node to check</param>
        /// <returns>True if it is an expansion slot; else false</returns>
        private static bool IsExpanisionSlot(XmlNode slotNode)
        {
            // The compare is case-sensitive; a missing name attribute gives an empty string and
            // therefore false.
            return GetAttribute(slotNode, "name").Equals("expansion");
        }

        /// <summary>
        ///     Gets the value of the specified attribute
        /// </summary>
        /// <param name="node">The node to get the attribute from</param>
        /// <param name="attribute">the attribute name</param>
        /// <returns>The value of the specified attribute</returns>
        private static string GetAttribute(XmlNode node, string attribute)
        {
            // Only elements have a non-null Attributes collection, so the cast is reached only for
            // elements. A missing attribute gives an empty string, never null.
            return node == null || node.Attributes == null || !((XmlElement) node).HasAttribute(attribute)
                       ? string.Empty
                       : node.Attributes[attribute].Value;
        }

        #endregion
    }

}
