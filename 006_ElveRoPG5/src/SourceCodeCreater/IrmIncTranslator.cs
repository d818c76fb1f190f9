/*
 * Writes the system symbols section of the IRM include file, overriding the base translator's
 * version. The station number is emitted twice: once as a project-scoped S.PRJ.<cpu>.SbusStation
 * symbol and once inside the S.CPU group. The group also holds the PCD type, fixed constants that
 * mark an IRM system, the firmware limits and the S-Bus baud rate. WriteFirmwareLimit writes
 * either the formatted version or a fixed fallback line when no version is set.
 */
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.SourceCodeCreater
{
  /// <summary>
  /// Writes the include file for the irm targets.
  /// </summary>
  internal class IrmIncTranslator : SaiadevIncTranslator
  {
    internal IrmIncTranslator(LanverexObjectManager objectManager, string deviceName)
      : base(objectManager, deviceName)
    {
    }

    internal override void WriteSystemSymbols()
    {
      FileWriter.WriteLine();
      FileWriter.WriteLine(";System Symbols");

      // Read once and used for both station symbols below.
      string stationNumber = DevTool.GetStringProperty("this", "this", "sbus", "sbusstation");
      string cpuSymbol = CpuFilesGenerator.GetCPUSymbolName(deviceName);
      FileWriter.WriteLine("S.PRJ.{0}.SbusStation EQU {1} ;S-Bus station number",
        cpuSymbol, stationNumber);

      FileWriter.WriteLine("$GROUP S.CPU");

      // The constant is wrapped in double underscores, so a constant ABC yields "__ABC__".
      string typeConstant =
        objectManager.controllerTypeList.GetPCDTypeConstantFromXml(DevTool.GetDeviceName());
      FileWriter.WriteLine("PcdType EQU __{0}__ ;PCD type, see __PCDx_Mxxx__ symbols", typeConstant);

      FileWriter.WriteLine("Eline_System EQU 0 ;0 for E-Line types");
      FileWriter.WriteLine("Irm_System EQU 1 ;1 for Irm types");
      FileWriter.WriteLine("NT_System EQU 1 ;1 for new PCD types, 0 for old");
      FileWriter.WriteLine("PCD3_System EQU 0 ;0 if not PCD3");
      FileWriter.WriteLine("PCD2M5_System EQU 0 ;0 if not PCD2_M5");
      FileWriter.WriteLine("Cpu EQU 0 ;CPU number");

      WriteFirmwareLimit("firmwareversion",
        "MinFWVersion EQU {0}\t;Min firmware",
        "MinFWVersion EQU 000000 ;Min firmware version not defined");
      WriteFirmwareLimit("maxfirmwareversion",
        "MaxFWVersion EQU {0} ;Max firmware version",
        "MaxFWVersion EQU 999999 ;Max firmware version not defined");

      FileWriter.WriteLine("SbusStation EQU {0} ;S-Bus station number", stationNumber);

      string baudRate = DevTool.GetStringProperty(
        "onboardcomms", "snet", "timingserialsbus", "baudrateserialsbus");
      FileWriter.WriteLine("SbusBaudRate EQU {0} ;Sbus baud rate", baudRate);

      FileWriter.WriteLine("$ENDGROUP S.CPU");
    }

    private void WriteFirmwareLimit(string attribute, string definedFormat, string undefinedLine)
    {
      // A missing or empty version selects the fallback line instead of parsing.
      string version = DevTool.GetStringProperty("this", "this", "firmware", attribute);

      if (string.IsNullOrEmpty(version))
      {
        FileWriter.WriteLine(undefinedLine);
        return;
      }

      // The revision is set to -1 before formatting, and the formatted text fills the {0} of
      // definedFormat.
      VersionEx parsed = VersionEx.Parse(version, '.');
      parsed.Revision = -1;
      FileWriter.WriteLine(definedFormat, parsed.ToString((char?)null, 2));
    }
  }
}
