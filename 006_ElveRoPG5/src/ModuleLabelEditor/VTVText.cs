/*
 * Draws one vertical text element of a label, with settings parsed from its XML Item children.
 * GetPropertiesFromXMLPropertyCategory reads text, position, height, font, color, visibility and
 * an inversion flag. It fills height, font and color from CommonLabelProperties when those are
 * missing. Draw places the text in the column left of the title area, or right of it when the
 * inherited bDrawInverted is set. In that inverted case the y offset can be measured from the
 * bottom edge instead of the top. The element is hidden whenever its text or y position was not
 * found.
 */
using System.Drawing;
using System.Xml;
using ElveRo.PG5.XmlPropertyGrid;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System;
using System.Diagnostics;

namespace ElveRo.PG5.ModuleLabelEditor
{
  internal class VTVText : LabelElement
  {
    private string sText;
    /// <summary>
    /// Offset in label units from the top edge, or from the bottom edge when inverted drawing also
    /// flips the position.
    /// </summary>
    private int iYPosition;
    private int iHeight;
    private Font font;
    private Color textColor;
    private bool bVisible;
    /// <summary>
    /// Only affects Draw when bDrawInverted is set; it defaults to false when the item is absent.
    /// </summary>
    private bool bInvertYPositionForDrawInverted;

    public VTVText(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
      : base(positionAndSizeManager, xLabelSubElement, commonLabelProperties)
    {
    }

    public override void Draw(Graphics graphic)
    {
      if (bVisible)
      {
        Rectangle rectDisplay;
        if (!bDrawInverted)
        {
          // The column spans from the label's left edge to the left edge of the title area; y
          // starts iYPosition below the top.
          rectDisplay = new Rectangle(positionAndSizeManager.RefTopLeft.X, positionAndSizeManager.RefTopLeft.Y + iYPosition, positionAndSizeManager.RefTopTitleLeft.X - positionAndSizeManager.RefTopLeft.X, iHeight);
        }
        else
        {
          if (!bInvertYPositionForDrawInverted)
          {
            rectDisplay = new Rectangle(positionAndSizeManager.RefTopTitleRight.X, positionAndSizeManager.RefTopLeft.Y + iYPosition, positionAndSizeManager.RefTopRight.X - positionAndSizeManager.RefTopTitleRight.X, iHeight);
          }
          else
          {
            // The offset is mirrored from the bottom edge. With RefBottomLeft.Y 263, iYPosition 20
            // and iHeight 40, the rectangle starts at y 203 and ends at 243, which is 20 units
            // above the bottom.
            rectDisplay = new Rectangle(positionAndSizeManager.RefTopTitleRight.X, positionAndSizeManager.RefBottomLeft.Y - iYPosition - iHeight, positionAndSizeManager.RefTopRight.X - positionAndSizeManager.RefTopTitleRight.X, iHeight);
          }
        }

        // DirectionVertical runs the text along the column. Centering on both axes keeps it in the
        // middle of the rectangle, whatever its length.
        StringFormat stringFormat = new StringFormat(StringFormatFlags.DirectionVertical);
        stringFormat.Alignment = StringAlignment.Center;
        stringFormat.LineAlignment = StringAlignment.Center;

        Brush brush = new SolidBrush(textColor);

        graphic.DrawString(sText, font, brush, rectDisplay, stringFormat);
        brush.Dispose();
        stringFormat.Dispose();
      }
    }

    protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xTextElement, CommonLabelProperties commonLabelProperties)
    {
      /* text, yposition, height, font, color, visible */

      bool bTextFound = false;
      // Each flag records a successful parse, so the fallbacks after the loop know which values to
      // take from the common properties.
      bool bYPositionFound = false;
      bool bHeightFound = false;
      bool bFontFound = false;
      bool bColorFound = false;
      bool bVisibleFound = false;
      bool bInvertYPositionForDrawInvertedFound = false;

      XmlNodeList colXmlNodes = xTextElement.SelectNodes("Item");
      foreach (XmlNode xItem in colXmlNodes)
      {
        if (xItem is XmlElement)
        {
          if (((XmlElement)xItem).HasAttribute("name"))
          {
            string sItemName = xItem.Attributes["name"].Value;

            // Names are matched by prefix in a fixed order, and only the first matching branch
            // handles an item.
            if (sItemName.StartsWith("text"))
            {
              try
              {
                // InnerText resolves escaped markup, so entities such as "&amp;" appear as the
                // characters they stand for.
                sText = xItem.InnerText;
                bTextFound = true;

              }
              catch
              {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : text not valid ('{0}').", sItemName));
              }
            }
            else if (sItemName.StartsWith("yposition"))
            {
              try
              {
                // Int32.Parse uses the current culture; a failure leaves the flag false, so the
                // element is hidden later.
                iYPosition = Int32.Parse(xItem.InnerXml);
                bYPositionFound = true;
              }
              catch
              {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : y position not valid ('{0}').", sItemName));
              }
            }
            else if (sItemName.StartsWith("height"))
            {
              try
              {
                iHeight = Int32.Parse(xItem.InnerXml);
                bHeightFound = true;
              }
              catch
              {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : text height not valid ('{0}').", sItemName));
              }
            }
            else if (sItemName.StartsWith("font"))
            {
              try
              {
                font = FontPropConverter.FontObjectFromString(xItem.InnerXml);
                bFontFound = true;
              }
              catch
              {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : line width not valid ('{0}').", sItemName));
              }
            }
            else if (sItemName.StartsWith("color"))
            {
              try
              {
                textColor = ColorPropConverter.ColorFromXmlText(xItem.InnerXml, LE_Global.DEFAULT_TEXTCOLOR);
                bColorFound = true;
              }
              catch
              {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : line color not valid ('{0}').", sItemName));
              }
            }
            else if (sItemName.StartsWith("visible"))
            {
              try
              {
                // Only exactly "1" means visible; any other present text hides the element.
                bVisible = (xItem.InnerXml == "1");
                bVisibleFound = true;
              }
              catch
              {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : text visible not valid ('{0}').", sItemName));
              }
            }
            else if (sItemName.StartsWith("invertypositionondrawinvert"))
            {
              try
              {
                bInvertYPositionForDrawInverted = (xItem.InnerXml == "1");
                bInvertYPositionForDrawInvertedFound = true;
              }
              catch
              {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : invert y position for draw inverted property value not valid ('{0}').", sItemName));
              }
            }

          }
        }
      }

      // not found values.
      if (!bTextFound)
      {
        Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : no text found for text element."));
      }
      if (!bYPositionFound)
      {
        Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : no position found for text element."));
      }
      if (!bHeightFound)
      {
        iHeight = commonLabelProperties.TextHeight;
      }
      if (!bFontFound)
      {
        font = commonLabelProperties.TextFont;
      }
      if (!bColorFound)
      {
        textColor = commonLabelProperties.TextColor;
      }
      // Unlike Border, a missing visible item means visible here.
      if (!bVisibleFound)
      {
        bVisible = true;
      }
      if (!bInvertYPositionForDrawInvertedFound)
      {
        bInvertYPositionForDrawInverted = false;
      }

      // Runs after the visible default, so missing text or position hides the element even when a
      // visible item said "1".
      if (!(bTextFound && bYPositionFound))
      {
        bVisible = false;
      }
    }
  }
}
