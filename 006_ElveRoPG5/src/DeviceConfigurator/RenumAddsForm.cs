/*
 * A modal dialog that collects start addresses for four address ranges (flag input, flag output,
 * register input and register output) and checks them against the number of entries in each range
 * and against the upper limits _MAXFLAG and _MAXREG. Each count or start-address property setter
 * clamps its value and then reruns ValidateEntryAndSetText. That method rewrites the four text
 * boxes and their comment labels and enables OK only when every range is valid. User edits in a
 * text box flow back through its TextChanged handler into the matching setter, and
 * bBusinessLogicInRun stops the resulting text rewrite from re-entering the handler. A start
 * address of -1 means the range has no fixed start and is placed dynamically; this is allowed only
 * while bAcceptDynamic is true.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;

namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Dialog for the start addresses of the flag and register input/output ranges, with a choice
	/// between keeping a reference to a base address and assigning each address.
	/// </summary>
	public class RenumAddsForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// How address references may be chosen; RenumAddsForm_Shown turns each value into a fixed
		/// or free state of the two radio buttons.
		/// </summary>
		public enum AddressAssignmentType
		{
			fixedAssigned,
			fixedReferenced,
			freelyDefinable
		} // enum AddressAssignmentType

		/// <summary>
		/// Highest flag address limit: a fixed range must end at or below it (start + count &lt;=
		/// 16383), and input plus output counts together may not exceed it.
		/// </summary>
		public const int _MAXFLAG = 16383;
		/// <summary>
		/// Same limit for the register ranges.
		/// </summary>
		public const int _MAXREG  = 16383;

		private int _NumberOfFlagInput = 0;
		private int _NumberOfFlagOutput = 0;
		private int _NumberOfRegisterInput = 0;
		private int _NumberOfRegisterOutput = 0;
		private AddressAssignmentType _addressAssignment;
		/// <summary>
		/// Re-entrancy guard for the TextChanged handlers; it starts true so nothing reacts to text
		/// changes until RenumAddsForm_Shown clears it.
		/// </summary>
		private bool	bBusinessLogicInRun = true;
		/// <summary>
		/// When false, no start address may be negative, so every range needs a fixed start.
		/// </summary>
		private bool	_bAcceptDynamic	= true;
		/// <summary>
		/// Start addresses default to -1, the dynamic marker; each setter keeps them at -1 or
		/// above, and at 0 or above while dynamic addresses are not accepted.
		/// </summary>
		private int		_FirstFlagAddressInput = -1;
		private int		_FirstFlagAddressOutput = -1;
		private int		_FirstRegisterAddressInput = -1;
		private int		_FirstRegisterAddressOutput = -1;
		private LanguageManager	languageManager;
		private HelpManager	helpManager;
		/// <summary>
		/// Help topic opened by both the Help button and the form's HelpRequested handler.
		/// </summary>
		private const string sHELPTOPIC = "TPC_RenumberMediaAddresses";
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button	buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelDesc;
		private System.Windows.Forms.Label labelFlagIn;
		private System.Windows.Forms.Label labelFlagOut;
		private System.Windows.Forms.TextBox textBoxFlagInStart;
		private System.Windows.Forms.TextBox textBoxFlagOutStart;
		private System.Windows.Forms.Label labelFlagOutComment;
		private System.Windows.Forms.Label labelFlagInComment;
		private System.Windows.Forms.Label labelRegisterOutComment;
		private System.Windows.Forms.Label labelRegisterInComment;
		private System.Windows.Forms.TextBox textBoxRegisterOutStart;
		private System.Windows.Forms.TextBox textBoxRegisterInStart;
		private System.Windows.Forms.Label labelRegisterOut;
		private System.Windows.Forms.Label labelRegisterIn;
		private System.Windows.Forms.Label labelStart;
		private System.Windows.Forms.GroupBox groupBoxAddressReference;
		private System.Windows.Forms.RadioButton radioButtonAssignEachAddress;
		private System.Windows.Forms.RadioButton radioButtonKeepReference;

		public RenumAddsForm()
		{
			InitializeComponent();
			// Must run before ValidateEntryAndSetText, because languageManager is created only
			// here and every validation message is fetched through it.
			SetLanguage();
			// Blanks the designer placeholder texts; ValidateEntryAndSetText then fills each label
			// with a normal, dynamic or error message.
			labelFlagInComment.Text = string.Empty;
			labelFlagOutComment.Text = string.Empty;
			labelRegisterInComment.Text = string.Empty;
			labelRegisterOutComment.Text = string.Empty;
			// "16383" has 5 digits, so every start box accepts 6 typed characters.
			textBoxFlagInStart.MaxLength = _MAXFLAG.ToString().Length + 1;
			textBoxFlagOutStart.MaxLength = _MAXFLAG.ToString().Length + 1;
			textBoxRegisterInStart.MaxLength = _MAXREG.ToString().Length + 1;
			textBoxRegisterOutStart.MaxLength = _MAXREG.ToString().Length + 1;
			textBoxFlagInStart.Text = ((int) Math.Pow(10, textBoxFlagInStart.MaxLength+1) -1).ToString();
			textBoxRegisterInStart.Text = ((int) Math.Pow(10, textBoxRegisterInStart.MaxLength+1) -1).ToString();
			// All four boxes get the larger of the two measured sizes so they line up in one
			// column.
			System.Drawing.Size szTextBoxes = new Size(textBoxFlagInStart.PreferredSize.Width, textBoxFlagInStart.PreferredSize.Height);
			if (textBoxRegisterInStart.PreferredSize.Width > szTextBoxes.Width)
				szTextBoxes.Width = textBoxRegisterInStart.PreferredSize.Width;
			textBoxFlagInStart.Size = szTextBoxes;
			textBoxFlagOutStart.Size = szTextBoxes;
			textBoxRegisterInStart.Size = szTextBoxes;
			textBoxRegisterOutStart.Size = szTextBoxes;
			// Sets the real initial texts, comments and OK state from the default counts (0) and
			// start addresses (-1).
			ValidateEntryAndSetText();
			this.Shown += new EventHandler(RenumAddsForm_Shown);
			this.FormClosing += new FormClosingEventHandler(RenumAddsForm_FormClosing);
		}

		/// <summary>
		/// Switching this off immediately moves any dynamic (-1) start address to 0, so no range
		/// stays without a fixed start.
		/// </summary>
		public bool bAcceptDynamic
		{
			get
			{
				return _bAcceptDynamic;
			} // get
			set
			{
				if (value != _bAcceptDynamic)
				{
					_bAcceptDynamic = value;
					if (!_bAcceptDynamic)
					{
						// Goes through the property setters so the clamp and revalidation run;
						// because _bAcceptDynamic is already false, a negative value ends up as 0.
						if (FirstFlagAddressInput < 0)
							FirstFlagAddressInput = 0;
						if (FirstFlagAddressOutput < 0)
							FirstFlagAddressOutput = 0;
						if (FirstRegisterAddressInput < 0)
							FirstRegisterAddressInput = 0;
						if (FirstRegisterAddressOutput < 0)
							FirstRegisterAddressOutput = 0;
					}
				}
			} // set
		} // bAcceptDynamic

		public int FirstFlagAddressInput
		{
			get
			{
				return _FirstFlagAddressInput;
			} // get
			set
			{
				// Clamping: with dynamic addresses off, any negative value becomes 0; otherwise
				// anything below -1 becomes -1. Example: -7 becomes -1 when dynamic addresses are
				// allowed and 0 when they are not.
				if (!bAcceptDynamic && value < 0)
					value = 0;
				else if (value < -1)
					value = -1;
				_FirstFlagAddressInput = value;
				// Every change revalidates at once, which also rewrites the text box; a handler
				// that calls this setter has already set bBusinessLogicInRun, so the rewrite does
				// not call it again.
				ValidateEntryAndSetText();
			} // set
		} // FirstFlagAddressInput

		public int NumberOfFlagInput
		{
			get
			{
				return _NumberOfFlagInput;
			} // get
			set
			{
				// A negative count is treated as an empty range; a count of 0 also disables the
				// matching text box in ValidateEntryAndSetText.
				if (value < 0)
					value = 0;
				_NumberOfFlagInput = value;
				ValidateEntryAndSetText();
			} // set
		} // NumberOfFlagInput

		public int FirstFlagAddressOutput
		{
			get
			{
				return _FirstFlagAddressOutput;
			} // get
			set
			{
				if (!bAcceptDynamic && value < 0)
					value = 0;
				else if (value < -1)
					value = -1;
				_FirstFlagAddressOutput = value;
				ValidateEntryAndSetText();
			} // set
		} // FirstFlagAddressOutput

		public int NumberOfFlagOutput
		{
			get
			{
				return _NumberOfFlagOutput;
			} // get
			set
			{
				if (value < 0)
					value = 0;
				_NumberOfFlagOutput = value;
				ValidateEntryAndSetText();
			} // set
		} // NumberOfFlagOutput

		public int FirstRegisterAddressInput
		{
			get
			{
				return _FirstRegisterAddressInput;
			} // get
			set
			{
				if (!bAcceptDynamic && value < 0)
					value = 0;
				else if (value < -1)
					value = -1;
				_FirstRegisterAddressInput = value;
				ValidateEntryAndSetText();
			} // set
		} // FirstRegisterAddressInput

		public int NumberOfRegisterInput
		{
			get
			{
				return _NumberOfRegisterInput;
			} // get
			set
			{
				if (value < 0)
					value = 0;
				_NumberOfRegisterInput = value;
				ValidateEntryAndSetText();
			} // set
		} // NumberOfRegisterInput

		public int FirstRegisterAddressOutput
		{
			get
			{
				return _FirstRegisterAddressOutput;
			} // get
			set
			{
				if (!bAcceptDynamic && value < 0)
					value = 0;
				else if (value < -1)
					value = -1;
				_FirstRegisterAddressOutput = value;
				ValidateEntryAndSetText();
			} // set
		} // FirstRegisterAddressOutput

		public int NumberOfRegisterOutput
		{
			get
			{
				return _NumberOfRegisterOutput;
			} // get
			set
			{
				if (value < 0)
					value = 0;
				_NumberOfRegisterOutput = value;
				ValidateEntryAndSetText();
			} // set
		} // NumberOfRegisterOutput

		/// <summary>
		/// Reflects the radio button; its default and whether it can be changed are set by
		/// AddressAssignment in RenumAddsForm_Shown.
		/// </summary>
		public bool AssignEachAddress
		{
			get
			{
				return radioButtonAssignEachAddress.Checked;
			} // get
		} // AssignEachAddress

		/// <summary>
		/// Write-only and read only in RenumAddsForm_Shown, so it must be set before the form is
		/// shown. If it is never set, the enum default fixedAssigned applies.
		/// </summary>
		public AddressAssignmentType AddressAssignment
		{
			set
			{
				_addressAssignment = value;
			} // set
		} // AddressAssignment

		/// <summary>
		/// Runs the checks in a fixed order, and a range that fails one check skips the later
		/// checks, so its label keeps the first error found. The order is: total count over the
		/// limit, no room for a dynamic range, fixed range past the limit, then overlapping input
		/// and output ranges. It then writes each start address or an empty text, sets the comment
		/// label when no error was set, enables OK only if all four ranges passed, and returns that
		/// result.
		/// </summary>
		public bool ValidateEntryAndSetText()
		{
			bool bValidFlagIn		= true;
			bool bValidFlagOut		= true;
			bool bValidRegisterIn	= true;
			bool bValidRegisterOut	= true;
			// Input and output share one address space, so their counts together may not exceed
			// the limit; both labels get the error.
			if (bValidFlagIn && bValidFlagOut && NumberOfFlagInput+NumberOfFlagOutput > _MAXFLAG)
			{
				labelFlagOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","tomuchio"), NumberOfFlagOutput, _MAXFLAG);
				labelFlagInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","tomuchio"), NumberOfFlagInput, _MAXFLAG);
				bValidFlagOut = false;
				bValidFlagIn = false;
			}
			if (bValidRegisterIn && bValidRegisterOut && NumberOfRegisterInput+NumberOfRegisterOutput > _MAXREG)
			{
				labelRegisterOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","tomuchio"), NumberOfRegisterOutput, _MAXREG);
				labelRegisterInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","tomuchio"), NumberOfRegisterInput, _MAXREG);
				bValidRegisterOut = false;
				bValidRegisterIn = false;
			}
			// A dynamic input range must fit either below the output start or above the output
			// end. Example: output 100..299 (start 100, 200 entries) and 16100 inputs: 16100 > 100
			// and 300 > 16383 - 16100 = 283, so neither gap fits and the input is flagged.
			if (bValidFlagIn && FirstFlagAddressInput < 0 && NumberOfFlagInput > FirstFlagAddressOutput && FirstFlagAddressOutput+NumberOfFlagOutput > _MAXFLAG-NumberOfFlagInput)
			{
				labelFlagInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","notcontigous"), NumberOfFlagInput);
				bValidFlagIn = false;
			}
			// Same gap test for a dynamic output range placed around a fixed input range.
			if (bValidFlagOut && FirstFlagAddressOutput < 0 && NumberOfFlagOutput > FirstFlagAddressInput && FirstFlagAddressInput+NumberOfFlagInput > _MAXFLAG-NumberOfFlagOutput)
			{
				labelFlagOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","notcontigous"), NumberOfFlagOutput);
				bValidFlagOut = false;
			}
			// Same gap test for dynamic register input against the register output range.
			if (bValidRegisterIn && FirstRegisterAddressInput < 0 && NumberOfRegisterInput > FirstRegisterAddressOutput && FirstRegisterAddressOutput+NumberOfRegisterOutput > _MAXREG-NumberOfRegisterInput)
			{
				labelRegisterInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","notcontigous"), NumberOfRegisterInput);
				bValidRegisterIn = false;
			}
			// Same gap test for dynamic register output against the register input range.
			if (bValidRegisterOut && FirstRegisterAddressOutput < 0 && NumberOfRegisterOutput > FirstRegisterAddressInput && FirstRegisterAddressInput+NumberOfRegisterInput > _MAXREG-NumberOfRegisterOutput)
			{
				labelRegisterOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","notcontigous"), NumberOfRegisterOutput);
				bValidRegisterOut = false;
			}
			// A fixed range must end within the limit; the message gets the count and the highest
			// usable start. Example: start 16300 with 100 entries gives 16400 > 16383, so the
			// message shows 100 and 16283.
			if (bValidFlagIn && FirstFlagAddressInput >= 0 && FirstFlagAddressInput+NumberOfFlagInput > _MAXFLAG)
			{
				labelFlagInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","outofrange"), NumberOfFlagInput, _MAXFLAG-NumberOfFlagInput);
				bValidFlagIn = false;
			}
			if (bValidFlagOut && FirstFlagAddressOutput >= 0 && FirstFlagAddressOutput+NumberOfFlagOutput > _MAXFLAG)
			{
				labelFlagOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","outofrange"), NumberOfFlagOutput, _MAXFLAG-NumberOfFlagOutput);
				bValidFlagOut = false;
			}
			if (bValidRegisterIn && FirstRegisterAddressInput >= 0 && FirstRegisterAddressInput+NumberOfRegisterInput > _MAXREG)
			{
				labelRegisterInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","outofrange"), NumberOfRegisterInput, _MAXREG-NumberOfRegisterInput);
				bValidRegisterIn = false;
			}
			if (bValidRegisterOut && FirstRegisterAddressOutput >= 0 && FirstRegisterAddressOutput+NumberOfRegisterOutput > _MAXREG)
			{
				labelRegisterOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","outofrange"), NumberOfRegisterOutput, _MAXREG-NumberOfRegisterOutput);
				bValidRegisterOut = false;
			}
			// Half-open ranges [start, start + count) overlap when each starts before the other
			// ends. Example: input 0 with 10 entries and output 5 with 10 entries gives 10 > 5 and
			// 15 > 0, so both are flagged; an empty range (count 0) never overlaps.
			if (bValidFlagIn && bValidFlagOut && FirstFlagAddressInput >= 0 && FirstFlagAddressOutput >= 0
			       && FirstFlagAddressInput+NumberOfFlagInput > FirstFlagAddressOutput
			       && FirstFlagAddressOutput+NumberOfFlagOutput > FirstFlagAddressInput)
			{
				labelFlagOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","iorangeoverlap"), NumberOfFlagOutput);
				labelFlagInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","iorangeoverlap"), NumberOfFlagInput);
				bValidFlagOut = false;
				bValidFlagIn = false;
			}
			if (bValidRegisterIn && bValidRegisterOut && FirstRegisterAddressInput >= 0 && FirstRegisterAddressOutput >= 0
			       && FirstRegisterAddressInput+NumberOfRegisterInput > FirstRegisterAddressOutput
			       && FirstRegisterAddressOutput+NumberOfRegisterOutput > FirstRegisterAddressInput)
			{
				labelRegisterOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","iorangeoverlap"), NumberOfRegisterOutput);
				labelRegisterInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","iorangeoverlap"), NumberOfRegisterInput);
				bValidRegisterOut = false;
				bValidRegisterIn = false;
			}
			// A fixed start is shown in invariant digits and a dynamic start as an empty box; the
			// label is replaced only when no error was set above.
			if (FirstFlagAddressOutput >= 0)
			{
				textBoxFlagOutStart.Text = FirstFlagAddressOutput.ToString(CultureInfo.InvariantCulture);
				if (bValidFlagOut)
					labelFlagOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","normalcomment"), NumberOfFlagOutput);
			}
			else
			{
				textBoxFlagOutStart.Text = string.Empty;
				if (bValidFlagOut)
					labelFlagOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","dynamicAddress"), NumberOfFlagOutput);
			}
			if (FirstFlagAddressInput >= 0)
			{
				textBoxFlagInStart.Text = FirstFlagAddressInput.ToString(CultureInfo.InvariantCulture);
				if (bValidFlagIn)
					labelFlagInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","normalcomment"), NumberOfFlagInput);
			}
			else
			{
				textBoxFlagInStart.Text = string.Empty;
				if (bValidFlagIn)
					labelFlagInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","dynamicAddress"), NumberOfFlagInput);
			}
			if (FirstRegisterAddressOutput >= 0)
			{
				textBoxRegisterOutStart.Text = FirstRegisterAddressOutput.ToString(CultureInfo.InvariantCulture);
				if (bValidRegisterOut)
					labelRegisterOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","normalcomment"), NumberOfRegisterOutput);
			}
			else
			{
				textBoxRegisterOutStart.Text = string.Empty;
				if (bValidRegisterOut)
					labelRegisterOutComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","dynamicAddress"), NumberOfRegisterOutput);
			}
			if (FirstRegisterAddressInput >= 0)
			{
				textBoxRegisterInStart.Text = FirstRegisterAddressInput.ToString(CultureInfo.InvariantCulture);
				if (bValidRegisterIn)
					labelRegisterInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","normalcomment"), NumberOfRegisterInput);
			}
			else
			{
				textBoxRegisterInStart.Text = string.Empty;
				if (bValidRegisterIn)
					labelRegisterInComment.Text = string.Format(languageManager.GetMessage("RenumAddsForm","dynamicAddress"), NumberOfRegisterInput);
			}
			// A range with no entries needs no start address, so its box is disabled but still
			// validated.
			textBoxFlagInStart.Enabled		= (NumberOfFlagInput != 0);
			textBoxFlagOutStart.Enabled		= (NumberOfFlagOutput != 0);
			textBoxRegisterInStart.Enabled	= (NumberOfRegisterInput != 0);
			textBoxRegisterOutStart.Enabled	= (NumberOfRegisterOutput != 0);
			// OK is the only path to DialogResult.OK, so an invalid combination cannot be
			// confirmed with it.
			buttonOK.Enabled = bValidFlagIn && bValidFlagOut && bValidRegisterIn && bValidRegisterOut;
			return buttonOK.Enabled;
		}

		/// <summary>
		/// Runs once, since it detaches itself. It clears the guard, lines up labels, boxes and
		/// comments to the measured label widths, attaches the TextChanged handlers and applies
		/// AddressAssignment to the radio buttons.
		/// </summary>
		private void RenumAddsForm_Shown(object sender, System.EventArgs e)
		{
			this.Shown -= new EventHandler(RenumAddsForm_Shown);
			bBusinessLogicInRun = false;

			// The widest of the four localized caption labels becomes the minimum size of all
			// four, giving a common column edge.
			System.Drawing.Size szMax = new Size(labelFlagIn.PreferredSize.Width, labelFlagIn.PreferredSize.Height) ;
			if (labelFlagOut.PreferredSize.Width > szMax.Width)
				szMax.Width = labelFlagOut.PreferredSize.Width;
			if (labelRegisterIn.PreferredSize.Width > szMax.Width)
				szMax.Width = labelRegisterIn.PreferredSize.Width;
			if (labelRegisterOut.PreferredSize.Width > szMax.Width)
				szMax.Width = labelRegisterOut.PreferredSize.Width;
			labelFlagIn.MinimumSize = szMax;
			labelFlagOut.MinimumSize = szMax;
			labelRegisterIn.MinimumSize = szMax;
			labelRegisterOut.MinimumSize = szMax;

			// Text boxes start 6 pixels right of that column edge.
			System.Drawing.Point pLocation = new Point(labelFlagIn.Location.X + szMax.Width + 6, textBoxFlagInStart.Location.Y);
			textBoxFlagInStart.Location = pLocation;
			pLocation = new Point(textBoxFlagInStart.Location.X, textBoxFlagOutStart.Location.Y);
			textBoxFlagOutStart.Location = pLocation;
			pLocation = new Point(textBoxFlagInStart.Location.X, textBoxRegisterInStart.Location.Y);
			textBoxRegisterInStart.Location = pLocation;
			pLocation = new Point(textBoxFlagInStart.Location.X, textBoxRegisterOutStart.Location.Y);
			textBoxRegisterOutStart.Location = pLocation;

			// Shifts the start-address heading left by its margin so it lines up over the text box
			// column.
			pLocation = new Point(textBoxFlagInStart.Location.X-labelStart.Margin.Left, labelStart.Location.Y);
			labelStart.Location = pLocation;

			// Comment labels go 6 pixels right of the text boxes, which all have the same width
			// from the constructor.
			pLocation = new Point(textBoxFlagInStart.Location.X+textBoxFlagInStart.Size.Width + 6, labelFlagInComment.Location.Y);
			labelFlagInComment.Location = pLocation;
			pLocation = new Point(labelFlagInComment.Location.X, labelFlagOutComment.Location.Y);
			labelFlagOutComment.Location = pLocation;
			pLocation = new Point(labelFlagInComment.Location.X, labelRegisterInComment.Location.Y);
			labelRegisterInComment.Location = pLocation;
			pLocation = new Point(labelFlagInComment.Location.X, labelRegisterOutComment.Location.Y);
			labelRegisterOutComment.Location = pLocation;

			// Attached only now, after every programmatic text change made during construction and
			// layout.
			textBoxFlagInStart.TextChanged += new EventHandler(OnFlagInStartChanged);
			textBoxFlagOutStart.TextChanged += new EventHandler(OnFlagOutStartChanged);
			textBoxRegisterInStart.TextChanged += new EventHandler(OnRegisterInStartChanged);
			textBoxRegisterOutStart.TextChanged += new EventHandler(OnRegisterOutStartChanged);

			// fixedAssigned and fixedReferenced each leave only their own button enabled and
			// checked; freelyDefinable enables both and checks keep reference.
			switch(_addressAssignment)
			{
				case AddressAssignmentType.fixedAssigned:	radioButtonAssignEachAddress.Checked = true;
															radioButtonKeepReference.Checked	 = false;
															radioButtonAssignEachAddress.Enabled = true;
															radioButtonKeepReference.Enabled	 = false;
															break;
				case AddressAssignmentType.fixedReferenced:	radioButtonAssignEachAddress.Checked = false;
															radioButtonKeepReference.Checked	 = true;
															radioButtonAssignEachAddress.Enabled = false;
															radioButtonKeepReference.Enabled	 = true;
															break;
				case AddressAssignmentType.freelyDefinable:	radioButtonAssignEachAddress.Checked = false;
															radioButtonKeepReference.Checked	 = true;
															radioButtonAssignEachAddress.Enabled = true;
															radioButtonKeepReference.Enabled	 = true;
															break;
			} // switch
		} // RenumAddsForm_Shown

		/// <summary>
		/// Detaches itself and the four TextChanged handlers attached in RenumAddsForm_Shown.
		/// </summary>
		private void RenumAddsForm_FormClosing(object sender, EventArgs e)
		{
			this.FormClosing -= new FormClosingEventHandler(RenumAddsForm_FormClosing);
			textBoxFlagInStart.TextChanged -= new EventHandler(OnFlagInStartChanged);
			textBoxFlagOutStart.TextChanged -= new EventHandler(OnFlagOutStartChanged);
			textBoxRegisterInStart.TextChanged -= new EventHandler(OnRegisterInStartChanged);
			textBoxRegisterOutStart.TextChanged -= new EventHandler(OnRegisterOutStartChanged);
		} // RenumAddsForm_FormClosing

		/// <summary>
		/// Turns the typed text back into FirstFlagAddressInput. An empty box means dynamic (-1),
		/// or 0 when dynamic addresses are not accepted. A parsable number is stored as its
		/// absolute value, and the setter's revalidation rewrites the box in normalized form.
		/// Unparsable text is replaced by the last stored value.
		/// </summary>
		private void OnFlagInStartChanged(object sender, System.EventArgs e)
		{
			// Ignores changes caused by this code's own text rewrites, so a rewrite cannot recurse
			// into the handler.
			if (bBusinessLogicInRun)
				return;
			bBusinessLogicInRun = true;
			int iSelectStart = textBoxFlagInStart.SelectionStart;
			if (textBoxFlagInStart.Text.Length == 0)
			{
				if (_bAcceptDynamic)
					FirstFlagAddressInput = -1;
				else
					FirstFlagAddressInput = 0;
			}
			else if (Int32.TryParse(textBoxFlagInStart.Text, out int i))
			{
				// Int32.TryParse accepts a leading sign, so "-25" is stored as 25.
				if (i < 0)
					i = -i;
				FirstFlagAddressInput = i;
			}
			else
			{
				// Restores the previous valid state: an empty box for a dynamic start, otherwise
				// its digits.
				if (_bAcceptDynamic && FirstFlagAddressInput < 0)
					textBoxFlagInStart.Text = string.Empty;
				else
					textBoxFlagInStart.Text = FirstFlagAddressInput.ToString(CultureInfo.InvariantCulture);
				// Moves the caret after rewriting the text and never to a negative index.
				iSelectStart += textBoxFlagInStart.Text.Length;
				if (iSelectStart < 0)
					iSelectStart = 0;
				textBoxFlagInStart.SelectionStart = iSelectStart;
			}
			bBusinessLogicInRun = false;
		} // OnFlagInStartChanged

		/// <summary>
		/// Works like OnFlagInStartChanged for the flag output box.
		/// </summary>
		private void OnFlagOutStartChanged(object sender, System.EventArgs e)
		{
			if (bBusinessLogicInRun)
				return;
			bBusinessLogicInRun = true;
			int iSelectStart = textBoxFlagOutStart.SelectionStart;
			if (textBoxFlagOutStart.Text.Length == 0)
			{
				if (_bAcceptDynamic)
					FirstFlagAddressOutput = -1;
				else
					FirstFlagAddressOutput = 0;
			}
			else if (Int32.TryParse(textBoxFlagOutStart.Text, out int i))
			{
				if (i < 0)
					i = -i;
				FirstFlagAddressOutput = i;
				// Writes the normalized number back when it differs from the typed text, such as
				// "007" becoming "7".
				if (textBoxFlagOutStart.Text != FirstFlagAddressOutput.ToString(CultureInfo.InvariantCulture))
					textBoxFlagOutStart.Text = FirstFlagAddressOutput.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				if (_bAcceptDynamic && FirstFlagAddressOutput < 0)
					textBoxFlagOutStart.Text = string.Empty;
				else
					textBoxFlagOutStart.Text = FirstFlagAddressOutput.ToString(CultureInfo.InvariantCulture);
				iSelectStart += textBoxFlagOutStart.Text.Length;
				if (iSelectStart < 0)
					iSelectStart = 0;
				textBoxFlagOutStart.SelectionStart = iSelectStart;
			}
			bBusinessLogicInRun = false;
		} // OnFlagOutStartChanged

		/// <summary>
		/// Works like OnFlagInStartChanged for the register input box, including writing the
		/// normalized number back.
		/// </summary>
		private void OnRegisterInStartChanged(object sender, System.EventArgs e)
		{
			if (bBusinessLogicInRun)
				return;
			bBusinessLogicInRun = true;
			int iSelectStart = textBoxRegisterInStart.SelectionStart;
			if (textBoxRegisterInStart.Text.Length == 0)
			{
				if (_bAcceptDynamic)
					FirstRegisterAddressInput = -1;
				else
					FirstRegisterAddressInput = 0;
			}
			else if (Int32.TryParse(textBoxRegisterInStart.Text, out int i))
			{
				if (i < 0)
					i = -i;
				FirstRegisterAddressInput = i;
				if (textBoxRegisterInStart.Text != FirstRegisterAddressInput.ToString(CultureInfo.InvariantCulture))
					textBoxRegisterInStart.Text = FirstRegisterAddressInput.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				if (_bAcceptDynamic && FirstRegisterAddressInput < 0)
					textBoxRegisterInStart.Text = string.Empty;
				else
					textBoxRegisterInStart.Text = FirstRegisterAddressInput.ToString(CultureInfo.InvariantCulture);
				iSelectStart += textBoxRegisterInStart.Text.Length;
				if (iSelectStart < 0)
					iSelectStart = 0;
				textBoxRegisterInStart.SelectionStart = iSelectStart;
			}
			bBusinessLogicInRun = false;
		} // OnRegisterInStartChanged

		/// <summary>
		/// Works like OnFlagInStartChanged for the register output box, including writing the
		/// normalized number back.
		/// </summary>
		private void OnRegisterOutStartChanged(object sender, System.EventArgs e)
		{
			if (bBusinessLogicInRun)
				return;
			bBusinessLogicInRun = true;
			int iSelectStart = textBoxRegisterOutStart.SelectionStart;
			if (textBoxRegisterOutStart.Text.Length == 0)
			{
				if (_bAcceptDynamic)
					FirstRegisterAddressOutput = -1;
				else
					FirstRegisterAddressOutput = 0;
			}
			else if (Int32.TryParse(textBoxRegisterOutStart.Text, out int i))
			{
				if (i < 0)
					i = -i;
				FirstRegisterAddressOutput = i;
				if (textBoxRegisterOutStart.Text != FirstRegisterAddressOutput.ToString(CultureInfo.InvariantCulture))
					textBoxRegisterOutStart.Text = FirstRegisterAddressOutput.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				if (_bAcceptDynamic && FirstRegisterAddressOutput < 0)
					textBoxRegisterOutStart.Text = string.Empty;
				else
					textBoxRegisterOutStart.Text = FirstRegisterAddressOutput.ToString(CultureInfo.InvariantCulture);
				iSelectStart += textBoxRegisterOutStart.Text.Length;
				if (iSelectStart < 0)
					iSelectStart = 0;
				textBoxRegisterOutStart.SelectionStart = iSelectStart;
			}
			bBusinessLogicInRun = false;
		} // OnRegisterOutStartChanged

		/// <summary>
		/// Creates the language manager on first use and applies localized texts to the form's
		/// controls; the constructor calls it before any message is formatted.
		/// </summary>
		public void SetLanguage()
		{
			if (languageManager == null)
				this.languageManager = new LanguageManager(this);
			this.languageManager.SetControlLanguage(this);
		}

		/// <summary>
		/// Optional; without it, the Help button and F1 do nothing.
		/// </summary>
		public HelpManager HelpManager
		{
			set
			{
				this.helpManager = value;
			}
		}

		private void OnButtonHelp(object sender, System.EventArgs e)
		{
			if (this.helpManager == null)
				return;
			this.helpManager.ShowTopic(this, sHELPTOPIC);
		}

		/// <summary>
		/// KeyPreview lets the form raise this for help requests such as F1 from any of its
		/// controls.
		/// </summary>
		private void OnHelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			if (this.helpManager == null)
				return;
			this.helpManager.ShowTopic(this, sHELPTOPIC);
			// Marked handled only when a topic was shown, so default help processing still runs
			// when no HelpManager is set.
			hlpevent.Handled = true;
		}

		/// <summary>
		/// Disposes the designer component container along with the form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and places the controls with designer values; the constructor and
		/// RenumAddsForm_Shown later replace their texts, MaxLength, sizes and positions.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenumAddsForm));
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelDesc = new System.Windows.Forms.Label();
			this.labelFlagIn = new System.Windows.Forms.Label();
			this.labelFlagOut = new System.Windows.Forms.Label();
			this.textBoxFlagInStart = new System.Windows.Forms.TextBox();
			this.textBoxFlagOutStart = new System.Windows.Forms.TextBox();
			this.labelFlagOutComment = new System.Windows.Forms.Label();
			this.labelFlagInComment = new System.Windows.Forms.Label();
			this.labelRegisterOutComment = new System.Windows.Forms.Label();
			this.labelRegisterInComment = new System.Windows.Forms.Label();
			this.textBoxRegisterOutStart = new System.Windows.Forms.TextBox();
			this.textBoxRegisterInStart = new System.Windows.Forms.TextBox();
			this.labelRegisterOut = new System.Windows.Forms.Label();
			this.labelRegisterIn = new System.Windows.Forms.Label();
			this.labelStart = new System.Windows.Forms.Label();
			this.groupBoxAddressReference = new System.Windows.Forms.GroupBox();
			this.radioButtonAssignEachAddress = new System.Windows.Forms.RadioButton();
			this.radioButtonKeepReference = new System.Windows.Forms.RadioButton();
			this.groupBoxAddressReference.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonHelp.Location = new System.Drawing.Point(12, 282);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 17;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.OnButtonHelp);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(333, 282);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 19;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(252, 282);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 18;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// labelDesc
			// 
			this.labelDesc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelDesc.Location = new System.Drawing.Point(12, 9);
			this.labelDesc.Name = "labelDesc";
			this.labelDesc.Size = new System.Drawing.Size(396, 39);
			this.labelDesc.TabIndex = 0;
			this.labelDesc.Text = "Renumbers the addresses of all symbol arrays in the Media Mapping, consecutively " +
    "from the start addresses entered below.";
			// 
			// labelFlagIn
			// 
			this.labelFlagIn.AutoSize = true;
			this.labelFlagIn.Location = new System.Drawing.Point(23, 73);
			this.labelFlagIn.Name = "labelFlagIn";
			this.labelFlagIn.Size = new System.Drawing.Size(54, 13);
			this.labelFlagIn.TabIndex = 2;
			this.labelFlagIn.Text = "Flag Input";
			// 
			// labelFlagOut
			// 
			this.labelFlagOut.AutoSize = true;
			this.labelFlagOut.Location = new System.Drawing.Point(23, 99);
			this.labelFlagOut.Name = "labelFlagOut";
			this.labelFlagOut.Size = new System.Drawing.Size(62, 13);
			this.labelFlagOut.TabIndex = 5;
			this.labelFlagOut.Text = "Flag Output";
			// 
			// textBoxFlagInStart
			// 
			this.textBoxFlagInStart.Enabled = false;
			this.textBoxFlagInStart.Location = new System.Drawing.Point(110, 70);
			this.textBoxFlagInStart.MaxLength = 6;
			this.textBoxFlagInStart.Name = "textBoxFlagInStart";
			this.textBoxFlagInStart.Size = new System.Drawing.Size(73, 20);
			this.textBoxFlagInStart.TabIndex = 3;
			this.textBoxFlagInStart.WordWrap = false;
			// 
			// textBoxFlagOutStart
			// 
			this.textBoxFlagOutStart.Enabled = false;
			this.textBoxFlagOutStart.Location = new System.Drawing.Point(110, 96);
			this.textBoxFlagOutStart.MaxLength = 6;
			this.textBoxFlagOutStart.Name = "textBoxFlagOutStart";
			this.textBoxFlagOutStart.Size = new System.Drawing.Size(73, 20);
			this.textBoxFlagOutStart.TabIndex = 6;
			this.textBoxFlagOutStart.WordWrap = false;
			// 
			// labelFlagOutComment
			// 
			this.labelFlagOutComment.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelFlagOutComment.AutoSize = true;
			this.labelFlagOutComment.Location = new System.Drawing.Point(189, 99);
			this.labelFlagOutComment.Name = "labelFlagOutComment";
			this.labelFlagOutComment.Size = new System.Drawing.Size(109, 13);
			this.labelFlagOutComment.TabIndex = 7;
			this.labelFlagOutComment.Text = "Flag Output Comment";
			// 
			// labelFlagInComment
			// 
			this.labelFlagInComment.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelFlagInComment.AutoSize = true;
			this.labelFlagInComment.Location = new System.Drawing.Point(189, 73);
			this.labelFlagInComment.Name = "labelFlagInComment";
			this.labelFlagInComment.Size = new System.Drawing.Size(101, 13);
			this.labelFlagInComment.TabIndex = 4;
			this.labelFlagInComment.Text = "Flag Input Comment";
			// 
			// labelRegisterOutComment
			// 
			this.labelRegisterOutComment.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelRegisterOutComment.AutoSize = true;
			this.labelRegisterOutComment.Location = new System.Drawing.Point(189, 151);
			this.labelRegisterOutComment.Name = "labelRegisterOutComment";
			this.labelRegisterOutComment.Size = new System.Drawing.Size(128, 13);
			this.labelRegisterOutComment.TabIndex = 13;
			this.labelRegisterOutComment.Text = "Register Output Comment";
			// 
			// labelRegisterInComment
			// 
			this.labelRegisterInComment.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelRegisterInComment.AutoSize = true;
			this.labelRegisterInComment.Location = new System.Drawing.Point(189, 125);
			this.labelRegisterInComment.Name = "labelRegisterInComment";
			this.labelRegisterInComment.Size = new System.Drawing.Size(120, 13);
			this.labelRegisterInComment.TabIndex = 10;
			this.labelRegisterInComment.Text = "Register Input Comment";
			// 
			// textBoxRegisterOutStart
			// 
			this.textBoxRegisterOutStart.Enabled = false;
			this.textBoxRegisterOutStart.Location = new System.Drawing.Point(110, 148);
			this.textBoxRegisterOutStart.MaxLength = 6;
			this.textBoxRegisterOutStart.Name = "textBoxRegisterOutStart";
			this.textBoxRegisterOutStart.Size = new System.Drawing.Size(73, 20);
			this.textBoxRegisterOutStart.TabIndex = 12;
			this.textBoxRegisterOutStart.WordWrap = false;
			// 
			// textBoxRegisterInStart
			// 
			this.textBoxRegisterInStart.Enabled = false;
			this.textBoxRegisterInStart.Location = new System.Drawing.Point(110, 122);
			this.textBoxRegisterInStart.MaxLength = 6;
			this.textBoxRegisterInStart.Name = "textBoxRegisterInStart";
			this.textBoxRegisterInStart.Size = new System.Drawing.Size(73, 20);
			this.textBoxRegisterInStart.TabIndex = 9;
			this.textBoxRegisterInStart.WordWrap = false;
			// 
			// labelRegisterOut
			// 
			this.labelRegisterOut.AutoSize = true;
			this.labelRegisterOut.Location = new System.Drawing.Point(23, 151);
			this.labelRegisterOut.Name = "labelRegisterOut";
			this.labelRegisterOut.Size = new System.Drawing.Size(81, 13);
			this.labelRegisterOut.TabIndex = 11;
			this.labelRegisterOut.Text = "Register Output";
			// 
			// labelRegisterIn
			// 
			this.labelRegisterIn.AutoSize = true;
			this.labelRegisterIn.Location = new System.Drawing.Point(23, 125);
			this.labelRegisterIn.Name = "labelRegisterIn";
			this.labelRegisterIn.Size = new System.Drawing.Size(73, 13);
			this.labelRegisterIn.TabIndex = 8;
			this.labelRegisterIn.Text = "Register Input";
			// 
			// labelStart
			// 
			this.labelStart.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelStart.AutoSize = true;
			this.labelStart.Location = new System.Drawing.Point(111, 52);
			this.labelStart.Name = "labelStart";
			this.labelStart.Size = new System.Drawing.Size(70, 13);
			this.labelStart.TabIndex = 1;
			this.labelStart.Text = "Start Address";
			// 
			// groupBoxAddressReference
			// 
			this.groupBoxAddressReference.Controls.Add(this.radioButtonAssignEachAddress);
			this.groupBoxAddressReference.Controls.Add(this.radioButtonKeepReference);
			this.groupBoxAddressReference.Location = new System.Drawing.Point(15, 187);
			this.groupBoxAddressReference.Name = "groupBoxAddressReference";
			this.groupBoxAddressReference.Size = new System.Drawing.Size(393, 73);
			this.groupBoxAddressReference.TabIndex = 14;
			this.groupBoxAddressReference.TabStop = false;
			this.groupBoxAddressReference.Text = "Address references";
			// 
			// radioButtonAssignEachAddress
			// 
			this.radioButtonAssignEachAddress.AutoSize = true;
			this.radioButtonAssignEachAddress.Location = new System.Drawing.Point(24, 46);
			this.radioButtonAssignEachAddress.Name = "radioButtonAssignEachAddress";
			this.radioButtonAssignEachAddress.Size = new System.Drawing.Size(270, 17);
			this.radioButtonAssignEachAddress.TabIndex = 16;
			this.radioButtonAssignEachAddress.Text = "Assign each address (no reference to base address)";
			this.radioButtonAssignEachAddress.UseVisualStyleBackColor = true;
			// 
			// radioButtonKeepReference
			// 
			this.radioButtonKeepReference.AutoSize = true;
			this.radioButtonKeepReference.Checked = true;
			this.radioButtonKeepReference.Location = new System.Drawing.Point(24, 23);
			this.radioButtonKeepReference.Name = "radioButtonKeepReference";
			this.radioButtonKeepReference.Size = new System.Drawing.Size(176, 17);
			this.radioButtonKeepReference.TabIndex = 15;
			this.radioButtonKeepReference.TabStop = true;
			this.radioButtonKeepReference.Text = "Keep reference to base address";
			this.radioButtonKeepReference.UseVisualStyleBackColor = true;
			// 
			// RenumAddsForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(420, 317);
			this.Controls.Add(this.groupBoxAddressReference);
			this.Controls.Add(this.labelStart);
			this.Controls.Add(this.labelRegisterOutComment);
			this.Controls.Add(this.labelRegisterInComment);
			this.Controls.Add(this.textBoxRegisterOutStart);
			this.Controls.Add(this.textBoxRegisterInStart);
			this.Controls.Add(this.labelRegisterOut);
			this.Controls.Add(this.labelRegisterIn);
			this.Controls.Add(this.labelFlagOutComment);
			this.Controls.Add(this.labelFlagInComment);
			this.Controls.Add(this.textBoxFlagOutStart);
			this.Controls.Add(this.textBoxFlagInStart);
			this.Controls.Add(this.labelFlagOut);
			this.Controls.Add(this.labelFlagIn);
			this.Controls.Add(this.labelDesc);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenumAddsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Caption";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
			this.groupBoxAddressReference.ResumeLayout(false);
			this.groupBoxAddressReference.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
