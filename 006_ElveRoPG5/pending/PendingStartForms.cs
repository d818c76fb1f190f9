// PENDING: the start forms of Program.Main whose own files can't be built yet, so that Program.cs
// compiles. Each class stands for the product's file named beside it, which stays out of the build
// (SDevConf52.csproj) until its issue brings in what it lacks; that issue deletes this class. Each
// recognises its command line as its own file does and reports that the form is not available, so
// such a start ends with exit code 1 instead of opening a window.
//   CreateDeviceCommandManager     src/ConfigurationConversion/CreateDeviceCommandManager.cs (DevConfAuto, issue 11)
//   DownloadConfigCommandManager   src/ConfigurationConversion/DownloadConfigCommandManager.cs (DevConfAuto, issue 11)
//   UpdateSNetCommandManager       src/SNetConfigUpdater/UpdateSNetCommandManager.cs (SNetConfigReader, DevConfAuto, issue 11)
using System;
using System.Diagnostics;
using System.Windows.Forms;
using ElveRo.PG5.CommunicationWithSPM;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.ConfigurationConversion
{
    class CreateDeviceCommandManager
    {
        public CreateDeviceCommandManager(CommClient commClient)
        {
        }

        public bool Create(string sDeviceFilePath)
        {
            return PendingStartForm.NotAvailable("/create");
        }

        public static bool IsCreateCommand(string[] commandArguments)
        {
            return commandArguments.Length == 2 && commandArguments[1] == "/create";
        }
    }

    class DownloadConfigCommandManager
    {
        public bool DownloadConfiguration(string sDeviceFilePath)
        {
            return PendingStartForm.NotAvailable("/downloadconfig");
        }

        public static bool IsDownloadConfigCommand(string[] commandArguments)
        {
            return commandArguments.Length == 2 && commandArguments[1] == "/downloadconfig";
        }
    }

    static class PendingStartForm
    {
        public static bool NotAvailable(string sCommand)
        {
            Trace.WriteLine(string.Format("Error : the start form '{0}' is not in this build.", sCommand));
            Console.Error.WriteLine("The start form '{0}' is not in this build.", sCommand);
            return false;
        }
    }
}

namespace ElveRo.PG5.SNetConfigUpdater
{
    class UpdateSNetCommandManager
    {
        public bool UpdateInFiles(string sSNetFileName)
        {
            return ElveRo.PG5.ConfigurationConversion.PendingStartForm.NotAvailable("/snetupdate");
        }

        public static bool IsUpdateSNetConfigCommand(string[] commandArguments)
        {
            return commandArguments.Length == 2 && commandArguments[1] == "/snetupdate";
        }
    }
}
