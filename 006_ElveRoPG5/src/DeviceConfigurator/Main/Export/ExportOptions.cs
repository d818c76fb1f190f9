/*
 * Holds five independent on/off flags, one per kind of export content, all false by default.
 */
namespace ElveRo.PG5.DeviceConfigurator.Main.Export
{
    public class ExportOptions
    {
        public bool MemorySlots { get; set; }
        public bool IoSymbols { get; set; }
        public bool Addresses { get; set; }
        public bool Comments { get; set; }
        public bool Tags { get; set; }
    }
}
