/*
 * Turns a label's XML property categories into parts that can be drawn. Each element gets the
 * label's PositionAndSizeManager, an XML element and the label-wide CommonLabelProperties, reads
 * its own values from that XML inside the base constructor, and later paints itself onto a
 * Graphics. There are three concrete kinds: a text block, a vertical line and a horizontal line.
 * Each kind falls back to CommonLabelProperties for any width, color, height or font the XML
 * lacks. Every Draw places its element relative to the manager's reference points. bDrawInverted
 * switches it to a layout measured from the bottom edge or the right title edge.
 */
using System;
using System.Xml;
using System.Drawing;

namespace ElveRo.PG5.ModuleLabelEditor
{
	/// <summary>
	/// One drawn part of a label (border, text or line): it reads its values from its property
	/// category of the label XML when it is made, and draws itself in the label's position.
	/// </summary>
	internal abstract class LabelElement
	{
		/// <summary>
		/// Holds the reference geometry; every Draw reads the current Ref points from it rather
		/// than copies taken at construction.
		/// </summary>
		protected PositionAndSizeManager positionAndSizeManager;
		/// <summary>
		/// Set by the label for the inverted print columns.
		/// </summary>
		internal bool bDrawInverted;

		protected LabelElement(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
		{
			this.positionAndSizeManager = positionAndSizeManager;
			// The derived reader runs here, inside the base constructor and before any derived
			// constructor body, so the manager is assigned first and the fields are already filled
			// when construction ends; a value set in a derived constructor body would overwrite
			// what was parsed.
			GetPropertiesFromXMLPropertyCategory(xLabelSubElement, commonLabelProperties);
		}

		public abstract void Draw(Graphics graphic);

		protected abstract void GetPropertiesFromXMLPropertyCategory(XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties);
	}

	/// <summary>
	/// This VTHText class is only for Headers and Footers. Will be derived.
	/// </summary>
	internal class VTHText : LabelElement
	{
		/// <summary>
		/// Each of these is filled from the Item whose name starts with the matching prefix;
		/// iYPosition and iHeight are added to the manager's coordinates, so they share its units.
		/// </summary>
		private string sText;
		private int iYPosition;
		private int iHeight;
		private Font font;
		private Color textColor;
		private Text_Alignment textAlignment;
		private bool bVisible;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="positionAndSizeManager">Position manager object.</param>
		/// <param name="xLabelSubElement">XML text element.</param>
		/// <param name="commonLabelProperties">Common label properties.</param>
		public VTHText(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties) : base(positionAndSizeManager, xLabelSubElement, commonLabelProperties)
		{
		}

		/// <summary>
		/// Draw the Text.
		/// </summary>
		/// <param name="graphic">Graphic object.</param>
		public override void Draw(Graphics graphic)
		{
			// Nothing is drawn when the text or y position was missing, or when the visible item
			// held anything but "1".
			if (bVisible == true)
			{
				Rectangle RefRect;
				StringFormat stringFormat = new StringFormat();
				// Default: Text centered
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;
				if (bDrawInverted == false)
				{
					// Normal layout: the box starts at the title's left edge, iYPosition below the
					// top, and spans to the right edge. Example: RefTopTitleLeft.X = 40,
					// RefTopRight.X = 240, RefTopLeft.Y = 10, iYPosition = 5 and iHeight = 12 give
					// a 200 by 12 box at (40, 15).
					RefRect = new Rectangle(positionAndSizeManager.RefTopTitleLeft.X, positionAndSizeManager.RefTopLeft.Y + iYPosition, positionAndSizeManager.RefTopRight.X - positionAndSizeManager.RefTopTitleLeft.X, iHeight);
					if (textAlignment == Text_Alignment.left)
						stringFormat.Alignment = StringAlignment.Near;
					else if (textAlignment == Text_Alignment.right)
						stringFormat.Alignment = StringAlignment.Far;
				}
				else
				{
					// Inverted layout measures from the bottom, so the box's lower edge sits at
					// RefBottomLeft.Y - iYPosition + 2. Example: RefBottomLeft.Y = 300, iYPosition
					// = 5 and iHeight = 12 give top 285 and bottom 297. The width keeps the
					// title-left-to-right span, but the box starts at RefTopLeft.X.
					RefRect = new Rectangle(positionAndSizeManager.RefTopLeft.X, positionAndSizeManager.RefBottomLeft.Y - iYPosition - iHeight + 2, positionAndSizeManager.RefTopRight.X - positionAndSizeManager.RefTopTitleLeft.X, iHeight);
					// Left and right map to the opposite StringAlignment from the normal layout;
					// any other alignment value stays centered.
					if (textAlignment == Text_Alignment.left)
						stringFormat.Alignment = StringAlignment.Far;
					else if (textAlignment == Text_Alignment.right)
						stringFormat.Alignment = StringAlignment.Near;
				}
				// The brush and the format are created on each call and released once the string
				// is drawn.
				SolidBrush brush = new SolidBrush(textColor);
				graphic.DrawString(sText, font, brush, RefRect, stringFormat);
				brush.Dispose();
				stringFormat.Dispose();
			}
		}

		/// <summary>
		/// Get all Properties from the XML file. ATTENTION: Following Properties are ignored: Alignment
		/// </summary>
		/// <param name="xTextElement">XML text element.</param>
		/// <param name="commonLabelProperties">Common label properties.</param>
		protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xTextElement, CommonLabelProperties commonLabelProperties)
		{
			// Each flag records whether a usable value was read, so the fallbacks after the loop
			// fill only what the XML did not supply; a value that fails to parse leaves its flag
			// false.
			bool bGotText = false;
			bool bGotYPosition = false;
			bool bGotHeight = false;
			bool bGotFont = false;
			bool bGotTextColor = false;
			bool bGotTextAlignement = false;
			bool bGotTextVisible = false;
			string strXPath = "Item";
			// Only direct Item children are read. Names match by prefix, so an item named
			// "heightMm" counts as height. When two items share a prefix, the last one that parses
			// wins, because a failed parse throws before it assigns.
			foreach (XmlNode xCurrentItem in xTextElement.SelectNodes(strXPath))
			{
				// Items without a name attribute are skipped.
				if (((XmlElement)xCurrentItem).HasAttribute("name"))
				{
					string strAttribute = xCurrentItem.Attributes["name"].Value;
					if (strAttribute.StartsWith("text"))
					{
						try
						{
							// InnerText resolves escaped markup, so entities such as "&amp;" appear
							// as the characters they stand for.
							sText = xCurrentItem.InnerText;
							bGotText = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("yposition"))
					{
						try
						{
							// int.Parse throws on empty or non-integer content such as "5.5". The
							// catch logs a warning, and iYPosition keeps its earlier value.
							iYPosition = int.Parse(xCurrentItem.InnerXml);
							bGotYPosition = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : y position not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("height"))
					{
						try
						{
							iHeight = int.Parse(xCurrentItem.InnerXml);
							bGotHeight = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text height not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("font"))
					{
						try
						{
							// If the conversion throws, font stays unassigned here and the
							// label-wide font is used after the loop.
							font = XmlPropertyGrid.FontPropConverter.FontObjectFromString(xCurrentItem.InnerXml);
							bGotFont = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text font not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("color"))
					{
						try
						{
							textColor = XmlPropertyGrid.ColorPropConverter.ColorFromXmlText(xCurrentItem.InnerXml, LE_Global.DEFAULT_TEXTCOLOR);
							bGotTextColor = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text color not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("alignment"))
					{
						try
						{
							bGotTextAlignement = true;
						}
						catch
						{
						}
					}
					else if (strAttribute.StartsWith("visible"))
					{
						try
						{
							// Only the exact content "1" shows the text; "0", "true" or an empty
							// item all hide it.
							bVisible = xCurrentItem.InnerXml == "1";
							bGotTextVisible = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : text visible not valid ('{0}').", strAttribute));
						}
					}
				}
			}
			if (bGotText == false)
				System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : no text found for text element.");
			if (bGotYPosition == false)
				System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : no position found for text element.");
			// Height, font, color and alignment fall back to the label-wide values. Text and y
			// position have no fallback.
			if (bGotHeight == false)
				iHeight = commonLabelProperties.TextHeight;
			if (bGotFont == false)
				font = commonLabelProperties.TextFont;
			if (bGotTextColor == false)
				textColor = commonLabelProperties.TextColor;
			if (bGotTextAlignement == false)
				this.textAlignment = commonLabelProperties.TextAlignment;
			// With no visible item, the text is shown by default.
			if (bGotTextVisible == false)
				bVisible = true;
			// This runs last, so a missing text or y position hides the element even when the XML
			// says visible is "1".
			if (bGotText == false || bGotYPosition == false)
				bVisible = false;
		}
	}

	/// <summary>
	/// This VTVLine class is only for Headers and Footers. Will be derived.
	/// </summary>
	internal class VTVLine : LabelElement
	{
		private int iXPosition;
		private float fLineWidth;
		private Color lineColor;
		private bool bVisible;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="positionAndSizeManager">Position manager object.</param>
		/// <param name="xLabelSubElement">XML element.</param>
		/// <param name="commonLabelProperties">Common label properties.</param>
		public VTVLine(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties) : base(positionAndSizeManager, xLabelSubElement, commonLabelProperties)
		{
		}

		/// <summary>
		/// Draw the Line.
		/// </summary>
		/// <param name="graphic">Graphic object.</param>
		public override void Draw(Graphics graphic)
		{
			// Draws a line over the full height from RefTopLeft.Y to RefBottomLeft.Y. It runs
			// along the title's left edge, or along the title's right edge when inverted.
			if (bVisible == true)
			{
				// The pen is as wide as fLineWidth, in the units of the Graphics, and is disposed
				// after drawing.
				Pen pen = new Pen(lineColor, fLineWidth);
				if (bDrawInverted == false)
					graphic.DrawLine(pen, positionAndSizeManager.RefTopTitleLeft.X, positionAndSizeManager.RefTopLeft.Y, positionAndSizeManager.RefTopTitleLeft.X, positionAndSizeManager.RefBottomLeft.Y);
				else
					graphic.DrawLine(pen, positionAndSizeManager.RefTopTitleRight.X, positionAndSizeManager.RefTopLeft.Y, positionAndSizeManager.RefTopTitleRight.X, positionAndSizeManager.RefBottomLeft.Y);
				pen.Dispose();
			}
		}

		/// <summary>
		/// Get all Properties from the XML file.
		/// </summary>
		/// <param name="xHLineElement">XML line element.</param>
		/// <param name="commonLabelProperties">Common label properties.</param>
		protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xHLineElement, CommonLabelProperties commonLabelProperties)
		{
			bool bGotXPosition = false;
			bool bGotLineWidth = false;
			bool bGotLineColor = false;
			bool bGotLineVisible = false;
			string strXPath = "Item";
			// Items are matched by name prefix exactly as for text, and the last item of a prefix
			// that parses wins.
			foreach (XmlNode xCurrentItem in xHLineElement.SelectNodes(strXPath))
			{
				if (((XmlElement)xCurrentItem).HasAttribute("name"))
				{
					string strAttribute = xCurrentItem.Attributes["name"].Value;
					if (strAttribute.StartsWith("xposition"))
					{
						try
						{
							iXPosition = int.Parse(xCurrentItem.InnerXml);
							bGotXPosition = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : x position not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("width"))
					{
						try
						{
							// The invariant culture fixes the decimal separator to '.', so "0.5"
							// reads the same whatever the system locale.
							fLineWidth = Single.Parse(xCurrentItem.InnerXml, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
							bGotLineWidth = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line width not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("color"))
					{
						try
						{
							// If this call throws, lineColor stays unassigned here and the
							// label-wide line color is used after the loop.
							lineColor = XmlPropertyGrid.ColorPropConverter.ColorFromXmlText(xCurrentItem.InnerXml, LE_Global.DEFAULT_LINECOLOR);
							bGotLineColor = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line color not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("visible"))
					{
						try
						{
							// Only the exact content "1" makes the line visible.
							bVisible = xCurrentItem.InnerXml == "1";
							bGotLineVisible = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line visible not valid ('{0}').", strAttribute));
						}
					}
				}
			}
			if (bGotXPosition == false)
			{
				iXPosition = 0;
				bVisible = false;
			}
			// Width and color fall back to the label-wide line settings. Visibility takes
			// LineVisible when no visible item was read.
			if (bGotLineWidth == false)
				fLineWidth = commonLabelProperties.LineWidth;
			if (bGotLineColor == false)
				lineColor = commonLabelProperties.LineColor;
			if (bGotLineVisible == false)
				bVisible = commonLabelProperties.LineVisible;
		}
	}
	/// <summary>
	/// This VTHLine class is only for Headers and Footers. Will be derived.
	/// </summary>
	internal class VTHLine : LabelElement
	{
		private int iYPosition;
		private float fLineWidth;
		private Color lineColor;
		private bool bVisible;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="positionAndSizeManager">Position manager object.</param>
		/// <param name="xLabelSubElement">XML element.</param>
		/// <param name="commonLabelProperties">Common label properties.</param>
		public VTHLine(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
			: base(positionAndSizeManager, xLabelSubElement, commonLabelProperties)
		{
		}

		/// <summary>
		/// Draw the Line.
		/// </summary>
		/// <param name="graphic">Graphic object.</param>
		public override void Draw(Graphics graphic)
		{
			// The pen is built only for visible lines and is disposed after the single DrawLine
			// call.
			if (bVisible)
			{
				Pen pen = new Pen(lineColor, fLineWidth);
				// Normal layout runs from the title's left edge to the right edge, iYPosition
				// below the top. Example: RefTopLeft.Y = 10 and iYPosition = 20 put the start at y
				// = 30, while the end uses RefTopMiddle.Y + 20. The inverted layout measures up
				// from the bottom instead: RefBottomLeft.Y = 300 puts the line at y = 280, from
				// RefTopLeft.X to RefTopTitleRight.X.
				if (bDrawInverted == false)
					graphic.DrawLine(pen, positionAndSizeManager.RefTopTitleLeft.X, positionAndSizeManager.RefTopLeft.Y + iYPosition, positionAndSizeManager.RefTopRight.X, positionAndSizeManager.RefTopMiddle.Y  + iYPosition);
				else
					graphic.DrawLine(pen, positionAndSizeManager.RefTopLeft.X, positionAndSizeManager.RefBottomLeft.Y - iYPosition, positionAndSizeManager.RefTopTitleRight.X, positionAndSizeManager.RefBottomLeft.Y - iYPosition);
				pen.Dispose();
			}
		}

		/// <summary>
		/// Get all Properties from the XML file.
		/// </summary>
		/// <param name="xHLineElement">XML line element.</param>
		/// <param name="commonLabelProperties">Common label properties.</param>
		protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xHLineElement, CommonLabelProperties commonLabelProperties)
		{
			bool bGotYPosition = false;
			bool bGotLineWidth = false;
			bool bGotLineColor = false;
			bool bGotLineVisible = false;
			string strXPath = "Item";
			// This reads the same way as the vertical line, with yposition in place of xposition.
			foreach (XmlNode xCurrentItem in xHLineElement.SelectNodes(strXPath))
			{
				if (((XmlElement)xCurrentItem).HasAttribute("name"))
				{
					string strAttribute = xCurrentItem.Attributes["name"].Value;
					if (strAttribute.StartsWith("yposition"))
					{
						try
						{
							// A failed parse logs a warning, leaves iYPosition at its earlier
							// value and keeps bGotYPosition false.
							iYPosition = int.Parse(xCurrentItem.InnerXml);
							bGotYPosition = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : y position not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("width"))
					{
						try
						{
							// The decimal point is always '.', because of the invariant culture.
							fLineWidth = Single.Parse(xCurrentItem.InnerXml, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
							bGotLineWidth = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line width not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("color"))
					{
						try
						{
							lineColor = XmlPropertyGrid.ColorPropConverter.ColorFromXmlText(xCurrentItem.InnerXml, LE_Global.DEFAULT_LINECOLOR);
							bGotLineColor = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line color not valid ('{0}').", strAttribute));
						}
					}
					else if (strAttribute.StartsWith("visible"))
					{
						try
						{
							// Only the exact content "1" counts as visible.
							bVisible = xCurrentItem.InnerXml == "1";
							bGotLineVisible = true;
						}
						catch
						{
							System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : line visible not valid ('{0}').", strAttribute));
						}
					}
				}
			}
			if (bGotYPosition == false)
			{
				iYPosition = 0;
				bVisible = false;
			}
			// Width and color fall back to the label-wide line settings, as for the vertical line.
			if (bGotLineWidth == false)
				fLineWidth = commonLabelProperties.LineWidth;
			if (bGotLineColor == false)
				lineColor = commonLabelProperties.LineColor;
			if (bGotLineVisible == false)
				bVisible = commonLabelProperties.LineVisible;
		}
	}
}
