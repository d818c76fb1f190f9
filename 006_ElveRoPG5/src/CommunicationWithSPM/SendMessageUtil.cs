using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

namespace ElveRo.PG5.CommunicationWithSPM
{
    #region Delegate
    /// <summary>
    /// This deletegate is used to test if there is already one instance of the given file open
    /// </summary>
    /// <param name="sFilePath">The file to check ie "c:\My documents\fileToCheck.xml"</param>
    /// <returns>true if the file is already open</returns> 
    public delegate bool CheckIfFileAlreadyOpenDelegate(string sFilePath);
    /// <summary>
    /// This delegate is for message with a answer within the receiver.
    /// The delegate is typically linked with one message like for eample:
    /// In the new version it'll be MessageFromSPM
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="args">The message arguments</param>
    /// <returns>return one of the WindowMessageResult</returns>
    public delegate WindowMessageResult OnMessageFromSPM (Object sender, MessageFromSPMEventArg args);
    /// <summary>
    /// This delegate is for message without answer within the receiver.
    /// The delegate is typically linked with one message like for eample:
    /// void OpenFileHandler(object sender, SPMMessageEventArgs e);
    /// </summary>
    /// <param name="sFilePath">The file that is sent from external program to SPM program</param>
    public delegate void OpenFileHandlerDelegate(string sFilePath);
    /// <summary>
    /// This delegate is for message without answer within the receiver.
    /// The delegate is typically linked with one message like for eample:
    /// void UpdateSNetConfig(object sender, SPMMessageEventArgs e);
    /// </summary>
    /// <param name="sSNetFilePath">Une fois une message recu, IL faut actualiser le fîchier de configuration SNet</param>
    public delegate void UpdateSNetConfigDelegate(string sSNetFilePath);
    #endregion
    #region struct
    /// <summary>
    /// This must have exactly the same structur othe the one in the SPM program.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct DATASTRUCT
    {
        /// <summary>
        /// Receiver and sender must agree on this layout byte for byte, so the field order and the
        /// 1024 size must not change.
        /// </summary>
        public uint iMessageID; // Can be used to pass flags, etc.
        /// <summary>
        /// Fixed 1024 bytes inline; longer paths cannot be sent and shorter arrays must still be
        /// padded to this size for marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] XMLFileFullPath;
    }

    /// <summary>
    /// This struct holds the data sent with a copy data message.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct COPYDATASTRUCT
    {
        /// <summary>
        /// These fields mirror the Win32 COPYDATASTRUCT used with WM_COPYDATA; lpData stays valid
        /// only during the SendMessage call.
        /// </summary>
        public uint dwData;          // Type
        public uint cbData;          // Length
        public IntPtr lpData;        // Message
    }
    #endregion

    #region enum
    /// <summary>
    /// Result of a message handled by the receiver.
    /// </summary>
    public enum WindowMessageResult
    {
        /// <summary>
        /// ERROR is negative so it cannot be mistaken for a valid answer; the values cross process
        /// boundaries and must stay fixed.
        /// </summary>
        ERROR = -1,
        OK = 0,
        YES = 1,
        NO = 2,
        MODIFIED = 3
    }
    #endregion

    #region Win32
    public static class Win32Class
    {
        // For check is up
        [DllImport("user32.dll")]
        public static extern bool IsWindowEnabled(IntPtr hWnd);

        //for forward the call of Filemgr
        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hWnd,
        bool bEnabled);

        /// <summary>
        /// nMaxCount must not exceed the StringBuilder capacity, or text is truncated.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowText(IntPtr hWnd,
        [Out] System.Text.StringBuilder lpString,
        int nMaxCount);

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll")]
        public static extern int SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Alias of SendMessage kept separate so the COPYDATA overload can take the struct by ref.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]			// Close message
        public static extern int SendMessageCLOSE(IntPtr hWnd, uint iMsg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// The struct is marshaled by ref so lpData reaches the receiver during the synchronous
        /// send.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]			// Copy message
        public static extern int SendMessageCOPYDATA(IntPtr hWnd, uint iMsg, IntPtr wParam, ref COPYDATASTRUCT cd);
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint uiMsg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// PostMessage returns at once, so pointers in wParam or lParam must not point at memory
        /// freed after the call.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr PostMessage(IntPtr hWnd, uint uiMsg, IntPtr wParam, IntPtr lParam);
        
        /// <summary>
        /// Both processes must register the same string to get the same message number.
        /// </summary>
        [DllImport("user32.dll", EntryPoint="RegisterWindowMessage")]
        public static extern uint RegisterWindowMessage(string sMessage);

        /// <summary>
        /// Lets a receiver handling a sent message release the sender before it finishes
        /// processing.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ReplyMessage")]
        public static extern bool ReplyMessage(IntPtr lResult);

        /// <summary>
        /// Returns the size of a global memory block.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int GlobalSize(IntPtr hmem);

        /// <summary>
        /// nSize must fit in lpBuffer's capacity.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GlobalGetAtomName(UInt16 nAtom, [Out] System.Text.StringBuilder lpBuffer, int nSize);

        /// <summary>
        /// Adds a string to the global atom table and returns a unique value (an atom) identifying the string.
        /// </summary>
        /// <param name="lpString">The string to add</param>
        /// <returns>16bit atom</returns>
        [DllImport("kernel32.dll")]
        public static extern UInt16 GlobalAddAtom(string lpString);
        /// <summary>
        /// Each GlobalAddAtom call must be matched by a delete, or the atom stays in the shared
        /// global table.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern UInt16 GlobalDeleteAtom(UInt16 nAtom);


        /// <summary>
        /// True while handling a message sent by another thread, when blocking calls can deadlock
        /// the sender.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool InSendMessage();
    }
    #endregion 
}
