/*
 * Converts between the online view's OnlineSymbol and the communication layer's PcdSymbol.
 * Outgoing symbols carry address, type and write value. Incoming symbols are matched back to
 * online symbols by address and type, and only their value is copied over.
 */
using System;
using System.Collections.Generic;
using CyclicComm.entities;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.helper
{
    internal class SymbolTranslator
    {
        internal PcdSymbol ToPcdSymbol(OnlineSymbol onlineSymbol)
        {
            // Only the Flag and Register types convert; any other symbol type throws
            // ArgumentOutOfRangeException.
            return new PcdSymbol(onlineSymbol.Address, ToPcdSymbolType(onlineSymbol.SymType), (uint) onlineSymbol.WriteValue);
        }

        internal void UpdateSymbol(PcdSymbol pcdSymbol, OnlineSymbol onlineSymbol)
        {
            onlineSymbol.Value = (int) pcdSymbol.Value;
        }

        internal PcdSymbolCollection ToSymbolCollection(List<OnlineSymbol> symbols)
        {
            var pcdSymbols = new PcdSymbolCollection();
            foreach (OnlineSymbol symbol in symbols)
            {
                pcdSymbols.Add(ToPcdSymbol(symbol));
            }
            return pcdSymbols;
        }

        internal void UpdateSymbols(PcdSymbolCollection pcdSymbols, List<OnlineSymbol> symbols)
        {
            // Each incoming symbol updates at most one online symbol: the first one with the same
            // address and type. Unmatched incoming symbols are ignored, and any later online
            // duplicates are never updated.
            foreach (PcdSymbol pcdSymbol in pcdSymbols)
            {
                OnlineSymbol onlineSymbol = FindSymbol(symbols, pcdSymbol);
                if (onlineSymbol != null)
                {
                    UpdateSymbol(pcdSymbol, onlineSymbol);
                }
            }
        }

        internal bool IsSameSymbol(PcdSymbol pcdSymbol, OnlineSymbol onlineSymbol)
        {
            // Address alone is not enough: the type check keeps a flag and a register at the same
            // address apart.
            return pcdSymbol.Address == onlineSymbol.Address && ToSymbolType( pcdSymbol.SymType ) == onlineSymbol.SymType;
        }

        private static PcdSymbol.Type ToPcdSymbolType(OnlineSymbol.Type type)
        {
            switch (type)
            {
                case OnlineSymbol.Type.Register:
                    return PcdSymbol.Type.Register;
                case OnlineSymbol.Type.Flag:
                    return PcdSymbol.Type.Flag;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        private static OnlineSymbol.Type ToSymbolType(PcdSymbol.Type type)
        {
            switch (type)
            {
                case PcdSymbol.Type.Flag:
                    return OnlineSymbol.Type.Flag;
                case PcdSymbol.Type.Register:
                    return OnlineSymbol.Type.Register;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        private PcdSymbol FindPcdSymbol(PcdSymbolCollection pcdSymbols, OnlineSymbol onlineSymbol)
        {
            return pcdSymbols.Find(pcdSym => IsSameSymbol(pcdSym, onlineSymbol));
        }

        private OnlineSymbol FindSymbol(List<OnlineSymbol> symbols, PcdSymbol pcdSymbol)
        {
            return symbols.Find(sym => IsSameSymbol(pcdSymbol, sym));
        }
    }
}
