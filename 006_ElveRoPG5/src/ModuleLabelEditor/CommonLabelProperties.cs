/*
 * Reads the label-wide settings once, in the constructor, from the PropertyList categories of a
 * label XML element: label type, size and spacing, printing, and common drawing defaults. The four
 * parse steps touch separate fields and do not depend on each other's results. Every value has a
 * hardcoded fallback, applied when its node is missing or its text does not parse. In that case a
 * message goes to the label editor trace switch instead of an exception. Element classes such as
 * Border and VTVText read these values through the read-only properties when their own items are
 * absent.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Diagnostics;
using System.Globalization;
using ElveRo.PG5.CustomDataType;
using ElveRo.PG5.XmlPropertyGrid;

namespace ElveRo.PG5.ModuleLabelEditor
{
  internal class CommonLabelProperties
  {
    /// <summary>
    /// Defaults to pcd3label; only an exact type text can change it.
    /// </summary>
    private Label_Type labelType;

    // size
    private Size size;
    /// <summary>
    /// Spacing pair read from the "xyspace" item, or 30 by 50 when missing.
    /// </summary>
    private Size xySpace;
    /// <summary>
    /// Read from "titlewidth", or 16 when missing.
    /// </summary>
    private int iTitleWidth;

    // print
    private bool bPrintEnabled;

    // common
    private Font font;
    private float fLineWidth;
    private Color textColor;
    private int iTextHeight;
    private Text_Alignment textAligment;
    private Color lineColor;
    private bool bLineVisible;


    /// <summary>
    /// Each parse step sets its own fields, so the call order only affects the order of trace
    /// messages.
    /// </summary>
    public CommonLabelProperties(XmlElement xLabel)
    {
      ParseType(xLabel);
      ParseSizeAndPosition(xLabel);
      ParsePrint(xLabel);
      ParseCommon(xLabel);
    }

    public Label_Type LabelType
    {
      get { return labelType; }
    }

    public Size LabelSize
    {
      get { return size; }
    }

    public Size XYSpace
    {
      get { return xySpace; }
    }

    public int TitleWidth
    {
      get { return iTitleWidth; }
    }

    public bool PrintEnabled
    {
      get { return bPrintEnabled; }
    }

    public Font TextFont
    {
      get { return font; }
    }

    public float LineWidth
    {
      get { return fLineWidth; }
    }

    public Color TextColor
    {
      get { return textColor; }
    }

    public int TextHeight
    {
      get { return iTextHeight; }
    }

    public Text_Alignment TextAlignment
    {
      get { return textAligment; }
    }

    public Color LineColor
    {
      get { return lineColor; }
    }

    public bool LineVisible
    {
      get { return bLineVisible; }
    }

    private void ParseType(XmlElement xLabel)
    {
      labelType = Label_Type.pcd3label;

      // get element.
      string sXPath = "PropertyList/Category[@name='specifications']/Item[@name='type']";
      XmlNode xType = xLabel.SelectSingleNode(sXPath);

      if (xType == null)
      {
        Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : label type not found");
      }
      else
      {
        // Compares against the enum names, so the text must be exactly "pcd2label" or "pcd1label".
        // Any other text, including "pcd3label", keeps the pcd3label default.
        if (xType.InnerXml == Label_Type.pcd2label.ToString())
        {
          labelType = Label_Type.pcd2label;
        }
        else if (xType.InnerXml == Label_Type.pcd1label.ToString())
        {
          labelType = Label_Type.pcd1label;
        }
      }
    }

    #region SizeAndPosition
    private void ParseSizeAndPosition(XmlElement xLabel)
    {
      string sXPath;
      sXPath = "PropertyList/Category[@name='sizeandposition']/Item[@name='size']";
      // One parser instance is reused for both the size and the xyspace pairs; elements 0 and 1 of
      // its result become width and height.
      UintPair objUintPair = new UintPair();
      uint[] aiSize;
      try
      {
        // A missing node makes SelectSingleNode return null, so reading InnerXml throws. That
        // exception lands in the catch together with any parse error.
        aiSize = objUintPair.GetValuesFromString(xLabel.SelectSingleNode(sXPath).InnerXml);
        size = new Size((int)aiSize[0], (int)aiSize[1]);
      }
      catch (Exception ex)
      {
        Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : label size not valid ('{0}').", ex.Message));
        // Fallback label size of 98 by 263 when the size item is missing or invalid.
        size = new Size(98, 263);
      }

      sXPath = "PropertyList/Category[@name='sizeandposition']/Item[@name='xyspace']";
      try
      {
        aiSize = objUintPair.GetValuesFromString(xLabel.SelectSingleNode(sXPath).InnerXml);
        xySpace = new Size((int)aiSize[0], (int)aiSize[1]);
      }
      catch (Exception ex)
      {
        Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Warning : label size not valid ('{0}').", ex.Message));
        xySpace = new Size(30, 50);
      }

      sXPath = "PropertyList/Category[@name='sizeandposition']/Item[@name='titlewidth']";
      try
      {
        // Int32.Parse uses the current culture; a missing node or non-integer text gives the
        // fallback of 16.
        iTitleWidth = Int32.Parse(xLabel.SelectSingleNode(sXPath).InnerXml);
      }
      catch (Exception ex)
      {
        Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, String.Format("Info : title width not found ('{0}').", ex.Message));
        iTitleWidth = 16;
      }
    }
    #endregion 

    #region Print
    private void ParsePrint(XmlElement xLabel)
    {
      string sXPath;
      sXPath = "PropertyList/Category[@name='print']/Item[@name='printenabled']";
      try
      {
        // A present item enables printing only when its text is exactly "1", so "0" or any other
        // text disables it. A missing item throws and ends up enabled in the catch.
        bPrintEnabled = (xLabel.SelectSingleNode(sXPath).InnerXml == "1");
      }
      catch
      {
        Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no print enabled property found.");
        bPrintEnabled = true;
      }
    }
    #endregion

    #region Common
    private void ParseCommon(XmlElement xLabel)
    {
      string sXPath;

      // get common node.
      sXPath = "PropertyList/Category[@name='common']";
      XmlNode xCommon = xLabel.SelectSingleNode(sXPath);
      // Without the common category, every common value takes its default at once and no per-item
      // lookups happen.
      if (xCommon == null)
      {
        Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no common properties found.");
        font = LE_Global.DEFAULT_TEXTFONT;
        fLineWidth = 1;
        textColor = LE_Global.DEFAULT_TEXTCOLOR;
        iTextHeight = 12;
        textAligment = LE_Global.DEFAULT_TEXTALIGNMENT;
        lineColor = LE_Global.DEFAULT_LINECOLOR;
        bLineVisible = true;
      }
      else
      {
        // get common font.
        try
        {
          sXPath = "Item[@name='commonfont']";
          font = FontPropConverter.FontObjectFromString(xCommon.SelectSingleNode(sXPath).InnerXml);
        }
        catch
        {
          Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no default font defines in common properties.");
          font = LE_Global.DEFAULT_TEXTFONT;
        }

        // get common line width.
        try
        {
          sXPath = "Item[@name='commonwidth']";
          // This is the only common value read through InnerText rather than InnerXml. It is
          // parsed with the invariant culture, so "0.5" works in every locale.
          fLineWidth = Single.Parse(xCommon.SelectSingleNode(sXPath).InnerText, CultureInfo.InvariantCulture.NumberFormat);
        }
        catch
        {
          Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no default line width defines in common properties.");
          fLineWidth = 1;
        }

        // get common text color.
        sXPath = "Item[@name='commontextcolor']";
        try
        {
          textColor = ColorPropConverter.ColorFromXmlText(xCommon.SelectSingleNode(sXPath).InnerXml,LE_Global.DEFAULT_TEXTCOLOR);
        }
        catch
        {
          Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no default text color defines in common properties.");
          textColor = LE_Global.DEFAULT_TEXTCOLOR;
        }

        // get common text alignment.
        sXPath = "Item[@name='commontextalignment']";
        // Starting from an empty string means a missing alignment item falls through to center
        // below.
        string sTextAlignment = string.Empty;
        try
        {
          sTextAlignment = xCommon.SelectSingleNode(sXPath).InnerXml;
        }
        catch
        {
          Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no default text alignment defines in common properties.");
        }
        // Center is the default; only the exact texts "right" and "left" select those alignments.
        textAligment = Text_Alignment.center;
        if (sTextAlignment == Text_Alignment.right.ToString())
        {
          textAligment = Text_Alignment.right;
        }
        else if (sTextAlignment == Text_Alignment.left.ToString())
        {
          textAligment = Text_Alignment.left;
        }

        // get common text height.
        sXPath = "Item[@name='commontextheight']";
        try
        {
          iTextHeight = Int32.Parse(xCommon.SelectSingleNode(sXPath).InnerXml);
        }
        catch
        {
          Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no default text height defines in common properties.");
          iTextHeight = 12;
        }

        // get common line color.
        sXPath = "Item[@name='commonlinecolor']";
        try
        {
          // The default line color is passed to the converter and is also used again in the catch.
          lineColor = ColorPropConverter.ColorFromXmlText(xCommon.SelectSingleNode(sXPath).InnerXml,LE_Global.DEFAULT_LINECOLOR);
        }
        catch
        {
          Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no default line color defines in common properties.");
          lineColor = LE_Global.DEFAULT_LINECOLOR;
        }

        // get common line vissible.
        sXPath = "Item[@name='commonlinevisible']";
        try
        {
          // As with printing, a missing item means visible, while a present item other than "1"
          // means hidden.
          bLineVisible = (xCommon.SelectSingleNode(sXPath).InnerXml == "1");
        }
        catch
        {
          Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : no default line color defines in common properties.");
          bLineVisible = true;
        }
      }
    }
    #endregion
  } 
}
