/*
 * Maps each symbol type to an access object that reads or writes that one symbol through a
 * PcdChannel's SComm and ConnPtr. The symbol holds its access object and the access object holds
 * the symbol, so Read stores the hardware value straight into Symbol.Value and Write sends the
 * current Value.
 */
using CyclicComm.entities;

namespace CyclicComm.access
{
    // ---------------------------------------------------------------------------
    internal abstract class AbstractSymbolAccess
    {
        internal PcdSymbol Symbol { get; private set; }

        protected AbstractSymbolAccess(PcdSymbol symbol)
        {
            Symbol = symbol;
        }

        // the methods for writing or reading PcdSymbols  
        internal abstract void Write(PcdChannel channel);
        internal abstract void Read(PcdChannel channel);

        // get the instance of Pcd-Access class for a given symbol
        internal static AbstractSymbolAccess GetAccessInstance(
            PcdSymbol symbol)
        {
            switch (symbol.SymType)
            {
                case PcdSymbol.Type.Flag:
                    return new FlagAccess(symbol);
                case PcdSymbol.Type.Register:
                    return new RegisterAccess(symbol);
            }
            // Any SymType value other than Flag or Register yields null, leaving the symbol
            // without an access object.
            return null;
        }
    }

    // ---------------------------------------------------------------------------
    internal class FlagAccess : AbstractSymbolAccess
    {
        internal FlagAccess(PcdSymbol symbol) : base(symbol)
        {
        }

        internal override void Write(PcdChannel channel)
        {
            // Only a Value of exactly 1 writes a set flag; 0, 2 or any other value writes "0".
            var value = Symbol.Value == 1 ? "1" : "0";
            channel.SComm.PcdWrOF(channel.ConnPtr, Symbol.GetTypeChar(),
                Symbol.Address, 1, value);
        }

        internal override void Read(PcdChannel channel)
        {
            var flag = channel.SComm.PcdRdIOF(channel.ConnPtr,
                Symbol.GetTypeChar(), Symbol.Address, 1);
            // Only the reply "1" reads as 1; any other string stores 0.
            Symbol.Value = (uint) (flag == "1" ? 1 : 0);
        }
    }

    // ---------------------------------------------------------------------------
    internal class RegisterAccess : AbstractSymbolAccess
    {
        internal RegisterAccess(PcdSymbol symbol) : base(symbol)
        {
        }

        internal override void Write(PcdChannel channel)
        {
            // the wrapper expects the register values as an array of ints
            var data = new[] {(int) Symbol.Value};
            channel.SComm.PcdWrRTC(channel.ConnPtr, Symbol.GetTypeChar(),
                Symbol.Address, data);
        }

        internal override void Read(PcdChannel channel)
        {
            // Reads one register starting at Address and keeps the first element of the returned
            // result.
            var result = channel.SComm.PcdRdRTC(channel.ConnPtr,
                Symbol.GetTypeChar(), Symbol.Address, 1);
            Symbol.Value = result[0];
        }
    }
}
