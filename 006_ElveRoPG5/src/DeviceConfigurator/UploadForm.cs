/*
 * Modal dialog that shows the device configuration file to be replaced and the online channel to
 * upload from, then hands the upload to an UpDownloadManager and reports the outcome to its
 * caller. The constructor stores the paths, the original document and the object manager, then
 * translates the controls. Clicking Upload disables the buttons, runs the upload with the chosen
 * IO-handling option, and turns the integer result into a closing dialog result, an error message
 * or a retry. After an OK result the caller reads DeviceDocument, DBXUploaded and
 * UploadIOHandling.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using ElveRo.PG5;
using ElveRo.PG5.ConfigurationConversion;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.UpDownloadManagement;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.HelpManagement;
#endregion


namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Dialog that uploads the device settings.
	/// </summary>
	public class UploadForm : System.Windows.Forms.Form, ILanguage
	{
		#region Fields

		private string sIniDeviceFilePath;
		private string sSCFGDevicePath;
		private string sInfoDeviceFilePath;
		private string sXlmDeviceFilePath;
		private UpDownloadManager uploadManager;
		private LanverexObjectManager objectManager;
		private LanguageManager languageManager;
		private DevDocument deviceDocument;
		private DevDocument originalDeviceDocument;
		/// <summary>
		/// Set to true only for result code 0. It stays false for -9 and for every other outcome.
		/// </summary>
		private bool bDBXUploaded;
		private HelpManager helpManager;
		private const string sHELPTOPIC = "TPC_UploadForm";

		public static TraceSwitch UploadFormTraceSwitch = new TraceSwitch("UploadFormTraceSwitch", "Trace switch for the upload form");

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelUploadOn;
		private System.Windows.Forms.Label labelDeviceFileName;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonUpload;
		private System.Windows.Forms.TextBox richTextBoxDeviceFileName;
		private System.Windows.Forms.TextBox richTextBoxUploadOn;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.GroupBox groupBoxIOHandling;
		private System.Windows.Forms.RadioButton radioButtonKeepCurrentIOHanling;
		public System.Windows.Forms.RadioButton radioButtonUploadIOhandling;

		#endregion

		#region Constructor & Destructor

        /// <summary>
        /// originalDocument must not be null, because its FilePath is read here. SetLanguage runs
        /// after InitializeComponent so that the controls it translates already exist.
        /// </summary>
        public UploadForm(string sIniDeviceFilePath, DevDocument originalDocument,  string sSCFGDevicePath, string sInfoDeviceFilePath, LanverexObjectManager objectManager)
		{
            InitializeComponent();

            this.sInfoDeviceFilePath = sInfoDeviceFilePath;
            this.sSCFGDevicePath = sSCFGDevicePath;
            this.sIniDeviceFilePath = sIniDeviceFilePath;
            this.originalDeviceDocument = originalDocument;
            // The path shown in the read-only file name box comes from the original document, not
            // from the ini or info paths.
            this.sXlmDeviceFilePath = originalDocument.FilePath;
            this.objectManager = objectManager;
            this.uploadManager = new UpDownloadManager();
            this.SetLanguage();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploadForm));
			this.labelUploadOn = new System.Windows.Forms.Label();
			this.labelDeviceFileName = new System.Windows.Forms.Label();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonUpload = new System.Windows.Forms.Button();
			this.richTextBoxDeviceFileName = new System.Windows.Forms.TextBox();
			this.richTextBoxUploadOn = new System.Windows.Forms.TextBox();
			this.labelDescription = new System.Windows.Forms.Label();
			this.groupBoxIOHandling = new System.Windows.Forms.GroupBox();
			this.radioButtonKeepCurrentIOHanling = new System.Windows.Forms.RadioButton();
			this.radioButtonUploadIOhandling = new System.Windows.Forms.RadioButton();
			this.groupBoxIOHandling.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelUploadOn
			// 
			this.labelUploadOn.AutoSize = true;
			this.labelUploadOn.Location = new System.Drawing.Point(13, 98);
			this.labelUploadOn.Name = "labelUploadOn";
			this.labelUploadOn.Size = new System.Drawing.Size(67, 13);
			this.labelUploadOn.TabIndex = 12;
			this.labelUploadOn.Text = "Upload from:";
			// 
			// labelDeviceFileName
			// 
			this.labelDeviceFileName.AutoSize = true;
			this.labelDeviceFileName.Location = new System.Drawing.Point(14, 54);
			this.labelDeviceFileName.Name = "labelDeviceFileName";
			this.labelDeviceFileName.Size = new System.Drawing.Size(153, 13);
			this.labelDeviceFileName.TabIndex = 11;
			this.labelDeviceFileName.Text = "Device configuration file name:";
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonHelp.Location = new System.Drawing.Point(13, 270);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 7;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(390, 270);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonUpload
			// 
			this.buttonUpload.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonUpload.Location = new System.Drawing.Point(310, 270);
			this.buttonUpload.Name = "buttonUpload";
			this.buttonUpload.Size = new System.Drawing.Size(75, 23);
			this.buttonUpload.TabIndex = 0;
			this.buttonUpload.Text = "Upload";
			this.buttonUpload.Click += new System.EventHandler(this.buttonUpload_Click);
			// 
			// richTextBoxDeviceFileName
			// 
			this.richTextBoxDeviceFileName.Location = new System.Drawing.Point(15, 71);
			this.richTextBoxDeviceFileName.Name = "richTextBoxDeviceFileName";
			this.richTextBoxDeviceFileName.ReadOnly = true;
			this.richTextBoxDeviceFileName.Size = new System.Drawing.Size(445, 20);
			this.richTextBoxDeviceFileName.TabIndex = 2;
			// 
			// richTextBoxUploadOn
			// 
			this.richTextBoxUploadOn.Location = new System.Drawing.Point(15, 115);
			this.richTextBoxUploadOn.Name = "richTextBoxUploadOn";
			this.richTextBoxUploadOn.ReadOnly = true;
			this.richTextBoxUploadOn.Size = new System.Drawing.Size(445, 20);
			this.richTextBoxUploadOn.TabIndex = 3;
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(12, 17);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(447, 38);
			this.labelDescription.TabIndex = 10;
			this.labelDescription.Text = "Upload hardware settings: device type, memory and communication settings.";
			// 
			// groupBoxIOHandling
			// 
			this.groupBoxIOHandling.Controls.Add(this.radioButtonKeepCurrentIOHanling);
			this.groupBoxIOHandling.Controls.Add(this.radioButtonUploadIOhandling);
			this.groupBoxIOHandling.Location = new System.Drawing.Point(12, 155);
			this.groupBoxIOHandling.Name = "groupBoxIOHandling";
			this.groupBoxIOHandling.Size = new System.Drawing.Size(447, 90);
			this.groupBoxIOHandling.TabIndex = 4;
			this.groupBoxIOHandling.TabStop = false;
			this.groupBoxIOHandling.Text = "Input/Output handling";
			// 
			// radioButtonKeepCurrentIOHanling
			// 
			this.radioButtonKeepCurrentIOHanling.Location = new System.Drawing.Point(20, 45);
			this.radioButtonKeepCurrentIOHanling.Name = "radioButtonKeepCurrentIOHanling";
			this.radioButtonKeepCurrentIOHanling.Size = new System.Drawing.Size(403, 39);
			this.radioButtonKeepCurrentIOHanling.TabIndex = 6;
			this.radioButtonKeepCurrentIOHanling.TabStop = true;
			this.radioButtonKeepCurrentIOHanling.Text = "Keep the current defined IO settings and media mapping - if possible";
			this.radioButtonKeepCurrentIOHanling.UseVisualStyleBackColor = true;
			// 
			// radioButtonUploadIOhandling
			// 
			this.radioButtonUploadIOhandling.AutoSize = true;
			this.radioButtonUploadIOhandling.Checked = true;
			this.radioButtonUploadIOhandling.Location = new System.Drawing.Point(20, 22);
			this.radioButtonUploadIOhandling.Name = "radioButtonUploadIOhandling";
			this.radioButtonUploadIOhandling.Size = new System.Drawing.Size(225, 17);
			this.radioButtonUploadIOhandling.TabIndex = 5;
			this.radioButtonUploadIOhandling.TabStop = true;
			this.radioButtonUploadIOhandling.Text = "Upload the IO settings and media mapping";
			this.radioButtonUploadIOhandling.UseVisualStyleBackColor = true;
			// 
			// UploadForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(477, 304);
			this.Controls.Add(this.groupBoxIOHandling);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.richTextBoxUploadOn);
			this.Controls.Add(this.richTextBoxDeviceFileName);
			this.Controls.Add(this.labelUploadOn);
			this.Controls.Add(this.labelDeviceFileName);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonUpload);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UploadForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "UploadForm";
			this.Load += new System.EventHandler(this.UploadForm_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.UploadForm_HelpRequested);
			this.groupBoxIOHandling.ResumeLayout(false);
			this.groupBoxIOHandling.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion


		#region Form controls methods

        /// <summary>
        /// Outcomes by result code: 0 and -9 close the dialog with OK, 28 reopens the buttons
        /// silently, and other positive codes show an error and allow a retry. Other negative codes
        /// show an error and close the dialog with Cancel.
        /// </summary>
        private void buttonUpload_Click(object sender, System.EventArgs e)
        {
            // The buttons stay disabled unless the result code lets the user try again.
            this.SetButtonsStatus(false);

            DevDocument newDocument;

            // Passes this form as the owner and a help manager that may still be null. The last
            // argument tells the upload whether to take the device's IO settings and media
            // mapping.
            int nResult = this.uploadManager.UploadDeviceSettingsAndIOHandlingDBx(this.sIniDeviceFilePath, this.objectManager, this, this.helpManager, out newDocument, this.originalDeviceDocument, this.sSCFGDevicePath, this.sInfoDeviceFilePath, true, this.radioButtonUploadIOhandling.Checked);
            if(nResult == 0)
            {
                this.DialogResult = DialogResult.OK;


                this.deviceDocument = newDocument;
                this.bDBXUploaded = true;
                return;
            }
            else if (nResult == -9)
            {
                this.DialogResult = DialogResult.OK;
                this.deviceDocument = newDocument;
                this.bDBXUploaded = false;
                return;
            }
            else if(nResult == 28)
            {
                this.SetButtonsStatus(true);
                return;
            }


            // The message key is built from the code, so 5 looks up "@UpDownload_Error_5". The
            // dialog stays open for another attempt.
            if (nResult > 0)
            {
                string sMessage;
                sMessage = this.languageManager.GetMessage("@UpDownload_Error_" + nResult.ToString());
                this.languageManager.Show(this, sMessage, nResult.ToString(), "@Upload", MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.SetButtonsStatus(true);
                return;
            }
            else
            {
                string sMessage;
                sMessage = this.languageManager.GetMessage("@UpDownload_Error_" + nResult.ToString());
                this.languageManager.Show(this, sMessage, nResult.ToString(), "@Upload", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Setting DialogResult closes the modal form, so the buttons are not re-enabled on
                // this path.
                this.DialogResult = DialogResult.Cancel;
            }            
        }


		private void UploadForm_Load(object sender, System.EventArgs e)
		{
			this.richTextBoxDeviceFileName.Text = this.sXlmDeviceFilePath;
			// The channel text is read from the device ini file each time the form loads.
			this.richTextBoxUploadOn.Text = SPM5hwInfo.GetOnlineChannel(this.sIniDeviceFilePath);
		}


		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
            if (this.helpManager == null)
            {
                return;
            }
            this.helpManager.ShowTopic(this, UploadForm.sHELPTOPIC);

		}


        /// <summary>
        /// Without a help manager the event is left unhandled, so F1 help can pass on to the
        /// parent.
        /// </summary>
        private void UploadForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (this.helpManager == null)
            {
                return;
            }

            this.helpManager.ShowTopic(this, UploadForm.sHELPTOPIC);
            hlpevent.Handled = true;
        }


		#endregion

        #region Properties

        /// <summary>
        /// Null until an upload ends with code 0 or -9.
        /// </summary>
        public DevDocument DeviceDocument
        {
            get
            {
                return this.deviceDocument;
            }
        }


        /// <summary>
        /// Reads the radio button live, so it reflects the user's last choice even after the dialog
        /// closes.
        /// </summary>
        public bool UploadIOHandling
        {
            get
            {
                return this.radioButtonUploadIOhandling.Checked;
            }
        }

        public bool DBXUploaded
        {
            get { return this.bDBXUploaded; }
        }


        /// <summary>
        /// Write-only. The caller must set it before showing the dialog for help to work.
        /// </summary>
        public HelpManager HelpManager
        {
            set
            {
                this.helpManager = value;
            }
        }
        #endregion


        #region ILanguage Members
        /// <summary>
        /// The language manager is created once, so later calls reuse it and only translate the
        /// controls again.
        /// </summary>
        public void SetLanguage()
        {
            if (this.languageManager == null)
            {
                this.languageManager = new LanguageManager(this);

            }

            // Translate all the control in the form	
            this.languageManager.SetControlLanguage(this);
        }
        #endregion

        private void SetButtonsStatus(bool bEnabled)
        {
            this.buttonCancel.Enabled = bEnabled;
            this.buttonHelp.Enabled = bEnabled;
            this.buttonUpload.Enabled = bEnabled;
        }

    }
}
