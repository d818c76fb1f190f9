using System;
using System.Threading;
using System.Threading.Tasks;
using CyclicComm.entities;
using CyclicComm.worker;

namespace CyclicComm
{
    // ---------------------------------------------------------------------------
    internal class CyclicReader
    {
        /// <summary>
        /// Only one request is pending at a time. A newer SetRequest overwrites an unprocessed one,
        /// so Register followed by Stop before the next check drops the registration.
        /// </summary>
        private enum Request
        {
            None,
            Clear,
            Register,
            Stop
        }

        /// <summary>
        /// _requestLock guards _request and _queuedSymbols, and _stateLock guards the active flag.
        /// ProcessRequests takes _stateLock inside _requestLock, so never acquire them in the
        /// reverse order.
        /// </summary>
        private readonly object _requestLock = new object();

        private readonly TaskScheduler _scheduler;
        private Request _request;

        private readonly object _stateLock = new object();
        private bool _readingCycleActive;
        private int _cycleGeneration;

        private readonly PcdChannel _readChannel;
        private readonly PcdSymbolCollection _readCollection;
        private PcdSymbolCollection _queuedSymbols;

        // event to notify about the symbolvalues read
        internal event AccessEventHandler ReadCycleCompleted;

        /// <summary>
        /// Read results are raised on the given scheduler. A failure to open the channel in
        /// StartCycling is raised on the caller's thread.
        /// </summary>
        internal CyclicReader(PcdConnection conn, TaskScheduler scheduler)
        {
            _readCollection = new PcdSymbolCollection();
            _readChannel = new PcdChannel(conn);
            _scheduler = scheduler;
            _request = Request.None;
            _readingCycleActive = false;
        }

        internal void StartCycling()
        {
            Console.WriteLine("Start cycling ID=" +
                               Thread.CurrentThread.ManagedThreadId);
            // Without this, a running cycle would still act on the old Stop at its next check and
            // end despite the restart.
            lock (_requestLock)
            {
                // cancel the process of stopping
                if (_request == Request.Stop)
                {
                    _request = Request.None;
                }
            }

            // cycle is already active
            if (IsCycleActive())
            {
                // A cycle that is already active is left as it is, and the channel is not opened
                // again.
                return;
            }

            try
            {
                // On failure the cycle stays inactive, and the error goes to subscribers instead
                // of being thrown.
                _readChannel.OpenChannel();
            }
            catch (Exception e)
            {
                OnReadCycleCompleted(new AccessResult(e));
                return;
            }

            // if we are not reading, set the cycle active, so that we are able 
            // to register symbols and start the reading cycle
            Interlocked.Increment(ref _cycleGeneration);
            SetCycleActive(true);
            // The first round runs on the caller's thread up to starting the worker task. Later
            // rounds run on pool threads.
            Read();
        }

        // request the reader to stop
        internal void StopCycling()
        {
            if (IsCycleActive())
            {
                // This only records the request. The cycle acts on it at its next check, so one
                // more read and event can still follow.
                SetRequest(Request.Stop);
            }
        }

        // give the reader symbols to read
        internal void RegisterSymbols(PcdSymbolCollection symbols)
        {
            // doesn't work while reading -> queue the request
            SetRequest(Request.Register, symbols);
        }

        // clears the symbols for the reading
        internal void ClearRegitstration()
        {
            // doesn't work while reading -> queue the request
            SetRequest(Request.Clear);
        }

        // starts the reading of the registered symbols in a separate task
        // if in a reading cycle -> read the registered symbols cyclicaly
        // if not -> return
        private void Read()
        {
            var generation = Volatile.Read(ref _cycleGeneration);
            // process outstanding requests
            ProcessRequests();

            // A Stop processed just above ends the cycle here, before any read.
            if (!IsCycleActive() || generation != Volatile.Read(ref _cycleGeneration))
            {
                return;
            }

            Console.WriteLine("Read function ID=" +
                               Thread.CurrentThread.ManagedThreadId);

            // start the task for the async reading
            var readWorker = new ReadWorker(_readChannel, _readCollection);
            // ProcessRequests only runs before a read starts or after it has finished, so the
            // worker iterates _readCollection while no request changes it.
            var readTask = readWorker.StartTask();

            // set the result, if already there
            var resultTask = readTask.ContinueWith(
                Inform, _scheduler);
            // start delayed reading
            resultTask.ContinueWith(
                task => DoWait(readTask)
            );
        }

        // runs after a reading in a separate thread
        // after waiting a defined time the reading will run again
        private void DoWait(Task<PcdSymbolCollection> readTask)
        {
            // This runs only after Inform has raised the event, so subscribers see each result
            // before the next round is scheduled.
            Console.WriteLine("DoWait function ID=" +
                               Thread.CurrentThread.ManagedThreadId);
            // stop continuous reading when an exception appeard
            if (readTask.IsFaulted)
            {
                // stop reading
                SetCycleActive(false);
                // Inform has already closed the channel on a fault. Only a new StartCycling opens
                // it again.
                return;
            }

            var generation = Volatile.Read(ref _cycleGeneration);
            // process outstanding requests
            ProcessRequests();

            // Checked again after ProcessRequests so that a Stop ends the cycle without another
            // sleep.
            if (!IsCycleActive() || generation != Volatile.Read(ref _cycleGeneration))
            {
                return;
            }

            // A round takes the read time plus about one second. The delay starts only after the
            // previous result was reported.
            var sleepWorker = new SleepWorker(1000);
            var sleepTask = sleepWorker.StartTask();
            sleepTask.ContinueWith(task1 =>
                {
                    // start reading again
                    Read();
                }
            );
        }

        private void ProcessRequests()
        {
            lock (_requestLock)
            {
                // Register replaces the read set rather than merging into it.
                switch (_request)
                {
                    case Request.Clear:
                        _readCollection.Clear();
                        break;
                    case Request.Register:
                        _readCollection.Clear();
                        // This picks the AddRange(PcdSymbolCollection) overload, which keeps each
                        // symbol's access object from Clone and skips duplicates.
                        _readCollection.AddRange(_queuedSymbols);
                        _queuedSymbols = null;
                        break;
                    case Request.Stop:
                        // The channel is closed while _requestLock is held, so a concurrent
                        // SetRequest waits until the disconnect is done.
                        _readChannel.CloseChannel();
                        SetCycleActive(false);
                        break;
                }

                // the request have been processed
                _request = Request.None;
            }
        }

        // result method, called after the task was finished
        // performs the ReadCycleCompleted event
        private void Inform(Task<PcdSymbolCollection> task)
        {
            // report the exception if there was one
            if (task.IsFaulted)
            {
                // Closing here, combined with DoWait seeing the faulted task, ends the cycle. Only
                // the first inner exception is reported.
                _readChannel.CloseChannel();
                OnReadCycleCompleted(new AccessResult(task.Exception
                    .InnerException));
                return;
            }

            // Symbols is _readCollection itself, not a copy. The next round overwrites its values,
            // so handlers should copy what they keep.
            OnReadCycleCompleted(new AccessResult(task.Result));
        }

        private void OnReadCycleCompleted(AccessResult result)
        {
            Console.WriteLine("OnComleted function ID=" +
                               Thread.CurrentThread.ManagedThreadId);
            // notify about the valeus of the symbols read again
            ReadCycleCompleted?.Invoke(this,
                new SymbolAccessEventArgs(result));
        }

        private void SetRequest(Request request,
            PcdSymbolCollection symbols = null)
        {
            // thread safe
            lock (_requestLock)
            {
                // Symbols is set to null for every request other than Register.
                _request = request;
                _queuedSymbols = symbols;
                Console.WriteLine($"Set request={request}");
            }
        }

        private void SetCycleActive(bool active)
        {
            lock (_stateLock)
            {
                _readingCycleActive = active;
            }
        }

        internal bool IsCycleActive()
        {
            bool active;
            lock (_stateLock)
            {
                active = _readingCycleActive;
            }
            return active;
        }
    }
}
