/*
 * Holds the trace switch and the constants shared by the up/download code: executable file names,
 * exit delays in milliseconds, loop bounds for numbered sections, and numeric return codes.
 */
using System.Diagnostics;

namespace ElveRo.PG5.UpDownloadManagement
{
    public static class UDL_Global
    {
        /// <summary>
        /// Trace calls test TraceInfo, TraceWarning or TraceError on this switch; its level is read
        /// from application configuration under the name UpDownloaderSwitch.
        /// </summary>
        public static TraceSwitch UpDownloaderSwitch = new TraceSwitch("UpDownloaderSwitch", "Up/downloader trace switch");

        public const string sSLOAD5_FILENAME = "Sload52.exe";
        public const string sSRM5_FILENAME = "SRM52.exe";
        public const string sSWW5_FILENAME = "Sww52.exe";
        public const int iSLOAD5_DELAYEXIT = 30000; // [ms]
        public const int iSLOAD5_WITHSCFG_DELAYEXIT = 30000; // [ms]
        public const int iSLOAD5_WITHMODEM_DELAYEXIT = 120000; // [ms]
        /// <summary>
        /// Bounds the loop over MSTP_0 to MSTP_7.
        /// </summary>
        public const int iMAX_MSTP_SECTIONS = 8;
        /// <summary>
        /// Bounds the loop over BT_CONFIG0 to BT_CONFIG3.
        /// </summary>
        public const int iMAX_BT_SECTIONS = 4;
        public const int iSLOAD5_ACTIONCANCELLED = 28;
        public const int iSLOAD5_EXEFILENOTFOUND = -1;
        public const int iSLOAD5_DEVICEFILENOTFOUND = -2;
        public const int iSLOAD5_ERRORONSTART = -3;
        public const int iSLOAD5_ERRORONEXIT = -4;
        /// <summary>
        /// 0 means success; every upload error is negative, and -2 has the same value as
        /// iSLOAD5_DEVICEFILENOTFOUND.
        /// </summary>
        public const int iUPLOAD_OK = 0;
        public const int iUPLOAD_DEVICEFILENOTFOUND = -2;
        public const int iUPLOAD_ERRORCOPYTEMP = -5;
        public const int iUPLOAD_PCDTYPENOTSUPPORTED = -6;
        public const int iUPLOAD_ERRORONGENERATINGXMLDATAFILE = -7;
        public const int iUPLOAD_ERRORCREATINGBINFILENAME = -8;
        public const int iUPLOAD_NOCONFIGURATIONINDBX = -9;
        public const int iUPLOAD_DBXCONFNOTSUCCESSFULLYUPDATED = -10;
        public const int iUPLOAD_ERRORCREATINGSCFGPATH = -11;
        public const int iUPLOAD_CONFIGFILESNOTSUCCESSFULLYUPDATED = -12;
        public const int iUPLOAD_PCDTYPERIONOTEXPECTED = -13;
        public const int iUPLOAD_PCDTYPERIOREQUIRED = -14;
    }
}
