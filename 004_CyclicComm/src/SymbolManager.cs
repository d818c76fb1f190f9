/*
 * Public entry point that reads and writes PCD flags and registers through one shared
 * PcdConnection and reports results through ReadCompleted and WriteCompleted. Each one-shot call
 * clones the caller's collection, opens its own PcdChannel, runs a ReadWorker or WriteWorker on a
 * task, then closes the channel and raises the event from a continuation on the captured
 * scheduler. Cyclic reading is handed to a CyclicReader whose results are forwarded into
 * ReadCompleted, so that event carries both cyclic and one-shot reads. ReadSymbolsSync instead
 * blocks and returns its AccessResult directly.
 */
using System.Threading.Tasks;
using CyclicComm.entities;
using CyclicComm.worker;
using ElveRo.SCommWrapper;

namespace CyclicComm
{
    public class SymbolManager
    {
        // connection to the pcd hardware
        private readonly PcdConnection _conn;

        // class for cyclic informing about the state of symbols
        private readonly CyclicReader _cycler;

        // the task scheduler for raising the events
        private readonly TaskScheduler _scheduler;

        // returnevent
        public event AccessEventHandler ReadCompleted;

        // returnevent
        public event AccessEventHandler WriteCompleted;

        public SymbolManager(PcdConnection connection)
        {
            _conn = connection;
            // Init returns early once SComm exists, so managers sharing one connection reuse the
            // same SComm object.
            _conn.Init();

            try
            {
                // Captures the caller's synchronization context so handlers run on it, such as a
                // UI thread; this throws when no context is set, and the catch falls back to the
                // current scheduler.
                _scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            }
            catch
            {
                _scheduler = TaskScheduler.Current;
            }

            _cycler = new CyclicReader(_conn, _scheduler);
            // Rewraps each cyclic result so ReadCompleted subscribers see this manager as the
            // sender.
            _cycler.ReadCycleCompleted += (sender, args) =>
            {
                OnReadCompleted(new AccessResult(args.Symbols, args.Error));
            };
        }

        // start the thread to cyclicaly read the value
        public void StartInforming()
        {
            // Starting while a stop is still pending cancels that stop; if the cycle is already
            // active nothing more happens.
            _cycler.StartCycling();
        }

        // stop cyclic reading from the hardware
        public void StopInforming()
        {
            // Only queues a stop, and the channel is closed at the reader's next request check, so
            // one more ReadCompleted can still arrive.
            _cycler.StopCycling();
        }

        public bool IsInforming()
        {
            // Stays true until a queued stop is processed, and turns false after a faulted cyclic
            // read.
            return _cycler.IsCycleActive();
        }

        // give the cycler symbols to read, call before StartInforming()
        public void RegisterRead(PcdSymbolCollection symbols)
        {
            // The copy is what gets registered, so later changes to the caller's collection do not
            // reach the reader; a registration replaces the whole read set and any request still
            // pending.
            var symbolsCopy = symbols.Clone() as PcdSymbolCollection;
            _cycler.RegisterSymbols(symbolsCopy);
        }

        // remove registration for reading
        public void ClearReadRegistration()
        {
            _cycler.ClearRegitstration();
        }

        // writes the values of list of registered symbols into hardware (deviceaddresses),
        // ---------------------------------------------------------------------------
        public void Write(PcdSymbolCollection symbols)
        {
            var symbolsCopy = symbols.Clone() as PcdSymbolCollection;

            var writeChannel = new PcdChannel(_conn);
            try
            {
                writeChannel.OpenChannel();
            }
            catch (System.Exception e)
            {
                // An open failure is reported at once on the calling thread, not through the
                // scheduler.
                OnWriteCompleted(new AccessResult(e));
                return;
            }

            var writeWorker = new WriteWorker(writeChannel, symbolsCopy);
            var writeTask = writeWorker.StartTask();

            writeTask.ContinueWith(task1 =>
                {
                    // The channel is closed before the event, so each write opens and releases its
                    // own connection; on a fault the copy is reported along with the exception.
                    writeChannel.CloseChannel();
                    // -> contains the written symbols
                    if (task1.IsFaulted)
                    {
                        OnWriteCompleted(new AccessResult(symbolsCopy,
                            task1.Exception.InnerException));
                    }
                    else
                    {
                        OnWriteCompleted(new AccessResult(task1.Result));
                    }
                }, _scheduler
            );
        }

        // read sync. method used for setup symbols into hardware (deviceaddresses)
        public AccessResult ReadSymbolsSync(
            PcdSymbolCollection symbols)
        {
            var symbolsCopy = symbols.Clone() as PcdSymbolCollection;

            var readChannel = new PcdChannel(_conn);
            try
            {
                readChannel.OpenChannel();
            }
            catch (System.Exception e)
            {
                return new AccessResult(e);
            }

            var readWorker = new ReadWorker(readChannel, symbolsCopy);
            var readTask = readWorker.StartTask();

            try
            {
                // Wait wraps a worker exception in an AggregateException, and returning its
                // InnerException gives callers the same error the async events report.
                readTask.Wait();
            }
            catch (System.AggregateException e)
            {
                readChannel.CloseChannel();
                return new AccessResult(e.InnerException);
            }

            readChannel.CloseChannel();

            // return the result because is a sync method
            return new AccessResult(readTask.Result);
        }

        // read one time the symbols from the hardware and write into symbols, thread save
        public void ReadAsync(PcdSymbolCollection symbols)
        {
            var symbolsCopy = symbols.Clone() as PcdSymbolCollection;
            var readChannel = new PcdChannel(_conn);
            try
            {
                readChannel.OpenChannel();
            }
            catch (System.Exception e)
            {
                OnReadCompleted(new AccessResult(e));
                return;
            }

            var readWorker = new ReadWorker(readChannel, symbolsCopy);
            var readTask = readWorker.StartTask();
            readTask.ContinueWith(task1 =>
                {
                    readChannel.CloseChannel();
                    // -> contains the read symbols
                    if (task1.IsFaulted)
                    {
                        OnReadCompleted(new AccessResult(symbolsCopy,
                            task1.Exception.InnerException));
                    }
                    else
                    {
                        OnReadCompleted(new AccessResult(task1.Result));
                    }
                }, _scheduler
            );
        }

        // thread-save invokation of the event handlers
        private void OnReadCompleted(AccessResult result)
        {
            ReadCompleted?.Invoke(this,
                new SymbolAccessEventArgs(result));
        }

        private void OnWriteCompleted(AccessResult result)
        {
            WriteCompleted?.Invoke(this,
                new SymbolAccessEventArgs(result));
        }
    }
}
