using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.ModuleLabelEditor
{
	/// <summary>
	/// The full label properties of a label's object, to show in the property grid.
	/// </summary>
	public class LabelPropertyEventArgs : EventArgs
	{
		public readonly XmlElement LabelProperties;
		public readonly string ObjectName;
		public readonly int LabelIndex;

		public LabelPropertyEventArgs(XmlElement labelProperties, string objectName, int labelIndex)
		{
			LabelProperties = labelProperties;
			ObjectName = objectName;
			LabelIndex = labelIndex;
		}
	}

	/// <summary>
	/// The label of one module: draws the elements of its XML (categories border, htext, vtext,
	/// hline and vline of its PropertyList) at LabelOrigine, in this control on screen and on the
	/// printed page. A click selects it and shows its properties.
	/// </summary>
	public class Label : UserControl
	{
		public delegate void ShowLabelProperties(object sender, LabelPropertyEventArgs e);
		public delegate void LabelSelection(object sender);
		public delegate void LabelKeyDown(object sender, KeyEventArgs e);

		public event ShowLabelProperties ShowPropertyEvent;
		public event LabelSelection LabelSelectionEvent;
		public event LabelKeyDown KeyDownEvent;

		private CommonLabelProperties commonLabelProperties;
		private PositionAndSizeManager positionAndSizeManager;
		private readonly List<LabelElement> elements = new List<LabelElement>();
		private Border border;
		private bool bSelected;

		public Label()
		{
			NumberOfLabelPerColumnForPrintPCD2Labels = LE_Global.iPRINTPCD2LABEL_DEFAULTNUMBEROFLABELSPERCOULUMN;
		}

		/// <summary>
		/// The Label element of the object in the document.
		/// </summary>
		public XmlElement XmlLabel { get; set; }
		public LanverexObjectManager ObjectManager { get; set; }
		public string ObjectName { get; set; }
		public int Index { get; set; }
		public int SlotNumberInDeviceOrExpansion { get; set; }
		public int NumberOfLabelPerColumnForPrintPCD2Labels { get; set; }

		public Label_Type TypeOfLabel
		{
			get { return commonLabelProperties.LabelType; }
		}

		public bool PrintEnabled
		{
			get { return commonLabelProperties.PrintEnabled; }
		}

		/// <summary>
		/// Where the label's top left corner is drawn.
		/// </summary>
		public Point LabelOrigine
		{
			get { return positionAndSizeManager.Origine; }
			set { positionAndSizeManager.Origine = value; }
		}

		public bool DrawInverted
		{
			set
			{
				foreach (LabelElement element in elements)
				{
					element.bDrawInverted = value;
				}
			}
		}

		/// <summary>
		/// A label that becomes selected is framed and shows its properties.
		/// </summary>
		public bool Selected
		{
			get { return bSelected; }
			set
			{
				bool bNewlySelected = value && !bSelected;
				bSelected = value;
				border.Selected = value;
				Invalidate();
				if (!bNewlySelected)
				{
					return;
				}
				if (LabelSelectionEvent != null)
				{
					LabelSelectionEvent(this);
				}
				if (ShowPropertyEvent != null && ObjectManager != null)
				{
					XmlNode xProperties = ObjectManager.MergeLabelPropertiesAndData(ObjectName, XmlLabel.SelectSingleNode("PropertyList"));
					ShowPropertyEvent(this, new LabelPropertyEventArgs((XmlElement)xProperties, ObjectName, Index));
				}
			}
		}

		/// <summary>
		/// Makes the label's elements from XmlLabel.
		/// </summary>
		/// <param name="bRefresh">redraws the control</param>
		public void CreateLabelFromXML(bool bRefresh)
		{
			commonLabelProperties = new CommonLabelProperties(XmlLabel);
			Size labelSize = commonLabelProperties.LabelSize;
			Size space = commonLabelProperties.XYSpace;
			positionAndSizeManager = new PositionAndSizeManager(0, 0, labelSize.Width, labelSize.Height, commonLabelProperties.TitleWidth);
			positionAndSizeManager.Origine = new Point(space.Width / 2, space.Height / 2);
			Size = labelSize + space;

			elements.Clear();
			border = null;
			foreach (XmlElement xCategory in XmlLabel.SelectNodes("PropertyList/Category"))
			{
				string sName = xCategory.GetAttribute("name");
				if (sName.StartsWith(LE_Global.sCATID_BORDER))
					elements.Add(border = new Border(positionAndSizeManager, xCategory, commonLabelProperties));
				else if (sName.StartsWith(LE_Global.sCATID_HTEXT) && TypeOfLabel == Label_Type.pcd3label)
					elements.Add(new HText(positionAndSizeManager, xCategory, commonLabelProperties));
				else if (sName.StartsWith(LE_Global.sCATID_HTEXT))
					elements.Add(new VTHText(positionAndSizeManager, xCategory, commonLabelProperties));
				else if (sName.StartsWith(LE_Global.sCATID_VTEXT))
					elements.Add(new VTVText(positionAndSizeManager, xCategory, commonLabelProperties));
				else if (sName.StartsWith(LE_Global.sCATID_HLINE))
					elements.Add(new VTHLine(positionAndSizeManager, xCategory, commonLabelProperties));
				else if (sName.StartsWith(LE_Global.sCATID_VLINE))
					elements.Add(new VTVLine(positionAndSizeManager, xCategory, commonLabelProperties));
			}
			// the border also draws the selection frame: a label without one gets a hidden one
			if (border == null)
			{
				elements.Add(border = new Border(positionAndSizeManager, XmlLabel.OwnerDocument.CreateElement("Category"), commonLabelProperties));
			}
			border.Selected = bSelected;

			XmlNode xColumnOf4 = XmlLabel.SelectSingleNode(string.Format("PropertyList/Category[@name='{0}']/Item[@name='{1}']", LE_Global.sCATNAME_PRINT, LE_Global.sPROPNAME_PRINTINCOLUMNOF4LABELS));
			if (xColumnOf4 != null)
			{
				NumberOfLabelPerColumnForPrintPCD2Labels = xColumnOf4.InnerText == "1" ? 4 : 2;
			}

			if (bRefresh)
			{
				Invalidate();
			}
		}

		/// <summary>
		/// Puts the edited property values (a PropertyList node) into the label and redraws it.
		/// </summary>
		public void UpdateLabel(XmlNode xData)
		{
			XmlNode xOld = XmlLabel.SelectSingleNode("PropertyList");
			if (xOld != null)
			{
				XmlLabel.ReplaceChild(xData, xOld);
			}
			else
			{
				XmlLabel.AppendChild(xData);
			}
			CreateLabelFromXML(true);
		}

		public void Draw(Graphics graphic)
		{
			foreach (LabelElement element in elements)
			{
				element.Draw(graphic);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Draw(e.Graphics);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			Selected = true;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (KeyDownEvent != null)
			{
				KeyDownEvent(this, e);
			}
		}
	}
}
