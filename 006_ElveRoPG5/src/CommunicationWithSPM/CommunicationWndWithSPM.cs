using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;
using ElveRo.PG5.DeviceConfigurator;

namespace ElveRo.PG5.CommunicationWithSPM
{
	/// <summary>
	///  Class for sending data to PG5 SPM
	/// </summary>
	public class CommunicationWndWithSPM : System.Windows.Forms.Form
	{
		#region fields

		/// <summary>
		/// Only this form's own handle is sent as the sender in WM_COPYDATA, while GetWindowHandle
		/// answers with the main form's handle instead.
		/// </summary>
		private MainForm	mainForm;
		private IntPtr		ipReceiverHandle;
		private IntPtr		ipSenderHandle;

		private CommServer	commServer;

		/// <summary>
		/// Ids come from RegisterWindowMessage, so they are only known at run time and cannot be
		/// used as switch cases in WndProc.
		/// </summary>
		private uint		msgIsFileEdited;
		private uint		msgAnyChangedFiles;
		private uint		msgSaveIfModified;
		private uint		msgGetWindowHandle;
		private uint		msgAckMsg;
		private uint		msgGotoSymbolDef;
		private uint		msgRenameSymbols;
		/// <summary>
		/// These three ids are never registered here and stay zero.
		/// </summary>
		private uint		msgGoOnline;
		private uint		msgAreWeOnline;
		private uint		msgIsEditorOnline;

		/// <summary>
		/// Shared buffer for atom names, reused across messages; each read overwrites what the
		/// previous message left in it.
		/// </summary>
		private StringBuilder sb;

		private System.Windows.Forms.Label label1;

		#endregion

		#region events

		public event OnMessageFromSPM IsDeviceOpenRequestEvent;
		public event OnMessageFromSPM OpenDeviceRequestEvent;
		public event OnMessageFromSPM UpdateSNetConfigRequestEvent;

		#endregion

		#region window contructor and destructor
		/// <summary>
		/// Constructor of CommunicationWithSPM class
		/// </summary>
		public CommunicationWndWithSPM(MainForm MainForm)
		{
			// The main form must exist before any message arrives, since every handler calls into
			// it.
			mainForm = MainForm;

			// initialize form designer
			InitializeComponent();

			// disable user input on this window
			Win32Class.EnableWindow(this.Handle, false);
			// The window title is set after the handle exists, so the first Handle access above
			// has already created the native window.
			this.Text = "Lanverex52:SDevConfWnd";
			
			// get Windows message Ids
			InitWindowMessaging();


			// The remoting server is started from the constructor, so its callbacks can fire
			// before the events below have any subscribers; they then answer false or do nothing.
			InitCommServer();


			// show the form once, then hide it again
			this.Show();
			// Show then hide forces the native window to be fully created, so registered messages
			// reach WndProc even though the form is never seen.
			this.Visible = false;
		}

		/// <summary>
		/// Registration of used Windows messages
		/// </summary>
		private void InitWindowMessaging()
		{
			// A zero receiver means the SPM window has not been looked up yet; SendCopyData and
			// IsSPMConnected search again while it is zero.
			ipReceiverHandle	= IntPtr.Zero;
			// Sent as wParam of WM_COPYDATA so the receiver can tell which window sent it.
			ipSenderHandle		= this.Handle;

			// Both sides must register the exact same strings to get matching message ids.
			msgIsFileEdited		= Win32Class.RegisterWindowMessage("Lanverex52.IsFileEdited");
            msgAnyChangedFiles  = Win32Class.RegisterWindowMessage("Lanverex52.AnyChangedFiles");
            msgSaveIfModified   = Win32Class.RegisterWindowMessage("Lanverex52.SaveIfModified");
            msgGetWindowHandle  = Win32Class.RegisterWindowMessage("Lanverex52.GetWindowHandle");
            msgAckMsg			= Win32Class.RegisterWindowMessage("Lanverex52.MsgAck");
            msgGotoSymbolDef	= Win32Class.RegisterWindowMessage("Lanverex52.GotoSymbolDef");
        	msgRenameSymbols	= Win32Class.RegisterWindowMessage("Lanverex52.RenameSymbols");

			sb = new StringBuilder(1024);
		}

		
		/// <summary>
		///  special Messaging for our special Windows messages
		///  (handles all messages comming from PG5 SPM)
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc(ref Message m) 
		{
			if (m.Msg == msgIsFileEdited)					// is the selected file opened within the editor?
			{
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, "Lanverex52.IsFileEdited message received");
				// The atom is read but not deleted here, unlike the goto and rename handlers. The
				// 300 passed as size is larger than the 1024-capacity buffer only in count terms,
				// so reads fit.
				Win32Class.GlobalGetAtomName((ushort)(int)m.LParam, sb, 300);		// parm contains atom handle
				if (sb == null)
				{
					Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceError, "Error : File name not set for 'IsFileEdited' check.");
					return;
				}
				
				// The main form's integer answer goes straight back to the sender of the
				// SendMessage.
				m.Result = (IntPtr)(mainForm.CommWithSPM_IsFileOpen(sb.ToString()));
				return;
			}

            if (m.Msg == msgAnyChangedFiles)					// are there any temporary files?
            {
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, "Lanverex52.AnyChangedFiles message received");
                // Returned as the SendMessage result, so the answer must fit in an IntPtr.
                m.Result = (IntPtr)(mainForm.CommWithSPM_AnyChangedFiles());
                return;
            }

            if (m.Msg == msgSaveIfModified)					// dialog to save modification
            {
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, "Lanverex52.SaveIfModified message received");
                // answer first with a dummy; 
                // we cant hold this with modal dialog in our thread
                Win32Class.ReplyMessage((IntPtr)1);
                // Disabled so no user input reaches this window while the main form shows its
                // dialog.
                this.Enabled = false;
                int result = mainForm.CommWithSPM_SaveModifiedFiles();
                
                // send result to SPM now (post)
                Win32Class.PostMessage(m.WParam, msgAckMsg, (IntPtr)0, (IntPtr)result);
                this.Enabled = true;    
                
                // return result
            	m.Result = (IntPtr)result;
                return;
            }

			if (m.Msg == msgGetWindowHandle)				// my windows handle
			{
				// Answers with the main form's handle, not this hidden window's.
				m.Result = mainForm.Handle;
				return;
			}

			if (m.Msg == msgGotoSymbolDef)					// goto symbol definition
			{
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, "Lanverex52.GotoSymbolDef message received");

				// Table names are read into an 81-char buffer, so longer atom names are cut to 80
				// characters.
				StringBuilder sbTable = new StringBuilder(81);
				Win32Class.GlobalGetAtomName((ushort)(int)m.WParam, sbTable, 81);			// wParam contains table name
				// Each atom is deleted right after reading, so the sender must not delete it too.
				Win32Class.GlobalDeleteAtom((ushort)(int)m.WParam);				// delete atom

				Win32Class.GlobalGetAtomName((ushort)(int)m.LParam, sb, 300);					// lParam contains file name
				Win32Class.GlobalDeleteAtom((ushort)(int)m.LParam);

				// Disabled around the call so the call's own message loop cannot run input on this
				// window.
				this.Enabled = false;
				int result = mainForm.CommWithSPM_GotoSymbolDefinition(sb.ToString(), sbTable.ToString());
				this.Enabled = true;
				m.Result = (IntPtr)result;				// result from updating
				return;
			}

			if (m.Msg == msgRenameSymbols)					// rename symbols
			{
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, "Lanverex52.RenameSymbols message received");

                // Options atom, read and deleted before the file name atom, in the same order as
                // the goto handler.
                StringBuilder sbOptions = new StringBuilder(300);
				Win32Class.GlobalGetAtomName((ushort)(int)m.WParam, sbOptions, 300);			// wParam contains rename options
				Win32Class.GlobalDeleteAtom((ushort)(int)m.WParam);				// delete atom

				Win32Class.GlobalGetAtomName((ushort)(int)m.LParam, sb, 300);					// lParam contains file name
				Win32Class.GlobalDeleteAtom((ushort)(int)m.LParam);

				this.Enabled = false;
				int result = mainForm.CommWithSPM_RenameSymbolDefinition(sb.ToString(), sbOptions.ToString());
				this.Enabled = true;
				m.Result = (IntPtr)result;				// result from updating
				return;
			}

			// If the message is not one of the interest, pass on.
			base.WndProc(ref m);
		}

		#endregion

		#region message passing to SPM

		/// <summary>
		///  Checks for SPM Shell and save handle of it.
		/// </summary>
		public bool FindWindow()
		{
			// Looks up by window class name only, taking whichever SPM window Windows returns
			// first.
			ipReceiverHandle = Win32Class.FindWindow(CW_Global.sSPMWINDOW, null);

			// ToInt32 throws on a 64-bit process when the handle does not fit in 32 bits.
			if (ipReceiverHandle.ToInt32() != 0)
			{
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, "Info: Found SPM window");
				return true;
			}

			Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, "Info: SPM window not found");
			return false;
		}


		/// <summary>
		/// Sends an message to PG5 SPM to inform the 
		/// volunteering of an modified file.
		/// </summary>
		/// <param name="sXMLFileFullPath"></param>
		public void SendFileModified(string sXMLFileFullPath)
		{
			Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, 
				string.Format("Info : send file modified ({0})", 
				CW_Global.iMSG_FILEMODIFIED.ToString()));
			SendCopyData(CW_Global.iMSG_FILEMODIFIED, sXMLFileFullPath);
		}	


		/// <summary>
		/// Sends an message to PG5 SPM to inform the 
		/// volunteering of an save file.
		/// </summary>
		/// <param name="sXMLFileFullPath"></param>
		public void SendFileSaved(string sXMLFileFullPath)
		{
			Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, 
				string.Format("Info : send file saved ({0})", 
				CW_Global.iMSG_FILESAVED.ToString()));
			SendCopyData(CW_Global.iMSG_FILESAVED, sXMLFileFullPath);
		}	

		public void SendUpdateSCFG(string sDevicePath)
		{
			SendCopyData(CW_Global.iMSG_UPDATE_SCFG, sDevicePath);
		}

		/// <summary>
		/// Sends an message to PG5 SPM to inform the 
		/// volunteering of an cancelled file.
		/// </summary>
		/// <param name="sXMLFileFullPath"></param>
		public void SendCancelled(string sXMLFileFullPath)
		{
			Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, 
				string.Format("Info: send cancelled ({0})", 
				CW_Global.iMSG_CANCELLED.ToString()));
			SendCopyData(CW_Global.iMSG_CANCELLED, sXMLFileFullPath);
		}	
	
		/// <summary>
		///  Check if we are connected to SPM.
		/// </summary>
		/// <returns></returns>
		public bool IsSPMConnected()
		{
			// A cached nonzero handle is trusted without checking the window still exists.
			if ((ipReceiverHandle.ToInt32() != 0) || (this.FindWindow() == true))
			{
				return true;
			}

			return false;
		}


		/// <summary>
		///  Informs PG5 SPM about changed GoOnline Settings in SDevConf.
		/// </summary>
		public void SendGoOnlineChanged(string s5hwFilePath)
		{
			Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, 
				string.Format("Info: SendGoOnlineChanged ({0})", 
				CW_Global.iMSG_ONLINE_SETTINGS_CHANGED));
			
			SendCopyData(CW_Global.iMSG_ONLINE_SETTINGS_CHANGED, s5hwFilePath);
		}

		/// <summary>
		///  Send COPYWM messages to SPM
		///  Lets try to be clear: we first fill all the memory 
		///  with information of the internal struct and then we
		///  marshal the memory to be accessable from other processes 
		///  as it is with normal copy messages.
		/// 
		/// </summary>
		/// <param name="iMessageID"></param>
		/// <param name="sXMLFullFilePath"></param>
		private void SendCopyData(uint iMessageID, string sXMLFullFilePath)
		{	
			// look for SPM window if not yet known
			if (ipReceiverHandle.ToInt32() == 0)
				this.FindWindow();

			// if window connection exists then marshal and send 
			if ((ipReceiverHandle.ToInt32() != 0) && (sXMLFullFilePath != null))
			{
				// The struct is filled in managed memory first, then copied to unmanaged memory
				// whose pointer goes in COPYDATASTRUCT.
				DATASTRUCT m_DataStruct = new DATASTRUCT();
				// convert file name to bytes
				byte[] byFilePath;
				try
				{
					// Default encoding means the system ANSI code page; characters outside it are
					// lost.
					byFilePath = System.Text.Encoding.Default.GetBytes(sXMLFullFilePath);
				}
				catch(Exception cvEx)
				{
					Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceWarning, 
						string.Format("Warning: unable to convert file path string into byte [] ({0}).", cvEx.Message));
					return;
				}
				

				
				// write data with filepath 
				byte[] byByteArray2 = new Byte[1024];
				// Paths of 1024 bytes or more are cut to 1024 with no terminating zero; shorter
				// ones are zero padded.
				for (int i = 0; i < 1024; i++)
				{
					if (i < byFilePath.Length)
						byByteArray2[i] = byFilePath[i];
					else
						byByteArray2[i] = Convert.ToByte(0);
				}

				m_DataStruct.XMLFileFullPath	= byByteArray2;
				m_DataStruct.iMessageID			= iMessageID;

				IntPtr ipMyBuffer;

				// marshal ...
				try
				{
					// If StructureToPtr fails below, this buffer is returned without being freed.
					ipMyBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(m_DataStruct));
				}
				catch(Exception haEx)
				{
					Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceWarning, 
						string.Format("Warning: unable allocate memory ({0}).", haEx.Message));
					return;
				}

				try 
				{
					Marshal.StructureToPtr(m_DataStruct, ipMyBuffer, false);
				} 
				catch(Exception stoPtrEx)
				{
					Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceWarning, 
						string.Format("Warning: unable to marshalize structure to pointer ({0}).", stoPtrEx.Message));
					return;
				}

				COPYDATASTRUCT cds = new COPYDATASTRUCT();

				char[] chrSigID;
				try
				{
					chrSigID = CW_Global.sAPPLICATION_ID.ToCharArray();
				}
				catch(Exception toCharEx)
				{
					Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceWarning, 
						string.Format("Warning: unable to convert application ID to char[] ({0}).", toCharEx.Message));
					return;
				}

				// Packs the first four characters of the application ID into dwData, first char in
				// the top byte; the ID must have at least four characters.
				cds.dwData	= ((uint)chrSigID[0] << 24) + 
							  ((uint)chrSigID[1] << 16) + 
							  ((uint)chrSigID[2] << 8) + 
							  ((uint)chrSigID[3]);
				try
				{
					cds.cbData = (uint)Marshal.SizeOf(m_DataStruct);
				}
				catch(Exception sizeOfEx)
				{
					Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceWarning, 
						string.Format("Warning: unable to retrieve struct size ({0}).", sizeOfEx.Message));
					return;
				}
				cds.lpData	= ipMyBuffer;

				try
				{
					// SendMessage blocks until the receiver has handled the data, so the buffer
					// can be freed right after in finally.
					int uiResult = Win32Class.SendMessageCOPYDATA(ipReceiverHandle, CW_Global.WM_COPYDATA, ipSenderHandle, ref cds);
					Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, 
						string.Format("Verbose: WM_COPYDATA message sended; result = {0}", uiResult.ToString()));
				}
				catch(Exception ex)
				{
					Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceWarning, 
						string.Format("Warning: unable to send copy data message ({0}).", ex.Message));
					return;
				}
				finally
				{
					// Runs also when the send throws, so the buffer is freed once on every path
					// that reached the try.
					Marshal.FreeHGlobal(ipMyBuffer);
				}
			}
		}
		#endregion

		#region .NET remoting

		/// <summary>
		///  Init CommServer for SPM.
		/// </summary>
		private void InitCommServer()
		{
			// The commServer field must be set before Dispose, which unsubscribes from it
			// unconditionally.
			commServer							= new CommServer();
			commServer.OpenFileDelegate			+= new OpenFileHandlerDelegate(commServer_OpenFileDelegate);
			commServer.UpdateSNetConfig			+= new UpdateSNetConfigDelegate(commServer_UpdateSNetConfig);
			commServer.FileAlreadyOpenDelegate	+= new CheckIfFileAlreadyOpenDelegate(commServer_FileAlreadyOpenDelegate);
			commServer.Start();
		}	

		private bool commServer_FileAlreadyOpenDelegate(string sFilePath)
		{
			if (IsDeviceOpenRequestEvent != null)
			{
				MessageFromSPMEventArg arg = new MessageFromSPMEventArg(sFilePath);
				WindowMessageResult result = IsDeviceOpenRequestEvent(this, arg);
				// A modified device also counts as already open.
				if (result == WindowMessageResult.YES || result == WindowMessageResult.MODIFIED)
				{				
					return true;
				}
		
			}
			return false;
		}

		private void commServer_OpenFileDelegate(string sFilePath)
		{
			if (OpenDeviceRequestEvent != null)
			{
				MessageFromSPMEventArg arg = new MessageFromSPMEventArg(sFilePath);
				OpenDeviceRequestEvent(this, arg);
			}
		}

		private void commServer_UpdateSNetConfig(string sSNetFilePath)
		{
			if (UpdateSNetConfigRequestEvent != null)
			{
				MessageFromSPMEventArg arg = new MessageFromSPMEventArg(sSNetFilePath);
				UpdateSNetConfigRequestEvent(this, arg);
			}
		}

		#endregion

		#region class destructor
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The handlers are removed after the base dispose; the server itself is not stopped
			// here.
			base.Dispose( disposing );

			commServer.OpenFileDelegate			-= new OpenFileHandlerDelegate(commServer_OpenFileDelegate);
			commServer.UpdateSNetConfig			-= new UpdateSNetConfigDelegate(commServer_UpdateSNetConfig);
			commServer.FileAlreadyOpenDelegate	-= new CheckIfFileAlreadyOpenDelegate(commServer_FileAlreadyOpenDelegate);
		}
		#endregion

		#region designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(204, 31);
			this.label1.TabIndex = 0;
			this.label1.Text = "This form is used for the communication with SPM (WindProc).";
			// 
			// CommunicationWndWithSPM
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(228, 76);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Enabled = false;
			this.Name = "CommunicationWndWithSPM";
			this.ShowInTaskbar = false;
			this.Text = "CommunicationWndWithSPM";
			this.TopMost = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.ResumeLayout(false);

		}
		#endregion designer generated code
	}

}
