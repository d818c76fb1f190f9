using System;
using CyclicComm.entities;

namespace CyclicComm
{
    // ---------------------------------------------------------------------------

    // Delegate-Object for all hendler, whichare subscribed to the event
    public delegate void AccessEventHandler(object sender,
        SymbolAccessEventArgs e);

    // Structure of informations about the symbols, which are sent to the handlers
    public class SymbolAccessEventArgs : EventArgs
    {
        /// <summary>
        /// Symbols is null when opening the channel failed, so check HasError first.
        /// </summary>
        private readonly AccessResult _result;

        public PcdSymbolCollection Symbols => _result.Symbols;

        public Exception Error => _result.Error;

        public bool HasError => _result.HasError;

        internal SymbolAccessEventArgs(PcdSymbolCollection symbols, Exception e)
        {
            // this is just a wrapper to give the access events a name
            _result = new AccessResult(symbols, e);
        }

        internal SymbolAccessEventArgs(Exception e) : this(null, e)
        {
        }

        internal SymbolAccessEventArgs(PcdSymbolCollection symbols) : this(
            symbols, null)
        {
        }

        /// <summary>
        /// The args share the caller's AccessResult instance instead of copying it.
        /// </summary>
        internal SymbolAccessEventArgs(AccessResult result)
        {
            _result = result;
        }
    }
}
