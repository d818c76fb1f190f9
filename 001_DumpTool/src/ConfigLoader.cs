/*
 * Reads an XML file in which each child of the root describes one device kind: a name regex plus a
 * list of memory slots, each with a name, a type, and a hex address and size. LoadConfig must run
 * before ConfigList or GetConfigForAsn are used, and each call replaces the list. Lookup returns
 * the first config whose pattern matches the serial and falls back to the last entry.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DumpTool
{
    internal class ConfigLoader
    {
        private string _configPath;
        
        internal List<DeviceConfig> ConfigList { get; private set; }

        internal ConfigLoader(string configPath)
        {
            _configPath = configPath;
        }

        internal void LoadConfig()
        {
            ConfigList = new List<DeviceConfig>();
            // A missing or malformed file throws here, and a missing attribute or memSlots element
            // fails below when .Value or .Elements is read on null.
            var xmlDoc = XElement.Load(_configPath);
            var xmlConfigs = xmlDoc.Elements();
            foreach (var xConfig in xmlConfigs)
            {
                var config = new DeviceConfig
                {
					NamePattern = xConfig.Attribute("namePattern").Value,
                };
                var xMemSlots = xConfig.Element("memSlots").Elements();
                var memSlots = xMemSlots.Select(xSlot => new MemorySlot
				{
						Name = xSlot.Attribute("name").Value,
						Type = xSlot.Attribute("type").Value.Equals("bin") ? MemorySlot.MemoryType.Bin : MemorySlot.MemoryType.Blk,
						Address = HexStringToInt(xSlot.Attribute("address").Value),
						Size = HexStringToInt(xSlot.Attribute("size").Value),
				}).ToList();
                config.Slots = memSlots;
                ConfigList.Add(config);
            }
        }

        internal DeviceConfig GetConfigForAsn(string asn)
        {
            foreach (var config in ConfigList)
            {
                // The pattern is unanchored, so "AB" matches "XAB12"; list order decides between
                // overlapping patterns.
                var match = Regex.Match(asn, config.NamePattern, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    return config;
                }
            }
            // An empty ConfigList throws ArgumentOutOfRangeException here.
            return ConfigList[ConfigList.Count -1]; // return last config for unknown type
        }

        /// <summary>
        /// AllowHexSpecifier rejects a "0x" prefix, so it is stripped first: "0x1F00" becomes
        /// "1F00", which gives 7936.
        /// </summary>
        private static uint HexStringToInt(string stringToParse)
        {
            if (stringToParse.StartsWith("0x", System.StringComparison.CurrentCultureIgnoreCase))
            {
                stringToParse = stringToParse.Substring(2);
            }
            var number = uint.Parse(stringToParse, NumberStyles.AllowHexSpecifier);
            return number;
        }
    }
}
