/*
 * Handles the "/downloadconfig" command. The argument test needs exactly two arguments, the second
 * being "/downloadconfig" (case-sensitive), and the download and its result come from
 * DevConfAuto's dialog-based method.
 */
using ElveRo.PG5.DevConfAuto;

namespace ElveRo.PG5.ConfigurationConversion
{
    class DownloadConfigCommandManager
    {
        public bool DownloadConfiguration(string sDeviceFilePath)
        {
            IDevConfAuto devConfAuto = new DevConfAuto.DevConfAuto();
            return devConfAuto.DownloadDeviceSettingsWithDialog(sDeviceFilePath);
        }

        public static bool IsDownloadConfigCommand(string[] commandArguments)
        {
            if ((commandArguments.Length != 2) || (commandArguments[1] != "/downloadconfig"))
            {
                return false;
            }

            return true;
        }
    }
}
