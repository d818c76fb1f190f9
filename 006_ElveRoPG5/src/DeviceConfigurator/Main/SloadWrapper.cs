/*
 * P/Invoke declarations for Sload52.dll that check whether a CPU path is online, reset the
 * go-online state, and open or close a connection.
 */
using System;
using System.Runtime.InteropServices;
using ElveRo.SCommWrapper;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    internal static class SloadWrapper
    {
        /// <summary>
        /// Because of the Flags attribute, values combine with bitwise OR before being passed as
        /// dwFlags; for example, Silent | SkipProgramCompare gives 0x5.
        /// </summary>
        [Flags]
        internal enum PcdGoOnlineFlg
        {
            None = 0,
            Silent = 0x00000001,
            AllowReduceProtocol = 0x00000002,
            SkipProgramCompare = 0x00000004,
            AllowWrongCpu = 0x00000008
        };

        public const string Sload52dll = "Sload52.dll";

        #region import PROC from sload52.dll

        [DllImport(Sload52dll, EntryPoint = "PcdIsOnline", CharSet = CharSet.Ansi)]
        internal static extern bool PcdIsOnline(string pszCpuPath);

        [DllImport(Sload52dll, EntryPoint = "PcdGoOnlineReset", CharSet = CharSet.Ansi)]
        internal static extern void PcdGoOnlineReset();

        /// <summary>
        /// lpConn is passed by ref so the native call can write the connection value back.
        /// PcdGoOffline takes the same ref connection and CPU path.
        /// </summary>
        [DllImport(Sload52dll, EntryPoint = "PcdGoOnline", CharSet = CharSet.Ansi)]
        internal static extern int PcdGoOnline(ref uint lpConn, string pszCpuPath, System.IntPtr hMainWnd, uint dwFlags, ref tagPCDOPENDATA  pOpendata, ref tagPCDINTERNALDATA  pInternalData);

        [DllImport(Sload52dll, EntryPoint = "PcdGoOffline", CharSet = CharSet.Ansi)]
        internal static extern void PcdGoOffline(ref uint lpConn, string pszCpuPath, System.IntPtr hMainWnd, uint dwFlags);
        #endregion
    }
}
