/*
 * Reads one numbered media mapping from a slot's properties into a read-only snapshot. The
 * constructor builds each property key by appending mediaMappingCnt to a fixed prefix and reads
 * the type, base symbols, enabled flag and direction. It then fills parallel symbol and address
 * arrays through DevTool. The getters index those arrays and return an empty or false value for
 * any negative index.
 */
using System;
using System.Xml;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    public class MediaMappingInfo
    {
        /// <summary>
        /// These six parallel arrays are filled by DevTool in the constructor: the first three by
        /// the symbols read and the last three by the address read. Each getter uses the same index
        /// i across all of them.
        /// </summary>
        readonly string[] _symbolNames;
        readonly string[] _comments;
        readonly string[] _tags;
        readonly string[] _address;
        readonly string[] _scope;
        readonly string[] _usedValue;

        public XmlNode SlotNode { get; private set; }
        public int MediaMappingCnt { get; private set; }
        public string BaseType { get; private set; }
        public string SymbolType { get; private set; }

        /// <summary>
        /// The highest index for available inputs/outputs
        /// </summary>
        public int NbIos { get; private set; }

        public bool MediaMappingEnabled { get; private set; }

        /// <summary>
        /// Indicates that mapping direction is media to peripheral device.
        /// If false, it is peripheral device to media.
        /// </summary>
        public bool IsWritable { get; private set; }


        public MediaMappingInfo(XmlNode slotNode, int mediaMappingCnt)
        {
            this.MediaMappingCnt = mediaMappingCnt;
            this.SlotNode = slotNode;

            string sKey;

            // Get the symbol type (rword or flag)

            sKey = string.Format("typemedia{0}", mediaMappingCnt);
            // Example: mediaMappingCnt 2 reads the key "typemedia2". A value of "Flag" becomes
            // "flag", which makes SymbolType "F" and the later keys "flagsymbols2" and
            // "flagaddress2". Any other value gives "R", but the lowercased raw text still forms
            // those keys.
            string sSymbolType = DevTool.GetPropertyValueStringFromSlot(slotNode, sKey).ToLower();
            SymbolType = sSymbolType.Equals("flag") ? "F" : "R";

            sKey = string.Format("basesymbols{0}", mediaMappingCnt);
            BaseType = DevTool.GetPropertyValueStringFromSlot(slotNode, sKey);

            // Media Mapping Enabled ?
            sKey = string.Format("enabledmediamapping{0}", mediaMappingCnt);
            MediaMappingEnabled = DevTool.GetPropertyValueBoolFromSlot(slotNode, sKey);

            // Media Mapping Direction ?
            sKey = string.Format("directionmediamapping{0}", mediaMappingCnt);
            string sDirectionMedia = DevTool.GetPropertyValueStringFromSlot(slotNode, sKey);
            // The match ignores case, and any value other than "mediatoperipheral" leaves
            // IsWritable false.
            this.IsWritable = sDirectionMedia.ToLower().Equals("mediatoperipheral");

            // Get symbols for this mapping
            // nRef = mapping item index number
            sKey = string.Format("{0}symbols{1}", sSymbolType, mediaMappingCnt);
            var nRef = DevTool.GetPropertyValueSymbolsFromSlot(slotNode, sKey, out _symbolNames, out _comments, out _tags);

            // How many inputs/outputs is available?
            sKey = string.Format("{0}address{1}", sSymbolType, mediaMappingCnt);
            var ioNb = DevTool.GetPropertyValueSymbolsAddrFromSlot(slotNode, sKey, out _address, out _usedValue, out _scope);

            // NbIos is the smaller of the two counts: for example, nRef 8 and ioNb 5 give 5.
            this.NbIos = (nRef >= ioNb) ? ioNb : nRef;
        }

        public string GetSymbolName(int i) { return i<0 ? string.Empty : _symbolNames[i]; }
        public string GetComment(int i) { return i < 0 ? string.Empty : _comments[i]; }
        public string GetTag(int i) { return i < 0 ? string.Empty : _tags[i]; }
        public string GetAddress(int i) { return i < 0 ? string.Empty : _address[i]; }

        /// <summary>
        /// An entry counts as used only when its stored text is exactly "1".
        /// </summary>
        public bool IsUsed(int i) { return i < 0 ? false : _usedValue[i].Equals("1"); }
        public string GetScope(int i) { return i < 0 ? string.Empty : _scope[i]; }
}
}
