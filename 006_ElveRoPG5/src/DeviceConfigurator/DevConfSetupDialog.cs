/*
 * Print setup dialog that loads the font name and the property-printing choice from
 * SpecificSettings into a font editor and three radio buttons when the form loads. It writes them
 * back when OK is clicked, then hands on to the base OK handler.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using Infragistics.Win;


using Infragistics.Win.UltraWinEditors;






namespace ElveRo.PG5.DeviceConfigurator
{
	internal class DevConfSetupDialog : SetupDialogBase
	{
        private const string sHELPTOPIC_CONTENTS = "TPC_DC_PrintSettingsContent";

		private System.Windows.Forms.Label labelConfigurationFont;
        private Label labelPrintProperties;
        private RadioButton BtnPrintNoProperties;
        private RadioButton BtnPrintOnlyEnabledProperties;
        private RadioButton BtnPrintAllProperties;
        private Label labelPrintFont;
        private Label labelDeviceCardModuleProperties;
        private Label labPrintFont;
        private UltraFontNameEditor ultraFontNameEditor1;
		

		public DevConfSetupDialog()
		{
            // The controls are built before SetLanguage runs.
            InitializeComponent();
            SetLanguage();
		}

		/// <summary>
        /// This method is used to control the initial display of the controls located within 
		/// the dialog.
		/// </summary>
		private void DisplaySpecificSettings()
		{
            ultraFontNameEditor1.Text = SpecificSettings.FontName;
            // All-properties is checked first as the default. The buttons share panel1, so
            // checking another one unchecks it, while setting one to false changes nothing. With
            // HideDisabled false and HideProperties true, only no-properties ends up checked. If
            // both flags are true, the later line wins.
            BtnPrintAllProperties.Checked = true;

            BtnPrintOnlyEnabledProperties.Checked = SpecificSettings.HideDisabled;
            BtnPrintNoProperties.Checked =SpecificSettings.HideProperties;
		}

		private void EditorPageSetup_Load(object sender, System.EventArgs e)
		{
			DisplaySpecificSettings();
		}

		/// <summary>
		/// Store the modified settings so they will be displayed next time the 
		/// printDialog is invoked
		/// </summary>
        protected override void btn_Ok_Click(object sender, EventArgs e)
		{
            SpecificSettings.FontName = this.ultraFontNameEditor1.Text;
            // The three buttons map onto two flags, so all-properties is stored as both flags
            // false.
            SpecificSettings.HideDisabled = BtnPrintOnlyEnabledProperties.Checked;
            SpecificSettings.HideProperties = BtnPrintNoProperties.Checked;
			

            base.btn_Ok_Click(sender, e);
		}



        protected override void ShowHelpOnContents()
        {
            helpManager.ShowTopic(this, sHELPTOPIC_CONTENTS);
        }



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            base.Dispose(disposing);
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelConfigurationFont = new System.Windows.Forms.Label();
            this.labelPrintProperties = new System.Windows.Forms.Label();
            this.BtnPrintAllProperties = new System.Windows.Forms.RadioButton();
            this.BtnPrintOnlyEnabledProperties = new System.Windows.Forms.RadioButton();
            this.BtnPrintNoProperties = new System.Windows.Forms.RadioButton();
            this.labelPrintFont = new System.Windows.Forms.Label();
            this.labelDeviceCardModuleProperties = new System.Windows.Forms.Label();
            this.labPrintFont = new System.Windows.Forms.Label();
            this.ultraFontNameEditor1 = new Infragistics.Win.UltraWinEditors.UltraFontNameEditor();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraFontNameEditor1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ultraFontNameEditor1);
            this.panel1.Controls.Add(this.BtnPrintNoProperties);
            this.panel1.Controls.Add(this.BtnPrintOnlyEnabledProperties);
            this.panel1.Controls.Add(this.BtnPrintAllProperties);
            this.panel1.Controls.Add(this.labelPrintProperties);
            this.panel1.Controls.Add(this.labelConfigurationFont);
            this.panel1.Size = new System.Drawing.Size(314, 228);
            // 
            // labelConfigurationFont
            // 
            this.labelConfigurationFont.AutoSize = true;
            this.labelConfigurationFont.Location = new System.Drawing.Point(10, 108);
            this.labelConfigurationFont.Name = "labelConfigurationFont";
            this.labelConfigurationFont.Size = new System.Drawing.Size(148, 13);
            this.labelConfigurationFont.TabIndex = 8;
            this.labelConfigurationFont.Text = "Device Configurator print font:";
            //
            // labelPrintProperties
            //
            this.labelPrintProperties.AutoSize = true;
            this.labelPrintProperties.Location = new System.Drawing.Point(10, 9);
            this.labelPrintProperties.Name = "labelPrintProperties";
            this.labelPrintProperties.Size = new System.Drawing.Size(183, 13);
            this.labelPrintProperties.TabIndex = 10;
            this.labelPrintProperties.Text = "Device, cards and module properties:";
            // 
            // BtnPrintAllProperties
            // 
            this.BtnPrintAllProperties.AutoSize = true;
            this.BtnPrintAllProperties.Location = new System.Drawing.Point(56, 29);
            this.BtnPrintAllProperties.Name = "BtnPrintAllProperties";
            this.BtnPrintAllProperties.Size = new System.Drawing.Size(108, 17);
            this.BtnPrintAllProperties.TabIndex = 13;
            this.BtnPrintAllProperties.TabStop = true;
            this.BtnPrintAllProperties.Text = "Print all properties";
            this.BtnPrintAllProperties.UseVisualStyleBackColor = true;
            // 
            // BtnPrintOnlyEnabledProperties
            // 
            this.BtnPrintOnlyEnabledProperties.AutoSize = true;
            this.BtnPrintOnlyEnabledProperties.Location = new System.Drawing.Point(56, 52);
            this.BtnPrintOnlyEnabledProperties.Name = "BtnPrintOnlyEnabledProperties";
            this.BtnPrintOnlyEnabledProperties.Size = new System.Drawing.Size(158, 17);
            this.BtnPrintOnlyEnabledProperties.TabIndex = 13;
            this.BtnPrintOnlyEnabledProperties.TabStop = true;
            this.BtnPrintOnlyEnabledProperties.Text = "Print only enabled properties";
            this.BtnPrintOnlyEnabledProperties.UseVisualStyleBackColor = true;
            // 
            // BtnPrintNoProperties
            // 
            this.BtnPrintNoProperties.AutoSize = true;
            this.BtnPrintNoProperties.Location = new System.Drawing.Point(56, 75);
            this.BtnPrintNoProperties.Name = "BtnPrintNoProperties";
            this.BtnPrintNoProperties.Size = new System.Drawing.Size(129, 17);
            this.BtnPrintNoProperties.TabIndex = 13;
            this.BtnPrintNoProperties.TabStop = true;
            this.BtnPrintNoProperties.Text = "Do not print properties";
            this.BtnPrintNoProperties.UseVisualStyleBackColor = true;
            // 
            // labelPrintFont
            // 
            this.labelPrintFont.AutoSize = true;
            this.labelPrintFont.Location = new System.Drawing.Point(10, 9);
            this.labelPrintFont.Name = "labelPrintFont";
            this.labelPrintFont.Size = new System.Drawing.Size(183, 13);
            this.labelPrintFont.TabIndex = 10;
            this.labelPrintFont.Text = "Device, cards and module properties:";
            // 
            // labelDeviceCardModuleProperties
            // 
            this.labelDeviceCardModuleProperties.AutoSize = true;
            this.labelDeviceCardModuleProperties.Location = new System.Drawing.Point(10, 108);
            this.labelDeviceCardModuleProperties.Name = "labelDeviceCardModuleProperties";
            this.labelDeviceCardModuleProperties.Size = new System.Drawing.Size(155, 13);
            this.labelDeviceCardModuleProperties.TabIndex = 8;
            this.labelDeviceCardModuleProperties.Text = "Device configuration print front:";
            // 
            // labPrintFont
            // 
            this.labPrintFont.AutoSize = true;
            this.labPrintFont.Location = new System.Drawing.Point(10, 108);
            this.labPrintFont.Name = "labPrintFont";
            this.labPrintFont.Size = new System.Drawing.Size(155, 13);
            this.labPrintFont.TabIndex = 8;
            this.labPrintFont.Text = "Device configuration print front:";
            //
            // ultraFontNameEditor1
            //
            this.ultraFontNameEditor1.Location = new System.Drawing.Point(48, 130);
            this.ultraFontNameEditor1.Name = "ultraFontNameEditor1";
            this.ultraFontNameEditor1.Size = new System.Drawing.Size(218, 21);
            this.ultraFontNameEditor1.TabIndex = 14;
            // 
            // DevConfSetupDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(376, 432);
            this.Name = "DevConfSetupDialog";
            this.Text = "Print Setup";
            this.Load += new System.EventHandler(this.EditorPageSetup_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraFontNameEditor1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
