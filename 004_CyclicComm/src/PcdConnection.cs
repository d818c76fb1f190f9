using ElveRo.SCommWrapper;

namespace CyclicComm
{
    // ---------------------------------------------------------------------------
    public class PcdConnection
    {
        // connection reference: sComm object
        internal ISComm SComm { get; private set; }

        // opendata, to open new connection from the existing data
        internal tagPCDOPENDATA OpenData { get; private set; }

        // paths to the files for the connection
        private readonly string _appDir;
        private readonly string _hwFile;

        // ctor
        public PcdConnection(string appDir, string hwFile)
        {
            _appDir = appDir;
            _hwFile = hwFile;
        }

        // internal ctor, only used for reinitialization
        internal PcdConnection(ISComm sComm, tagPCDOPENDATA openData)
        {
            // SComm is already set, so Init does nothing for instances built here.
            SComm = sComm;
            OpenData = openData;
        }

        internal void Init()
        {
            // Later calls do nothing once SComm exists. The first call creates the wrapper from
            // _appDir and reads the channel setup for "GoOnline" from _hwFile.
            if (SComm != null)
            {
                return;
            }

            var openData = default(tagPCDOPENDATA);
            SComm = CSComm.CreateObject(_appDir);
            SComm.PcdRdChanSetupFromIni(_hwFile, "GoOnline", ref openData);

            OpenData = openData;
        }

        internal void Reinit()
        {
            // Clearing SComm makes Init create a new wrapper and read the setup again.
            SComm = null;
            Init();
        }
    }
}
