/*
 * Holds shared constants for talking to PG5 SPM: the WM_COPYDATA message number and payload IDs,
 * window class names, IPC channel names and command-line switches. The static trace switch decides
 * which Trace lines the communication window writes.
 */
using System.Diagnostics;

namespace ElveRo.PG5.CommunicationWithSPM
{
	/// <summary>
	/// Summary description for CW_Global.
	/// </summary>
	public sealed class CW_Global
	{
		/// <summary>
		/// Windows messages
		/// </summary>
		public const int WM_COPYDATA		= 0x004a;

		// Copydata message types
		public const int iMSG_FILEMODIFIED			= 1;
		/// <summary>
		/// IDs 1 to 5 go in the iMessageID field of the struct that SendCopyData sends, while the
		/// Windows message itself is always WM_COPYDATA.
		/// </summary>
		public const int iMSG_FILESAVED				= 2;
		public const int iMSG_CANCELLED				= 3;
		public const int iMSG_ONLINE_SETTINGS_CHANGED		= 4;
		public const int iMSG_UPDATE_SCFG			= 5;



		public const int iMSG_CLOSE					= 1000;
		public const int iMSG_ISDEVICEOPEN			= 1001;
		public const int iMSG_SAVEDEVICE			= 1002;

		/// <summary>
		/// SendCopyData packs the first four characters into dwData, first character in the top
		/// byte; fewer than four characters would make that indexing throw.
		/// </summary>
		public const string sAPPLICATION_ID			= "CSHW";
		public const string sSPMWINDOW				= "Lanverex52:SpmWClass";
		public const string sSWWWINDOW				= "Lanverex52:SwwWClass";
		public const string sSRMWINDOW				= "Lanverex52:SymEditWnd";

		/// <summary>
		/// Windows messages
		/// </summary>
		public const string sMESSAGE_SHUTDOWN		= "Lanverex52.Shutdown";
		public const string MsgGoOnline				= "Lanverex52.GoOnline";

		public const int iMESSAGE_SHUTDOWNPARAM		= 123;

		public const string sIPCSERVER_CHANNELNAME	= "IPCServerChannel";
		public const string sIPCCLIENT_CHANNELNAME	= "IPCClientChannel";
		/// <summary>
		/// Built from the server channel name and object URI above.
		/// </summary>
		public const string sIPCSERVER_URL			= "ipc://IPCServerChannel/RemoteCommServer";
		public const string sIPCSERVER_OBJECTURI	= "RemoteCommServer";

		/// <summary>
		/// Command line commands
		/// </summary>
		public const string sCOMMAND_CREATE			= "/create";
		public const string sCOMMAND_SNETUPDATE		= "/snetupdate";
		public const string sCOMMAND_DOWNLOADCONFIG = "/downloadconfig";
		public const string sCOMMAND_OPENFROMSCONF	= "/sconf";

        /// <summary>
        /// Trace switch
        /// </summary>
		public static TraceSwitch ComSPMSwitch		= new TraceSwitch("ComSPMSwitch","Communication with PG5 SPM trace switch");
			
		public CW_Global()
		{
		}
	}
}
