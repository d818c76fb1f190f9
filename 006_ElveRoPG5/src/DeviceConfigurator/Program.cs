/*
 * Runs the device configurator as a Windows Forms application or as a command-line tool that exits
 * without showing any window. When the arguments match one of several command managers, that
 * manager does the work and Main returns 0 on success or 1 on failure. Otherwise Main sets up the
 * trace log, shows the main form, loads the object index and stores the paths from the arguments
 * in static fields. Application_Idle then opens or creates the file once, after the message loop
 * has started. Defining TRACE keeps the Trace calls compiled in.
 */
#define TRACE
using ElveRo.PG5.CommunicationWithSPM;
using ElveRo.PG5.ConfigurationConversion;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.SNetConfigUpdater;
using ElveRo.PG5.UpDownloadManagement;
using ElveRo.PG5.XmlTemplateManager;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ElveRo.PG5.DeviceConfigurator
{
    static class Program
    {
        #region Trace

        /// <summary>
        /// Gates the verbose messages written when Main starts and when it returns; TraceSwitch
        /// takes its level from the application configuration under this name.
        /// </summary>
        public static TraceSwitch ProgramSwitch = new TraceSwitch("ProgramSwitch", "Program trace switch");

        #endregion

        #region Version

        /// <summary>
        /// Passed with TemplateVersionContent to LoadIndex when the object index is loaded.
        /// </summary>
        public static VersionEx TemplateVersionStruct = VersionEx.Parse("2.0.101", '.');
        public static VersionEx TemplateVersionContent = VersionEx.Parse("2.0.113", '.');

        #endregion

        #region Trace Support

        public static void Log(string msg)
        {
            System.Diagnostics.Trace.WriteLine(msg);
        }

        /// <summary>
        /// Stays empty unless a listener named SExFileListener was configured; otherwise it holds
        /// the full path of the log file that Main creates.
        /// </summary>
        public static string LogFileName { get; private set; }

        #endregion


        /// <summary>
        /// Set from the arguments in Main, then read and cleared by Application_Idle.
        /// </summary>
        private static string filePath;
        private static string devicePath;
        private static bool bOpenFromSconf;

        /// <summary>
        /// Kept static so Application_Idle can reach the form outside Main.
        /// </summary>
        public static MainForm MainForm;


        [STAThread]
        private static int Main(string[] args)
        {
            Application.EnableVisualStyles();

            Trace.WriteLineIf(ProgramSwitch.TraceVerbose, "Verbose : Main =>");

            LanguageManager.Language = LanverexLib.GetAppLanguage();

            // Order matters: create and download commands are handled before any running instance
            // is looked for, while SNet update and symbol renaming run only when no instance took
            // the arguments.
            if (args.Length > 0)
            {
                CommClient commClient = new CommClient();

                //verify if it was startred to create a new device file for an SH as assistant
                if (CreateDeviceCommandManager.IsCreateCommand(args))
                {
                    CreateDeviceCommandManager iManager = new CreateDeviceCommandManager(commClient);
                    bool bCreated = iManager.Create(args[0]);
                    if (bCreated == false) return 1;

                    return 0;
                }

                if (DownloadConfigCommandManager.IsDownloadConfigCommand(args))
                {
                    DownloadConfigCommandManager dcManager = new DownloadConfigCommandManager();
                    bool bDwnld = dcManager.DownloadConfiguration(args[0]);
                    if (bDwnld == false) return 1;

                    return 0;
                }

                // if wants to use previous instance
                if (commClient.FindInstanceAndSendCommand(args))
                {
                    return 0;
                }

                if (UpdateSNetCommandManager.IsUpdateSNetConfigCommand(args))
                {
                    UpdateSNetCommandManager cmd = new UpdateSNetCommandManager();
                    cmd.UpdateInFiles(args[0]);
                    return 0;
                }

                if (RenamingSymbolsManager.IsRenamingCommand(args))
                {
                    // Removes the command prefix from args[1], so the renaming call gets only the
                    // text after it.
                    RenamingSymbolsManager.RenamingSymbolsIntoSavedFile(args[0], args[1].Substring(RenamingSymbolsManager.CommandLineArg.Length));
                    return 0;
                }
            }

            LogFileName = string.Empty;
            // The configured listener is looked up before every listener is cleared. If it exists,
            // it is replaced by a file listener with the same name; if not, tracing has no output
            // at all.
            TraceListener listner = Trace.Listeners.Cast<TraceListener>().Where(x => x.Name == "SExFileListener").FirstOrDefault();
            Trace.Listeners.Clear();

            if (listner != null)
            {
                string LogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SBC", "LOG", "SDevConf52.log");
                Trace.Listeners.Add(new TextWriterTraceListener(LogFile, "SExFileListener"));
                LogFileName = LogFile;
            }


            // load form
            MainForm = new MainForm();
            // Kept disabled while communication starts and the index loads, and enabled just
            // before Application.Run.
            MainForm.Enabled = false;
            MainForm.Show();
            MainForm.Update();
            MainForm.InitCommunicationWithSPM();

            // More than two arguments only shows an error, and the form still runs with nothing
            // open. For example, "x.sconf /sconf" sets filePath and bOpenFromSconf, while "ref
            // dev" also sets devicePath.
            if (args.Length > 2)
            {
                MainForm.languageManager.Show(
                       MainForm,
                       "@CommandLine_Invalid",
                       MainForm.Title,
                       MessageBoxButtons.OK,
                       MessageBoxIcon.Error);
            }
            else if (args.Length > 0)
            {
                filePath = args[0];
                if (args.Length == 2)
                {
                    if (args[1] == "/sconf")
                    {
                        bOpenFromSconf = true;
                    }
                    else
                    {
                        devicePath = args[1];
                        bOpenFromSconf = false;
                    }
                }
            }

            MainForm.objectManager = new LanverexObjectManager();
            MainForm.objectManager.LoadIndex(MainForm.languageManager.CurrentLanguage, TemplateVersionStruct, TemplateVersionContent);
            // Opening the file is put off until the first idle moment of the running message loop.
            Application.Idle += new EventHandler(Application_Idle);

            // Start the main form
            MainForm.Enabled = true;
            Application.Run(MainForm);

            Trace.WriteLineIf(ProgramSwitch.TraceVerbose, "Verbose : Main <=");
            return 0;
        }



        private static void Application_Idle(object sender, EventArgs e)
        {
            // Unsubscribes first, so the handler runs only once.
            Application.Idle -= Application_Idle;

            // devicePath wins over a plain open: both fields are copied and cleared before NewFile
            // is called with both paths.
            if (devicePath != null)
            {
                string refPath = filePath;
                string dvPath = devicePath;
                devicePath = null;
                filePath = null;
                MainForm.NewFile(refPath, dvPath);
            }
            else if (filePath != null)
            {
                string path = filePath;
                filePath = null;

                if (bOpenFromSconf == true)
                {
                    UpDownloadManager updown = new UpDownloadManager();

                    FileInfo fi = new FileInfo(path);

                    // if scfg file exists, deletes it
                    FileInfo scfg = new FileInfo(fi.Directory.FullName + "\\PCD.SCFG");
                    if (scfg.Exists == true)
                    {
                        scfg.Delete();
                    }
                    // deletes OnboardSysInfo.ini
                    FileInfo iDB = new FileInfo(fi.Directory.FullName + "\\OnboardSysInfo.ini");
                    if (iDB.Exists == true)
                    {
                        iDB.Delete();
                    }
                    int result = 0;
                    DevDocument doc;
                    result = updown.UploadDeviceSettingsAndIOHandlingDBx(path, MainForm.objectManager, MainForm, MainForm.helpManager, out doc, null, scfg.FullName, iDB.FullName, true, true);
                    // Both 0 and -9 lead to saving and opening; any other result leaves nothing
                    // open.
                    if (result == 0 || result == -9)
                    {
                        // Replaces the last extension, so C:\P\dev.sconf becomes C:\P\dev.saiadev
                        // in the same folder.
                        FileInfo saiadev = new FileInfo(fi.FullName.Substring(0, fi.FullName.LastIndexOf(".")) + ".saiadev");

                        doc.SaveAs(true, saiadev.FullName, false);
                        MainForm.OpenFile(saiadev.FullName, true);
                    }

                }
                else
                {
                    MainForm.OpenFile(path);
                }
            }
        }
    }

}
