using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.SourceCodeCreater
{
  /// <summary>
  /// Creates the src for an irm device from a saiadev xml file.
  /// </summary>
  internal class IrmSrcTranslator : SaiadevSrcTranslator
  {
    protected override MemoryCount ReadMemoryCounts()
    {
      // IRM targets use the irm counts in place of the E-Line counts.
      uint registers = DevTool.GetUIntProperty("this", "this", "system", "irmregistercount");
      uint flags = DevTool.GetUIntProperty("this", "this", "system", "irmflagcount");

      return new MemoryCount { FlagCout = flags, RegisterCout = registers };
    }
  }
}
