/*
 * Builds the slots and online symbols for the online view from the device document and the
 * compiled PCD file. GetMediaMappingSymbols resets all state, then runs three steps in a fixed
 * order. First it turns the enabled media mappings of each device slot into OnlineSymbols. Then it
 * loads the PCD data list into a symbol table. Last it resolves each symbol's address, either by
 * evaluating its expression against that table or by looking up its name in the data list, and
 * then closes the list. The data list handle is shared by the last two steps, so both must run
 * while it is open.
 */
using System;
using System.Collections.Generic;
using ElveRo.PG5.Build;
using static ElveRo.PG5.Build.Sasm52;
using ElveRo.PG5.XMLTools;

using DataType = ElveRo.PG5.Build.DataType;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.helper
{
    internal class SymbolReader
    {
        /// <summary>
        /// Upper bound on mediamapping categories per slot, indices 0 to 3. The loop stops earlier
        /// at the first category that is not found.
        /// </summary>
        private const int MaxMediaMappingNb = 4;

        private readonly string _pcdFile;
        private readonly DevDocument _devDoc;
        private SymTab _symTab;
        private SlotCollection _slots;
        private bool _fixedAddr;

        /// <summary>
        /// Opened in LoadDataListAndFillSymTab, used for name lookups in AddAddresses, and closed
        /// at the end of GetMediaMappingSymbols.
        /// </summary>
        private HPCDDATALIST _hDataList;

        internal SymbolReader(string pcdFile, DevDocument devDoc)
        {
            _pcdFile = pcdFile;
            _devDoc = devDoc;
        }

        // Create and add mediamapping symbols to the PLC slots.
        // Create and add memory symbols to the PLC slots.
        internal SlotCollection GetMediaMappingSymbols()
        {
            // Slots and symbol table are recreated on each call, so repeated calls do not pile up
            // symbols.
            _slots = new SlotCollection();
            _symTab = new SymTab();
            _fixedAddr = FixedMediaMappingAddr();

            GetSymbolsFromDevConf(); // Create and add mediamapping symbols to the PLC slots.
            LoadDataListAndFillSymTab(); // Create and add memory symbols to the PLC slots.
            AddAddresses(); // Add the address of the symbol.
            PcdDataListClose(_hDataList);

            return _slots;
        }

        private void GetSymbolsFromDevConf()
        {
            // DevTool works from a root set through its type, so this points it at the current
            // device before the slot list is read.
            DevTool.xDeviceRoot = _devDoc.GetDeviceElement();
            var slotList = new List<System.Xml.XmlNode>();
            DevTool.GetMediaMappingSlotList(ref slotList);

            foreach (System.Xml.XmlNode slot in slotList)
            {
                string s = DevTool.GetObjectNameFromSlot( slot );

                XmlTemplateManager.LanverexObjectData o = _devDoc.ObjectManager.GetObjectData(s);

                // Add the MediaMapping symbols
                var newSlot = new Slot(o.Desc);

                for (int i = 0; i < MaxMediaMappingNb; i++)
                {
                    // Stops at the first index with no mediamapping category, so indices are
                    // expected to run without gaps from 0.
                    if (slot.SelectSingleNode($"//Category[@name='mediamapping{i}']") == null)
                    {
                        break;
                    }

                    // A disabled mapping is skipped, but later indices are still checked.
                    if (DevTool.GetPropertyValueBoolFromSlot( slot, $"enabledmediamapping{i}" ))
                    {
                        MediaMappingInfo mediaMappingInfo;
                        mediaMappingInfo = new MediaMappingInfo( slot, i );

                        AddSymbolsToSlot( mediaMappingInfo, newSlot );
                    }
                }

                _slots.Add(newSlot);
            }
        }

        private void AddSymbolsToSlot(MediaMappingInfo mmInfo, Slot slot)
        {
            // Symbol type "F" gives flags, and any other type text gives registers.
            OnlineSymbol.Type type = (mmInfo.SymbolType.Equals("F")
                ? OnlineSymbol.Type.Flag
                : OnlineSymbol.Type.Register);
            for (int i = 0; i < mmInfo.NbIos; i++)
            {
                // IOs that are not in use never produce a symbol.
                if (mmInfo.IsUsed(i))
                {
                    // Skip only if both are empty
                    if (!string.IsNullOrEmpty( mmInfo.GetAddress( i ) ) || !string.IsNullOrEmpty( mmInfo.GetSymbolName( i ) ))
                    {
                        // With fixed addresses the expression is built from the base type and the
                        // IO index; otherwise the address configured for the IO is used. A symbol
                        // can therefore have an empty name and only an expression, which
                        // AddAddresses then evaluates.
                        var symbol = new OnlineSymbol( mmInfo.GetSymbolName( i ), type, mmInfo.IsWritable, slot )
                        {
                            Expression = _fixedAddr
                                ? GetFixedAddrExpression( mmInfo.BaseType, i )
                                : mmInfo.GetAddress( i )
                        };
                        slot.AddSymbol( symbol );
                    }
                }
            }
        }

        private static string GetFixedAddrExpression(string baseType, int ioNb)
        {
            // A base type "B" and IO 3 give "B + 3".
            return string.Format("{0} + {1}", baseType, ioNb);
        }

        private bool FixedMediaMappingAddr()
        {
            // Reads the firmware version item of the device's own slot. If that item is missing,
            // addresses are not fixed.
            System.Xml.XmlNode fwVersionNode = _devDoc.GetDeviceElement()
                .SelectSingleNode(
                    "//Category[@name='this']/Slot/Object/PropertyList/Category[@name='firmware']/Item[@name='firmwareversion']");
            if (fwVersionNode == null)
                return false;

            string fwVersionStr = fwVersionNode.InnerText;

            VersionEx version;
            // Versions up to and including 1.16 give fixed addresses, so 1.16 and 0.20 do but 1.17 and
            // 2.0 do not; an unparsable version gives false.
            if (VersionEx.TryParse(fwVersionStr, '.', out version))
                if (version.Major < 1 || (version.Major == 1 && version.Minor <= 16)) return true;

            return false;
        }

        // Load the data list of the PCD file and fill the symbol table.
        private void LoadDataListAndFillSymTab()
        {
            int nRetVal;
            _hDataList = Sasm52.PcdDataListOpen( _pcdFile, out nRetVal );
            // On open failure the symbol table stays empty; AddAddresses finds no name in the list.
            if (nRetVal != 0)
                return;

            var pcdDataFilter = new PCDDATAFILTER {scopeFlags = 0x00000020, typeFlags = 0x10000009};
            // Returns the number of entries found. Zero or less leaves the symbol table empty.
            int cnt = Sasm52.PcdDataListBuild( _hDataList, ref pcdDataFilter, PCDSORTBY.PCD_SORTBY_NONE );

            if (cnt <= 0)
                return;

            PCDSYM2 pcdSym2;
            for (int i = 0; i < cnt; i++)
            {
                // A new struct for each index, filled by PcdDataListGet through ref.
                pcdSym2 = new PCDSYM2();
                Sasm52.PcdDataListGet( _hDataList, ref pcdSym2, i );

                // Adding Name and Expression to the symbol.
                var symbol = new Symbol
                {
                    Name = pcdSym2.SymbolName,
                    Expression = pcdSym2.sExpression,
                    Type = GetDataType( pcdSym2.Type )
                };
                _symTab.Add( symbol );
            }
        }

        private static ElveRo.PG5.Build.DataType GetDataType(byte type)
        {
            // Type code 5 maps to Int32 and 6 to Int8. Every other code maps to Int10.
            if (type == 5)
                return DataType.Int32;

            if (type == 6)
                return DataType.Int8;

            return DataType.Int10;
        }

        private void AddAddresses()
        {
            var evaluator = new ExpressionEvaluator();
            var scanner = new Scanner();
            foreach (OnlineSymbol onSymbol in _slots.GetAllSymbols())
            {
                // Nameless symbols that have an expression are evaluated against the symbol table.
                // All others, including nameless ones without an expression, are looked up by name
                // in the data list.
                if (string.IsNullOrEmpty( onSymbol.Name ) && !string.IsNullOrEmpty( onSymbol.Expression ))
                {
                    scanner.StartStringScan( onSymbol.Expression );
                    int address;
                    DataType dataType;
                    DataUnits dataUnits;
                    bool valid;
                    evaluator.Evaluate( scanner, _symTab, ExpressionEvaluator.ControlFlag.Normal, out address,
                        out dataType, out dataUnits, out valid );
                    // An invalid evaluation leaves Address as it was.
                    if (valid)
                        onSymbol.Address = (uint) address;
                }
                else
                {
                    var symbol = new PCDSYM2 {SymbolName = onSymbol.Name};

                    int idx = Sasm52.PcdDataListFind( _hDataList, ref symbol, PCDSEARCHBY.PCD_SEARCHBY_NAME, 0, false );
                    // A negative index means the name was not found, and Address stays as it was.
                    if (idx >= 0)
                        onSymbol.Address = symbol.Value;
                }
            }
        }
    }
}
