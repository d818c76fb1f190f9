/*
 * A Windows Forms dialog that lets the user choose which device settings to send to a device and
 * then starts the transfer. The constructor stores the XML and INI device file paths and the
 * device XML element. The Load handler then fills the read-only fields, reads device properties
 * through DevTool to set the I/O handling notice, the password box and the enabled options, finds
 * a PCD.SCFG file, and may shrink the form. The Download click turns the checked and enabled boxes
 * into DownloadOptions flags and calls UpDownloadManager.DownloadDeviceSettings; the result code
 * decides whether the form closes. DevTool.xDeviceRoot is static shared state, so each method sets
 * it to this device before querying.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.ConfigurationConversion;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.UpDownloadManagement;
using ElveRo.PG5.XMLTools;


namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// Implements ILanguage so the LanguageManager created in SetLanguage can translate the form's
    /// controls.
    /// </summary>
    public class DownloadForm : System.Windows.Forms.Form, ILanguage
	{
		/// <summary>
		/// Write-only; while it is unset, both the Help button and F1 do nothing.
		/// </summary>
		public HelpManager HelpManager { set { helpManager = value; } }

		// Device values	
		private string sXmlDeviceFilePath, sIniDeviceFilePath;
		/// <summary>
		/// Device element whose properties decide the notice and options shown; it is assigned to
		/// DevTool.xDeviceRoot before each group of property reads.
		/// </summary>
		private XmlElement xDevice;
		/// <summary>
		/// Empty, or the single full path of PCD.SCFG found next to the XML device file by
		/// SetConfigFileDownload.
		/// </summary>
		private List<string> aConfigFiles = new List<string>();

		// Language management
		private LanguageManager languageManager;

		// Help management 
		private const string sHELPTOPIC = "TPC_DownloadForm";
		private HelpManager helpManager;

        public static System.Diagnostics.TraceSwitch DownloadFormTraceSwitch = new System.Diagnostics.TraceSwitch("DownloadFormTraceSwitch", "Trace switch for the download form");

        public DownloadForm(string sXmlDeviceFilePath, string sIniDeviceFilePath, XmlElement xDevice)
		{
			// Must run before SetLanguage so the controls exist when their texts are translated.
			this.InitializeComponent();

			this.sXmlDeviceFilePath	= sXmlDeviceFilePath;
			this.sIniDeviceFilePath = sIniDeviceFilePath;
			this.xDevice			= xDevice;

			this.SetLanguage();
		}

		private void DownloadForm_Load(object sender, EventArgs e)
		{
			this.richTextBoxDeviceFileName.Text		= sXmlDeviceFilePath;
			this.richTextBoxDownloadOn.Text			= SPM5hwInfo.GetOnlineChannel(sIniDeviceFilePath);
			// SetIOHandlingMessage must run before SetDownloadFormSize, which reads the visibility
			// of the I/O group it may hide. SetPasswordDownload only sets Checked;
			// EnableDownloadOptions afterwards decides which boxes are enabled.
			this.SetIOHandlingMessage();
			this.SetPasswordDownload();
			this.SetConfigFileDownload();
			this.EnableDownloadOptions();			

            bool bSaidev = false;
            string ssys = DevTool.GetStringProperty("this", "this", "system", "ntsystem");
            string stype = DevTool.GetStringProperty("this", "this", "system", "typenumber");

            // The zipped option applies only when ntsystem is "1" and typenumber is not 34, 41, 42
            // or 58. Example: "1" with "40" checks it; "1" with "34" unchecks and disables it. A
            // non-numeric typenumber leaves found at 0, which falls to default and checks it.
            if (ssys == "1") 
            {
                int found = 0;

                Int32.TryParse(stype, out found);
                switch (found)
                {
                    case 34:
                    case 41:
                    case 42:
                    case 58:
                        break;
                    default:
                        bSaidev = true;
                        break;
                }
            }
            if (bSaidev)
            {
                // Left enabled, so the user can still clear it.
                this.checkBoxZipSaidev.Checked = true;
            }
            else 
            {
                this.checkBoxZipSaidev.Checked = false;
                this.checkBoxZipSaidev.Enabled = false; // not used
            }

			this.SetDownloadFormSize();

		}

		private void buttonDownload_Click(object sender, EventArgs e)
		{
			// Disable buttons
			this.SetButtonsStatus(false);


			// Build download options
			UpDownloader.DownloadOptions eOptions = UpDownloader.DownloadOptions.None;
			
			// A box counts only when it is both checked and enabled. A password box checked by
			// SetPasswordDownload but disabled by EnableDownloadOptions is therefore not sent.
			if (this.checkBoxMemoryAllocation.Checked == true && this.checkBoxMemoryAllocation.Enabled)
				eOptions |= UpDownloader.DownloadOptions.MemoryAllocation;

			if (this.checkBoxCommunication.Checked == true && this.checkBoxCommunication.Enabled)
				eOptions |= UpDownloader.DownloadOptions.CommunicationSettings;

			if (this.checkBoxPassword.Checked == true && this.checkBoxPassword.Enabled)
				eOptions |= UpDownloader.DownloadOptions.PasswordSettings;

			// Warn user to select at least one option
			if (eOptions == UpDownloader.DownloadOptions.None)
			{
				// The zipped flag is added only after this check, so selecting just the zipped
				// option still shows this warning.
				this.languageManager.Show(this, "@Download_NoOptionsSelected", "@Download", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.SetButtonsStatus(true);
				return;
			}

            // Build download options
            if (this.checkBoxZipSaidev.Checked == true)
            {
                eOptions |= UpDownloader.DownloadOptions.ZippedSaidevFile;
            }

			// Configuration via SCFG 
			List<string> aDeviceFiles = new List<string>();
			// The manager gets a copy, so aConfigFiles is unchanged for a later click whatever the
			// call does with the list.
			List<string> aConfigFilesClone = new List<string>();
			aConfigFilesClone.AddRange(this.aConfigFiles);

			// Download device settings
			UpDownloadManager upDownloadManager = new UpDownloadManager();
            // Sets the shared root to this device again just before the download call.
            ElveRo.PG5.XMLTools.DevTool.xDeviceRoot = xDevice;

            int iResult = upDownloadManager.DownloadDeviceSettings(sIniDeviceFilePath, eOptions, aConfigFilesClone, aDeviceFiles);

			if (iResult == 0)
			{
				// Fancy closing of the dialog
				this.Invalidate();
				// On success the buttons stay disabled, and timerClose closes the form 500 ms
				// later.
				this.timerClose.Enabled = true;
			}
			else
			{
				// Code 28 is treated as a user cancel and closes the form. Any other nonzero code
				// is only traced, and the buttons come back for a retry.
				if (iResult == 28)
				{
					Trace.WriteLineIf(DownloadFormTraceSwitch.TraceInfo, "Info : download cancelled by user (28).");
					this.Close();
				}
				else
				{
					Trace.WriteLineIf(DownloadFormTraceSwitch.TraceWarning, "Warning : error on download (Error number : " + iResult.ToString() + ")");
					this.SetButtonsStatus(true);
				}
			}
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			if (this.helpManager == null)
				return;

			this.helpManager.ShowTopic(this, sHELPTOPIC);
		}

		private void DownloadForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			if (this.helpManager == null)
				return;

			this.helpManager.ShowTopic(this, sHELPTOPIC);

			// Marks F1 as handled so the request stops here.
			hlpevent.Handled = true;
		}

		private void timerClose_Tick(object sender, EventArgs e)
		{
			// Disabled first so the timer closes the form only once.
			this.timerClose.Enabled = false;
			this.Close();
		}

		private void SetConfigFileDownload()
		{
			// Look for IO object
            if (xDevice.SelectSingleNode("//Item[@section and @attrib]") != null)
			{
				// Get SCFG file
				// Device config directory name is PCD.SCFG ! 
				System.IO.FileInfo fi = new System.IO.FileInfo(this.sXmlDeviceFilePath);
				System.IO.FileInfo fiSCFG = new System.IO.FileInfo(fi.DirectoryName + "\\" + "PCD.SCFG");

				if (fiSCFG.Exists)
				{
					this.aConfigFiles.Clear();
					this.aConfigFiles.Add(fiSCFG.FullName);
				}
			}
		}

		private void SetDownloadFormSize()
		{
			// Resize form if IO handling section is not visible
			if (this.groupBoxIOHandling.Visible == false)
			{
				// Removes the group height plus an 8 px gap. With the designer height of 90, the
				// form loses 98 px.
				this.Height = this.Height - (this.groupBoxIOHandling.Height + 8);
			}
		}

		private void SetButtonsStatus(bool bEnabled)
		{
			this.buttonCancel.Enabled = bEnabled;
			this.buttonHelp.Enabled = bEnabled;
			this.buttonDownload.Enabled = bEnabled;
		}

		/// <summary>
		/// Hides the group when there is no device or no I/O object. Otherwise a supported and
		/// enabled I/O handling gives a red warning, and the disabled or unsupported cases give an
		/// info note.
		/// </summary>
		private void SetIOHandlingMessage()
		{
			if (this.xDevice == null)
			{
				Trace.WriteLineIf(DownloadFormTraceSwitch.TraceWarning, "Error : device element not set.");
				this.groupBoxIOHandling.Visible = false;
				return;
			}

			// Parsing XML device file to get addresses
            ElveRo.PG5.XMLTools.DevTool.xDeviceRoot = xDevice;
            if (DevTool.DeviceHasIOOjectDefined())
			{
                if (DevTool.GetBoolProperty("this", "this", "iohandling", "iohandlingsupported"))
				{
                    if ((DevTool.GetBoolProperty("this", "this", "iohandling", "iohandlingenabled")))
					{
						this.labelWarning.ForeColor = Color.Red;
						this.labelWarning.Text				= this.languageManager.GetMessage("@DownloadWarningTitle_Warning");
						this.labelIOHandlingWarning.Text	= this.languageManager.GetMessage("@DownloadWarningText_IOHandlingEnabledAndDefined");
					}
					else
					{
						// The title takes the body label's color (ControlText in the designer), so
						// only the warning case keeps the red title.
						this.labelWarning.ForeColor = this.labelIOHandlingWarning.ForeColor;
						this.labelWarning.Text				= this.languageManager.GetMessage("@DownloadWarningTitle_Info");
						this.labelIOHandlingWarning.Text	= this.languageManager.GetMessage("@DownloadWarningText_IOHandlingDisabled");
					}
				}
				else
				{
					this.labelWarning.ForeColor = this.labelIOHandlingWarning.ForeColor;
					this.labelWarning.Text				= this.languageManager.GetMessage("@DownloadWarningTitle_Info");
					this.labelIOHandlingWarning.Text	= this.languageManager.GetMessage("@DownloadWarningText_IOHandlingNotSupported");
				}
			}
			else
			{
				this.groupBoxIOHandling.Visible = false;
			}
		}

		private void SetPasswordDownload()
		{
			if (this.xDevice == null)
			{
				Trace.WriteLineIf(DownloadFormTraceSwitch.TraceWarning, "Error : device element not set.");
				return;
			}

			// Parsing XML device file to get values
            ElveRo.PG5.XMLTools.DevTool.xDeviceRoot = xDevice;
            // Preselects the password box from the device's passwordenabled property.
            if (DevTool.GetBoolProperty("this", "this", "password", "passwordenabled"))
			{
				this.checkBoxPassword.Checked = true;
			}
			else
			{
				this.checkBoxPassword.Checked = false;
			}
		}

		private void EnableDownloadOptions()
		{
			if (this.xDevice == null)
			{
				Trace.WriteLineIf(DownloadFormTraceSwitch.TraceWarning, "Error : device element not set.");
				return;
			}

			// Parsing XML device file to get values
            ElveRo.PG5.XMLTools.DevTool.xDeviceRoot = xDevice;
            // Without the property the designer state is kept, with all three boxes enabled.
            if (!DevTool.IsPropertyDefined("this", "this", "system", "downloadoptionenabled")) 
			{
				Trace.WriteLineIf(DownloadFormTraceSwitch.TraceVerbose, "Verbose :  property 'downloadoptionenabled' not defined, all option will be enabled.");
				return;
			}

            // The value names the boxes that stay enabled, for example "sbuspassword" enables
            // communication and password only. An unknown value enables all three and logs a
            // warning.
            switch (DevTool.GetStringProperty("this", "this", "system", "downloadoptionenabled"))
			{
				case "memalloc":
					this.checkBoxMemoryAllocation.Enabled	= true;
					this.checkBoxCommunication.Enabled		= false;
					this.checkBoxPassword.Enabled			= false;
					break;
				case "memallocsbus":
					this.checkBoxMemoryAllocation.Enabled	= true;
					this.checkBoxCommunication.Enabled		= true;
					this.checkBoxPassword.Enabled			= false;
					break;
				case "memallocsbuspassword":
					this.checkBoxMemoryAllocation.Enabled	= true;
					this.checkBoxCommunication.Enabled		= true;
					this.checkBoxPassword.Enabled			= true;
					break;
				case "sbus":
					this.checkBoxMemoryAllocation.Enabled	= false;
					this.checkBoxCommunication.Enabled		= true;
					this.checkBoxPassword.Enabled			= false;
					break;
				case "sbuspassword":
					this.checkBoxMemoryAllocation.Enabled	= false;
					this.checkBoxCommunication.Enabled		= true;
					this.checkBoxPassword.Enabled			= true;
					break;
				case "password":
					this.checkBoxMemoryAllocation.Enabled	= false;
					this.checkBoxCommunication.Enabled		= false;
					this.checkBoxPassword.Enabled			= true;
					break;
				default:
					this.checkBoxMemoryAllocation.Enabled	= true;
					this.checkBoxCommunication.Enabled		= true;
					this.checkBoxPassword.Enabled			= true;
					Trace.WriteLineIf(DownloadFormTraceSwitch.TraceWarning, "Warning :  Property 'downloadoptionenabled' as an invalid value.");
					break;
			}
		}

		#region Language management

		public void SetLanguage()
		{
			// The manager is created on the first call and reused by later calls.
			if (this.languageManager == null) this.languageManager = new LanguageManager(this);				

			this.languageManager.SetControlLanguage(this);
		}

		#endregion



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components holds timerClose, so disposing it also disposes the timer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadForm));
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonDownload = new System.Windows.Forms.Button();
            this.labelDeviceFileName = new System.Windows.Forms.Label();
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.checkBoxPassword = new System.Windows.Forms.CheckBox();
            this.checkBoxCommunication = new System.Windows.Forms.CheckBox();
            this.checkBoxMemoryAllocation = new System.Windows.Forms.CheckBox();
            this.labelDownloadOn = new System.Windows.Forms.Label();
            this.timerClose = new System.Windows.Forms.Timer(this.components);
            this.richTextBoxDeviceFileName = new System.Windows.Forms.TextBox();
            this.richTextBoxDownloadOn = new System.Windows.Forms.TextBox();
            this.groupBoxIOHandling = new System.Windows.Forms.GroupBox();
            this.labelWarning = new System.Windows.Forms.Label();
            this.labelIOHandlingWarning = new System.Windows.Forms.Label();
            this.checkBoxZipSaidev = new System.Windows.Forms.CheckBox();
            this.groupBoxSettings.SuspendLayout();
            this.groupBoxIOHandling.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonHelp.Location = new System.Drawing.Point(12, 342);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(75, 23);
            this.buttonHelp.TabIndex = 8;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(407, 342);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            // 
            // buttonDownload
            // 
            this.buttonDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDownload.Location = new System.Drawing.Point(326, 342);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(75, 23);
            this.buttonDownload.TabIndex = 0;
            this.buttonDownload.Text = "Download";
            this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
            // 
            // labelDeviceFileName
            // 
            this.labelDeviceFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDeviceFileName.Location = new System.Drawing.Point(11, 12);
            this.labelDeviceFileName.Name = "labelDeviceFileName";
            this.labelDeviceFileName.Size = new System.Drawing.Size(476, 13);
            this.labelDeviceFileName.TabIndex = 2;
            this.labelDeviceFileName.Text = "Device configuration file name:";
            // 
            // groupBoxSettings
            // 
            this.groupBoxSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSettings.Controls.Add(this.checkBoxZipSaidev);
            this.groupBoxSettings.Controls.Add(this.checkBoxPassword);
            this.groupBoxSettings.Controls.Add(this.checkBoxCommunication);
            this.groupBoxSettings.Controls.Add(this.checkBoxMemoryAllocation);
            this.groupBoxSettings.Location = new System.Drawing.Point(12, 106);
            this.groupBoxSettings.Name = "groupBoxSettings";
            this.groupBoxSettings.Size = new System.Drawing.Size(470, 117);
            this.groupBoxSettings.TabIndex = 6;
            this.groupBoxSettings.TabStop = false;
            this.groupBoxSettings.Text = "Which settings";
            // 
            // checkBoxPassword
            // 
            this.checkBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxPassword.Location = new System.Drawing.Point(14, 65);
            this.checkBoxPassword.Name = "checkBoxPassword";
            this.checkBoxPassword.Size = new System.Drawing.Size(435, 17);
            this.checkBoxPassword.TabIndex = 2;
            this.checkBoxPassword.Text = "Password";
            this.checkBoxPassword.UseVisualStyleBackColor = true;
            // 
            // checkBoxCommunication
            // 
            this.checkBoxCommunication.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxCommunication.Checked = true;
            this.checkBoxCommunication.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxCommunication.Location = new System.Drawing.Point(14, 43);
            this.checkBoxCommunication.Name = "checkBoxCommunication";
            this.checkBoxCommunication.Size = new System.Drawing.Size(435, 17);
            this.checkBoxCommunication.TabIndex = 1;
            this.checkBoxCommunication.Text = "S-Bus, Serial, Modem, Profi-S-Bus, TCP/IP, Gateway, Options";
            this.checkBoxCommunication.UseVisualStyleBackColor = true;
            // 
            // checkBoxMemoryAllocation
            // 
            this.checkBoxMemoryAllocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxMemoryAllocation.Location = new System.Drawing.Point(14, 21);
            this.checkBoxMemoryAllocation.Name = "checkBoxMemoryAllocation";
            this.checkBoxMemoryAllocation.Size = new System.Drawing.Size(435, 17);
            this.checkBoxMemoryAllocation.TabIndex = 0;
            this.checkBoxMemoryAllocation.Text = "Memory Allocation - the user program is deleted";
            this.checkBoxMemoryAllocation.UseVisualStyleBackColor = true;
            // 
            // labelDownloadOn
            // 
            this.labelDownloadOn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDownloadOn.Location = new System.Drawing.Point(11, 57);
            this.labelDownloadOn.Name = "labelDownloadOn";
            this.labelDownloadOn.Size = new System.Drawing.Size(476, 19);
            this.labelDownloadOn.TabIndex = 4;
            this.labelDownloadOn.Text = "Download to:";
            // 
            // timerClose
            // 
            this.timerClose.Interval = 500;
            this.timerClose.Tick += new System.EventHandler(this.timerClose_Tick);
            // 
            // richTextBoxDeviceFileName
            // 
            this.richTextBoxDeviceFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxDeviceFileName.Location = new System.Drawing.Point(12, 29);
            this.richTextBoxDeviceFileName.Name = "richTextBoxDeviceFileName";
            this.richTextBoxDeviceFileName.ReadOnly = true;
            this.richTextBoxDeviceFileName.Size = new System.Drawing.Size(470, 20);
            this.richTextBoxDeviceFileName.TabIndex = 3;
            // 
            // richTextBoxDownloadOn
            // 
            this.richTextBoxDownloadOn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxDownloadOn.Location = new System.Drawing.Point(12, 74);
            this.richTextBoxDownloadOn.Name = "richTextBoxDownloadOn";
            this.richTextBoxDownloadOn.ReadOnly = true;
            this.richTextBoxDownloadOn.Size = new System.Drawing.Size(470, 20);
            this.richTextBoxDownloadOn.TabIndex = 5;
            // 
            // groupBoxIOHandling
            // 
            this.groupBoxIOHandling.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxIOHandling.Controls.Add(this.labelWarning);
            this.groupBoxIOHandling.Controls.Add(this.labelIOHandlingWarning);
            this.groupBoxIOHandling.Location = new System.Drawing.Point(12, 235);
            this.groupBoxIOHandling.Name = "groupBoxIOHandling";
            this.groupBoxIOHandling.Size = new System.Drawing.Size(470, 90);
            this.groupBoxIOHandling.TabIndex = 7;
            this.groupBoxIOHandling.TabStop = false;
            this.groupBoxIOHandling.Text = "Input/Output handling";
            // 
            // labelWarning
            // 
            this.labelWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelWarning.ForeColor = System.Drawing.Color.Red;
            this.labelWarning.Location = new System.Drawing.Point(15, 23);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Size = new System.Drawing.Size(77, 22);
            this.labelWarning.TabIndex = 0;
            this.labelWarning.Text = "Warning :";
            // 
            // labelIOHandlingWarning
            // 
            this.labelIOHandlingWarning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelIOHandlingWarning.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelIOHandlingWarning.Location = new System.Drawing.Point(98, 23);
            this.labelIOHandlingWarning.Name = "labelIOHandlingWarning";
            this.labelIOHandlingWarning.Size = new System.Drawing.Size(355, 52);
            this.labelIOHandlingWarning.TabIndex = 1;
            this.labelIOHandlingWarning.Text = "The defined input/output configuration will be downloaded with the user program u" +
                "sing the \'Download Program\' command of the Project Manager.";
            // 
            // checkBoxZipSaidev
            // 
            this.checkBoxZipSaidev.Checked = true;
            this.checkBoxZipSaidev.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxZipSaidev.Location = new System.Drawing.Point(14, 88);
            this.checkBoxZipSaidev.Name = "checkBoxZipSaidev";
            this.checkBoxZipSaidev.Size = new System.Drawing.Size(435, 17);
            this.checkBoxZipSaidev.TabIndex = 3;
            this.checkBoxZipSaidev.Text = "Download zipped copy of the configuration file, see Help";
            this.checkBoxZipSaidev.UseVisualStyleBackColor = true;
            // 
            // DownloadForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(494, 375);
            this.Controls.Add(this.groupBoxIOHandling);
            this.Controls.Add(this.richTextBoxDownloadOn);
            this.Controls.Add(this.richTextBoxDeviceFileName);
            this.Controls.Add(this.labelDownloadOn);
            this.Controls.Add(this.groupBoxSettings);
            this.Controls.Add(this.labelDeviceFileName);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonDownload);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Download Device Settings";
            this.Load += new System.EventHandler(this.DownloadForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DownloadForm_HelpRequested);
            this.groupBoxSettings.ResumeLayout(false);
            this.groupBoxIOHandling.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonDownload;
		private System.Windows.Forms.Label labelDeviceFileName;
		private System.Windows.Forms.GroupBox groupBoxSettings;
		private System.Windows.Forms.CheckBox checkBoxPassword;
		private System.Windows.Forms.CheckBox checkBoxCommunication;
		private System.Windows.Forms.CheckBox checkBoxMemoryAllocation;
		private System.Windows.Forms.Label labelDownloadOn;
		private System.Windows.Forms.Timer timerClose;
		private System.Windows.Forms.TextBox richTextBoxDeviceFileName;
		private System.Windows.Forms.TextBox richTextBoxDownloadOn;
		private System.Windows.Forms.GroupBox groupBoxIOHandling;
		private System.Windows.Forms.Label labelIOHandlingWarning;
		private System.Windows.Forms.Label labelWarning;
        private System.Windows.Forms.CheckBox checkBoxZipSaidev;
	}
}
