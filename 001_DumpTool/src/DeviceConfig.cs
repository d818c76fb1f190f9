/*
 * Holds one device kind's memory layout: the slots to read and their combined byte size.
 */
using System.Collections.Generic;

namespace DumpTool
{
    internal class MemorySlot
    {
        internal enum MemoryType { Bin, Blk };

        internal string Name { get; set; }
        internal MemoryType Type { get; set; }
        internal uint Address { get; set; }
        internal uint Size { get; set; }
    }

    internal class DeviceConfig
    {
        internal string NamePattern { get; set; }
        internal List<MemorySlot> Slots { get; set; }

        /// <summary>
        /// Sums the sizes in an int, e.g. slots of 0x10000 and 0x200 give 66048.
        /// </summary>
        internal int GetTotalSlotsSize()
        {
            int totalSize = 0;
            foreach (var slot in Slots)
            {
                totalSize += (int)slot.Size;
            }
            return totalSize;
        }
    }
}
