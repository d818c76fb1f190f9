/*
 * A collection of slots that flattens their symbols into lists: either all of them, for applying
 * read results, or only those of expanded slots, for registering cyclic reads.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues
{
    public class SlotCollection : Collection<Slot>
    {
        /// <summary>
        /// Returns a list with all the symbols form all the slots in this collection.
        /// </summary>
        /// <returns></returns>
        internal List<OnlineSymbol> GetAllSymbols()
        {
            // Symbols are listed slot by slot in order; an empty collection gives an empty list.
            var symbols = new List<OnlineSymbol>();

            foreach (Slot slot in this)
            {
                for (int i = 0; i < slot.NbOfSymbols; i++)
                {
                    symbols.Add(slot.GetSymbol(i));
                }
            }

            return symbols;
        }

        internal List<OnlineSymbol> GetVisibleSymobls()
        {
            
            var symbols = new List<OnlineSymbol>();

            foreach (Slot slot in this)
            {
                // Collapsed slots contribute nothing, even if they hold symbols.
                if (!slot.Expanded)
                    continue;

                for (int i = 0; i < slot.NbOfSymbols; i++)
                {
                    symbols.Add(slot.GetSymbol(i));
                }
            }

            return symbols;
        }

    }
}
