namespace ElveRo.PG5.ModuleLabelEditor
{
  partial class LabelTypeSelectionForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.groupBoxSelectLabelType = new System.Windows.Forms.GroupBox();
      this.radioButtonPCD3 = new System.Windows.Forms.RadioButton();
      this.radioButtonPCD2 = new System.Windows.Forms.RadioButton();
      this.buttonOk = new System.Windows.Forms.Button();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.groupBoxSelectLabelType.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBoxSelectLabelType
      // 
      this.groupBoxSelectLabelType.Controls.Add(this.radioButtonPCD3);
      this.groupBoxSelectLabelType.Controls.Add(this.radioButtonPCD2);
      this.groupBoxSelectLabelType.Location = new System.Drawing.Point(12, 7);
      this.groupBoxSelectLabelType.Name = "groupBoxSelectLabelType";
      this.groupBoxSelectLabelType.Size = new System.Drawing.Size(200, 80);
      this.groupBoxSelectLabelType.TabIndex = 0;
      this.groupBoxSelectLabelType.TabStop = false;
      this.groupBoxSelectLabelType.Text = "Select label type";
      // 
      // radioButtonPCD3
      // 
      this.radioButtonPCD3.AutoSize = true;
      this.radioButtonPCD3.Location = new System.Drawing.Point(26, 46);
      this.radioButtonPCD3.Name = "radioButtonPCD3";
      this.radioButtonPCD3.Size = new System.Drawing.Size(87, 17);
      this.radioButtonPCD3.TabIndex = 1;
      this.radioButtonPCD3.TabStop = true;
      this.radioButtonPCD3.Text = "PCD3 Labels";
      this.radioButtonPCD3.UseVisualStyleBackColor = true;
      // 
      // radioButtonPCD2
      // 
      this.radioButtonPCD2.AutoSize = true;
      this.radioButtonPCD2.Location = new System.Drawing.Point(26, 23);
      this.radioButtonPCD2.Name = "radioButtonPCD2";
      this.radioButtonPCD2.Size = new System.Drawing.Size(87, 17);
      this.radioButtonPCD2.TabIndex = 0;
      this.radioButtonPCD2.TabStop = true;
      this.radioButtonPCD2.Text = "PCD2 Labels";
      this.radioButtonPCD2.UseVisualStyleBackColor = true;
      // 
      // buttonOk
      // 
      this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOk.Location = new System.Drawing.Point(140, 99);
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.Size = new System.Drawing.Size(72, 25);
      this.buttonOk.TabIndex = 1;
      this.buttonOk.Text = "OK";
      this.buttonOk.UseVisualStyleBackColor = true;
      this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
      // 
      // buttonHelp
      // 
      this.buttonHelp.Location = new System.Drawing.Point(12, 99);
      this.buttonHelp.Name = "buttonHelp";
      this.buttonHelp.Size = new System.Drawing.Size(72, 25);
      this.buttonHelp.TabIndex = 2;
      this.buttonHelp.Text = "Help";
      this.buttonHelp.UseVisualStyleBackColor = true;
      this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
      // 
      // LabelTypeSelectionForm
      // 
      this.AcceptButton = this.buttonOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(227, 136);
      this.ControlBox = false;
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.buttonOk);
      this.Controls.Add(this.groupBoxSelectLabelType);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "LabelTypeSelectionForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Label Type";
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.LabelTypeSelectionForm_HelpRequested);
      this.groupBoxSelectLabelType.ResumeLayout(false);
      this.groupBoxSelectLabelType.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.GroupBox groupBoxSelectLabelType;
    private System.Windows.Forms.RadioButton radioButtonPCD3;
    private System.Windows.Forms.RadioButton radioButtonPCD2;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Button buttonHelp;
  }
}
