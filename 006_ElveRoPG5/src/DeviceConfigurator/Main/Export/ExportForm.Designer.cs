namespace ElveRo.PG5.DeviceConfigurator.Main.Export
{
    partial class ExportForm
    {
        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.textFilePath = new System.Windows.Forms.TextBox();
            this.btSearchFile = new System.Windows.Forms.Button();
            this.lbFilePath = new System.Windows.Forms.Label();
            this.grpOptions = new System.Windows.Forms.GroupBox();
            this.chkMemory = new System.Windows.Forms.CheckBox();
            this.chkTags = new System.Windows.Forms.CheckBox();
            this.chkComments = new System.Windows.Forms.CheckBox();
            this.chkAddresses = new System.Windows.Forms.CheckBox();
            this.chkIOSymbols = new System.Windows.Forms.CheckBox();
            this.btCancel = new System.Windows.Forms.Button();
            this.btExport = new System.Windows.Forms.Button();
            this.btHelp = new System.Windows.Forms.Button();
            this.grpOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // textFilePath
            // 
            this.textFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textFilePath.Location = new System.Drawing.Point(10, 29);
            this.textFilePath.Name = "textFilePath";
            this.textFilePath.ReadOnly = true;
            this.textFilePath.Size = new System.Drawing.Size(361, 20);
            this.textFilePath.TabIndex = 0;
            // 
            // btSearchFile
            // 
            this.btSearchFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btSearchFile.Location = new System.Drawing.Point(378, 27);
            this.btSearchFile.Name = "btSearchFile";
            this.btSearchFile.Size = new System.Drawing.Size(27, 23);
            this.btSearchFile.TabIndex = 1;
            this.btSearchFile.Text = ">";
            this.btSearchFile.UseVisualStyleBackColor = true;
            this.btSearchFile.Click += new System.EventHandler(this.btSearchFile_Click);
            // 
            // lbFilePath
            // 
            this.lbFilePath.AutoSize = true;
            this.lbFilePath.Location = new System.Drawing.Point(7, 13);
            this.lbFilePath.Name = "lbFilePath";
            this.lbFilePath.Size = new System.Drawing.Size(90, 13);
            this.lbFilePath.TabIndex = 2;
            this.lbFilePath.Text = "Export File Name:";
            // 
            // grpOptions
            // 
            this.grpOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.grpOptions.Controls.Add(this.chkMemory);
            this.grpOptions.Controls.Add(this.chkTags);
            this.grpOptions.Controls.Add(this.chkComments);
            this.grpOptions.Controls.Add(this.chkAddresses);
            this.grpOptions.Controls.Add(this.chkIOSymbols);
            this.grpOptions.Location = new System.Drawing.Point(10, 56);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(395, 134);
            this.grpOptions.TabIndex = 2;
            this.grpOptions.TabStop = false;
            this.grpOptions.Text = "Options";
            // 
            // chkMemory
            // 
            this.chkMemory.AutoSize = true;
            this.chkMemory.Location = new System.Drawing.Point(17, 26);
            this.chkMemory.Name = "chkMemory";
            this.chkMemory.Size = new System.Drawing.Size(139, 17);
            this.chkMemory.TabIndex = 4;
            this.chkMemory.Text = "Export Memory Modules";
            this.chkMemory.UseVisualStyleBackColor = true;
            // 
            // chkTags
            // 
            this.chkTags.AutoSize = true;
            this.chkTags.Location = new System.Drawing.Point(35, 105);
            this.chkTags.Name = "chkTags";
            this.chkTags.Size = new System.Drawing.Size(134, 17);
            this.chkTags.TabIndex = 3;
            this.chkTags.Text = "Export IO Symbol Tags";
            this.chkTags.UseVisualStyleBackColor = true;
            // 
            // chkComments
            // 
            this.chkComments.AutoSize = true;
            this.chkComments.Location = new System.Drawing.Point(35, 87);
            this.chkComments.Name = "chkComments";
            this.chkComments.Size = new System.Drawing.Size(159, 17);
            this.chkComments.TabIndex = 2;
            this.chkComments.Text = "Export IO Symbol Comments";
            this.chkComments.UseVisualStyleBackColor = true;
            // 
            // chkAddresses
            // 
            this.chkAddresses.AutoSize = true;
            this.chkAddresses.Location = new System.Drawing.Point(35, 69);
            this.chkAddresses.Name = "chkAddresses";
            this.chkAddresses.Size = new System.Drawing.Size(159, 17);
            this.chkAddresses.TabIndex = 1;
            this.chkAddresses.Text = "Export IO Symbol Addresses";
            this.chkAddresses.UseVisualStyleBackColor = true;
            // 
            // chkIOSymbols
            // 
            this.chkIOSymbols.AutoSize = true;
            this.chkIOSymbols.Location = new System.Drawing.Point(17, 49);
            this.chkIOSymbols.Name = "chkIOSymbols";
            this.chkIOSymbols.Size = new System.Drawing.Size(154, 17);
            this.chkIOSymbols.TabIndex = 0;
            this.chkIOSymbols.Text = "Export IO Symobl Definition";
            this.chkIOSymbols.UseVisualStyleBackColor = true;
            this.chkIOSymbols.CheckedChanged += new System.EventHandler(this.chkIOSymbols_CheckedChanged);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(330, 196);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 4;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btExport
            // 
            this.btExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btExport.Location = new System.Drawing.Point(249, 196);
            this.btExport.Name = "btExport";
            this.btExport.Size = new System.Drawing.Size(75, 23);
            this.btExport.TabIndex = 3;
            this.btExport.Text = "Export";
            this.btExport.UseVisualStyleBackColor = true;
            this.btExport.Click += new System.EventHandler(this.btExport_Click);
            // 
            // btHelp
            // 
            this.btHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btHelp.Location = new System.Drawing.Point(10, 196);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new System.Drawing.Size(75, 23);
            this.btHelp.TabIndex = 5;
            this.btHelp.Text = "Help";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // ExportForm
            // 
            this.AcceptButton = this.btExport;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(414, 226);
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.btExport);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.grpOptions);
            this.Controls.Add(this.btSearchFile);
            this.Controls.Add(this.textFilePath);
            this.Controls.Add(this.lbFilePath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ExportForm";
            this.Load += new System.EventHandler(this.ExportForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ExportForm_HelpRequested);
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox textFilePath;
        private System.Windows.Forms.Button btSearchFile;
        private System.Windows.Forms.Label lbFilePath;
        private System.Windows.Forms.GroupBox grpOptions;
        private System.Windows.Forms.CheckBox chkIOSymbols;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btExport;
        private System.Windows.Forms.Button btHelp;
        private System.Windows.Forms.CheckBox chkAddresses;
        private System.Windows.Forms.CheckBox chkTags;
        private System.Windows.Forms.CheckBox chkComments;
        private System.Windows.Forms.CheckBox chkMemory;
    }
}
