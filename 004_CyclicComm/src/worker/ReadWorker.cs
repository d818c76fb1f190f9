/*
 * Reads each symbol on a task in list order, storing the hardware value into that symbol and
 * returning the same collection; an exception from any symbol faults the task, leaving earlier
 * symbols updated.
 */
using System.Threading.Tasks;
using CyclicComm.entities;

namespace CyclicComm.worker
{
    internal class ReadWorker : AbstractSymbolWorker
    {
        public ReadWorker(PcdChannel channel, PcdSymbolCollection symbols) : base(
            channel, symbols)
        {
        }

        public override Task<PcdSymbolCollection> StartTask()
        {
            return Task.Factory.StartNew(GetSymobls);
        }

        // reads the actual values from hardware
        private PcdSymbolCollection GetSymobls()
        {
            foreach (var symbol in Symbols)
            {
                symbol.PcdAccess.Read(Channel);
            }

            return Symbols;
        }
    }
}
