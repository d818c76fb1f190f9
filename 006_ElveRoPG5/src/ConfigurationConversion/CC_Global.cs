
/*
 * Shared constants for the configuration converter: file extensions, message texts, and one trace
 * switch that sets how much the converter classes write to the trace.
 */
namespace ElveRo.PG5.ConfigurationConversion
{
    public sealed class CC_Global
    {
        #region Constants

        // The Lanverex ini file extension
        public const string sPG5_INI_EXTENSION = ".5hw";
        public const string sPG5_INI_EXTENSIONTEMP = ".5h$";
        public const string sPG5_IRM_CNF = ".irmcnf";

        /// <summary>
        /// Static, so every class that uses CC_Global shares it; CreateDeviceCommandManager checks
        /// its TraceWarning level before writing each warning.
        /// </summary>
        public static System.Diagnostics.TraceSwitch ConfConvSwitch = new System.Diagnostics.TraceSwitch("ConfConvSwitch", "Configuration converter trace switch");

        // General messages.
        public const string s5HW_FILENOTFOUND = "5HW file not found!";
        public const string sUNKOWNTYPE = "unknow pcd type";

        #endregion
    }
}
