/*
 * Reads a device INI file and a binary configuration file, and turns them into a list of module
 * configurations. OpenAndRead runs the steps in a fixed order. It clears earlier results, then
 * loads the dynamic flag and register ranges from the INI. Next it walks the binary file one
 * size-prefixed part at a time, and a type code sends each part to a parser that fills the slot,
 * transfer and module-description lists. Finally MergeConfiguration builds one ModuleConfiguration
 * per module description. Each gets its slot data streams and its share of the transfer
 * definitions, handed out in file order. All of these steps share state only through instance
 * fields, so they must run in this order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Collections.Generic;
using ElveRo.PG5;
using ElveRo.PG5.DBxBinaryReaders;
using ElveRo.PG5.SymbolDefinitionBuilder;
using Lanverex;

namespace ElveRo.PG5.ConfigurationConversion
{
	/// <summary>
	/// One instance can be reused, because each OpenAndRead call clears the parsed lists and the
	/// merged result before reading again.
	/// </summary>
	public class DBxReader
	{
		/// <summary>
		/// Holds the payload of the type-0 structure, decoded as ASCII.
		/// </summary>
		private string							sHeaderName;
		/// <summary>
		/// Set from the type-1 structure, together with the next field, in that read order.
		/// </summary>
		private ushort							usDBXStructureVersion;
		private ushort							usConfigurationUtilityVersion;
		/// <summary>
		/// Set from the type-8 structure, together with the next field.
		/// </summary>
		private ushort							usNumberOfInputTransfer;
		private ushort							usNumberOfOutputTransfer;
		/// <summary>
		/// Holds transfer definitions in the order they appear in the file; MergeConfiguration
		/// hands them out one after another, keeping that order.
		/// </summary>
		private List<InputTransferDefinition>	inputTransferDefinitionList;
		private List<OutputTransferDefinition>	outputTransferDefinitionList;
		/// <summary>
		/// Holds the records of type-2 structures; these, the onboard (type 3) and the socket (type
		/// 4) lists are searched by slot number during the merge.
		/// </summary>
		private List<DBxSlotConfiguration>		dbxIOSlotConfigurationList;
		private List<DBxSlotConfiguration>		dbxOnboardIOConfigurationList;
		private List<DBxSlotConfiguration>		dbxSocketConfigurationList;
		/// <summary>
		/// Filled from type-12 and type-13 structures; each entry becomes exactly one
		/// ModuleConfiguration.
		/// </summary>
		private List<DBxModuleDescription>		dbxModuleDescriptionList;

		/// <summary>
		/// These are inclusive bounds from the INI file, used to mark transfer addresses as
		/// dynamic. The fallback 1..0 is an empty range: with first 1 and last 0, address 0 fails 1
		/// &lt;= 0 and address 5 fails 5 &lt;= 0, so nothing is dynamic.
		/// </summary>
		private uint							dynFlagFirst;
		private uint							dynFlagLast;
		private uint							dynRegFirst;
		private uint							dynRegLast;

		/// <summary>
		/// Stays null until MergeConfiguration adds its first module, so OpenAndRead returns null
		/// when no module description was parsed.
		/// </summary>
		private List<ModuleConfiguration>		moduleConfigurationList;

		/// <summary>
		/// Set by the type-11 structure. InitList does not reset it, so it keeps its earlier value
		/// if a new file has no such structure.
		/// </summary>
		private PeripheralAddressDefinitionType	peripheralAddressDef;

		/// <summary>
		/// Gates all warning and info trace output of this reader; it is configured by its switch
		/// name.
		/// </summary>
		public TraceSwitch	DBxReaderSwitch		= new TraceSwitch("DBxReaderSwitch", "DBx reader trace switch");

		// From 5W-File-Formats
		private const byte byTRANSFER_8FLAGTOPIBYTESWAP								= 0;      // %O or 5: function/byte-number/flag-number/pibyte-number
		private const byte byTRANSFER_16FLAGTOPIWORDSWAP							= 1;      // %O or 5: function/byte-number/flag-number/piword-number
		private const byte byTRANSFER_BYTEOFREGISTEREXPANDED						= 2;      // %O: function/byte-number/register-number/flag-number
		private const byte byTRANSFER_WORDOFREGISTEREXPANDED						= 3;      // %O: function/word-number/register-number/flag-number
		private const byte byTRANSFER_BYTEOFREGISTERCONCATENATED					= 4;      // %O: function/byte-number/regalt-number/flag-number
		private const byte byTRANSFER_WORDOFREGISTERCONCATENATED					= 5;      // %O: function/word-number/regalt-number/flag-number
		private const byte byTRANSFER_DOUBLEBYTEOFREGISTEREXPANDED					= 6;      // %O: function/double-byte-number/register-number/flag-number
		private const byte byTRANSFER_WORDOFREGISTEREXPANDEDSWAPPED					= 7;      // %O: function/word-number/register-number/flag-number
		private const byte byTRANSFER_WORDOFREGISTERCONCATENATEDSWAPPED				= 8;      // %O: function/word-number/regalt-number/flag-number
		private const byte byTRANSFER_DOUBLEBYTEOFREGISTEREXPANDEDSWAPPED			= 9;      // %O: function/double-byte-number/register-number/flag-number
		private const byte byTRANSFER_8FLAGTOPIBYTE									= 10;     // 5: function/byte-number/flag-number/pibyte-number
		private const byte byTRANSFER_16FLAGTOPIWORD								= 11;     // 5: function/byte-number/flag-number/piword-number
		private const byte byTRANSFER_BYTEOFREGISTERSIGNEDEXPANDED					= 12;     // %O: function/byte-number/register-number/flag-number
		private const byte byTRANSFER_WORDOFREGISTERSIGNEDEXPANDED					= 13;     // %O: function/word-number/register-number/flag-number
		private const byte byTRANSFER_WORDOFREGISTERSWAPPEDSIGNEDEXPANDED			= 14;     // %O: function/word-number/register-number/flag-number
		private const byte byTRANSFER_REGISTERTODWORD								= 15;     // %O: function/number-of-register/start-register/dword-start-register
		/// <summary>
		/// For this output function, the top byte of the destination address carries a bit shift,
		/// which GetOutputTransferDefinition splits off.
		/// </summary>
		private const byte byTRANSFER_FLAGTOBIT										= 17;	  // bit 0..7 == flag32..39

		// 127 = 0x7F
		private const byte byTRANSFER_MAX_MEDIA_TO_IMAGE							= 0x7F;
		/// <summary>
		/// Function codes above byTRANSFER_MAX_MEDIA_TO_IMAGE (128..145) are parsed as input
		/// transfers; codes 0..127 are parsed as output transfers.
		/// </summary>
		private const byte byTRANSFER_BYTETO8FLAGSWAPBYTE							= 128;    // %I or 6: function/byte-number/flag-number
		private const byte byTRANSFER_WORDTO16FLAGSWAPBYTE							= 129;    // %I: function/byte-number/flag-number
		private const byte byTRANSFER_BYTETOREGISTEREXPANDED						= 130;    // %I: function/byte-number/register-number
		private const byte byTRANSFER_WORDTOREGISTEREXPANDED						= 131;    // %I: function/word-number/register-number
		private const byte byTRANSFER_BYTETOREGISTERCONCATENATED					= 132;    // %I: function/byte-number/regalt-number
		private const byte byTRANSFER_WORDTOREGISTERCONCATENATED					= 133;    // %I: function/word-number/regalt-number
		private const byte byTRANSFER_DOUBLEBYTETOREGISTEREXPANDED					= 134;    // %I: function/double-byte-number/register-number
		private const byte byTRANSFER_WORDTOREGISTEREXPANDEDSWAPPED					= 135;    // %I: function/word-number/register-number
		private const byte byTRANSFER_WORDTOREGISTERCONCATENATEDSWAPPED				= 136;    // %I: function/word-number/regalt-number
		private const byte byTRANSFER_DOUBLEBYTETOREGISTEREXPANDEDSWAPPED			= 137;    // %I: function/double-byte-number/register-number
		private const byte byTRANSFER_BYTETO8FLAG									= 138;    // 6: function/byte-number/flag-number
		private const byte byTRANSFER_WORDTO16FLAG									= 139;    // 6: function/byte-number/flag-number
		private const byte byTRANSFER_BYTETOREGISTERSIGNEDEXPANDED					= 140;    // %I: function/byte-number/register-number/flag-number
		private const byte byTRANSFER_WORDTOREGISTERSIGNEDEXPANDED					= 141;    // %I: function/word-number/register-number/flag-number
		private const byte byTRANSFER_WORDTOREGISTERSWAPPEDSIGNEDEXPANDED			= 142;    // %I: function/word-number/register-number/flag-number
		private const byte byTRANSFER_DWORDTOREGISTER								= 143;    // %I: function/number-of-register/start-register/dword-start-register
		private const byte byTRANSFER_DWORDTOREGISTERSWAPPED						= 144;    // %I: function/number-of-register/start-register/dword-start-register
		/// <summary>
		/// For this input function, the top byte of the source address carries a bit shift, which
		/// GetInputTransferDefinition splits off.
		/// </summary>
		private const byte byTRANSFER_BITTOFLAG										= 145;	  // flag32..39 == bit 0..7



		/// <summary>
		/// Creates the parsed lists once so that InitList can clear them; the merged result list is
		/// created later by MergeConfiguration.
		/// </summary>
		public DBxReader()
		{
			inputTransferDefinitionList				= new List<InputTransferDefinition>();
			outputTransferDefinitionList			= new List<OutputTransferDefinition>();

			dbxIOSlotConfigurationList				= new List<DBxSlotConfiguration>();
			dbxOnboardIOConfigurationList			= new List<DBxSlotConfiguration>();
			dbxSocketConfigurationList				= new List<DBxSlotConfiguration>();
			dbxModuleDescriptionList				= new List<DBxModuleDescription>();
		
		}

		/// <summary>
		/// The INI file must be read before the binary file, because the transfer parsers compare
		/// addresses against the dynamic ranges. The merge must come last, because it consumes
		/// every parsed list. A missing binary file leaves all lists empty, so the result is null.
		/// </summary>
		public List<ModuleConfiguration> OpenAndRead(string sFilePath, string sIniDeviceFilePath)
		{
			InitList						();

			Open5HWFile						(sIniDeviceFilePath);
			OpenBinFile						(sFilePath);
			MergeConfiguration				();

			return moduleConfigurationList;
		}

		#region Properties
		/// <summary>
		/// Only meaningful after OpenAndRead has parsed a type-11 structure.
		/// </summary>
		public PeripheralAddressDefinitionType PeripheralAddressDefType
		{
			get { return peripheralAddressDef; }
		}
		#endregion
		/// <summary>
		/// Clears everything a previous read produced, so data from two files never mixes.
		/// </summary>
		private void InitList()
		{
			inputTransferDefinitionList.Clear();
			outputTransferDefinitionList.Clear();

			dbxIOSlotConfigurationList.Clear();
			dbxOnboardIOConfigurationList.Clear();
			dbxSocketConfigurationList.Clear();
			dbxModuleDescriptionList.Clear();

			moduleConfigurationList = null;
		}


		/// <summary>
		/// Any failure sends all four bounds to the empty 1..0 range, even the ones that had
		/// already parsed. This covers a missing file or section, a missing entry, or a value that
		/// is not an unsigned number. For example, if FFirst and FLast parse but RFirst is missing,
		/// the flag range is also reset.
		/// </summary>
		private void Open5HWFile(string sIniDeviceFilePath)
		{
			try
			{
				IniFile ini = new IniFile();
				ini.Read(sIniDeviceFilePath);

				int iSection = ini.GetSectionIndex("MediaAssignment");
				dynFlagFirst = UInt32.Parse(ini.GetEntryValue(iSection, "FFirst"));
				dynFlagLast	 = UInt32.Parse(ini.GetEntryValue(iSection, "FLast"));
				dynRegFirst  = UInt32.Parse(ini.GetEntryValue(iSection, "RFirst"));
				dynRegLast	 = UInt32.Parse(ini.GetEntryValue(iSection, "RLast"));
			}
			catch
			{
				dynFlagFirst = 1;
				dynFlagLast = 0;
				dynRegFirst = 1;
				dynRegLast = 0;
			}

		}

		/// <summary>
		/// The file is a chain of parts. Each starts with a ushort size that counts its own two
		/// bytes, followed by a ushort type and the payload. Reading stops at a zero size, at end
		/// of stream, on a read error, or when a part's parser returns false. Parts parsed before
		/// the stop stay in the lists.
		/// </summary>
		void OpenBinFile(string sFilePath)
		{
		    if (!File.Exists(sFilePath))
		    {
		        Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to open bin file '{0}'.", sFilePath));
		        return;
		    }
		
		    FileStream fileStr  = new FileStream(sFilePath, FileMode.Open, FileAccess.Read);			
		    DBxBinaryReader bfile = new DBxBinaryReader(fileStr);

            ushort usuStructSize;
            // Counts the bytes consumed so far; it is only used to notice data lying after the
            // zero terminator.
            int iTotalStructSize = 0;
            MemoryStream streamPart;
           

            do
            {
				try
				{
					usuStructSize = bfile.ReadUInt16();		// Read struct size
				}
				catch (EndOfStreamException)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Verbose : end of stream reached.");
					break;
				}

                try
                {
                    // A zero size is the terminator. Its two bytes are added before the total is
                    // compared with the stream length, so any bytes left after it raise a warning.
                    if (usuStructSize == 0)
                    {
                        // Reach null termination
                        iTotalStructSize += 2;
                        if (iTotalStructSize < bfile.StreamLength)
                        {
                            Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Warning : DBX struct size read 0 but some other data are located after this point.");
                        }
                        break;
                    }

                    // The size includes the two bytes already read, so only size - 2 bytes form
                    // the part. For example, size 10 gives an 8-byte part: a 2-byte type and a
                    // 6-byte payload.
                    streamPart		= new MemoryStream(bfile.ReadBytes(usuStructSize - 2), false);
                    iTotalStructSize += usuStructSize;
                }
                catch (Exception e)
                {
                    Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read stream part ({0}).", e.Message));
                    streamPart = null;
                    break;
                }
            } while (GetPartType(streamPart));

            bfile.Close();
    		fileStr.Close();
		}

		/// <summary>
		/// Each part gets its own reader over its own bytes, so the parsers see end of stream
		/// exactly at the end of the part. Type codes not listed in the switch, such as 5, 6, 7 and
		/// 9, return false and stop reading.
		/// </summary>
		bool GetPartType(MemoryStream streamPart)
		{
			DBxBinaryReader bfile = new DBxBinaryReader(streamPart);
			ushort usuStructType;
			try
			{
				usuStructType = bfile.ReadUInt16();		// Read struct type
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read the structure type ({0}).", e.Message));
				return false;
			}

			switch (usuStructType)
			{
				case 0:
					return GetHeader(bfile);
				case 1:
					return GetConfiguratorVersion(bfile);
				case 2:
					return GetIOSlotsConfiguration(bfile);
				case 3:
					return GetOnboardIOConfiguration(bfile);
				case 4:
					return GetSocketIOConfiguration(bfile);
				case 8:
					return GetInputOutputAreaDef(bfile);
				case 10:
					return GetInOutTransferDefinition(bfile);
				case 11:
					return GetPeripheralAddressDefinition(bfile);
				case 12:
				// Types 12 and 13 share one layout and one parser.
				case 13:
					return GetIOModuleDescription(bfile);
				default:
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unknow structure type '{0}'.", usuStructType.ToString()));
					return false;
			}

		}

		/// <summary>
		/// Decodes everything after the type code; Length - 2 skips the two bytes the type already
		/// took.
		/// </summary>
		bool GetHeader(DBxBinaryReader binaryReader)
		{
			bool bErrorFree = true;
			try
			{
				sHeaderName = UTF8Encoding.ASCII.GetString(binaryReader.ReadBytes((int)(binaryReader.BaseStream.Length - 2)));
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to get header info ({0}).", e.Message));
				bErrorFree = false;
			}

			return bErrorFree;
		}

		/// <summary>
		/// Reads two ushorts: the structure version first, then the configuration utility version.
		/// A failure on either ends the file read.
		/// </summary>
		bool GetConfiguratorVersion(DBxBinaryReader binaryReader)
		{
			try
			{
				usDBXStructureVersion = binaryReader.ReadUInt16();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to get DBx structure version ({0}).", e.Message));
				return false;
			}

			try
			{
				usConfigurationUtilityVersion = binaryReader.ReadUInt16();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to get configurator version ({0}).", e.Message));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads repeated records of module ident, record size, slot number and configuration
		/// bytes. The loop ends successfully only when the stream ends right where a new record
		/// would start. A record cut short anywhere else returns false, but the records already
		/// added stay in the list.
		/// </summary>
		bool GetIOSlotsConfiguration(DBxBinaryReader binaryReader)
		{
            DBxSlotConfiguration dbxConf;
			ushort usuDataSize;
			UInt32 iSlots = 0;

			while (true)
			{
				dbxConf = new DBxSlotConfiguration();

                try
				{
					dbxConf.usModuleIdent = binaryReader.ReadUInt16();
				}
				catch (EndOfStreamException)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceInfo, string.Format("Info : End of stream : {0} slot(s) found.", iSlots.ToString()));
					break;
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", e.Message));
					return false;
				}

				try
				{
					usuDataSize = binaryReader.ReadUInt16();
				
					dbxConf.usSlotNumber		= binaryReader.ReadUInt16();
					// The record size includes three ushort header fields (6 bytes), so only the
					// rest is kept as data. For example, size 14 leaves 8 bytes of configuration.
					dbxConf.streamConfiguration	= new MemoryStream(binaryReader.ReadBytes(usuDataSize - 6));			// Remove header size from read
					dbxIOSlotConfigurationList.Add(dbxConf);
					iSlots++;
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", e.Message));
					return false;
				}
				
			}

			return true;
		}

		/// <summary>
		/// Uses the same record layout as the I/O slot parser, but fills the onboard list.
		/// </summary>
		bool GetOnboardIOConfiguration(DBxBinaryReader binaryReader)
		{
            DBxSlotConfiguration dbxConf;
			ushort usuDataSize;
			UInt32 iSlots = 0;

			while (true)
			{
				dbxConf = new DBxSlotConfiguration();

                try
				{
					dbxConf.usModuleIdent = binaryReader.ReadUInt16();
				}
				catch (EndOfStreamException)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceInfo, string.Format("Info : End of stream : {0} slot(s) found.", iSlots.ToString()));
					break;
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", e.Message));
					return false;
				}

				try
				{
					usuDataSize	= binaryReader.ReadUInt16();
					dbxConf.usSlotNumber		= binaryReader.ReadUInt16();
					dbxConf.streamConfiguration	= new MemoryStream(binaryReader.ReadBytes(usuDataSize - 6));				// Remove header size from read
					dbxOnboardIOConfigurationList.Add(dbxConf);
					iSlots++;
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", e.Message));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Uses the same record layout as the I/O slot parser, but fills the socket list.
		/// </summary>
		bool GetSocketIOConfiguration(DBxBinaryReader binaryReader)
		{
            DBxSlotConfiguration dbxConf;
			ushort usuDataSize				;
			UInt32 iSlots = 0;

			while (true)
			{
				dbxConf = new DBxSlotConfiguration();

				try
				{
					dbxConf.usModuleIdent = binaryReader.ReadUInt16();
				}
				catch (EndOfStreamException)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceInfo, string.Format("Info : End of stream : {0} socket(s) found.", iSlots.ToString()));
					break;
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read socket configuration ('{0}').", e.Message));
					return false;
				}

				try
				{
					usuDataSize	= binaryReader.ReadUInt16();
					dbxConf.usSlotNumber		= binaryReader.ReadUInt16();
					dbxConf.streamConfiguration	= new MemoryStream(binaryReader.ReadBytes(usuDataSize - 6));				// Remove header size from read

					dbxSocketConfigurationList.Add(dbxConf);
					iSlots++;
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", e.Message));
					return false;
				}
			}

			return true;

		}

		/// <summary>
		/// Reads four ushorts; the first and third are discarded, and the second and fourth are the
		/// input and output transfer counts.
		/// </summary>
		bool GetInputOutputAreaDef(DBxBinaryReader binaryReader)
		{
			ushort usReserved;
			try
			{
				usReserved				= binaryReader.ReadUInt16();
				usNumberOfInputTransfer	= binaryReader.ReadUInt16();
				usReserved				= binaryReader.ReadUInt16();
				usNumberOfOutputTransfer = binaryReader.ReadUInt16();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot configuration ('{0}').", e.Message));
				return false;
			}

			return true;	
		}

		/// <summary>
		/// The leading function byte chooses the parser. For example, 130 goes to the input parser
		/// and 3 goes to the output parser.
		/// </summary>
		bool GetInOutTransferDefinition(DBxBinaryReader binaryReader)
		{
			byte byFunctionNumber;
			try
			{
				byFunctionNumber = binaryReader.ReadByte();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (function number) ('{0}').", e.Message));
				return false;
			}

			if(byFunctionNumber > byTRANSFER_MAX_MEDIA_TO_IMAGE)
			{
				return GetInputTransferDefinition(binaryReader, byFunctionNumber);
			}
			else
			{
				return GetOutputTransferDefinition(binaryReader, byFunctionNumber);
			}
		}

		/// <summary>
		/// The layout after the function byte is an element-count byte, a 32-bit source address and
		/// a 32-bit destination address. The destination is turned into a register or flag number,
		/// depending on the function group. A code outside both groups is rejected, which stops the
		/// file read.
		/// </summary>
		bool GetInputTransferDefinition(DBxBinaryReader binaryReader, byte byFunctionNumber)
		{
			InputTransferDefinition	inputTransferDef = new InputTransferDefinition();
			inputTransferDef.byFunctionNumber = byFunctionNumber;

			try
			{
				inputTransferDef.byNumberOfElement = binaryReader.ReadByte();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (number of elements) ('{0}').", e.Message));
				return false;
			}

			try
			{
				inputTransferDef.iSourceAddress = binaryReader.ReadUInt32();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (source address) ('{0}').", e.Message));
				return false;
			}

			// This is the group of input functions whose destination is a register.
			if ((byFunctionNumber == byTRANSFER_BYTETOREGISTEREXPANDED)			||
				(byFunctionNumber == byTRANSFER_WORDTOREGISTEREXPANDED)			||
				(byFunctionNumber == byTRANSFER_BYTETOREGISTERCONCATENATED)		||
				(byFunctionNumber == byTRANSFER_WORDTOREGISTERCONCATENATED)		||
				(byFunctionNumber == byTRANSFER_DOUBLEBYTETOREGISTEREXPANDED)	||
				(byFunctionNumber == byTRANSFER_WORDTOREGISTEREXPANDEDSWAPPED)	||
				(byFunctionNumber == byTRANSFER_WORDTOREGISTERCONCATENATEDSWAPPED)||
				(byFunctionNumber == byTRANSFER_DOUBLEBYTETOREGISTEREXPANDEDSWAPPED) ||
				(byFunctionNumber == byTRANSFER_BYTETOREGISTERSIGNEDEXPANDED)	||
				(byFunctionNumber == byTRANSFER_WORDTOREGISTERSIGNEDEXPANDED)	||
				(byFunctionNumber == byTRANSFER_WORDTOREGISTERSWAPPEDSIGNEDEXPANDED)||
				(byFunctionNumber == byTRANSFER_DWORDTOREGISTER)				||
				(byFunctionNumber == byTRANSFER_DWORDTOREGISTERSWAPPED)) 
			{
				inputTransferDef.DestinationMediaType = SymbolType.Register;

				try
				{
					uint	iDestinationAddress = binaryReader.ReadUInt32();
					uint	regNo;

					// If an address cannot be turned into a register number, the part is rejected
					// and the rest of the file is not read.
					if (!LanverexLib.TryToConvertRegisterNumberFromAddress(iDestinationAddress, out regNo))
					{
						Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (destination address: unable to convert address to register number)."));
						return false;
					}

					inputTransferDef.iDestinationMediaAddress = regNo;

					// This is an inclusive range test. For example, with dynRegFirst 1000 and
					// dynRegLast 1999, register 1999 is dynamic and register 2000 is not.
					inputTransferDef.bMediaAddressDynamic = 
						((dynRegFirst <= inputTransferDef.iDestinationMediaAddress) &&
						 !(inputTransferDef.iDestinationMediaAddress > dynRegLast));
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (destination address: register) ('{0}').", e.Message));
					return false;
				}
			}
			else if ((byFunctionNumber == byTRANSFER_BYTETO8FLAGSWAPBYTE)		||
					 (byFunctionNumber == byTRANSFER_WORDTO16FLAGSWAPBYTE)		||
					 (byFunctionNumber == byTRANSFER_BYTETO8FLAG)				||
					 (byFunctionNumber == byTRANSFER_WORDTO16FLAG)				||
					 (byFunctionNumber == byTRANSFER_BITTOFLAG))
			{
				inputTransferDef.DestinationMediaType = SymbolType.Flag;

				// Splits the source address: the top byte becomes the shift and the low 24 bits
				// stay as the address. For example, 0x05001234 gives shift 5 and address 0x001234.
				if (byFunctionNumber == byTRANSFER_BITTOFLAG)
				{
					inputTransferDef.iShiftFlagAddress = (byte)((inputTransferDef.iSourceAddress & 0xFF000000) >> 24);
					inputTransferDef.iSourceAddress &= 0x00FFFFFF;
				}

				try
				{
					uint flgNo;
					if (!LanverexLib.TryToConvertFlagNumberFromAddress(binaryReader.ReadUInt32(), out flgNo))
					{
						Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (destination address: unable to convert address to flag number)."));
						return false;
					}

					inputTransferDef.iDestinationMediaAddress = flgNo;

					// Uses the same inclusive test as for registers, but against the flag range.
					inputTransferDef.bMediaAddressDynamic = 
						((dynFlagFirst <= inputTransferDef.iDestinationMediaAddress) &&
						(inputTransferDef.iDestinationMediaAddress <= dynFlagLast));
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (destination address: flag) ('{0}').", e.Message));
				}
			}
			else
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (function number not valid '{0}').", byFunctionNumber.ToString()));
				return false;
			}

			// Each accepted definition is appended in file order; MergeConfiguration depends on
			// that order.
			inputTransferDef.bEnabled = true;
			inputTransferDefinitionList.Add(inputTransferDef);
				
			return true;
		}

		/// <summary>
		/// The layout after the function byte is an element-count byte, a 32-bit source address and
		/// a 32-bit destination address. Here the source is turned into a register or flag number,
		/// and the destination is kept raw.
		/// </summary>
		bool GetOutputTransferDefinition(DBxBinaryReader binaryReader, byte byFunctionNumber)
		{
			OutputTransferDefinition	outputTransferDef = new OutputTransferDefinition();
			outputTransferDef.byFunctionNumber = byFunctionNumber;

			try
			{
				outputTransferDef.byNumberOfElement = binaryReader.ReadByte();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (number of elements) ('{0}').", e.Message));
				return false;
			}

			if ((byFunctionNumber == byTRANSFER_BYTEOFREGISTEREXPANDED)				||
				(byFunctionNumber == byTRANSFER_WORDOFREGISTEREXPANDED)				||
				(byFunctionNumber == byTRANSFER_BYTEOFREGISTERCONCATENATED)			||
				(byFunctionNumber == byTRANSFER_WORDOFREGISTERCONCATENATED)			||
				(byFunctionNumber == byTRANSFER_DOUBLEBYTEOFREGISTEREXPANDED)		||
				(byFunctionNumber == byTRANSFER_WORDOFREGISTEREXPANDEDSWAPPED)		||
				(byFunctionNumber == byTRANSFER_WORDOFREGISTERCONCATENATEDSWAPPED)	||
				(byFunctionNumber == byTRANSFER_DOUBLEBYTEOFREGISTEREXPANDEDSWAPPED) ||
				(byFunctionNumber == byTRANSFER_BYTEOFREGISTERSIGNEDEXPANDED)		||
				(byFunctionNumber == byTRANSFER_WORDOFREGISTERSIGNEDEXPANDED)		||
				(byFunctionNumber == byTRANSFER_WORDOFREGISTERSWAPPEDSIGNEDEXPANDED)||
				(byFunctionNumber == byTRANSFER_REGISTERTODWORD))
			{
				// If an address cannot be turned into a register number, the part is rejected and
				// file reading stops.
				outputTransferDef.SourceMediaType = SymbolType.Register;

				try
				{
					uint regNo;
					if (!LanverexLib.TryToConvertRegisterNumberFromAddress(binaryReader.ReadUInt32(), out regNo))
					{
						Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (source address: unable to convert address to register number)."));
						return false;
					}

					outputTransferDef.iSourceMediaAddress = regNo;

					// This is an inclusive range test against the dynamic register bounds.
					outputTransferDef.bMediaAddressDynamic = 
						((dynRegFirst <= outputTransferDef.iSourceMediaAddress) &&
						 !(outputTransferDef.iSourceMediaAddress > dynRegLast));
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (source address: register) ('{0}').", e.Message));
					return false;
				}
			}
			else if ((byFunctionNumber == byTRANSFER_8FLAGTOPIBYTESWAP)		||
				(byFunctionNumber == byTRANSFER_16FLAGTOPIWORDSWAP)			||
				(byFunctionNumber == byTRANSFER_8FLAGTOPIBYTE)				||
				(byFunctionNumber == byTRANSFER_16FLAGTOPIWORD)				||
				(byFunctionNumber == byTRANSFER_FLAGTOBIT))
			{
				outputTransferDef.SourceMediaType = SymbolType.Flag;

				try
				{
					uint flgNo;
					if (!LanverexLib.TryToConvertFlagNumberFromAddress(binaryReader.ReadUInt32(), out flgNo))
					{
						Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (source address: unable to convert address to flag number)."));
						return false;
					}

					outputTransferDef.iSourceMediaAddress = flgNo;

					// This is an inclusive range test against the dynamic flag bounds.
					outputTransferDef.bMediaAddressDynamic = 
						((dynFlagFirst <= outputTransferDef.iSourceMediaAddress) &&
						 !(outputTransferDef.iSourceMediaAddress > dynFlagLast));
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (source address: flag) ('{0}').", e.Message));
				}
			}
			else
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (function number not valid '{0}').", byFunctionNumber.ToString()));
				return false;
			}

			try
			{
				outputTransferDef.iDestinationAddress = binaryReader.ReadUInt32();

				// Splits the destination address: the top byte becomes the shift and the low 24
				// bits stay as the address.
				if (byFunctionNumber == byTRANSFER_FLAGTOBIT)
				{
					outputTransferDef.iShiftFlagAddress = (byte)((outputTransferDef.iDestinationAddress & 0xFF000000) >> 24);
					outputTransferDef.iDestinationAddress &= 0x00FFFFFF;
				}
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read transfer definition (destination address) ('{0}').", e.Message));
				return false;
			}

			// Each accepted definition is appended in file order; MergeConfiguration hands them
			// out in that same order.
			outputTransferDef.bEnabled = true;
			outputTransferDefinitionList.Add(outputTransferDef);
		
			return true;
		}

		/// <summary>
		/// A mode byte of 1 means automatic addressing; any other value, such as 0 or 2, is taken
		/// as user-defined.
		/// </summary>
		bool GetPeripheralAddressDefinition(DBxBinaryReader binaryReader)
		{
			byte byAddressMode;
			try
			{
				byAddressMode = binaryReader.ReadByte();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read peripheral address definition ('{0}').", e.Message));
				return false;
			}
			peripheralAddressDef = (byAddressMode == 1)?PeripheralAddressDefinitionType.auto: PeripheralAddressDefinitionType.userdef;
			return true;
		}

		/// <summary>
		/// The layout is: slot-type byte, count byte, that many global slot-number bytes, board
		/// slot byte, ident length byte, that many ASCII bytes, then an input order count with its
		/// bytes and an output order count with its bytes. An unknown slot type rejects the part.
		/// </summary>
		bool GetIOModuleDescription(DBxBinaryReader binaryReader)
		{
			DBxModuleDescription moduleDescription = new DBxModuleDescription();

            try
			{
				byte byType = binaryReader.ReadByte();
				switch (byType)
				{
					case 0:
						moduleDescription.slotType = SlotTypes.IOSlot;
						break;
					case 1:
						moduleDescription.slotType = SlotTypes.Expansion;
						break;
					case 2:
						moduleDescription.slotType = SlotTypes.OnboardIO;
						break;
					case 3:
						moduleDescription.slotType = SlotTypes.Socket;
						break;
    				default:
						Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : slot type not valid ('{0}').", byType.ToString()));
						return false;
				}

				moduleDescription.usNumberOfIOSlotConfigurations	= binaryReader.ReadByte();
				for(int i = 0; i < moduleDescription.usNumberOfIOSlotConfigurations; i++)
				{
					// The list is created only when the count is above zero, so it stays null for
					// modules with no slots.
					if (moduleDescription.globalSlotNumbers == null)
					{
						moduleDescription.globalSlotNumbers = new List<ushort>();
					}

					moduleDescription.globalSlotNumbers.Add((ushort)binaryReader.ReadByte());
				}

				moduleDescription.usBoardSlotNumber					= binaryReader.ReadByte();
							
				byte byStreamLength								= binaryReader.ReadByte();
				moduleDescription.sModuleIdent				= UTF8Encoding.ASCII.GetString(binaryReader.ReadBytes(byStreamLength));
				// Drops the last character of the decoded field. A zero-length field makes
				// Substring throw, and the catch turns that into a false return.
				moduleDescription.sModuleIdent	= moduleDescription.sModuleIdent.Substring(0, moduleDescription.sModuleIdent.Length - 1);

				moduleDescription.usNumberOfInputTransferFunction	= binaryReader.ReadByte();
				// Each order entry is one byte; the value 0xFF marks a position with no transfer
				// function.
				moduleDescription.iTransferInputOrder				= new int[moduleDescription.usNumberOfInputTransferFunction];

				for (ushort index=0; index < moduleDescription.usNumberOfInputTransferFunction; index++)
				{
					moduleDescription.iTransferInputOrder[index]		= binaryReader.ReadByte();
				}

				moduleDescription.usNumberOfOutputTransferFunction	= binaryReader.ReadByte();
				moduleDescription.iTransferOutputOrder				= new int[moduleDescription.usNumberOfOutputTransferFunction];

				for (int index=0; index < moduleDescription.usNumberOfOutputTransferFunction; index++)
				{
					moduleDescription.iTransferOutputOrder[index]		= binaryReader.ReadByte();
				}
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : unable to read slot description ('{0}').", e.Message));
				return false;
			}

			// The description is added only after every field has parsed.
			dbxModuleDescriptionList.Add(moduleDescription);

			return true;
		}


		/****************************************************/
		/* MergeConfiguration								*/
		/****************************************************/
		/**
		 * This function merge the <bus configuration> with 
		 * <transfer definition>
		**/
		void MergeConfiguration()
		{
			// These indices are shared by all modules, so each order entry other than 0xFF takes
			// the next unused definition from the file order. For example, with definitions
			// [T0,T1,T2], module A with order [0,0xFF,1] gets T0, a placeholder and T1, and module
			// B with [0] gets T2.
			int IndexInput = 0, IndexOutput = 0;

			for(int index = 0; index < dbxModuleDescriptionList.Count; index++)
			{
				DBxModuleDescription mdDescription = dbxModuleDescriptionList[index];
					
				ModuleConfiguration	moduleConfiguration = new ModuleConfiguration();

				// Each module gets its own copy of the dynamic ranges taken from the INI file.
				moduleConfiguration.dynFlagFirst				= (uint)dynFlagFirst;
				moduleConfiguration.dynFlagLast					= (uint)dynFlagLast;
				moduleConfiguration.dynRegFirst					= (uint)dynRegFirst;
				moduleConfiguration.dynRegLast					= (uint)dynRegLast;

				moduleConfiguration.sModuleIndentifier			= mdDescription.sModuleIdent;
				moduleConfiguration.slotType					= mdDescription.slotType;
				moduleConfiguration.usBoardSlotNumber			= mdDescription.usBoardSlotNumber;
				moduleConfiguration.usNumberOfIOSlotConfigurationUsedByModule		= mdDescription.usNumberOfIOSlotConfigurations;

				// Expansion modules skip slot matching and transfer ordering; their slot and
				// transfer lists stay null, but they are still added to the result.
				if ((moduleConfiguration.slotType == SlotTypes.OnboardIO) ||
					(moduleConfiguration.slotType == SlotTypes.IOSlot) ||
					(moduleConfiguration.slotType == SlotTypes.Socket))
				{
					for (int SlotCount = 0;
						SlotCount < moduleConfiguration.usNumberOfIOSlotConfigurationUsedByModule;
						SlotCount++)
					{
						IOSlotConfiguration ioSlotConfiguration = new IOSlotConfiguration();

						// The index is always within range, because the parser adds exactly
						// usNumberOfIOSlotConfigurations entries to globalSlotNumbers.
						ioSlotConfiguration.usGlobalSlotNumber = mdDescription.globalSlotNumbers[SlotCount];

						DBxSlotConfiguration dbxSlotConfiguration = 
							GetDBxSlotConfigurationFromList(
							ioSlotConfiguration.usGlobalSlotNumber,
							moduleConfiguration.slotType, 
							moduleConfiguration.usBoardSlotNumber);
						// If no slot record matches, that slot is skipped with a warning. A module
						// whose slots all go unmatched keeps a null slot list.
						if (dbxSlotConfiguration == null)
						{
							Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, 
								string.Format("Warning : unable to find the slot configuration for slot '{0}'", moduleConfiguration.usBoardSlotNumber.ToString()));
							continue;
						}

						ioSlotConfiguration.usModuleIdent = dbxSlotConfiguration.usModuleIdent;
						// Stores a reference to the same MemoryStream object that is held in the
						// parsed slot list.
						ioSlotConfiguration.streamConfigurations = dbxSlotConfiguration.streamConfiguration;

						if (moduleConfiguration.ioSlotConfiguration == null)
						{
							moduleConfiguration.ioSlotConfiguration = new List<IOSlotConfiguration>();
						}

						moduleConfiguration.ioSlotConfiguration.Add(ioSlotConfiguration);
					}

					// Order input transfer function according to bus
					moduleConfiguration.inputTransferDefinitionList = new List<InputTransferDefinition>();
					// The input list gets one entry per order position, so list index i always
					// matches order entry i.
					for (ushort usIndex = 0; 
						 usIndex < mdDescription.usNumberOfInputTransferFunction; 
						 usIndex++)
					{
						// Get definition in the dbx transfer order
						if (mdDescription.iTransferInputOrder[usIndex] != 0xFF)
						{
							// This flag is set as soon as any order entry is not 0xFF.
							moduleConfiguration.bMediaMappingEnable = true;
							if(IndexInput < inputTransferDefinitionList.Count)
							{
								moduleConfiguration.inputTransferDefinitionList.Add(
									inputTransferDefinitionList[IndexInput++]);
							}
							else
							{
								// If the file holds fewer definitions than the order asks for, a
								// disabled placeholder keeps the position filled.
								moduleConfiguration.inputTransferDefinitionList.Add(GetUndefinedInputTransferDefinition());
								Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Warning : input transfer function not available in list");
							}
						}
						else
						{
							moduleConfiguration.inputTransferDefinitionList.Add(GetUndefinedInputTransferDefinition());
						}
					}


					// Order output transfer function according to bus
					moduleConfiguration.outputTransferDefinitionList = new List<OutputTransferDefinition>();
					// Builds the output list the same way, one entry per order position, drawing
					// on the shared output index.
					for (ushort usIndex = 0; 
						usIndex < mdDescription.usNumberOfOutputTransferFunction; 
						usIndex++)
					{
						// Get definition in the dbx transfer order
						if(mdDescription.iTransferOutputOrder[usIndex] != 0xFF)
						{
							moduleConfiguration.bMediaMappingEnable = true;
							if(IndexOutput < outputTransferDefinitionList.Count)
							{
								moduleConfiguration.outputTransferDefinitionList.Add(
									outputTransferDefinitionList[IndexOutput++]);
							}
							else
							{
								moduleConfiguration.outputTransferDefinitionList.Add(GetUndefinedOutputTransferDefinition());
								Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, "Warning : output transfer function not available in list");
							}
						}
						else
						{
							moduleConfiguration.outputTransferDefinitionList.Add(GetUndefinedOutputTransferDefinition());
						}
					}
				}

				// The result list is created only when the first module is added.
				if (moduleConfigurationList == null)
				{
					moduleConfigurationList = new List<ModuleConfiguration>();
				}

				moduleConfigurationList.Add(moduleConfiguration);
			}
		}

		/// <summary>
		/// Returns the first record whose slot number matches, or null. I/O slots and onboard slots
		/// match on the global slot number. Sockets ignore it and map the board slot instead: 0 or
		/// 1 maps to 1, 2 maps to 2, and any other value maps to 1 with a warning, so board slot 3
		/// looks up socket 1.
		/// </summary>
		DBxSlotConfiguration GetDBxSlotConfigurationFromList(ushort usGlobalSlotNumber, SlotTypes slotType, ushort usBoardSlotNumber)
		{
			if (slotType == SlotTypes.IOSlot)
			{
				// For each slot definition in the dbx file then merge configuration
				foreach (DBxSlotConfiguration dbxConf in dbxIOSlotConfigurationList)
				{
					if (dbxConf.usSlotNumber == usGlobalSlotNumber)
					{
						return dbxConf;
					}
				}
				return null;
			}
			else if (slotType == SlotTypes.OnboardIO)
			{
				foreach (DBxSlotConfiguration dbxConf in dbxOnboardIOConfigurationList)
				{
					if (dbxConf.usSlotNumber == usGlobalSlotNumber)
					{
						return dbxConf;
					}
				}
				return null;
			}
			else
			{
				foreach (DBxSlotConfiguration dbxConf in dbxSocketConfigurationList)
				{
					ushort usSlotNumber;
					// This mapping does not depend on the loop record, so every pass computes the
					// same target number.
					if (usBoardSlotNumber <= 1)
					{
						usSlotNumber = 1;
					}
					else if (usBoardSlotNumber == 2)
					{
						usSlotNumber = 2;
					}
					else
					{
						Trace.WriteLineIf(DBxReaderSwitch.TraceWarning, string.Format("Warning : Board slot number '{0}' does not match with comm port.", usBoardSlotNumber.ToString()));
						usSlotNumber = 1;
					}

					if (dbxConf.usSlotNumber == usSlotNumber)
					{
						return dbxConf;
					}
				}
				return null;
			}
		}


		/// <summary>
		/// Builds the disabled placeholder used to fill input positions that are marked 0xFF or not
		/// covered by the file; its element count is 1.
		/// </summary>
		InputTransferDefinition GetUndefinedInputTransferDefinition()
		{
			InputTransferDefinition definition = new InputTransferDefinition();
			definition.bEnabled = false;
			definition.byNumberOfElement = 1;
			return definition;
		}

		/// <summary>
		/// Builds the output counterpart of the placeholder: disabled, with an element count of 1.
		/// </summary>
		OutputTransferDefinition GetUndefinedOutputTransferDefinition()
		{
			OutputTransferDefinition definition = new OutputTransferDefinition();
			definition.bEnabled = false;
			definition.byNumberOfElement = 1;
			return definition;
		}

		/// <summary>
		/// Holds one parsed type-12/13 structure until MergeConfiguration turns it into a
		/// ModuleConfiguration.
		/// </summary>
		private class DBxModuleDescription
		{
			public SlotTypes				slotType;
			public ushort					usNumberOfIOSlotConfigurations;
			public List<ushort>				globalSlotNumbers;
			public ushort					usBoardSlotNumber;
			public string					sModuleIdent;
			public ushort					usNumberOfInputTransferFunction;
			public ushort					usNumberOfOutputTransferFunction;
			public int[]					iTransferInputOrder;
			public int[]					iTransferOutputOrder;
		}

		/// <summary>
		/// Holds one slot or socket record; streamConfiguration contains the record bytes that
		/// follow its 6-byte header.
		/// </summary>
		private class DBxSlotConfiguration
		{
			public ushort	usSlotNumber;
			public ushort	usModuleIdent;
			public MemoryStream  streamConfiguration;
		}
	}
}
