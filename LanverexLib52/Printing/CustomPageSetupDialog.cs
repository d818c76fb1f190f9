using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// The page setup dialog: paper, orientation and margins (mm) of the page settings, and
	/// panel1, where a program's dialog puts the controls of its specific settings. On OK the page
	/// settings take the values shown; the derived dialog stores its specific settings in its
	/// btn_Ok_Click.
	/// </summary>
	public class CustomPageSetupDialog<T> : Form where T : SpecificPrintSettings
	{
		protected Panel panel1;
		protected internal HelpManager helpManager;

		private GroupBox groupBoxPage;
		private Label labelPaper;
		private ComboBox comboBoxPaper;
		private RadioButton radioButtonPortrait;
		private RadioButton radioButtonLandscape;
		private GroupBox groupBoxMargins;
		private NumericUpDown[] margins;
		private Button buttonOk;
		private Button buttonCancel;
		private Button buttonHelp;

		public CustomPageSetupDialog()
		{
			InitializeComponent();
		}

		public T SpecificSettings { get; set; }

		/// <summary>
		/// The page settings shown, and changed on OK.
		/// </summary>
		public PageSettings PageSettings { get; set; }

		/// <summary>
		/// Sets the texts from the language file's section of the dialog (its Name).
		/// </summary>
		public void SetLanguage()
		{
			new LanguageManager(this).SetControlLanguage(this);
		}

		protected virtual void btn_Ok_Click(object sender, EventArgs e)
		{
			if (PageSettings != null)
			{
				if (comboBoxPaper.SelectedItem != null)
				{
					PageSettings.PaperSize = (PaperSize)comboBoxPaper.SelectedItem;
				}
				PageSettings.Landscape = radioButtonLandscape.Checked;
				// Margins are in hundredths of an inch: 25.4 mm / 0.254 gives 100.
				PageSettings.Margins = new Margins(ToHundredthsInch(margins[0]), ToHundredthsInch(margins[1]), ToHundredthsInch(margins[2]), ToHundredthsInch(margins[3]));
			}
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Shows the help on the dialog's contents (Help button, F1).
		/// </summary>
		protected virtual void ShowHelpOnContents()
		{
		}

		protected override void OnLoad(EventArgs e)
		{
			if (PageSettings != null)
			{
				comboBoxPaper.DisplayMember = "PaperName";
				foreach (PaperSize paper in PageSettings.PrinterSettings.PaperSizes)
				{
					comboBoxPaper.Items.Add(paper);
					// Paper is matched by name. If no paper matches, none is selected, and OK
					// keeps the page's paper size.
					if (paper.PaperName == PageSettings.PaperSize.PaperName)
					{
						comboBoxPaper.SelectedItem = paper;
					}
				}
				radioButtonLandscape.Checked = PageSettings.Landscape;
				radioButtonPortrait.Checked = !PageSettings.Landscape;
				Margins m = PageSettings.Margins;
				// This is the same order as marginNames and the Margins constructor: left, right,
				// top, bottom.
				int[] values = { m.Left, m.Right, m.Top, m.Bottom };
				for (int i = 0; i < margins.Length; i++)
				{
					// Converts hundredths of an inch to millimetres, rounded to the control's one
					// decimal, so 100 gives 25.4. The value is capped at Maximum, because a larger
					// Value throws.
					margins[i].Value = Math.Min(margins[i].Maximum, (decimal)Math.Round(values[i] * 0.254, 1));
				}
			}
			// Called last, so the Load handlers of derived dialogs see the filled controls.
			base.OnLoad(e);
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			// The base is not called, so HelpRequested handlers are not raised.
			hevent.Handled = true;
			ShowHelpOnContents();
		}

		private static int ToHundredthsInch(NumericUpDown millimetres)
		{
			return (int)Math.Round((double)millimetres.Value / 0.254);
		}

		private void InitializeComponent()
		{
			groupBoxPage = new GroupBox { Name = "groupBoxPage", Text = "Page", Location = new Point(31, 8), Size = new Size(314, 74) };
			labelPaper = new Label { Name = "labelPaper", Text = "Paper:", Location = new Point(10, 22), AutoSize = true };
			comboBoxPaper = new ComboBox { Name = "comboBoxPaper", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 19), Size = new Size(200, 21) };
			radioButtonPortrait = new RadioButton { Name = "radioButtonPortrait", Text = "Portrait", Location = new Point(100, 46), AutoSize = true };
			radioButtonLandscape = new RadioButton { Name = "radioButtonLandscape", Text = "Landscape", Location = new Point(200, 46), AutoSize = true };
			groupBoxPage.Controls.AddRange(new Control[] { labelPaper, comboBoxPaper, radioButtonPortrait, radioButtonLandscape });
			groupBoxMargins = new GroupBox { Name = "groupBoxMargins", Text = "Margins (mm)", Location = new Point(31, 86), Size = new Size(314, 72) };
			string[] marginNames = { "Left", "Right", "Top", "Bottom" };
			margins = new NumericUpDown[marginNames.Length];
			for (int i = 0; i < margins.Length; i++)
			{
				Point position = new Point(10 + (i % 2) * 150, 20 + (i / 2) * 26);
				groupBoxMargins.Controls.Add(new Label { Name = "labelMargin" + marginNames[i], Text = marginNames[i] + ":", Location = new Point(position.X, position.Y + 3), AutoSize = true });
				margins[i] = new NumericUpDown { Name = "numericMargin" + marginNames[i], Maximum = 100, DecimalPlaces = 1, Location = new Point(position.X + 80, position.Y), Size = new Size(50, 20) };
				groupBoxMargins.Controls.Add(margins[i]);
			}

			panel1 = new Panel { Name = "panel1", Location = new Point(31, 164), Size = new Size(314, 228) };

			buttonOk = new Button { Name = "buttonOk", Text = "OK", Location = new Point(108, 400), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(189, 400), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			buttonHelp = new Button { Name = "buttonHelp", Text = "Help", Location = new Point(270, 400), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			buttonOk.Click += btn_Ok_Click;
			buttonHelp.Click += delegate { ShowHelpOnContents(); };

			ClientSize = new Size(376, 432);
			Controls.AddRange(new Control[] { groupBoxPage, groupBoxMargins, panel1, buttonOk, buttonCancel, buttonHelp });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}
	}
}
