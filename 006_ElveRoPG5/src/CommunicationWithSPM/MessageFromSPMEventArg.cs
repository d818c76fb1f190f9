using System;

namespace ElveRo.PG5.CommunicationWithSPM
{
	/// <summary>
	///  Class for the event callback that notifies when a device
	///  is open or we need to open one with the passed file name.
	/// </summary>
	public class MessageFromSPMEventArg : EventArgs
	{
		#region fields
		private string				sMessage;
		#endregion


		/// <summary>
		/// Empty string rather than null when no message is given.
		/// </summary>
		public MessageFromSPMEventArg()
		{
			sMessage = string.Empty;
		}

		public MessageFromSPMEventArg(string sMessage)
		{
			// Stored as given, so it may be null.
			this.sMessage = sMessage;
		}
		
		#region public methods and properties

		/// <summary>
		/// The device file that is or we should open
		/// </summary>
		public string Message
		{
			get{ return sMessage; }
			set{ sMessage = value;}
		}

		#endregion
	}
}
