/*
 * Converts between an IniStructure and a binary configuration file made of typed records.
 * TranslateTo first writes a 32-bit E-Line type, then five records in a set order through
 * RecWriter: port 0x310, slave 0x320, master 0x340, station 0x330 and safe state 0x350.
 * TranslateFrom reads that leading dword back into [Pcd] ElineType. It then loops over record
 * headers and picks a reader method by record type until RdHeader returns -1. The iniStructure and
 * elineType fields are set by the public entry methods and read by every private Wr/Rd helper, so
 * those helpers only work after an entry method has set them.
 */
using System;

using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.SourceCodeCreater
{
  /// <summary>
  /// Translates between the COM.CFG formatted binary file and IniStructure.
  /// </summary>
  internal class IniComConfigTranslator : ITranslator<IniStructure, string>
  {
    /// <summary>
    /// Created afresh in each TranslateTo call and used by every Wr helper; the finally block
    /// closes it.
    /// </summary>
    private RecWriter recWriter  = null;
    private RecReader recReader  = null;

    /// <summary>
    /// Not owned: it is assigned from the caller's argument at the start of each Translate call,
    /// and the helpers read from it or write into it.
    /// </summary>
    private IniStructure iniStructure = null;  // Reference
    /// <summary>
    /// Shared between steps: TranslateTo fills it from the ini before WrSafeStateEnable checks it,
    /// and TranslateFrom fills it from the file's first dword.
    /// </summary>
    int elineType = 0;

    public void TranslateTo(IniStructure translateFrom, string translateToFile)
    {
      // Get iniStructure
      iniStructure = translateFrom;

      // Prepare output
      recWriter = new RecWriter(translateToFile);
      // Any exception from a step goes to Error, and the file is still closed in finally, so it
      // may hold only the records written before the failure.
      try
      {
        // The type dword sits ahead of every record, outside any record header, at the position
        // where TranslateFrom reads it first.
        ConfigTranslationHelper.GetElineType(iniStructure, out elineType);
        recWriter.WrDword(elineType);

        // The record order in the file follows these calls, but the reader picks a handler by
        // record type, so reading does not depend on this order.
        WrSbusPortConfig();
        WrSbusSlaveConfig();
        WrSbusMasterConfig();
        WrStationNumber();
        WrSafeStateEnable();
      }
      catch (Exception e)
      {
        ElineFileGeneratorHelper.Error(e.Message);
      }
      finally
      {
        // Close output
        recWriter.Close();
      }
    }

    private void WrSbusPortConfig()
    {
      // A missing [SerialSbus] section is reported through Error before the GetInt reads below.
      if (!iniStructure.CategoryExist("SerialSbus"))
        ElineFileGeneratorHelper.Error("Missing [SerialSbus] section");

      int SbusEnable =
        ConfigTranslationHelper.GetInt(iniStructure, "SerialSbus", "Enabled");
      int SbusBaudrate =
        ConfigTranslationHelper.GetInt(iniStructure, "SerialSbus", "Baudrate");
      int AutoConfig =
        ConfigTranslationHelper.GetInt(iniStructure, "SerialSbus", "AutoConfig");

      // PORT_SBUS
      recWriter.BeginRecord(0x310);

      // The payload is 16 bytes: four bytes, the baudrate dword, four fixed serial bytes and the
      // gap dword, so EndRecord stores a length of 20 including the 4 header bytes.
      recWriter.WrByte(0);              // Port id
      // WrByte keeps only the low 8 bits, so an ini value of 256 would be written as 0.
      recWriter.WrByte(AutoConfig);     // Auto config
      recWriter.WrByte(SbusEnable);     // Enabled
      recWriter.WrByte(1);              // Mode, always 1

      // Written big-endian; for example 38400 (0x9600) becomes 00 00 96 00.
      recWriter.WrDword(SbusBaudrate);  // Baudrate

      recWriter.WrByte(1);              // Databits, always 1 (8)
      recWriter.WrByte(0);              // Parity, always 0 (None)
      recWriter.WrByte(0);              // Stopbits, always 0 (1)
      recWriter.WrByte(2);              // Rxclear, always 2 (Default)

      recWriter.WrDword(0);             // Gap, always 0

      recWriter.EndRecord();
    }

    private void WrSbusSlaveConfig()
    {
      // WrWord keeps the low 16 bits of each delay and writes the high byte first.
      int TNDelay = 
        ConfigTranslationHelper.GetInt(iniStructure, "SerialSbus", "TNDelay");
      int TSDelay =
        ConfigTranslationHelper.GetInt(iniStructure, "SerialSbus", "TSDelay");
      int TimeOut =
        ConfigTranslationHelper.GetInt(iniStructure, "SerialSbus", "Timeout");

      // SBCFG
      recWriter.BeginRecord(0x320);

      // The payload is 2 bytes, three words, 2 bytes and three words, 16 bytes in all, giving a
      // stored length of 20.
      recWriter.WrByte(0);        // Port id
      recWriter.WrByte(0);        // Pad 8-bit
      recWriter.WrWord(TNDelay);  // TNDelay 16-bit
      recWriter.WrWord(TSDelay);  // TSDelay 16-bit 
      recWriter.WrWord(0);        // Reply 16-bit, always 0

      recWriter.WrByte(1);        // S-Bus, always 1
      recWriter.WrByte(0);        // Pad 8-bit

      // Common part with master part:
      recWriter.WrWord(0);        // AST fixed
      recWriter.WrWord(0);        // AST ms fixed
      recWriter.WrWord(0);        // AST ts fixed

      recWriter.EndRecord();
    }

    /// <summary>
    /// Reads no ini values: every byte is a constant, 24 bytes of payload and a stored length of
    /// 28.
    /// </summary>
    private void WrSbusMasterConfig()
    {
      // SBCFG
      recWriter.BeginRecord(0x340);

      recWriter.WrByte(0);        // Port id
      recWriter.WrByte(0);        // Pad 8-bit
      recWriter.WrWord(0);        // fixed!
      recWriter.WrWord(0);        // fixed!
      recWriter.WrWord(0);        // fixed!
      recWriter.WrByte(0);        // S-Bus = 0
      recWriter.WrByte(0);
      recWriter.WrByte(0);
      recWriter.WrByte(0xFF);

      // Common part with master part:
      recWriter.WrByte(1);        // SBMTRANS State
      recWriter.WrByte(0);        // Pad 8-bit
      recWriter.WrWord(0);        // AST fixed
      recWriter.WrWord(0);        // AST ms fixed
      recWriter.WrWord(0);        // AST ts fixed

      recWriter.WrByte(0);        // SBMODV 0
      recWriter.WrByte(0);        // SBSBAUD 0
      recWriter.WrByte(0);        // SBSTOP 0
      recWriter.WrByte(0xFF);

      recWriter.EndRecord();
    }

    private void WrStationNumber()
    {
      // The [SerialSbus] Address value becomes a single byte, so only its low 8 bits survive; for
      // example 254 is written as 0xFE.
      int stationNum =
        ConfigTranslationHelper.GetInt(iniStructure, "SerialSbus", "Address");

      // STATION_NO
      recWriter.BeginRecord(0x330);

      recWriter.WrByte(stationNum);  // Station number

      // Padding brings the payload to 4 bytes, giving a stored length of 8.
      recWriter.WrByte(0);    // Pad 8-bit
      recWriter.WrWord(0);    // Pad 16-bit

      recWriter.EndRecord();
    }

    private void WrSafeStateEnable()
    {
      // Depends on elineType having been set in TranslateTo before this call; for the ElinePCD
      // type the ini value is replaced by 0.
      int safeStateEnable =
        ConfigTranslationHelper.GetInt(iniStructure, "Pcd", "SafeStateEnable");

      //ELine PCD Safe state is always false
      if (elineType == (int)ElineType.ElinePCD)
        safeStateEnable = 0;

      // SAFESTATE_ENABLE
      recWriter.BeginRecord(0x350);

      // The value fills the whole 4-byte payload, giving a stored length of 8.
      recWriter.WrDword(safeStateEnable);  // OnOff/Pad 32-bit

      recWriter.EndRecord();
    }

    public void TranslateFrom(string translateFrom, IniStructure translateTo)
    {
      // Get IniStructure
      iniStructure = translateTo;

      // Prepare input
      recReader = new RecReader(translateFrom);
      try
      {
        // The first dword is not part of any record; it is stored as text with AddOrUpdateValue.
        elineType = recReader.RdDword();
        ConfigTranslationHelper.AddOrUpdateValue(iniStructure, "Pcd", "ElineType",
          elineType.ToString());

        int recType;
        while (true)
        {
          // RdHeader returns -1 and closes the reader once the stream ends, including when it ends
          // partway through a header.
          recType = recReader.RdHeader();

          if (recType == -1)
            break;  // End of file

          switch (recType)
          {
          case 0x310:
            RdPortConfig();
            break;
          case 0x320:
            RdSbusSlaveConfig();
            break;
          case 0x330:
            RdStationNumber();
            break;
          case 0x340:
            RdSbusMasterConfig();
            break;
          case 0x350:
            RdSafeStateEnable();
            break;
          default:
            // An unknown type is reported, then its payload is skipped by RemainingLength bytes so
            // the loop can go on with the next header.
            ElineFileGeneratorHelper.Error("Unknown record, type=" + 
              recType.ToString("X"));
            recReader.SkipRecord();
            break;
          }
        }
      }
      catch (Exception e)
      {
        ElineFileGeneratorHelper.Error(e.Message);
      }
      finally
      {
        // Close input
        recReader.Close();
      }
    }

    /// <summary>
    /// Each pass reads 8 bytes (four bytes and a dword) and runs while RemainingLength stays
    /// positive. Port 0 goes into [SerialSbus], port 1 is ignored and any other id is reported.
    /// </summary>
    private void RdPortConfig()
    {
      while (recReader.RemainingLength > 0)
      {
        int portId = recReader.RdByte();
        int autoConfig = recReader.RdByte();
        int SbusEnable = recReader.RdByte();
        int mode = recReader.RdByte();
        int SbusBaudrate = recReader.RdDword();

        if (portId == 0)  // S-Bus port
        {
          if (!iniStructure.CategoryExist("SerialSbus"))
            iniStructure.AddCategory("SerialSbus");

          iniStructure.AddValue("SerialSbus", "Enabled", SbusEnable.ToString());
          iniStructure.AddValue("SerialSbus", "AutoConfig",
            autoConfig.ToString());
          iniStructure.AddValue("SerialSbus", "Baudrate",
            SbusBaudrate.ToString());
          // PGU has no field in the record; it is set to "1" whenever a port 0 entry is read.
          iniStructure.AddValue("SerialSbus", "PGU", "1");
        }
        else if (portId == 1) // IO bus port
        {}
        else
          ElineFileGeneratorHelper.Error("Unknown serial port id: " + portId);
      }
    }

    /// <summary>
    /// Each pass reads 8 bytes. RdWord sign-extends its result, so a stored delay of 0xFFFF is
    /// written into the ini as "-1".
    /// </summary>
    private void RdSbusSlaveConfig()
    {
      while (recReader.RemainingLength > 0)
      {
        int portId = recReader.RdByte();
        recReader.RdByte(); // Pad 8-bit
        int TNDelay = recReader.RdWord();
        int TSDelay = recReader.RdWord();
        recReader.RdWord(); // Reply 16-bit, always 0

        if (portId == 0)  // S-Bus port
        {
          if (!iniStructure.CategoryExist("SerialSbus"))
            iniStructure.AddCategory("SerialSbus");

          iniStructure.AddValue("SerialSbus", "TNDelay", TNDelay.ToString());
          iniStructure.AddValue("SerialSbus", "TSDelay", TSDelay.ToString());
        }
        else if (portId == 1) // IO bus port
        { }
        else
          ElineFileGeneratorHelper.Error("Unknown serial port id: " + portId);
      }
    }

    /// <summary>
    /// The master record is read and thrown away at 12 bytes per pass; nothing is added to the ini.
    /// </summary>
    private void RdSbusMasterConfig()
    {
      while (recReader.RemainingLength > 0)
      {
        recReader.RdByte(); // Port id
        recReader.RdByte(); // Pad 8-bit
        recReader.RdWord(); // fixed!
        recReader.RdWord(); // fixed!
        recReader.RdWord(); // fixed!
        recReader.RdByte(); // S-Bus = 0
        recReader.RdByte();
        recReader.RdByte();
        recReader.RdByte();
      }
    }

    /// <summary>
    /// Reads exactly 4 bytes with no loop: the station byte and 3 bytes of padding.
    /// </summary>
    private void RdStationNumber()
    {
      int stationNum = recReader.RdByte(); // Station number
      recReader.RdByte();  // Pad 8-bit
      recReader.RdWord();  // Pad 16-bit

      if (!iniStructure.CategoryExist("SerialSbus"))
        iniStructure.AddCategory("SerialSbus");

      iniStructure.AddValue("SerialSbus", "Address", stationNum.ToString());
    }

    private void RdSafeStateEnable()
    {
      // A dword with its top bit set is read as a negative int, and the ini stores that signed
      // text.
      int safeStateEnable = recReader.RdDword();  // OnOff/Pad 32-bit

      if (!iniStructure.CategoryExist("Pcd"))
        iniStructure.AddCategory("Pcd");

      iniStructure.AddValue("Pcd", "SafeStateEnable", safeStateEnable.ToString());
    }
  }
}
