using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.SourceCodeCreater
{
	/// <summary>
    /// A common ancestor for all the eLine media definition so providing a template for the lowest common denominator.
    /// </summary>
    abstract class AbstractSaiadevSymbolFileTranslator
	{
        /// <summary>
        /// Access to the Media file's StreamWriter.
        /// </summary>
        protected StreamWriter FileWriter { get; set; }

        /// <summary>
        /// Property provides access to the .saiadev file to read into the Media definition.
        /// </summary>
        protected XmlElement XDevice { get; set; }

        protected ElineSymbols ReadSymbols()
        {
            // DevTool works on this shared root, so it has to be set before any of its lookups.
            DevTool.xDeviceRoot = XDevice;
            ElineSymbols symbols = new ElineSymbols();

            // Read out all mediamapping mappings
            List<XmlNode> nodeMedSLs = new List<XmlNode>();
            DevTool.GetMediaMappingSlotList(ref nodeMedSLs);

            // Do this because we created a weird scheme using <x>count for mediamapping symbols
            // !Strongly tied to above assumption!
            try
            {
                // Counts the mediamapping categories per slot up front. The loop below relies on
                // each slot numbering its media 0 to count-1.
                List<int> cntMedMapPerSlot =
                    (from node in nodeMedSLs
                     select node.SelectNodes("Object/PropertyList/Category[starts-with(@name,'mediamapping')]").Count).ToList();

                foreach (var medSL in nodeMedSLs)
                {
                    // IndexOf is a linear search per iteration and returns the first match, which
                    // only works while the slot nodes are distinct.
                    for (int mCount = 0; mCount < cntMedMapPerSlot[nodeMedSLs.IndexOf(medSL)]; mCount++)
                    {
                        var strType = DevTool.GetPropertyValueStringFromSlot(medSL, string.Format("typemedia{0}", mCount));

                        // Assign BaseSymbol and BaseAddress from the document
                        symbols.SymbolGroupFromType(strType).BaseSymbol = DevTool.GetPropertyValueStringFromSlot(medSL, string.Format("basesymbols{0}", mCount));
                        symbols.SymbolGroupFromType(strType).BaseAddress = DevTool.GetPropertyValueUintFromSlot(medSL, string.Format("addressmedia{0}", mCount));

                        // Read out all symbols
                        string[] names, comments, tags;
                        // The names, comments and tags arrays are indexed in step with the address
                        // arrays, so they are expected to have equal length.
                        DevTool.GetPropertyValueSymbolsFromSlot(medSL, String.Format("{0}symbols{1}", strType, mCount), out names, out comments, out tags);

                        // Read out all address definitions
                        string[] addrsRel, addrsAbs, usageUnits;
                        DevTool.GetPropertyValueSymbolsAddrFromSlot(medSL, String.Format("{0}address{1}", strType, mCount), out addrsRel, out addrsAbs, out usageUnits);

                        // Link both together and create symbol list and write to eLineMedia object
                        for (int i = 0; i < names.Length; i++)
                        {
                            // Ignore empty symbols
                            if (addrsAbs[i] == "0") continue;
                            // An absolute-address value of "0" skips the entry, "1" marks it used,
                            // and any other value keeps it as unused.
                            symbols.SymbolGroupFromType(strType).Symbols.Add(new Symbol { Name = names[i], Address = addrsRel[i], Comment = comments[i], Tag = tags[i], Used = addrsAbs[i] == "1" ? true : false });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported rather than rethrown, so callers still get a partly filled
                // result.
                ElineFileGeneratorHelper.Error(string.Format("Could not extract symbols from .saiadev\n{0}", ex.Message));
            }

            // Sorting runs even after a failed read, so whatever symbols were gathered before the
            // error come back ordered.
            symbols.Registers.Symbols.Sort(CompareOffset);
            symbols.Flags.Symbols.Sort(CompareOffset);

            return symbols;
        }

        /// <summary>
        /// Orders by the first run of digits in the address, so "R 12" sorts after "R 9". An
        /// address with no digits counts as 0.
        /// </summary>
        private static int CompareOffset(Symbol s1, Symbol s2)
        {
            int val1, val2;
            int.TryParse(Regex.Match(s1.Address, @"\d+").Value, out val1);
            int.TryParse(Regex.Match(s2.Address, @"\d+").Value, out val2);

            return val1.CompareTo(val2);
        }
    }

    class Symbol
    {
        internal string Name { get; set; }
        internal string Comment { get; set; }
        internal string Tag { get; set; }
        internal string Address { get; set; }
        internal bool Used { get; set; }
    }

    class SymbolGroup
    {
        public SymbolGroup()
        {
            Symbols = new List<Symbol>();
        }
        internal uint BaseAddress { get; set; }
        internal string BaseSymbol { get; set; }
        internal List<Symbol> Symbols { get; private set; }
    }

    class ElineSymbols
    {
        public ElineSymbols()
        {
            Flags = new SymbolGroup();
            Registers = new SymbolGroup();
        }
        internal SymbolGroup Flags { get; set; }
        internal SymbolGroup Registers { get; set; }
        internal SymbolGroup SymbolGroupFromType(string type)
        {
            // Any type other than "register" maps to Flags, so an unknown or null type is silently
            // grouped with the flags.
            return type == "register" ? Registers : Flags;
        }
    }
}
