using System.Threading;
using System.Threading.Tasks;

namespace CyclicComm.worker
{
    // has to be added to make a delay between the reading cycles
    // ---------------------------------------------------------------------------
    internal class SleepWorker : ITask<object>
    {
        private readonly int _sleepTime;

        internal SleepWorker(int sleepTime)
        {
            _sleepTime = sleepTime;
        }

        public Task<object> StartTask()
        {
            return Task.Factory.StartNew<object>(() =>
            {
                // Blocks a pool thread for the whole delay, then completes with null, for example
                // after 1000 ms in the cycle.
                Thread.Sleep(_sleepTime);
                return null;
            });
        }
    }
}
