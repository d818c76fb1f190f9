using System;
using System.Xml.Serialization;

namespace ElveRo.PG5.DevConfAuto
{
    /// <summary>
    /// Holds information about an IO Symbol.
    /// </summary>
    public class IOSymbolInfo
    {
        /// <summary>
        /// Gets or sets the name of the IO Symbol.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the IO Symbol.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the address where the IO symbol is mapped to.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the comment for this IO Symbol.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets tags which need to be added to the IO Symbol. The tags are separated by commas, 
        /// example <c>"IOFLAG,CUSTOM"</c>
        /// </summary>
        /// <value>
        /// Tags separated by commas.
        /// </value>
        public string Tags { get; set; }
    }
}
