/*
 * Defines PCD symbols identified by address and type, and a list of them that keeps no duplicates.
 * Equality and hash code ignore Value, so two symbols with the same address and type count as one
 * entry and the first one added stays. Adding by address and type attaches an access object that
 * the workers call to read or write the symbol, and Clone builds fresh symbols so a copy can be
 * worked on by another thread.
 */
using System;
using System.Collections.Generic;
using CyclicComm.access;

namespace CyclicComm.entities
{
    // ---------------------------------------------------------------------------
    public class PcdSymbol
    {
        public enum Type
        {
            // F-Flag, R-Register
            F,
            R,
            /// <summary>
            /// These aliases share the values of F and R, so either spelling compares equal.
            /// </summary>
            Flag = F,
            Register = R
        }

        // ---------------------------------------------------------------------------
        public uint Address { get; private set; }

        public Type SymType { get; set; }

        public uint Value { get; set; }

        internal AbstractSymbolAccess PcdAccess { get; set; }

        public PcdSymbol(uint address, Type symType, uint value)
        {
            Address = address;
            SymType = symType;
            Value = value;
        }

        public PcdSymbol(uint address, Type symType) : this(address, symType,
            0)
        {
        }

        internal char GetTypeChar()
        {
            // Both names of each value start with the same letter, so Flag or F gives 'F' and
            // Register or R gives 'R'.
            return SymType.ToString()[0];
        }

        protected bool Equals(PcdSymbol other)
        {
            return Address == other.Address && SymType == other.SymType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PcdSymbol) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: Address 2 as Register gives 2*397 = 794, XOR 1 = 795; symbols equal by
                // address and type always hash alike.
                return ((int) Address * 397) ^ (int) SymType;
            }
        }
    }

    // ---------------------------------------------------------------------------
    public class PcdSymbolCollection : List<PcdSymbol>, ICloneable
    {
        public void AddFlag(uint address, bool value)
        {
            var symbol = new PcdSymbol(address, PcdSymbol.Type.Flag,
                (uint) (value ? 1 : 0));
            symbol.PcdAccess = new FlagAccess(symbol);
            if (!Contains(symbol))
            {
                Add(symbol);
            }
        }

        public void AddRegister(uint address, uint value)
        {
            var symbol = new PcdSymbol(address, PcdSymbol.Type.Register, value);
            symbol.PcdAccess = new RegisterAccess(symbol);
            if (!Contains(symbol))
            {
                Add(symbol);
            }
        }

        public void Add(uint address, PcdSymbol.Type type, uint value)
        {
            var symbol = new PcdSymbol(address, type, value);
            symbol.PcdAccess = AbstractSymbolAccess.GetAccessInstance(symbol);
            if (!Contains(symbol))
            {
                Add(symbol);
            }
        }

        public new void Add(PcdSymbol symbol)
        {
            // The access object is replaced even when the symbol turns out to be a duplicate and
            // is not added.
            symbol.PcdAccess = AbstractSymbolAccess.GetAccessInstance(symbol);
            if (!Contains(symbol))
            {
                base.Add(symbol);
            }
        }

        public new void AddRange(IEnumerable<PcdSymbol> symbols)
        {
            foreach (var symbol in symbols)
            {
                Add(symbol);
            }
        }

        /// <summary>
        /// Unlike the IEnumerable overload, the same symbol instances and their existing access
        /// objects are shared, not re-bound.
        /// </summary>
        public void AddRange(PcdSymbolCollection symbols)
        {
            foreach (var s in symbols)
            {
                if (!Contains(s))
                {
                    base.Add(s);
                }
            }
        }

        internal new void Remove(PcdSymbol symbol)
        {
            if (Contains(symbol))
            {
                base.Remove(symbol);
            }
        }

        public object Clone()
        {
            var clone = new PcdSymbolCollection();
            // create new pcdsymbols -> access lost among threads
            foreach (var symbol in this)
            {
                // Rebuilding through Add gives each copy a new symbol and access object, so reads
                // on the clone update only the clone's Values.
                clone.Add(symbol.Address, symbol.SymType, symbol.Value);
            }
            return clone;
        }
    }
}
