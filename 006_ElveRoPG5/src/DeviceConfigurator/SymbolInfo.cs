/*
 * Data holders that tie a symbol to a slot, media mapping and symbol position, and carry its text
 * either as a single new/old pair or as a full definition. SymbolDefinitionModificationInfo
 * extends a definition with the previous value of each of its five text fields. It can test
 * whether any of them changed. It can also split itself into two plain SymbolDefinitionInfo
 * objects, one with the old values and one with the new, both keeping the same three indices.
 */
using System;

namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// Shared location triple of three ints that default to zero; nothing here checks their range
    /// or sign.
    /// </summary>
    public abstract class SymbolLocation
    {
        public int SlotIndex { get; set; }
        public int MediaMappingIndex { get; set; }
        public int SymbolIndex { get; set; }
    }

    public class SymbolInfo : SymbolLocation
	{
        public string NewInfo { get; set; }
        public string OldInfo { get; set; }
	    
        /// <summary>
        /// Stores all five arguments as given, so null strings are kept unchanged.
        /// </summary>
        public SymbolInfo(int slotIndex, int mediaMappingIndex, int symbolIndex, string newInfo, string oldInfo)
        {
            this.SlotIndex = slotIndex;
            this.MediaMappingIndex = mediaMappingIndex;
            this.SymbolIndex = symbolIndex;
            this.NewInfo = newInfo;
            this.OldInfo = oldInfo;
        }
    }

    public class SymbolDefinitionInfo : SymbolLocation
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string Comment { get; set; }
        public string Scope { get; set; }
        public string Tag { get; set; }

        /// <summary>
        /// Leaves all five strings null and the three indices at zero.
        /// </summary>
        public SymbolDefinitionInfo() { }

        public SymbolDefinitionInfo(int slotIndex, int mediaMappingIndex, int symbolIndex, 
            string name, string address, string comment, string scope, string tag)
        {
            this.SlotIndex = slotIndex;
            this.MediaMappingIndex = mediaMappingIndex;
            this.SymbolIndex = symbolIndex;
            this.Name = name;
            this.Address = address;
            this.Comment = comment;
            this.Scope = scope;
            this.Tag = tag;
        }
    }

    public class SymbolDefinitionModificationInfo : SymbolDefinitionInfo
    {
        public string OldName { get; set; }
        public string OldAddress { get; set; }
        public string OldComment { get; set; }
        public string OldScope { get; set; }
        public string OldTag { get; set; }
        
        /// <summary>
        /// Sets every string to String.Empty rather than leaving it null, so a freshly built
        /// instance reports no change from IsNewSameAsOld.
        /// </summary>
        public SymbolDefinitionModificationInfo()
        {
            this.SlotIndex = 0;
            this.MediaMappingIndex = 0;
            this.SymbolIndex = 0;
            this.Name = String.Empty;
            this.Address = String.Empty;
            this.Comment = String.Empty;
            this.Scope = String.Empty;
            this.Tag = String.Empty;
            this.OldName = String.Empty;
            this.OldAddress = String.Empty;
            this.OldComment = String.Empty;
            this.OldScope = String.Empty;
            this.OldTag = String.Empty;
        }

        public SymbolDefinitionModificationInfo(int slotIndex, int mediaMappingIndex, int symbolIndex,
            string name, string address, string comment, string scope, string tag,
            string oldName, string oldAddress, string oldComment, string oldScope, string oldTag)
        {
            this.SlotIndex = slotIndex;
            this.MediaMappingIndex = mediaMappingIndex;
            this.SymbolIndex = symbolIndex;
            this.Name = name;
            this.Address = address;
            this.Comment = comment;
            this.Scope = scope;
            this.Tag = tag;
            this.OldName = oldName;
            this.OldAddress = oldAddress;
            this.OldComment = oldComment;
            this.OldScope = oldScope;
            this.OldTag = oldTag;
        }

        /// <summary>
        /// String == compares by value, ordinally and case-sensitively, and the result is true only
        /// when all five pairs match. A null and an empty string count as different, so Name null
        /// against OldName "" reports a change.
        /// </summary>
        public bool IsNewSameAsOld()
        {
            return (this.Name == this.OldName && this.Address == this.OldAddress && this.Comment == this.OldComment &&
                this.Scope == this.OldScope && this.Tag == this.OldTag);
        }

        /// <summary>
        /// Builds a new object on each call, so edits to the result do not touch this instance's
        /// fields.
        /// </summary>
        public SymbolDefinitionInfo GetOldInfo()
        {
            return new SymbolDefinitionInfo(this.SlotIndex, this.MediaMappingIndex, this.SymbolIndex,
                this.OldName, this.OldAddress, this.OldComment, this.OldScope, this.OldTag);
        }

        /// <summary>
        /// Like GetOldInfo, returns a separate object, here holding the current values.
        /// </summary>
        public SymbolDefinitionInfo GetNewInfo()
        {
            return new SymbolDefinitionInfo(this.SlotIndex, this.MediaMappingIndex, this.SymbolIndex,
                this.Name, this.Address, this.Comment, this.Scope, this.Tag);
        }
    }
}
