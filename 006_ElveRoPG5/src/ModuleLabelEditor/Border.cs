/*
 * Holds one rectangular frame element of a label, built from the XML Item children of its element
 * and drawn through the inherited position manager. GetPropertiesFromXMLPropertyCategory fills the
 * visibility, line width and color fields, taking width and color from CommonLabelProperties when
 * its own items are absent or unparsable. Draw then strokes a closed rectangle through the four
 * reference corners. When Selected is true, Draw also adds a dotted outline 6 units outside that
 * rectangle. The two parts of Draw are independent, so a hidden frame can still show its selection
 * outline.
 */
using System.Xml;
using System.Globalization;
using ElveRo.PG5.XmlPropertyGrid;

namespace ElveRo.PG5.ModuleLabelEditor
{
  using System;
  using System.Drawing;
  using System.Diagnostics;

  internal class Border : LabelElement
  {
    /// <summary>
    /// Becomes true only when a "visible" item holds exactly "1". Unlike width and color, it has no
    /// fallback to the common properties, so without that item the frame is not drawn.
    /// </summary>
    private bool bVisible;
    /// <summary>
    /// Line width in the Graphics units, taken from a "width" item or else from
    /// CommonLabelProperties.LineWidth.
    /// </summary>
    private float fLineWidth;
    /// <summary>
    /// Set from outside through Selected; it only controls whether Draw adds the dotted selection
    /// outline.
    /// </summary>
    private bool bSelected;
    /// <summary>
    /// Frame color, taken from a "color" item or else from CommonLabelProperties.LineColor.
    /// </summary>
    private Color color;

    public Border(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
      : base(positionAndSizeManager, xLabelSubElement, commonLabelProperties)
    {}

    public bool Selected
    {
      get { return bSelected; }
      set{ bSelected = value; }
    }

    // Draws the border in the specified grahics object.
    public override void Draw(Graphics graphic)
    {
      // Drawing border
      if (bVisible)
      {
        Pen objPen = new Pen(color, fLineWidth);
        // The edges go left, bottom, right, then top, each starting where the previous one ended,
        // so the outline closes at RefTopLeft.
        graphic.DrawLine(objPen, positionAndSizeManager.RefTopLeft, positionAndSizeManager.RefBottomLeft);
        graphic.DrawLine(objPen, positionAndSizeManager.RefBottomLeft, positionAndSizeManager.RefBottomRight);
        graphic.DrawLine(objPen, positionAndSizeManager.RefBottomRight, positionAndSizeManager.RefTopRight);
        graphic.DrawLine(objPen, positionAndSizeManager.RefTopRight, positionAndSizeManager.RefTopLeft);
          objPen.Dispose();
      }

      // Drawing selection dots if the label is selected.
      if (bSelected)
      {
        Pen objSelectionPen = new Pen(LE_Global.SELECTION_LINECOLOR, 1);
        objSelectionPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
        // Each corner is pushed 6 units outward on both axes. For example, with corners at (10,10)
        // and (100,50), the dotted box runs from (4,4) to (106,56).
        graphic.DrawLine(objSelectionPen, positionAndSizeManager.RefTopLeft.X - 6, positionAndSizeManager.RefTopLeft.Y - 6, positionAndSizeManager.RefBottomLeft.X - 6, positionAndSizeManager.RefBottomLeft.Y + 6);
        graphic.DrawLine(objSelectionPen, positionAndSizeManager.RefBottomLeft.X - 6, positionAndSizeManager.RefBottomLeft.Y + 6, positionAndSizeManager.RefBottomRight.X + 6, positionAndSizeManager.RefBottomRight.Y + 6);
        graphic.DrawLine(objSelectionPen, positionAndSizeManager.RefBottomRight.X + 6, positionAndSizeManager.RefBottomRight.Y + 6, positionAndSizeManager.RefTopRight.X + 6, positionAndSizeManager.RefTopRight.Y - 6);
        graphic.DrawLine(objSelectionPen, positionAndSizeManager.RefTopRight.X + 6, positionAndSizeManager.RefTopRight.Y - 6, positionAndSizeManager.RefTopLeft.X - 6, positionAndSizeManager.RefTopLeft.Y - 6);
        objSelectionPen.Dispose();
      }
    }

    protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
    {
      bool bLineWidthFound = false;
      bool bColorFound = false;

      // Only direct Item children are read; the loop skips nodes that are not elements and
      // elements without a name attribute.
      XmlNodeList colXmlNodes = xLabelSubElement.SelectNodes("Item");
      foreach (XmlNode xItem in colXmlNodes)
      {
        if (xItem is XmlElement)
        {
          if (((XmlElement)xItem).HasAttribute("name"))
          {
            string sItemName = xItem.Attributes["name"].Value;

            // Matching uses StartsWith, so a name such as "visible2" also counts. The first
            // matching branch wins in the order visible, width, color.
            if (sItemName.StartsWith("visible"))
            {
              try
              {
                bVisible = (xItem.InnerXml == "1");
              }
              catch
              {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : line visible property not valid !");
              }
            }
            else if (sItemName.StartsWith("width"))
            {
              try
              {
                // Invariant culture makes "1.5" parse the same in every locale. On failure the
                // found flag stays false, so the common width is used instead.
                fLineWidth = Single.Parse(xItem.InnerXml, CultureInfo.InvariantCulture.NumberFormat);
                bLineWidthFound = true;
              }
              catch
              {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : line width property not valid !");
              }
            }
            else if (sItemName.StartsWith("color"))
            {
              try
              {
                color = ColorPropConverter.ColorFromXmlText(xItem.InnerXml, Color.Black);
                bColorFound = true;
              }
              catch
              {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : line color property not valid !");
              }
            }

          }
        }
      }

      // if no line width found use common.
      if (!bLineWidthFound)
      {
        fLineWidth = commonLabelProperties.LineWidth;
      }
      if (!bColorFound)
      {
        color = commonLabelProperties.LineColor;
      }

    }
  }
}
