using System.Threading.Tasks;

namespace CyclicComm.worker
{
    // Interface for Workers, giving these their StartTask() methods
    // ---------------------------------------------------------------------------
    internal interface ITask<T>
    {
        /// <summary>
        /// Each call starts new work, and the returned task is already running.
        /// </summary>
        Task<T> StartTask();
    }
}
