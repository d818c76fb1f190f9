/*
 * Edits two print-start values held in SpecificSettings: the Load handler copies them into two
 * numeric boxes, enabling each only when its parameter is used, and the OK handler writes both
 * back before the base OK handling runs.
 */
using System;
using System.Windows.Forms;

namespace ElveRo.PG5.ModuleLabelEditor
{
	/// <summary>
	/// The label editor's page setup: the page settings of the base dialog, and where the print
	/// starts on the label sheet, at a position (PCD3 labels) or in a column (PCD1 labels).
	/// </summary>
	internal class LabelEditorSetupDialog : SetupDialogBase
	{
		private System.Windows.Forms.Label labelStartPosition;
		private NumericUpDown numericStartPosition;
		private System.Windows.Forms.Label labelColumnNumber;
		private NumericUpDown numericColumnNumber;

		public LabelEditorSetupDialog()
		{
			InitializeComponent();
			SetLanguage();
		}

		/// <summary>
		/// Each value can be changed only when the labels in the editor print with it.
		/// </summary>
		private void LabelEditorSetupDialog_Load(object sender, EventArgs e)
		{
			// Minimum and Maximum are already set in InitializeComponent, so a stored value
			// outside 1 to the page's label count (or column count, two lines down) makes the
			// NumericUpDown throw here.
			numericStartPosition.Value = SpecificSettings.StartPosition;
			numericStartPosition.Enabled = SpecificSettings.StartPositionParameterIsUsed;
			numericColumnNumber.Value = SpecificSettings.ColumnNumber;
			numericColumnNumber.Enabled = SpecificSettings.ColumnNumberParameterIsUsed;
		}

		protected override void btn_Ok_Click(object sender, EventArgs e)
		{
			// Both values are stored, even from a disabled box, and before base.btn_Ok_Click, so
			// the base handling sees the new settings.
			SpecificSettings.StartPosition = (int)numericStartPosition.Value;
			SpecificSettings.ColumnNumber = (int)numericColumnNumber.Value;
			base.btn_Ok_Click(sender, e);
		}

		protected override void ShowHelpOnContents()
		{
			helpManager.ShowTopic(this, LE_Global.sHELPTOPIC_PRINTCONTENT);
		}

		private void InitializeComponent()
		{
			this.labelStartPosition = new System.Windows.Forms.Label();
			this.numericStartPosition = new System.Windows.Forms.NumericUpDown();
			this.labelColumnNumber = new System.Windows.Forms.Label();
			this.numericColumnNumber = new System.Windows.Forms.NumericUpDown();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.labelStartPosition);
			this.panel1.Controls.Add(this.numericStartPosition);
			this.panel1.Controls.Add(this.labelColumnNumber);
			this.panel1.Controls.Add(this.numericColumnNumber);
			// 
			// labelStartPosition
			// 
			this.labelStartPosition.AutoSize = true;
			this.labelStartPosition.Location = new System.Drawing.Point(10, 12);
			this.labelStartPosition.Name = "labelStartPosition";
			this.labelStartPosition.Text = "Start at label position:";
			// 
			// numericStartPosition
			// 
			this.numericStartPosition.Location = new System.Drawing.Point(200, 10);
			this.numericStartPosition.Minimum = 1;
			this.numericStartPosition.Maximum = LE_Global.NumberOfLabelsPerPage;
			this.numericStartPosition.Name = "numericStartPosition";
			this.numericStartPosition.Size = new System.Drawing.Size(60, 20);
			// 
			// labelColumnNumber
			// 
			this.labelColumnNumber.AutoSize = true;
			this.labelColumnNumber.Location = new System.Drawing.Point(10, 42);
			this.labelColumnNumber.Name = "labelColumnNumber";
			this.labelColumnNumber.Text = "Start in column:";
			// 
			// numericColumnNumber
			// 
			this.numericColumnNumber.Location = new System.Drawing.Point(200, 40);
			this.numericColumnNumber.Minimum = 1;
			this.numericColumnNumber.Maximum = LE_Global.iPRINTPCD1LABEL_NUMBEROFCOLUMNSINPAGE;
			this.numericColumnNumber.Name = "numericColumnNumber";
			this.numericColumnNumber.Size = new System.Drawing.Size(60, 20);
			// 
			// LabelEditorSetupDialog
			// 
			this.Name = "LabelEditorSetupDialog";
			this.Text = "Print Setup";
			this.Load += new System.EventHandler(this.LabelEditorSetupDialog_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
