/*
 * Bundles the outcome of one symbol read or write: the symbol collection, the exception, or both,
 * as the faulted async paths supply.
 */
using System;
using CyclicComm.entities;

namespace CyclicComm
{
    // ---------------------------------------------------------------------------
    public class AccessResult
    {
        public PcdSymbolCollection Symbols { get; private set; }

        public Exception Error { get; private set; }

        /// <summary>
        /// True whenever an exception is set, even if symbols are also present.
        /// </summary>
        public bool HasError => Error != null;

        internal AccessResult(PcdSymbolCollection symobls, Exception e)
        {
            Symbols = symobls;
            Error = e;
        }

        internal AccessResult(PcdSymbolCollection symbols) : this(symbols,
            null)
        {
        }

        internal AccessResult(Exception e) : this(null, e)
        {
        }
    }
}
