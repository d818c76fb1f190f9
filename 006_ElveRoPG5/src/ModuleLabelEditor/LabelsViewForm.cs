/*
 * Shows the labelled objects of a device XML document as a grid of Label controls in a scrolling
 * form, lets the user select and edit them through the main form's XML property grid, and lays
 * them out on label sheets for printing. The constructor keeps the caller's document as the
 * original and builds every label from a clone; edits from the property grid are applied against
 * the clone and flagged until Save asks whether to hand it back. Printing follows the
 * IPrintPrimitive calls: OnBeginDraw picks a print mode from the first label and fills
 * printLabelList, then each CalculateHeight chooses the inclusive index range for the next page or
 * column group, and the matching Draw paints that range. The print counters and indices are fields
 * shared across those calls, so OnBeginDraw must run first and CalculateHeight must precede each
 * Draw. Keyboard navigation moves by the per-row count that SetLabelsLocation computes during
 * paint and resize.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Collections.Generic;

using ElveRo.PG5.Printing;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XmlPropertyGrid;

namespace ElveRo.PG5.ModuleLabelEditor
{
	public class LabelsViewForm : System.Windows.Forms.Form, LanguageManagement.ILanguage, Printing.IPrintPrimitive
	{
		#region Attributes

		/// <summary>
		/// Owner form; it supplies the shared property grid, the help manager and the print
		/// Settings (offsets, intervals and page scale) used by every print layout.
		/// </summary>
		LabelsEditorMainForm mainForm;
		LanguageManager languageManager;
    HelpManager	helpManager;
		/// <summary>
		/// Clone of the caller's document; labels are built from it and property edits are applied
		/// against it, so the original stays untouched until Save.
		/// </summary>
		XmlDocument	xWorkingDeviceDocument;
    /// <summary>
    /// Document handed in by the caller; Save replaces this reference with the working document
    /// when the user answers Yes.
    /// </summary>
    XmlDocument xOriginalDeviceDocument;

		bool bWorkingDocumentModified;
		bool bOriginalDocumentModified;
    /// <summary>
    /// Passed to the property grid in label_ShowPropertyEvent as its last argument.
    /// </summary>
    bool bDeviceDataFileReadOnly;

		/// <summary>
		/// Decides which objects get a label and which have sub-slots, supplies object descriptions
		/// and splits edited properties into data.
		/// </summary>
		LanverexObjectManager		objectManager;

		string	sDeviceDataFileName;
		bool	bDeviceDataFileModified;

		/// <summary>
		/// Selection context stored by label_ShowPropertyEvent and read back by
		/// xmlPropertyGrid1_PropertyValueChanged to find which label an edit belongs to.
		/// </summary>
		XmlElement				currentFullPropertyNode;
		string					sCurrentObjectName;
		int							iCurrentSelectedLabelIndex;
		/// <summary>
		/// Number of labels created so far; also the next Index handed to a new label during
		/// creation.
		/// </summary>
		int							iLabelsCount;

		/// <summary>
		/// Last form size seen by OnPaint or OnResize, so the layout is recomputed only when the
		/// size actually changes.
		/// </summary>
		Size		currentSize;

		/// <summary>
		/// Labels per row in the screen layout; Up and Down selection move by this many positions.
		/// </summary>
		int			iNumberOfLabelsPerLine;

    /// <summary>
    /// Count of labels drawn since OnBeginDraw; standard printing treats zero as the first page and
    /// uses it as the start index of later pages.
    /// </summary>
    int iNumberOfLabelsPrinted;
    /// <summary>
    /// One-based sheet position where standard printing starts; read by CalculateHeightStandard on
    /// the first page.
    /// </summary>
    int iPrintStartPositionNumber;
    /// <summary>
    /// One-based sheet column where PCD1 printing starts; converted to a position in
    /// OnBeginDrawPCD1Labels.
    /// </summary>
    int iPrintStartColumnNumber;
    /// <summary>
    /// Inclusive range of printLabelList drawn by the next Draw call, set by the mode's
    /// CalculateHeight method.
    /// </summary>
    int iIndexOfFirstLabelToPrint;
    int iIndexOfLastLabelToPrint;
    /// <summary>
    /// Zero-based position on the sheet for the next label; each Draw method increments it per
    /// entry.
    /// </summary>
    int iPrintPosition;
    /// <summary>
    /// Entries to print in order; in the PCD2 and PCD1 modes it also holds blank filler labels, and
    /// a PCD2 entry may be null when a filler could not be loaded.
    /// </summary>
    List<Label> printLabelList;
    Label_Type printLabelType;

    private System.ComponentModel.IContainer components;
		#endregion

		#region Properties
    public int LabelCount
    {
      get
      {
        return iLabelsCount;
      }
    }
    #endregion
 
    #region Constructor and Initialization Methods

		/// <summary>
		/// InitializeComponent runs first so the form exists before labels are added; the document
		/// is cloned before CreateLabels because labels read the working copy, and SetLanguage plus
		/// label creation happen between SuspendLayout and ResumeLayout.
		/// </summary>
		public LabelsViewForm(LabelsEditorMainForm mainForm, 
                          XmlDocument xDocument, 
                          LanverexObjectManager objectManager, 
                          string sDeviceFileName, bool bDeviceDateFileModified,
                          bool bDeviceDateFileReadOnly,
                          string sLabelType)
		{
			InitializeComponent();

      this.mainForm						= mainForm;
			sDeviceDataFileName			= sDeviceFileName;
			bDeviceDataFileModified		= bDeviceDateFileModified;
      bDeviceDataFileReadOnly = bDeviceDateFileReadOnly;
			this.objectManager			= objectManager;

            this.xOriginalDeviceDocument = xDocument;
            // Clone so edits never reach the caller's document unless Save hands the working copy
            // back.
            this.xWorkingDeviceDocument = (XmlDocument)xDocument.Clone();

			bWorkingDocumentModified	= false;
			bOriginalDocumentModified	= false;

			// Subscribes to the main form's shared property grid; the handler applies any change
			// to this form's last shown label.
			this.mainForm.xmlPropertyGrid1.PropertyValueChanged	
				+= new XmlPropertyGrid.XmlPropertyGrid.DelegatePropertyValueChanged(xmlPropertyGrid1_PropertyValueChanged);

      printLabelList = new List<Label>();
    
      helpManager       = mainForm.helpManager;
      
		  SuspendLayout();		

		  SetLanguage();
		  
      // A modified file shows a trailing star, e.g. "dev.xml *"; the property-change handler later
      // checks for that star before adding another.
      this.Text = bDeviceDataFileModified ? sDeviceDataFileName + " *" : sDeviceDataFileName;

			CreateLabels(sLabelType);

		  ResumeLayout(false);
		}

		#endregion		

    #region Properties

    public int PrintStartPositionNumber
    {
      set { this.iPrintStartPositionNumber = value; }
    }
    public int PrintStartColumnNumber
    {
      set { this.iPrintStartColumnNumber = value; }
    }

    public string DeviceDataFileName
		{
			get { return sDeviceDataFileName; }
		}

    /// <summary>
    /// Indicates whether the working document was modified.
    /// </summary>
		public bool WorkingDocumentModified
		{
			get { return bWorkingDocumentModified; }
		}

		public bool OriginalDocumentModified
		{
			get { return bOriginalDocumentModified; }
		}

    public XmlDocument OriginalDocument
    {
        get { return this.xOriginalDeviceDocument; }
    }
		#endregion

		#region Internal methods
		/// <summary>
		/// The language manager is created once on first call and reused; each call reapplies the
		/// language texts to this form.
		/// </summary>
		public void SetLanguage()
		{
			if (languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}

			languageManager.SetControlLanguage(this);
		}

		/// <summary>
		/// Resets the label count, builds labels depth-first from the document's root Object node,
		/// then selects the first one so keyboard navigation has a starting point.
		/// </summary>
		public void CreateLabels(string sLabelType)
		{
			string sExpression = "LanverexObjectData/Object";
			XmlNode xRootNode = xWorkingDeviceDocument.SelectSingleNode(sExpression);

            // With no root Object node, no labels are created and the form stays empty.
            if (xRootNode == null)
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning: object node not found in document.");
                return;
            }

            // reinitialize
            iLabelsCount = 0;

            // launch the recursive labels creation loop
            CreateLabelsLoop(xRootNode, sLabelType);

            // select the first label
            if (iLabelsCount > 0)
			{
				// The first child control is the first label added, because creation only ever
				// adds Label controls.
				Label label = (Label)Controls[0];
				label.Selected = true;
			}
		}

		/// <summary>
		/// Visits each Object under SlotList/Category/Slot of the given node; objects without a
		/// name, with an empty name or of another label type are skipped entirely, so their
		/// sub-slots are never visited either.
		/// </summary>
		void CreateLabelsLoop(XmlNode xObjectNode, string sLabelType)
		{
            if (objectManager == null)
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : object manager not set");
                return;
            }

			XmlNodeList		xNodeList;

            string          sObjectName, sExpression;

			sExpression	= "SlotList/Category/Slot/Object";
			xNodeList	= xObjectNode.SelectNodes(sExpression);
			foreach (XmlNode xObjNode in xNodeList)
			{
				if (!((XmlElement)xObjNode).HasAttribute("name"))
				{
					continue;
				}

				sObjectName = xObjNode.Attributes["name"].Value;

				if (string.IsNullOrEmpty(sObjectName))
				{
                    continue;
				}

                // compare the object name with the given label type, if not equal, do nothing        
			    if (!HasObjectSameLabelTypeAsGivenLabelType(sObjectName, sLabelType))
                {
                    continue;
                }

                // Create the current label
				if (objectManager.HasLabel(sObjectName))
				{
					// Labels are created only for objects the object manager reports as having a
					// label, but recursion below still happens for objects without one.
					Label label = new Label();				
					label.ObjectName				= sObjectName;
					// Label content is the object's own Label child element; the slot number comes
					// from the parent Slot element's name.
					label.XmlLabel					= GetLabelFromObject(xObjNode, sObjectName);
					label.SlotNumberInDeviceOrExpansion 
													= GetSlotNumberInDeviceOrExpansion(xObjNode);
                    label.ObjectManager = objectManager;

                    // Add delegates
					label.ShowPropertyEvent			+= new Label.ShowLabelProperties(label_ShowPropertyEvent);
					label.LabelSelectionEvent		+= new Label.LabelSelection(label_LabelSelectionEvent);
					label.KeyDownEvent				+= new Label.LabelKeyDown(label_KeyDownEvent);

                    // Create the label			
					label.CreateLabelFromXML(false);
					// Indices are handed out in the same order labels are added to Controls, so a
					// label's Index matches its position in Controls.
					label.Index						= iLabelsCount++;
					Controls.Add(label);
				}

                // test if the object has some sub-slots
                if (objectManager.HasSlots(sObjectName))
                    CreateLabelsLoop(xObjNode, sLabelType);
			}
		}

        /// <summary>
        /// Prefix match of the object name against the label type; a type containing "__" gives two
        /// alternative prefixes, e.g. "AB__CD" matches both "AB1" and "CD7", while a type without
        /// it is a single prefix.
        /// </summary>
        private bool HasObjectSameLabelTypeAsGivenLabelType(string sObjectName, string sLabelType)
        {
            if (sLabelType.Contains("__"))
            {
                string[] labelTypes;
                
                try
                {
                    // The count of 2 keeps everything after the first separator together, so
                    // "A__B__C" yields the prefixes "A" and "B__C".
                    labelTypes = sLabelType.Split(new string[] { "__" }, 2, StringSplitOptions.RemoveEmptyEntries);
                    
                }
                catch (Exception)
                {
                    return false;
                }
        
                return (sObjectName.StartsWith(labelTypes[0]) || sObjectName.StartsWith(labelTypes[1]));
            }
            else
            {
                return sObjectName.StartsWith(sLabelType);
            }
        }

 		/// <summary>
 		/// Recomputes label positions only on the first paint or after a size change, then paints
 		/// normally.
 		/// </summary>
 		protected override void OnPaint(PaintEventArgs e)
		{
			if (currentSize.IsEmpty || currentSize != Size)
			{
				currentSize	= Size;

				SetLabelsLocation();
			}

			base.OnPaint (e);
		}

		/// <summary>
		/// Same size check as OnPaint, so a resize lays labels out again before the base handling
		/// runs.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (currentSize.IsEmpty || currentSize != Size)
			{
				currentSize	= Size;

				SetLabelsLocation();
			}

			base.OnResize (e);
		}

		/// <summary>
		/// Returns true when nothing is pending or the user answers Yes or No, and false on Cancel
		/// or any other result, so callers can abort closing.
		/// </summary>
		public bool Save()
		{
			if (!bWorkingDocumentModified)
				return true;

			DialogResult result = languageManager.Show(this, "@Save_LabelToDeviceConf",
				Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			
            switch (result)
			{
				// After Yes both document fields refer to the same XmlDocument object, and
				// OriginalDocumentModified reports that the caller's document must be taken from
				// OriginalDocument.
				case DialogResult.Yes	: xOriginalDeviceDocument	= xWorkingDeviceDocument;
										  bOriginalDocumentModified	= true;
										  bWorkingDocumentModified	= false;
										  return true;

				case DialogResult.No	: return true;

				default					: return false;
			}
		}
		#endregion

    #region Print methods
    /// <summary>
    /// Dispatches on the print type chosen in OnBeginDraw; every mode returns the full element
    /// height and reports through the out value whether more pages follow.
    /// </summary>
    public float CalculateHeight(ElveRo.PG5.Printing.PrintDocument document, System.Drawing.Graphics graphics, RectangleF elementBounds, out ElveRo.PG5.Printing.DrawWithinBounds elementDrawWithinBounds)
    {
        if (this.printLabelType == Label_Type.pcd2label)
            return this.CalculateHeightForColumnOf2Or4Labels(elementBounds, out elementDrawWithinBounds);
        if (this.printLabelType == Label_Type.pcd1label)
            return this.CalculateHeightForPCD1Labels(elementBounds, out elementDrawWithinBounds);
        else
            return CalculateHeightStandard(elementBounds, out elementDrawWithinBounds);
    }

    /// <summary>
    /// SetPrintType must run first because the mode dispatch here and in CalculateHeight and Draw
    /// depends on it.
    /// </summary>
    public void OnBeginDraw()
    {
        this.SetPrintType();

        if (this.printLabelType == Label_Type.pcd2label)
            this.OnBeginDrawColumnOf2Or4Labels();
        else if (this.printLabelType == Label_Type.pcd1label)
            this.OnBeginDrawPCD1Labels();
        else
            this.OnBeginDrawStandard();
    }

    public void Draw(ElveRo.PG5.Printing.PrintDocument document, float fYPos, System.Drawing.Graphics graphics, RectangleF elementBounds)
    {
        if (this.printLabelType == Label_Type.pcd2label)
            this.DrawColumnOf2Or4Labels(document, fYPos, graphics, elementBounds);
        else if (this.printLabelType == Label_Type.pcd1label)
            this.DrawColumnOfPCD1Labels(document, fYPos, graphics, elementBounds);
        else
            DrawStandard(document, fYPos, graphics, elementBounds);
    }
    /// <summary>
    /// To set the print type, we take the first element and look its type.
    /// </summary>
    private void SetPrintType()
    {
         // Only the first child control is inspected; with no controls printLabelType keeps its
         // previous value.
         foreach (Label label in this.Controls)
            {
                this.printLabelType = label.TypeOfLabel;
                break;
            }    
    }
    /// <summary>
    /// Called once
    /// </summary>
    private void OnBeginDrawStandard()
    {
        // Determine the number of labels to print.
        this.iNumberOfLabelsPrinted = 0;
        // Standard mode prints only PrintEnabled labels with no fillers, so a disabled label does
        // not occupy a sheet position.
        this.printLabelList.Clear();
        // Crate the list of labels for print
       foreach (Label label in this.Controls)
       {
            if (label.PrintEnabled)
            {
                this.printLabelList.Add(label);
            }
        }
    }
    /// <summary>
    /// For a page holding N labels and a start position of 3, the first call prints indices 0 to
    /// N-3, i.e. N-2 labels filling positions 2 to N-1; later calls start at the printed count and
    /// take at most N labels from position 0.
    /// </summary>
    private float CalculateHeightStandard(RectangleF elementBounds, out ElveRo.PG5.Printing.DrawWithinBounds elementDrawWithinBounds)
    {
        // If it is the first time we are calculating the height, we have no labels already printed
        if (this.iNumberOfLabelsPrinted == 0)
        {
            // Determine the first label to print
            this.iIndexOfFirstLabelToPrint = 0;
            
            // Determine the last label to print
            if (this.printLabelList.Count <= (LE_Global.NumberOfLabelsPerPage - this.iPrintStartPositionNumber))
            {
                // Only one page of label sheeting required
                this.iIndexOfLastLabelToPrint = printLabelList.Count - 1;
                // set print positon pos 1 is index 0
                this.iPrintPosition = this.iPrintStartPositionNumber - 1;
                // Means draw within bounds, the first and only page of label sheeting
                elementDrawWithinBounds = ElveRo.PG5.Printing.DrawWithinBounds.FirstPageOnly;

                return elementBounds.Height;
            }
            else
            {
                // More than one page of label sheeting required
                this.iIndexOfLastLabelToPrint = LE_Global.NumberOfLabelsPerPage - this.iPrintStartPositionNumber;
                // set print positon pos 1 is index 0
                this.iPrintPosition = this.iPrintStartPositionNumber - 1;
                // Means cannot draw within bounds because one page only cannot print all the labels
                elementDrawWithinBounds = ElveRo.PG5.Printing.DrawWithinBounds.FirstPage;

                return elementBounds.Height;
            }
        }
        else
        {
            // Calculate the offsets in the array of labels
            this.iIndexOfFirstLabelToPrint = this.iNumberOfLabelsPrinted;
            // Determine the last label to print
            if ((this.printLabelList.Count - this.iNumberOfLabelsPrinted) < LE_Global.NumberOfLabelsPerPage)
            {
                // Only one page of label required left to print
                elementDrawWithinBounds = ElveRo.PG5.Printing.DrawWithinBounds.FirstPageOnly;
                // Only one page of label sheeting required
                this.iIndexOfLastLabelToPrint = printLabelList.Count - 1;
            }
            else
            {
                // More than one page of label required left to print
                elementDrawWithinBounds = ElveRo.PG5.Printing.DrawWithinBounds.FirstPage;
                // More than one page of label sheeting required
                this.iIndexOfLastLabelToPrint = this.iIndexOfFirstLabelToPrint + LE_Global.NumberOfLabelsPerPage - 1;
            }

            this.iPrintPosition = 0;
            return elementBounds.Height;
        }
    }

    /// <summary>
    /// Draws each label of the current range at its sheet position by temporarily moving its origin
    /// and clearing its selection, then restores both so the on-screen view is unchanged.
    /// </summary>
    private void DrawStandard(ElveRo.PG5.Printing.PrintDocument document, float fYPos, System.Drawing.Graphics graphics, RectangleF elementBounds)
    {
        graphics.TranslateTransform(elementBounds.X, elementBounds.Y);
        graphics.PageScale = this.mainForm.Settings.PrintPageScaleFactor;
        for (int i = this.iIndexOfFirstLabelToPrint; i <= this.iIndexOfLastLabelToPrint; i++)
        {
            Label label = this.printLabelList[i];
            Point originToRestore = label.LabelOrigine;
            label.LabelOrigine = GetLabelPrintPositionStandard(label, this.iPrintPosition);
            bool selected = label.Selected;
            if (selected)
                label.Selected = false;
            label.Draw(graphics);
            label.LabelOrigine = originToRestore;
            if (selected)
                label.Selected = true;

            // These counters carry over to the next CalculateHeightStandard call, which starts the
            // next page at iNumberOfLabelsPrinted.
            this.iNumberOfLabelsPrinted++;
            this.iPrintPosition++;
        }

    }

    /// <summary>
    /// Maps a position to a 7-wide grid: x here is the row and y the column, e.g. position 9 gives
    /// row 1, column 2, so the origin is the X offset plus two label widths and the Y offset plus
    /// one label height.
    /// </summary>
    private Point GetLabelPrintPositionStandard(Label label, int iPositionNumber)
    {
        // Calculate the position in the grid of 7 labels per line
        int x = iPositionNumber / 7;
        int y = iPositionNumber - x * 7;
        // Calculate the print origine
        int xOrigine = this.mainForm.Settings.XPrintOffset + y * label.Size.Width;
        int yOrigine = this.mainForm.Settings.YPrintOffset + x * label.Size.Height;
        
        return new Point(xOrigine, yOrigine);
    }

    /// <summary>
    /// Methods dedicated to PCD2 label
    /// </summary>
    private void OnBeginDrawColumnOf2Or4Labels()
    {
        // Reinitialize control variables and arrays
        this.iNumberOfLabelsPrinted = 0;
        // A last index of zero tells CalculateHeightForColumnOf2Or4Labels that no group has been
        // taken yet.
        this.iPrintPosition = 0;
        this.iIndexOfFirstLabelToPrint = 0;
        this.iIndexOfLastLabelToPrint = 0;
        // Clear the print list
        this.printLabelList.Clear();

        // Variables to count the number force the addition of "empty labels"
        int srceenSlotCount = 0;
        // A group is two columns, so twice the label's column length; it is set from each label
        // after it is added, so padding always uses the previous label's group size.
        int numberOfLabelPerColumnForThisGroup = 0;

        // Create the list of labels for print and add empty label to respect 
        // the column structure
        foreach (Label label in this.Controls)
        {
            // If it is the first label, new group
            if (numberOfLabelPerColumnForThisGroup == 0)
                numberOfLabelPerColumnForThisGroup = label.NumberOfLabelPerColumnForPrintPCD2Labels * 2;
            
            
            // Add empty column if the last column was not treeted completly
            if (srceenSlotCount > label.SlotNumberInDeviceOrExpansion)
            {
                // A slot number lower than the running count means a new device or expansion
                // starts, so the previous group is padded with fillers; e.g. with 8 per column and
                // labels at slots 0, 1 and 4, the list holds L0, L1, E, E, L4 and then 11 fillers
                // complete the 16-entry group.
                for (int j = srceenSlotCount; j < numberOfLabelPerColumnForThisGroup; j++)
                {
                    Label labelToPrint = GetEmptyPCD2Label();
                    labelToPrint.NumberOfLabelPerColumnForPrintPCD2Labels = numberOfLabelPerColumnForThisGroup / 2;
                    this.printLabelList.Add(labelToPrint);
                }
                srceenSlotCount = 0;
            }
            
            // Add empty label to respect the position of ownwer boolean label
            while (srceenSlotCount < label.SlotNumberInDeviceOrExpansion)
            {
                // Fillers carry the column length because CalculateHeight reads the group size
                // from whichever entry starts a group, filler or not.
                Label labelToPrint = GetEmptyPCD2Label();
                labelToPrint.NumberOfLabelPerColumnForPrintPCD2Labels = label.NumberOfLabelPerColumnForPrintPCD2Labels;
                this.printLabelList.Add(labelToPrint);
                // one label more
                srceenSlotCount++;
            }
            // The owner boolean
            if (label.PrintEnabled)
            {
                this.printLabelList.Add(label);
            }
            else
            {
                // A disabled label is replaced by a filler so later labels keep their slot
                // positions.
                Label labelToPrint = GetEmptyPCD2Label();
                labelToPrint.NumberOfLabelPerColumnForPrintPCD2Labels = label.NumberOfLabelPerColumnForPrintPCD2Labels;
                this.printLabelList.Add(labelToPrint);
            }
            // one label more
            srceenSlotCount++;
            // set the column count for next label
            numberOfLabelPerColumnForThisGroup = label.NumberOfLabelPerColumnForPrintPCD2Labels * 2;
        }

        // Finish the number of columns
        for (int j = srceenSlotCount; j < numberOfLabelPerColumnForThisGroup; j++)
        {
            // Pads the last group to its full size; with no labels the group size is zero and
            // nothing is added.
            Label labelToPrint = GetEmptyPCD2Label();
            labelToPrint.NumberOfLabelPerColumnForPrintPCD2Labels = numberOfLabelPerColumnForThisGroup / 2;
            this.printLabelList.Add(labelToPrint);
        }
    }
    /// <summary>
    /// Determines the labels of the next group of two columns to print
    /// and whether further pages are required.
    /// </summary>
    private float CalculateHeightForColumnOf2Or4Labels(RectangleF elementBounds, out ElveRo.PG5.Printing.DrawWithinBounds elementDrawWithinBounds)
    {
        // Reinitialize pos
        this.iPrintPosition = 0;
        // Determine the first label to print
        if (this.iIndexOfLastLabelToPrint != 0)
            this.iIndexOfFirstLabelToPrint = this.iIndexOfLastLabelToPrint + 1;
        // Determine the number of labels in the large column for this group
        int iNumberOfLabelPerGroup = this.printLabelList[this.iIndexOfFirstLabelToPrint].NumberOfLabelPerColumnForPrintPCD2Labels * 2;
        // Determine the last label to print for this group
        if (this.iIndexOfLastLabelToPrint + iNumberOfLabelPerGroup < (this.printLabelList.Count - 1))
        {
            // Multiple pages required
            if (this.iIndexOfLastLabelToPrint == 0)
                this.iIndexOfLastLabelToPrint = iNumberOfLabelPerGroup - 1;
            else
                this.iIndexOfLastLabelToPrint = this.iIndexOfLastLabelToPrint + iNumberOfLabelPerGroup;
            // Repeat on this page, do not set the position
            elementDrawWithinBounds = ElveRo.PG5.Printing.DrawWithinBounds.FirstPage;

            return elementBounds.Height;
        }
        else
        {
            this.iIndexOfLastLabelToPrint = this.printLabelList.Count - 1;
            // Stop repeating on this page
            elementDrawWithinBounds = ElveRo.PG5.Printing.DrawWithinBounds.FirstPageOnly;

            return elementBounds.Height;
        }
    }
    /// <summary>
    /// Same draw-and-restore steps as the standard mode, adding the inverted flag for alternate
    /// columns; null entries are skipped but still advance the position so the gap stays on the
    /// sheet.
    /// </summary>
    private void DrawColumnOf2Or4Labels(ElveRo.PG5.Printing.PrintDocument document, float fYPos, System.Drawing.Graphics graphics, RectangleF elementBounds)
    {
        graphics.TranslateTransform(elementBounds.X, elementBounds.Y);
        graphics.PageScale = this.mainForm.Settings.PrintPageScaleFactor;
        for (int i = this.iIndexOfFirstLabelToPrint; i <= this.iIndexOfLastLabelToPrint; i++)
        {
            Label label = this.printLabelList[i];
            if (label != null)
            {
                bool bDrawInverted;
                Point originToRestore = label.LabelOrigine;
                label.LabelOrigine = GetLabelPrintPositionForColumnOf2Or4Labels(label, this.iPrintPosition, out bDrawInverted);
                bool selected = label.Selected;
                if (selected)
                    label.Selected = false;
                
                label.DrawInverted = bDrawInverted; 
                label.Draw(graphics);
                // DrawInverted is reset after drawing so the label draws normally on screen again.
                label.DrawInverted = false;
                
                label.LabelOrigine = originToRestore;
                if (selected)
                    label.Selected = true;
            }
            this.iNumberOfLabelsPrinted++;
            this.iPrintPosition++;
        }
    }

    /// <summary>
    /// Lays entries out in alternating columns: even columns run top to bottom, odd ones bottom to
    /// top and inverted; with 8 per column, position 3 is column 0 row 3, and position 10 is column
    /// 1 row 8-(1+2)=5, inverted.
    /// </summary>
    private Point GetLabelPrintPositionForColumnOf2Or4Labels(Label label, int iPositionNumber, out bool bDrawInverted)
    {
        // Calculate the position in the grid, after 8 or 16 labels we are on an other column
        int x = iPositionNumber / label.NumberOfLabelPerColumnForPrintPCD2Labels;
        int y;
        // for every odd stripe, change the drawing direction
        if (x % 2 == 0)
        {
            y = iPositionNumber - x * label.NumberOfLabelPerColumnForPrintPCD2Labels;
            bDrawInverted = false;
        }
        else
        {
            y = label.NumberOfLabelPerColumnForPrintPCD2Labels - (1 + (iPositionNumber - x * label.NumberOfLabelPerColumnForPrintPCD2Labels));
            bDrawInverted = true;
        }
        // Calculate the print origine
        int xOrigine = this.mainForm.Settings.XPrintOffset + x * label.Size.Width;
        int yOrigine = this.mainForm.Settings.YPrintOffset + y * label.Size.Height;

        return new Point(xOrigine, yOrigine);
    }

    /// <summary>
    /// Builds a new blank PCD2 filler from an embedded XML resource on every call, using its root
    /// Label element; returns null when getting or loading the resource throws.
    /// </summary>
    private Label GetEmptyPCD2Label()
    {
        // Open the XML file
        Stream stream;
        Assembly assembly = Assembly.GetExecutingAssembly();
        try
        {
            stream = assembly.GetManifestResourceStream("ElveRo.PG5.DeviceConfigurator.PCD2Label.xml");
        }
        catch
        {
            return null;
        }

        XmlDocument xDoc = new XmlDocument();
        try
        {
            xDoc.Load(stream);
        }
        catch
        {
            return null;
        }

        // Create a label structure
        Label emptyLabel = new Label();
        emptyLabel.ObjectName = String.Empty;
        emptyLabel.XmlLabel = (XmlElement)xDoc.SelectSingleNode("Label");
        emptyLabel.CreateLabelFromXML(false);

        return emptyLabel;
    }
    /// <summary>
    /// Methods dedicated to PCD1 label
    /// Very simple :
    /// 1 label of 3 lines at the begenning
    /// After various labels of 1 line 
    /// </summary>
    private void OnBeginDrawPCD1Labels()
    {
        // Reinitialize control variables and arrays
        this.iNumberOfLabelsPrinted = 0;
       // Each sheet column holds three positions, so column 2 starts at position 3.
       this.iPrintPosition = (this.iPrintStartColumnNumber - 1) * 3; // pos 1 is index 0, col is define in first digit
        this.iIndexOfFirstLabelToPrint = 0;
        this.iIndexOfLastLabelToPrint = 0;
        // Local variables
        Label emptyLabel = null;
        // Clear the print list
        this.printLabelList.Clear();

        // Variables to count the number force the addition of "empty labels"
        int srceenSlotCount = 0;
        // Only used to tell the first control apart from the rest; the later increments do not
        // affect the layout.
        int numberOfLabelOnDevInc = 0;
        

        // Create the list of labels for print and add empty label to respect 
        // the column structure
        foreach (Label label in this.Controls)
        {
            // Determine the number of labels on device and expansion
            if (numberOfLabelOnDevInc == 0)
            {
                // The first control always becomes the three-line PCD1 entry: itself if it is an
                // enabled PCD1 label, otherwise a blank PCD1 filler; a first control of another
                // type is never printed.
                numberOfLabelOnDevInc++;
                // To avoid the "Error : in PCD1 label print, the first label is not PCD1 label." message for 
                // devices that have no pcd1 Label.
                if (label.TypeOfLabel == Label_Type.pcd1label)
                {
                    if (label.PrintEnabled)
                    {
                        this.printLabelList.Add(label);
                        continue;
                    }
                    else
                    {
                        emptyLabel = this.GetEmptyPCD1Label();
                        this.printLabelList.Add(emptyLabel); 
                        continue;
                    }
                }
                else 
                {
                    Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceError, "Error : in PCD1 label print, the first label is not PCD1 label.");
                    emptyLabel = this.GetEmptyPCD1Label();
                    this.printLabelList.Add(emptyLabel); 
                    continue;
                }
            }
            
            // Add empty label to respect the position of ownwer boolean label, but in the same column
            while (srceenSlotCount < label.SlotNumberInDeviceOrExpansion)
            {
                // One PCD2 filler object is reused for several entries and replaced only when none
                // exists yet or the current one is a PCD1 filler; reuse works because each entry
                // is drawn and restored in turn.
                if ((emptyLabel == null) || (emptyLabel.TypeOfLabel != Label_Type.pcd2label))
                    emptyLabel = GetEmptyPCD2Label();
                this.printLabelList.Add(emptyLabel);
                srceenSlotCount++;
                // Keep the number of total label
                numberOfLabelOnDevInc++;   
            }
            // The owner boolean
            if (label.PrintEnabled)
            {
                this.printLabelList.Add(label);
            }
            else
            {
                if ((emptyLabel == null) || (emptyLabel.TypeOfLabel != Label_Type.pcd2label))
                    emptyLabel = GetEmptyPCD2Label();
                this.printLabelList.Add(emptyLabel);
            }
            // The slot count is never reset, so entries beyond the third run on into the next
            // sheet column through the same position mapping.
            srceenSlotCount++;
            // Keep the number of total label
            numberOfLabelOnDevInc++;
        }

        // Finish the number of labels for the first line
        for (int j = srceenSlotCount; j < 2; j++)
        {
            // Label PCD2
            if ((emptyLabel == null) || (emptyLabel.TypeOfLabel != Label_Type.pcd2label))                
                emptyLabel = GetEmptyPCD2Label();
            this.printLabelList.Add(emptyLabel);
        }
    }
    /// <summary>
    /// PCD1 mode prints the whole list as one element; the first index stays at zero from
    /// OnBeginDrawPCD1Labels.
    /// </summary>
    private float CalculateHeightForPCD1Labels(RectangleF elementBounds, out ElveRo.PG5.Printing.DrawWithinBounds elementDrawWithinBounds)
    {
        this.iIndexOfLastLabelToPrint = printLabelList.Count - 1;
        elementDrawWithinBounds = ElveRo.PG5.Printing.DrawWithinBounds.FirstPageOnly;
        return elementBounds.Height;
    }
    /// <summary>
    /// Same draw-and-restore steps as the other modes; the position mapping never asks for
    /// inversion, so only PCD1 labels are drawn inverted.
    /// </summary>
    private void DrawColumnOfPCD1Labels(ElveRo.PG5.Printing.PrintDocument document, float fYPos, System.Drawing.Graphics graphics, RectangleF elementBounds)
    {
        graphics.TranslateTransform(elementBounds.X, elementBounds.Y);
        graphics.PageScale = this.mainForm.Settings.PrintPageScaleFactor;
        for (int i = this.iIndexOfFirstLabelToPrint; i <= this.iIndexOfLastLabelToPrint; i++)
        {
            Label label = this.printLabelList[i];
            if (label != null)
            {
                bool bDrawInverted;
                Point originToRestore = label.LabelOrigine;
                label.LabelOrigine = GetLabelPrintPositionForPCD1Labels(label, this.iPrintPosition, out bDrawInverted);
                bool selected = label.Selected;
                if (selected)
                    label.Selected = false;
                // the pcd1 label is always drawn inverted
               if (label.TypeOfLabel == Label_Type.pcd1label)
                    bDrawInverted = true;
                label.DrawInverted = bDrawInverted;
                label.Draw(graphics);
                label.DrawInverted = false;

                label.LabelOrigine = originToRestore;
                if (selected)
                    label.Selected = true;
            }
            this.iNumberOfLabelsPrinted++;
            this.iPrintPosition++;
        }
    }

    /// <summary>
    /// Three rows per column: row 0 sits at the PCD1 Y offset, rows 1 and 2 add the PCD1-to-PCD2
    /// interval plus the row times the label height; e.g. position 4 is column 1, row 1, one column
    /// interval right of the PCD1 X offset.
    /// </summary>
    private Point GetLabelPrintPositionForPCD1Labels(Label label, int iPositionNumber, out bool bDrawInverted)
    {
        bDrawInverted = false;
        // Calculate the position in the grid
        int x = iPositionNumber / 3;
        int y = iPositionNumber % 3;
        // Calculate the print origine
        int xOrigine = this.mainForm.Settings.XPrintOffsetPCD1Labels + x * this.mainForm.Settings.XPrintIntervalBetweenColomnsOfPCD1Labels;
        int yOrigine;
        if (y != 0)
            yOrigine = this.mainForm.Settings.YPrintOffsetPCD1Labels + this.mainForm.Settings.YPrintIntervalBetweenPCD1AndFirstPCD2Label + y * label.Size.Height;
        else
            yOrigine = this.mainForm.Settings.YPrintOffsetPCD1Labels + y * label.Size.Height;


        return new Point(xOrigine, yOrigine);
    }
    /// <summary>
    /// Same as GetEmptyPCD2Label but loads the PCD1 filler resource.
    /// </summary>
    private Label GetEmptyPCD1Label()
    {
        // Open the XML file
        Stream stream;
        Assembly assembly = Assembly.GetExecutingAssembly();
        try
        {
            stream = assembly.GetManifestResourceStream("ElveRo.PG5.DeviceConfigurator.PCD1Label.xml");
        }
        catch
        {
            return null;
        }

        XmlDocument xDoc = new XmlDocument();
        try
        {
            xDoc.Load(stream);
        }
        catch
        {
            return null;
        }

        // Create a label structure
        Label emptyLabel = new Label();
        emptyLabel.ObjectName = String.Empty;
        emptyLabel.XmlLabel = (XmlElement)xDoc.SelectSingleNode("Label");
        emptyLabel.CreateLabelFromXML(false);

        return emptyLabel;
    }
    /// <summary>
    /// Checks whether the first label is a pcd3 label
    /// </summary>
    internal bool PositionNumberParameterIsUsedForPrint()
    {
        // Only the first control decides; pcd3 labels print through the standard mode, the one
        // that reads the start position; with no controls the result is false.
        foreach (Label label in this.Controls)
        {
            if (label.TypeOfLabel == Label_Type.pcd3label)
                return true;
            else
                return false;
        }
        return false;
    }
    /// <summary>
    /// Checks whether the first label is a pcd1 label
    /// </summary>
    internal bool ColumnNumberParameterIsUsedForPrint()
    {
        // Only the first control decides; PCD1 mode is the one that reads the start column; with
        // no controls the result is false.
        foreach (Label label in this.Controls)
        {
            if (label.TypeOfLabel == Label_Type.pcd1label)
                return true;
            else
                return false;
        }
        return false;
    }
        
    #endregion

    #region Select Methods
        internal enum SelectionType
	{
		Next, 
		Previous,
		Up,
		Down	
	}
        /// <summary>
        /// Moves the selection from the first selected label by Controls position; e.g. with 5
        /// labels per row, Up from index 7 selects index 2, while a target outside the list or no
        /// selected label changes nothing.
        /// </summary>
        internal void Select(SelectionType selectionType)
	{
		foreach (Label label in Controls)
		{
			if (label.Selected)
			{
				int iIndex = Controls.IndexOf(label);

				// deternime the next or previous label to select
				int iLabelToSelect = -1;

				switch (selectionType)
				{
					case SelectionType.Next		: iLabelToSelect = iIndex + 1; break;
					case SelectionType.Previous	: iLabelToSelect = iIndex - 1; break;
					case SelectionType.Down		: iLabelToSelect = iIndex + iNumberOfLabelsPerLine; break;
					case SelectionType.Up		: iLabelToSelect = iIndex - iNumberOfLabelsPerLine; break;
				}

				if ((iLabelToSelect < 0) || (iLabelToSelect >= Controls.Count))
					return;
			
				// unselect current label
                label.Selected = false;

				// select next or previous label
				Label newLabelToSelect = (Label)Controls[iLabelToSelect];
				newLabelToSelect.Selected = true;

				// scroll control into view
				ScrollControlIntoView(Controls[iLabelToSelect]);
				// Returning right after changing selection also stops the foreach over Controls
				// from continuing.
				return;
			}
		}
	}

    #endregion

    #region Methods
    /// <summary>
    /// Returns the object's first Label child element, or null when it has none; the catch path
    /// traces the object name and returns null.
    /// </summary>
    private XmlElement GetLabelFromObject(XmlNode xObjectNode, string sObjectName)
		{
			string sExpression = "Label";
			try
			{
				return (XmlElement)xObjectNode.SelectSingleNode(sExpression);
			}
			catch
			{
        Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, string.Format("Info : label not found for '{0}' object.", sObjectName));
        return null;
			}
		}

		/// <summary>
		/// The parent of an Object node is its Slot element; the slot number is parsed from the
		/// name after its first four characters, e.g. a four-character prefix followed by "12"
		/// gives 12, and -1 marks any failure.
		/// </summary>
		private int GetSlotNumberInDeviceOrExpansion(XmlNode xObjectNode)
		{
			XmlNode xSlotNode = xObjectNode.ParentNode;

			if (xSlotNode == null)
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : slot node not found.");
				return -1;
			}

			if (!((XmlElement)xSlotNode).HasAttribute("name"))
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : slot name attribut not defined.");
				return -1;
			}

            string slotName = xSlotNode.Attributes["name"].Value;

			if (!slotName.StartsWith(slotName))
			{
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : slot name not valid.");
				return -1;
			}

			int result;
			if (!int.TryParse(slotName.Substring(4), out result))
			{
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : slot number not valid.");
                return -1;
			}

			return result;
		}

    /// <summary>
    /// Arranges the labels in lines fitting the width of the view.
    /// </summary>
		private void SetLabelsLocation()
		{
			int iTopPosition	= 0;
			int iLeftPosition	= 0;			
			Size size			= new Size();

			foreach (Label label in Controls)
			{
				// basic size
				if ((iTopPosition == 0 ) && (iLeftPosition == 0 ))
				{
					// Cell size and row count are computed once, on the first label only.
					size = GetMaxLabelSize();

					// calculate max number of label on a line
					int iNumber = (currentSize.Width - 30) / size.Width;
					
                    if (iNumber < 1)	
						iNumber = 1;
					
                    // When the row count is unchanged the existing positions stay valid, so the
                    // whole layout pass is skipped.
                    if (iNumberOfLabelsPerLine == iNumber)
						return;

					iNumberOfLabelsPerLine = iNumber;
				}

				// location
				label.Location = new Point(iLeftPosition * size.Width, iTopPosition * size.Height);

				// update position
				iLeftPosition++;

				if (iLeftPosition >= iNumberOfLabelsPerLine)
				{
					iLeftPosition = 0;
					iTopPosition++;
				}				
			}
		}

		/// <summary>
		/// Width and height are maximised independently, so the cell may be wider than one label
		/// and taller than another; with no labels it is 0 by 0.
		/// </summary>
		private Size GetMaxLabelSize()
		{
			Size returnValue = new Size();

			foreach (Label label in Controls)
			{
				if (label.Size.Width > returnValue.Width)
					returnValue.Width = label.Size.Width;

				if (label.Size.Height > returnValue.Height)
					returnValue.Height = label.Size.Height;
			}

			return returnValue;
		}
    #endregion

    #region Events

		/// <summary>
		/// Stores the shown label's property node, object name and index for the later
		/// property-change event, then fills the shared grid, falling back to the object name when
		/// no description is found.
		/// </summary>
		private void label_ShowPropertyEvent(object sender, LabelPropertyEventArgs e)
    {
		    currentFullPropertyNode			= e.LabelProperties;
			sCurrentObjectName				= e.ObjectName;
			iCurrentSelectedLabelIndex		= e.LabelIndex;

			string	sDescription;
			try
			{
				sDescription		= objectManager.GetObjectData(sCurrentObjectName).Desc;
			}
			catch
			{
				Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, 
					string.Format("Warning : cannot find the object description for '{0}'", sCurrentObjectName));
				
				sDescription	= sCurrentObjectName;
			}
			
			mainForm.xmlPropertyGrid1.SetProperties(sDescription, string.Empty, currentFullPropertyNode, null, string.Empty, this.bDeviceDataFileReadOnly);
		}

		/// <summary>
		/// Passes the edited properties and the working document to the object manager, refreshes
		/// the label at the stored index with the returned data, and marks the working document
		/// modified.
		/// </summary>
		private void xmlPropertyGrid1_PropertyValueChanged(object sender, XmlPropertyChangedEventArgs e)
		{
			currentFullPropertyNode	= e.Properties;

			XmlNode	xData = objectManager.SplitPropertiesAndData(xWorkingDeviceDocument, 
				sCurrentObjectName, currentFullPropertyNode);

			Label	label = (Label)Controls[iCurrentSelectedLabelIndex];
			label.UpdateLabel(xData);

			if (!bWorkingDocumentModified)
				bWorkingDocumentModified = true;

			// The star is added only once, so a title already ending in " *" from the constructor
			// is left alone.
			if (Text.EndsWith("*"))
				return;

			Text = Text + "*";
		}

		/// <summary>
		/// Deselects every other label so at most one stays selected, which Select relies on when
		/// it looks for the selected label.
		/// </summary>
		private void label_LabelSelectionEvent(object sender)
		{
		    if (!(sender is Label))
		    {
			    Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : sender is not a Label object.");
			    return;
		    }

		    Label	labelToSelect	= (Label)sender;
    		
		    foreach (Label label in Controls)
			    if (label.Selected && labelToSelect != label)
				    label.Selected = false;
		}

        /// <summary>
        /// Arrow keys move the selection; Up and Down jump a whole row, Left and Right one label;
        /// other keys are ignored.
        /// </summary>
        void label_KeyDownEvent(object sender, KeyEventArgs e)
		{
		    switch (e.KeyCode)
		    {
				case Keys.Down	:	Select(SelectionType.Down); 
                    break;
		        case Keys.Up	: 	Select(SelectionType.Up); 
                    break;
		    }

		    switch (e.KeyCode)
		    {
		        case Keys.Right	: 	Select(SelectionType.Next); 
                    break;
		        case Keys.Left	: 	Select(SelectionType.Previous); 
                    break;
		    }
		}

		private void LabelsViewForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// Without a help manager the event is left unhandled.
			if (helpManager == null) return;
      
			helpManager.ShowTopic(this, "TPC_LabelEditor_General");
			hlpevent.Handled = true;		
		}

		#endregion
    
    #region Generated Code

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelsViewForm));
			this.SuspendLayout();
			// 
			// LabelsViewForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(833, 402);
			this.ControlBox = false;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LabelsViewForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "LabelViewForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.LabelsViewForm_HelpRequested);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
