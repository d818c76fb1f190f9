/*
 * Runs an external loader executable from the application directory to download device settings to
 * a connected device, or to upload settings and data blocks from it. Each public method builds a
 * command line from its inputs, starts the process, waits a bounded time and returns the loader's
 * exit code. Negative values come from this code: -1 when the loader is missing, -2 when a checked
 * device file is missing, -3 when the process fails to start, and -4 when waiting or reading the
 * exit code throws. ConnectionType adds extra wait time for modem links.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

using Lanverex;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.UpDownloadManagement
{	
	/// <summary>
	/// Implement the download/upload features.
	/// </summary>
	public static class UpDownloader
	{
		/// <summary>
		/// The download options.
		/// </summary>
		[Flags]
		public enum DownloadOptions
		{
			/// <summary>
			/// Flags combine with bitwise OR; All covers the three settings flags but not
			/// ZippedSaidevFile.
			/// </summary>
			None			= 0x00,
			MemoryAllocation		= 0x01,
			CommunicationSettings		= 0x02,
			PasswordSettings		= 0x04,
			ZippedSaidevFile		= 0x08,
			All				= MemoryAllocation | CommunicationSettings | PasswordSettings,
		}

		/// <summary>
		/// The upload results (UDL_Global's codes).
		/// </summary>
		public enum ErrorCode
		{
			/// <summary>
			/// Values mirror UDL_Global constants, so a code held in an int can be cast to this
			/// enum to get its name.
			/// </summary>
			NoError					= UDL_Global.iUPLOAD_OK,
			FileNotFound			= UDL_Global.iUPLOAD_DEVICEFILENOTFOUND,
			CannotCopy5hwFile		= UDL_Global.iUPLOAD_ERRORCOPYTEMP,
			DeviceTypeNotSupported	= UDL_Global.iUPLOAD_PCDTYPENOTSUPPORTED,
			CannotOpenXMLDevice		= UDL_Global.iUPLOAD_ERRORONGENERATINGXMLDATAFILE,
			CannotSetDBxFileName	= UDL_Global.iUPLOAD_ERRORCREATINGBINFILENAME,
			IoSettingsNotFoundInDBx	= UDL_Global.iUPLOAD_NOCONFIGURATIONINDBX,
			IncoherentRIOTypeIM350	= UDL_Global.iUPLOAD_PCDTYPERIONOTEXPECTED,
			IncoherentTypeIM350		= UDL_Global.iUPLOAD_PCDTYPERIOREQUIRED,
			UploadCancelledByUser	= UDL_Global.iSLOAD5_ACTIONCANCELLED,
		}

		/// <summary>
		/// The upload options, by the data block they upload with the settings.
		/// </summary>
		public enum UploadOptions
		{
			all_except_PGES_online	= ElveRo.PG5.SourceCodeCreater.SCC_Global.iDBX_IOCONFIGURATION,
		}

		/// <summary>
		/// Download in download onboard memory area (Swap on reset).
		/// </summary>
		public static int DownloadDeviceSettings( string sDeviceFilePath, UpDownloader.DownloadOptions downloadOptions )
		{
			// Passes null for both file lists, so no configuration file is downloaded by name.
			return DownloadDeviceSettings( sDeviceFilePath, downloadOptions, null, null );
		}

		/// <summary>
		/// Download in download onboard memory area with configuration files (Swap on reset).
		/// </summary>
		public static int DownloadDeviceSettings( string sDeviceFilePath, UpDownloader.DownloadOptions downloadOptions, List<string> dwldConfigFiles, List<string> delConfigFiles )
		{
			// The loader path is the application directory plus a fixed executable name. A missing
			// loader returns -1 before the device file is checked for -2.
			string sLoaderPath = LanverexLib.GetLanverexPG5ApplicationDirectory() + @"\Sload52.exe";
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : Sload5 path for download is '{0}'.", sLoaderPath) );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : the path of the device file to download is '{0}'", sDeviceFilePath ) );
			if ( new FileInfo( sLoaderPath ).Exists == false )
			{
				return -1;
			}
			if ( new FileInfo( sDeviceFilePath ).Exists == false )
			{
				return -2;
			}
			Process pdem = new Process();
			pdem.StartInfo.FileName = sLoaderPath;
			// Must wait the download end before continue.
			StringBuilder sArguments = new StringBuilder( @"""" + sDeviceFilePath + @""" /ONLINE=5HW" );
			bool bOnboardCommunicationDownload = false;
			// None adds no /DNHW switch, the exact All value adds a bare /DNHW, and any other mix
			// appends =ITEM,ITEM. For example, MemoryAllocation|PasswordSettings yields
			// /DNHW=MEM,PWRD.
			if ( downloadOptions != DownloadOptions.None )
			{
				sArguments.Append( " /DNHW" );
				// Only the exact All value skips the item list, so All combined with
				// ZippedSaidevFile spells out MEM,SBUS,PWRD instead. The communication flag is set
				// only inside this list, so the exact All value leaves it false: no configuration
				// deletion, no configuration files and no extra 30 s.
				if ( downloadOptions != DownloadOptions.All )
				{
					sArguments.Append( "=" );
					// bFirstItem decides whether a comma separator is needed before the next item.
					bool bFirstItem = true;
					if ( ( downloadOptions & DownloadOptions.MemoryAllocation ) != 0 )
					{
						bFirstItem = false;
						sArguments.Append( "MEM" );
					}
					if ( ( downloadOptions & DownloadOptions.CommunicationSettings ) != 0 )
					{
						if ( bFirstItem == false )
							sArguments.Append( "," );
						else
							bFirstItem = false;
						sArguments.Append( "SBUS" );
						bOnboardCommunicationDownload = true;
					}
					if ( ( downloadOptions & DownloadOptions.PasswordSettings ) != 0 )
					{
						if ( bFirstItem == false )
							sArguments.Append( "," );
						else
							bFirstItem = false;
						sArguments.Append( "PWRD" );
					}
				}
			}
			XmlNode moduleNode = DevTool.GetSlotObject( "this", "this" );
			string sActualFirmwareVersion = DevTool.GetPropertyValueStringFromSlot( moduleNode, "firmwareversion" );
			if ( ( sActualFirmwareVersion == null ) || ( sActualFirmwareVersion == "0.0.0.1" ) ) // the version 0.0.0.1 in the PG5 boot?!
				sActualFirmwareVersion = string.Empty;
			// The base wait is 30 s; a communication download adds another 30 s, giving 60000 ms
			// before ConnectionType adds its share.
			int iTimeoutToDwldConfig = 30 * 1000;
			if ( bOnboardCommunicationDownload )
			{
				// With no known firmware version, all configuration files on the device are
				// deleted before the new ones are sent.
				if ( String.IsNullOrEmpty( sActualFirmwareVersion ) )
				{
					/* Delete all old configuration files on the device. */
					sArguments.Append( @" /DELSCFG=""*.*""" );
				}
				iTimeoutToDwldConfig += 30 * 1000;
			}
			// Configuration files are sent only together with communication settings; a null list
			// adds nothing.
			if ( bOnboardCommunicationDownload && ( dwldConfigFiles != null ) )
			{
				foreach ( string dcf in dwldConfigFiles )
				{
					/* Download all used configuration files on the device. */
					sArguments.Append( @" /DNSCFG=""" + dcf + "\"" );
				}

			}
			string sMaxFirmwareVersion = DevTool.GetPropertyValueStringFromSlot( moduleNode, "maxfirmwareversion" );
			if ( sMaxFirmwareVersion == null )
				sMaxFirmwareVersion = string.Empty;
			// The version check argument is the actual version, then a comma and the maximum. For
			// example, 1.2.3 and 1.5 give /CHKFWVER=1.2.3,1.5; with only a maximum it becomes
			// /CHKFWVER=,1.5.
			if ( ( string.IsNullOrEmpty( sActualFirmwareVersion ) == false ) || ( string.IsNullOrEmpty( sMaxFirmwareVersion ) == false ) )
			{
				sArguments.Append( @" /CHKFWVER=" );
				if ( string.IsNullOrEmpty( sActualFirmwareVersion ) == false )
					sArguments.Append( sActualFirmwareVersion );
				if ( string.IsNullOrEmpty( sMaxFirmwareVersion ) == false )
					sArguments.Append( @"," + sMaxFirmwareVersion );
			}
			// The password switch is added to every download.
			sArguments.Append( @" /PASSWORD=ASK" );
			if ( ( downloadOptions & DownloadOptions.ZippedSaidevFile ) != 0 )
			{
				sArguments.Append( " /ZIPSAIADEV" );
			}
			// The warning switch is added only when the user option value is exactly 1.
			if ( LanverexLib.GetSPMOption( "GenWarnUserOnStop" ) == "1" )
			{
				sArguments.Append( " /WARN" );
			}
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format( @"Info: DownloadDeviceSettings {0} {1}", pdem.StartInfo.FileName, sArguments ) );
			pdem.StartInfo.Arguments = sArguments.ToString();
			// The timeout is computed from the device file before starting. For example, a
			// communication download over a modem waits 30000 + 30000 + 120000 = 180000 ms.
			int iTimeout = iTimeoutToDwldConfig + ConnectionType( sDeviceFilePath );
			try
			{
				pdem.Start();
			}
			catch ( Exception e )
			{
				Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceError, string.Format( @"Error : unable to start download ({0}).", e.Message ) );
				return -3;
			}
			try
			{
				// WaitForExit returns false on timeout without ending the loader. Reading ExitCode
				// of a process still running throws InvalidOperationException, which is caught and
				// gives -4.
				pdem.WaitForExit( iTimeout );
				return pdem.ExitCode;
			}
			catch ( Exception e )
			{
				Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceError, string.Format( @"Error : End with WaitForExit ({0}).", e.Message ) );
				return -4;
			}
		}

		/// <summary>
		/// Upload the device settings and a DBx memory area.
		/// </summary>
		/// <param name="iDBxNumber">The DBx number.</param>
		/// <param name="sDBxBinaryFilePath">The DBx binary file path to upload.</param>
		/// <returns>The error code.</returns>
		public static int UploadDeviceSettingsAndDBx( string sDeviceFilePath, int iDBxNumber, string sDBxBinaryFilePath )
		{
			// Passes null for the configuration file and the onboard info file, so neither switch
			// is added and the timeout stays at the base value.
			return UploadDeviceSettingsDBxAndSCFG( sDeviceFilePath, iDBxNumber, sDBxBinaryFilePath, null, null );
		}

		/// <summary>
		/// Upload the device settings, a DBx memory area and the configuration files.
		/// </summary>
		/// <param name="iDBxNumber">The DBx number.</param>
		/// <param name="sDBxBinaryFilePath">The DBx binary file path to upload.</param>
		/// <param name="sOnBoardInfoFilePath">The onboard info file path to upload.</param>
		/// <returns>The error code.</returns>
		public static int UploadDeviceSettingsDBxAndSCFG( string sDeviceFilePath, int iDBxNumber, string sDBxBinaryFilePath, string sSCFGFilePath, string sOnBoardInfoFilePath )
		{
			string sLoaderPath = LanverexLib.GetLanverexPG5ApplicationDirectory() + @"\Sload52.exe";
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : Sload5 path for upload device settings and DBx {0} is '{1}'.", iDBxNumber.ToString(), sLoaderPath) );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : upload device config into '{0}'.", sDeviceFilePath ) );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : upload DBx {0} into '{1}'.", iDBxNumber.ToString(), sDBxBinaryFilePath ) );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : upload DBx {0} with online settings from '{1}'.", iDBxNumber.ToString(), sDeviceFilePath ) );
			// Only the loader's existence is checked here; the device file path is passed on as
			// given.
			if ( new FileInfo( sLoaderPath ).Exists == false )
			{
				return -1;
			}
			Process sloader = new Process();
			sloader.StartInfo.FileName = sLoaderPath;
			// needs to wait for upload end.
			// Upload device settings and DBx into sDeviceFilePath and sDBxBinaryFilePath with online value from sDeviceFilePath.
			StringBuilder sArguments = new StringBuilder( @"""" + sDeviceFilePath + @"""" );
			sArguments.Append(" /ONLINE=5HW ");
			sArguments.Append("/UPHW ");
			// The block switch names DBX plus the number, then a comma and the quoted target path;
			// number 4, for example, gives /UPLDBLK=DBX4,"path".
			sArguments.Append("/UPLDBLK=DBX" + iDBxNumber.ToString() + "," );
			sArguments.Append( @"""" + sDBxBinaryFilePath + @"""" );
			sArguments.Append(" /SILENT" );
			sArguments.Append( @" /PASSWORD=ASK" );
			int iTimeout = 30 * 1000;
			if ( sSCFGFilePath != null )
			{
				// Upload the whole compress configuration file In PG5 the configuration is embedded in the sadev no more a seperate file. Sload52 deal with seperate configuration file.
				FileInfo fSCFG = new System.IO.FileInfo( sSCFGFilePath );
				// /UPSCFG=filename,directory
				sArguments.AppendFormat( @" /UPSCFG=""{0}"",""{1}""", fSCFG.Name, fSCFG.DirectoryName );
				iTimeout += 30 * 1000;
			}
			if ( sOnBoardInfoFilePath != null )
			{
				// Onboard information is read into the given path only when one is supplied.
				sArguments.AppendFormat( @" /RDONBOARDINFO=""{0}""", sOnBoardInfoFilePath );
			}
			// The compressed device file switch is added to every call of this upload.
			sArguments.Append(" /ZIPSAIADEV" );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format( @"Info: UploadDeviceSettingsDBxAndSCFG {0} {1}", sloader.StartInfo.FileName, sArguments ) );
			// Modem connections add 120 s. For example, with a configuration file the wait is
			// 30000 + 30000 + 120000 = 180000 ms.
			iTimeout += ConnectionType( sDeviceFilePath );
			sloader.StartInfo.Arguments = sArguments.ToString();
			try
			{
				sloader.Start();
			}
			catch ( Exception e )
			{
				Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceError, string.Format( @"Error : unable to start DBx upload ({0}).", e.Message ) );
				return -3;
			}
			try
			{
				sloader.WaitForExit( iTimeout );
				return sloader.ExitCode;
			}
			catch ( Exception e )
			{
				Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceError, string.Format( @"Error : Wait for exit ({0}).", e.Message ) );
				return -4;
			}
		}

		public static int ConnectionType( string sDeviceFilePath )
		{
			try
			{
				// Reads the device file as an INI file and looks up the Channel entry in the
				// GoOnline section.
				Lanverex.IniFile file = new IniFile();
				file.Read( sDeviceFilePath );

				int iSection = file.GetSectionIndex( "GoOnline" );
				int iEntry = file.GetEntryIndex( iSection, "Channel" );
				string sChannel = file.GetEntryValue( iSection, iEntry );

				// Only the modem channel value, compared after trimming, returns 120000 ms of
				// extra wait; any other channel returns 0.
				if ( sChannel.Trim() == "S-Bus Modem" )
					return 120000;
			}
			catch
			{
				// Any exception while reading the file or looking up the entry also gives 120000
				// ms, so a read failure leads to the longer wait.
				return 120000;
			}

			return 0;
		}

		/// <summary>
		/// Upload device settings in the configuration file.
		/// </summary>
		public static int UploadDeviceSettings( string sDeviceFilePath )
		{
			string sLoaderPath = LanverexLib.GetLanverexPG5ApplicationDirectory() + @"\Sload52.exe";
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : Sload5 path for upload is '{0}'.", sLoaderPath ) );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : upload device config into '{0}'.", sDeviceFilePath ) );
			if ( new FileInfo( sLoaderPath ).Exists == false )
			{
				return -1;
			}
			if ( new FileInfo( sDeviceFilePath ).Exists == false )
			{
				return -2;
			}
			Process sloader = new Process();
			sloader.StartInfo.FileName = sLoaderPath;
			// needs to wait for upload end.
			StringBuilder sArguments = new StringBuilder( @"""" + sDeviceFilePath + @""" /ONLINE=5HW /UPHW" );
			sArguments.Append(" /SILENT" );
			sArguments.Append(" /ZIPSAIADEV" );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format( @"Info: UploadDeviceSettings {0} {1}", sloader.StartInfo.FileName, sArguments ) );
			sloader.StartInfo.Arguments = sArguments.ToString();
			try
			{
				sloader.Start();
			}
			catch ( Exception e )
			{
				Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceError, string.Format( @"Error : unable to start upload ({0}).", e.Message ) );
				return -3;
			}
			try
			{
				sloader.WaitForExit( 30 * 1000 /*ms*/);
				return sloader.ExitCode;
			}
			catch ( Exception e )
			{
				Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceError, string.Format( @"Error : Wait for exit ({0}).", e.Message ) );
				return -4;
			}
		}

		/// <summary>
		/// Upload a DBx memory area.
		/// </summary>
		public static int UploadDBx( int iDBxNumber, string sDBxBinaryFilePath, string sDeviceFilePath )
		{
			string sLoaderPath = LanverexLib.GetLanverexPG5ApplicationDirectory() + @"\Sload52.exe";
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : Sload5 path for upload IO handling DBx {0} is '{1}'.", iDBxNumber.ToString(), sLoaderPath ) );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : upload DBx {0} into '{1}'.", iDBxNumber.ToString(), sDBxBinaryFilePath ) );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : upload DBx {0} with online settings from '{1}'.", iDBxNumber.ToString(), sDeviceFilePath ) );
			if ( new FileInfo( sLoaderPath ).Exists == false )
			{
				return -1;
			}
			Process sloader = new Process();
			sloader.StartInfo.FileName = sLoaderPath;
			// needs to wait for upload end.
			// Upload DBx into sDBxBinaryFilePath with online value from sDeviceFilePath.
			StringBuilder sArguments = new StringBuilder( @"""" + sDeviceFilePath + @""""  );
			sArguments.Append(" /ONLINE=5HW ");
			sArguments.Append("/UPHW ");
			sArguments.Append("/UPLDBLK=DBX" + iDBxNumber.ToString() + "," );
			sArguments.Append( @"""" + sDBxBinaryFilePath + @"""" );
			sArguments.Append(" /SILENT" );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format( @"Info: UploadDBx {0} {1}", sloader.StartInfo.FileName, sArguments ) );
			sloader.StartInfo.Arguments = sArguments.ToString();
			try
			{
				sloader.Start();
			}
			catch ( Exception e )
			{
				Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceError, string.Format( @"Error : unable to start DBx upload ({0}).", e.Message ) );
				return -3;
			}
			try
			{
				sloader.WaitForExit( 30 * 1000 /*ms*/ );
				return sloader.ExitCode;
			}
			catch ( Exception e )
			{
				Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceError, string.Format( @"Error : Wait for exit ({0}).", e.Message ) );
				return -4;
			}
		}

		public static int UploadConfigFiles( string sDeviceFilePath, string sTempConfigFilesPath, string sConfigFileName )
		{
			string sLoaderPath = LanverexLib.GetLanverexPG5ApplicationDirectory() + @"\Sload52.exe";
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format( @"Verbose : upload configuration files {0} into {1}.", sConfigFileName, sTempConfigFilesPath ) );
			if ( new FileInfo( sLoaderPath ).Exists == false )
			{
				return -1;
			}
			Process sloader = new Process();
			sloader.StartInfo.FileName = sLoaderPath;
			// needs to wait for upload end.
			// Upload configuration files into sTempConfigFilesPath.
			StringBuilder sArguments = new StringBuilder( @"""" + sDeviceFilePath + @""""  );
			sArguments.Append(" /ONLINE=5HW" );
			// Builds /UPSCFG="name","path" /SILENT, with the closing quote of the path coming from
			// the next Append. For example, a.cfg and C:\t give /UPSCFG="a.cfg","C:\t" /SILENT.
			sArguments.Append(" /UPSCFG=\"" + sConfigFileName + @""",""" + sTempConfigFilesPath );
			sArguments.Append( @""" /SILENT" );
			sArguments.Append( @" /PASSWORD=ASK" );
			Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format( @"Info: UploadConfigFiles {0} {1}", sloader.StartInfo.FileName, sArguments ) );
			sloader.StartInfo.Arguments = sArguments.ToString();
			try
			{
				sloader.Start();
			}
			catch ( Exception e )
			{
				Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceError, string.Format( @"Error : unable to start {0} upload ({1}).", sConfigFileName, e.Message ) );
				return -3;
			}
			try
			{
				// There is no ConnectionType adjustment here: the wait is a fixed 30 s whatever
				// the channel.
				sloader.WaitForExit( 30 * 1000 /*ms*/ );
				return sloader.ExitCode;
			}
			catch ( Exception e )
			{
				Trace.WriteLineIf( UDL_Global.UpDownloaderSwitch.TraceError, string.Format( @"Error : Wait for exit ({0}).", e.Message ) );
				return -4;
			}
		}
	}
}
