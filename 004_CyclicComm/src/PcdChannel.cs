using System;
using ElveRo.SCommWrapper;

namespace CyclicComm
{
    // ---------------------------------------------------------------------------
    internal class PcdChannel
    {
        // connection reference: sComm object
        internal ISComm SComm { get; private set; }

        // opendata, to open new connection from the existing data
        private tagPCDOPENDATA _openData;

        internal uint ConnPtr { get; private set; }

        internal bool CloseRequested { get; private set; }

        //  takes the connection data of the pcd connection -------------------------
        internal PcdChannel(PcdConnection conn)
        {
            _openData = conn.OpenData;
            SComm = conn.SComm;
            ConnPtr = 0;
            CloseRequested = false;
        }

        // connect to pcd
        internal void OpenChannel()
        {
            // A channel that already reports itself connected is reused, and no second connection
            // is opened.
            if (!IsConnected())
            {
                // if the channel cannot be opened the exception is thrown outside
                CloseChannel();
                CloseRequested = false;
                uint connPtr = 0;
                // ConnPtr is set only after the call returns, so a throwing connect leaves it at 0
                // and IsConnected false.
                SComm.PcdConnectChannel(ref connPtr, ref _openData, 0,
                    IntPtr.Zero);
                ConnPtr = connPtr;
            }
        }

        //  close the connection to the pcd hardware ---------------------------------
        internal void CloseChannel()
        {
            // close the connection
            if (SComm != null && ConnPtr != 0)
            {
                SComm.PcdDisconnectChannel(ConnPtr, 0, IntPtr.Zero);
                // Resetting to 0 makes IsConnected false without querying the wrapper, so a second
                // close does nothing.
                ConnPtr = 0;
                CloseRequested = false;
            }
        }

        internal void RequestClose()
        {
            CloseRequested = true;
        }

        internal bool IsConnected()
        {
            // The wrapper is queried on every call. The port must be open and connected, otherwise
            // the channel counts as disconnected.
            if (SComm == null || ConnPtr == 0)
            {
                return false;
            }
            var pcddata = SComm.PcdGetOpenData(ConnPtr);
            return pcddata.bPortOpen && pcddata.bConnected;
        }
    }
}
