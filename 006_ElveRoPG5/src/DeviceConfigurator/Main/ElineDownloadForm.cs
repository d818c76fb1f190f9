/*
 * Dialog that downloads a device configuration for the hardware file it is given. The constructor
 * derives the device file path from the .5hw path. OnLoad fills in the display fields, and the
 * Download button checks that the needed config files exist in the same folder. It then builds a
 * command line for Sload52.exe, runs the loader and waits for it to exit. Each outcome is shown in
 * labelStatusText in red or green, and a short timer closes the dialog after a successful
 * download.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.ConfigurationConversion;

namespace ElveRo.PG5.DeviceConfigurator.Main
{
    public partial class ElineDownloadForm : Form, ILanguage
    {
        /// <summary>
        /// Chooses which config files OnOK requires and sends: Eline uses ELINE.CFG4 and
        /// ELINE.CFG5, and Irm uses IRM.CFG.
        /// </summary>
        public enum ElineCompatibleType { Eline, Irm }

        /// <summary>
        /// Created by SetLanguage, which the constructor calls, so GetString can use it in the
        /// event handlers.
        /// </summary>
        LanguageManager languageManager = null;
        HelpManager helpManager = null;

        private const string sHELPTOPIC = "TPC_ElineDownloadForm";

        string s5hwPath = null;
        string sDevicePath = null;

        public ElineCompatibleType Compatibility { get; private set; }

        /// <summary>
        /// Compatibility defaults to Eline when the caller does not pass it.
        /// </summary>
        public ElineDownloadForm(HelpManager helpManager, string s5hwPath, ElineCompatibleType compatibility = ElineCompatibleType.Eline)
        {
            this.helpManager = helpManager;
            this.s5hwPath = s5hwPath;
            // The device file sits beside the hardware file with only the extension swapped. For
            // example, C:\P\Dev\x.5hw becomes C:\P\Dev\x.lanverex5pc.
            this.sDevicePath = Path.ChangeExtension(s5hwPath, ".lanverex5pc");
            this.Compatibility = compatibility;

            // InitializeComponent creates the controls first, then SetLanguage runs on the
            // finished form.
            InitializeComponent();
            SetLanguage();
        }
        
        public void SetLanguage()
        {
            if (languageManager == null)
                languageManager = new LanguageManager(this);
            languageManager.SetControlLanguage(this);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Load runs after the constructor's SetLanguage call, so this title overrides any text
            // set there.
            if (this.Compatibility == ElineCompatibleType.Irm)
                this.Text = "Download IRM Configuration";

            StringBuilder sbPath = new StringBuilder(1000);
            // The base path is two directory levels above the device file. For example,
            // C:\P\Dev\x.lanverex5pc gives C:\P.
            string sBasePath = Path.GetDirectoryName(Path.GetDirectoryName(sDevicePath));
            // Fills sbPath, whose capacity is 1000 characters, with the device path after tag
            // substitution against the base path; the result is what the read-only file box shows.
            LanverexLib.SPGSubstAppPathTagsEx(sDevicePath, sBasePath, null, sbPath);
            textBoxFileName.Text = sbPath.ToString();

            // The destination box shows the online channel read from the .5hw file.
            textBoxDestDevice.Text = SPM5hwInfo.GetOnlineChannel(s5hwPath);

            // Clears the "<status>" placeholder text set by the designer.
            labelStatusText.Text = string.Empty;
        }

        /// <summary>
        /// F1 or Help button clicked
        /// </summary>
        private void OnHelpButton(object sender, EventArgs e)
        {
            if (helpManager == null)
                return;
            helpManager.ShowTopic(this, sHELPTOPIC);
        }

        /// <summary>
        /// F1 on form
        /// </summary>
        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (helpManager == null)
                return;
            helpManager.ShowTopic(this, sHELPTOPIC);
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Falls back to the built-in English text when the language manager returns null or an
        /// empty string for the id.
        /// </summary>
        private string GetString(string id, string defaultString)
        {
            string text = languageManager.GetString(Name, id);
            if (string.IsNullOrEmpty(text))
                return defaultString;
            return text;
        }

        private void OnOK(object sender, EventArgs e)
        {
            // On each failed check the dialog stays open and shows the reason in red.
            if (!File.Exists(s5hwPath))
            {
                labelStatusText.Text = GetString("msg4", "File not found:") + " " + s5hwPath;
                labelStatusText.ForeColor = System.Drawing.Color.Red;
                return;
            }

            string dir = Path.GetDirectoryName(s5hwPath);

            string arguments;
            switch (this.Compatibility)
            {
                case ElineCompatibleType.Eline:
                    string s1 = Path.Combine(dir, "ELINE.CFG4");
                    string s2 = Path.Combine(dir, "ELINE.CFG5");
                    if (!File.Exists(s1))
                    {
                        labelStatusText.Text = GetString("msg4", "File not found:") + " " + s1;
                        labelStatusText.ForeColor = System.Drawing.Color.Red;
                        return;
                    }
                    if (!File.Exists(s2))
                    {
                        labelStatusText.Text = GetString("msg4", "File not found:") + " " + s2;
                        labelStatusText.ForeColor = System.Drawing.Color.Red;
                        return;
                    }
                    // Paths are wrapped in double quotes so that spaces survive on the command
                    // line. For example, C:\P\Dev\x.5hw becomes "C:\P\Dev\x.5hw" /ONLINE=5HW ...
                    // /DNLDFILE="C:\P\Dev\ELINE.CFG4",0x13,4 followed by the CFG5 entry.
                    arguments = string.Format("\"{0}\" /ONLINE=5HW /RESTART /PASSWORD=ASK /DNLDFILE=\"{1}\",0x13,4 /DNLDFILE=\"{2}\",0x13,5", s5hwPath, s1, s2);
                    break;

                case ElineCompatibleType.Irm:
                    string s3 = Path.Combine(dir, "IRM.CFG");
                    if (!File.Exists(s3))
                    {
                        labelStatusText.Text = GetString("msg4", "File not found:") + " " + s3;
                        labelStatusText.ForeColor = System.Drawing.Color.Red;
                        return;
                    }
                    arguments = string.Format("\"{0}\" /ONLINE=5HW /RESTART /PASSWORD=ASK /DNLDFILE=\"{1}\",0x13,0x0100", s5hwPath, s3);
                    break;

                // Reached only for values outside the two named enum members.
                default:
                    labelStatusText.Text = GetString("msg5", "Cannot download this type");
                    labelStatusText.ForeColor = System.Drawing.Color.Red;
                    return;
            }
            
            // The loader is expected in the application directory. If it is missing, the error
            // shows up in the catch block below.
            string loadProgram = System.IO.Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "Sload52.exe");
            
            labelStatusText.Text = GetString("msg1", "Downloading...");
            labelStatusText.ForeColor = System.Drawing.Color.Green;

            var p = new Process();
            p.StartInfo.FileName = loadProgram;
            p.StartInfo.Arguments = arguments;
            try
            {
                p.Start();
                // Blocks the form's thread until the loader process exits.
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                // Appends the loader path when the error text does not already name it, so the
                // status line shows which program failed.
                if (!message.Contains(loadProgram))
                    message = message + ": " + loadProgram;
                labelStatusText.Text = GetString("msg2", "Download failed") + ": " + message;
                labelStatusText.ForeColor = System.Drawing.Color.Red;
                Program.Log(message);

                return;
            }
            // Brings focus back to this dialog after the external loader has closed.
            this.Focus();

            // Any nonzero exit code from the loader counts as a failed download.
            if (p.ExitCode != 0)
            {
                labelStatusText.Text = GetString("msg2", "Download failed");
                labelStatusText.ForeColor = System.Drawing.Color.Red;
                return;
            }

            labelStatusText.Text = GetString("msg3", "Download complete");
            labelStatusText.ForeColor = System.Drawing.Color.Green;
            // This Windows Forms timer ticks on the UI thread after 300 ms, and its first tick
            // calls AutoClose, which closes the form.
            var timer = new Timer() { Interval = 300 };
            timer.Tick += AutoClose;
            timer.Start();
        }

        private void AutoClose(object sender, EventArgs e)
        {
            Close();
        }
    }
}
