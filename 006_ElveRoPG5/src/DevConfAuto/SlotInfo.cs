using System.Collections.Generic;

namespace ElveRo.PG5.DevConfAuto
{
    /// <summary>
    /// Holds the information about a slot and all its  IO symbols. 
    /// It is used to set IO Symbols for a slot in the device configuration.
    /// </summary>
    public class SlotInfo
    {
        /// <summary>
        /// Gets or sets the full path of the slot.
        /// </summary>
        /// <value>
        /// The actual slot full path, example "PCD3.M330-C22/0"
        /// </value>
        public string SlotFullPath { get; set; }

        /// <summary>
        /// The module that fits to this slot
        /// </summary>
        public string Module { get; set; }

        /// <summary>
        /// The IO symbols for this module
        /// </summary>
        public List<IOSymbolInfo> IoSymbols { get; set; }
    }
}
