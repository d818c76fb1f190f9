/*
 * Writes each symbol's current Value to the hardware on a task in list order and returns the same
 * collection; an exception from any symbol faults the task after the earlier symbols were already
 * written.
 */
using System.Threading.Tasks;
using CyclicComm.entities;

namespace CyclicComm.worker
{
    internal class WriteWorker : AbstractSymbolWorker
    {
        public WriteWorker(PcdChannel channel, PcdSymbolCollection symbols) : base(
            channel, symbols)
        {
        }

        public override Task<PcdSymbolCollection> StartTask()
        {
            return Task.Factory.StartNew(WriteSymbols);
        }

        // writes the registered symbols into the hardware
        private PcdSymbolCollection WriteSymbols()
        {
            foreach (var symbol in Symbols)
            {
                symbol.PcdAccess.Write(Channel);
            }

            return Symbols;
        }
    }
}
