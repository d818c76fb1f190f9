using System.Collections.Generic;
using CyclicComm.entities;


namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues
{
    public class Slot
    {
        private readonly List<OnlineSymbol> _symbols;

        /// <summary>
        /// The description is set once, in the constructor.
        /// </summary>
        internal string Description { get; private set; }

        /// <summary>
        /// Number of symbols in this slot.
        /// </summary>
        internal int NbOfSymbols
        {
            get
            {
                return _symbols.Count;
            }
        }

        /// <summary>
        /// Only the symbols of expanded slots are returned by GetVisibleSymobls and therefore
        /// polled.
        /// </summary>
        internal bool Expanded { get; set; }
        /// <summary>
        /// Creates the slot.
        /// </summary>
        /// <param name="description"></param>
        internal Slot(string description)
        {
            _symbols = new List<OnlineSymbol>();
            Description = description;
        }

        /// <summary>
        /// Add a symbol to the slot.
        /// </summary>
        /// <param name="onlineSymbol"></param>
        internal void AddSymbol(OnlineSymbol onlineSymbol)
        {
            _symbols.Add(onlineSymbol);
        }

        internal OnlineSymbol GetSymbol(int i)
        {
            // An index past the end returns null instead of throwing; a negative index still
            // throws from the list.
            if (i >= NbOfSymbols)
                return null;

            return _symbols[i];
        }
    }
}
