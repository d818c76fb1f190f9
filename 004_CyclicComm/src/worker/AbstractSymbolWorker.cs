/*
 * Base for the read and write workers: holds the channel and the symbol collection that a subclass
 * processes in the task returned by StartTask.
 */
using System.Threading.Tasks;
using CyclicComm.entities;

namespace CyclicComm.worker
{
    internal abstract class AbstractSymbolWorker : ITask<PcdSymbolCollection>
    {
        protected PcdChannel Channel { get; private set; }

        protected PcdSymbolCollection Symbols { get; private set; }

        internal AbstractSymbolWorker(PcdChannel channel,
            PcdSymbolCollection symbols)
        {
            Channel = channel;
            Symbols = symbols;
        }

        public abstract Task<PcdSymbolCollection> StartTask();
    }
}
