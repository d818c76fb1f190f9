/*
 * Supplies the module label editor with its settings, constants, geometry helper, print settings
 * and horizontal text element. LESettings holds window placement and print offsets, all defaulted
 * from LE_Global. PositionAndSizeManager keeps a rectangle plus a movable origin: the unreferenced
 * corners ignore that origin, while the Ref points and the hit test add it. HText reads its text,
 * position, height, font, color and visibility from named XML Item children, falls back to
 * CommonLabelProperties for missing style values, and draws centered text in the left half of the
 * referenced rectangle. LESpecificPrintSettings carries the start position and column number and
 * applies the fixed page margins.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using ElveRo.PG5.Printing;
using ElveRo.PG5.XmlPropertyGrid;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.ModuleLabelEditor
{
    #region LESettings
    // Data set that maintains the label editor settings
    [Serializable]
    class LESettings
    {
        //Main form state and WindowSettings
        private FormWindowState mainFormState;
        /// <summary>
        /// Restored as the main window position; defaults to (50,50) from LE_Global.
        /// </summary>
        private Point mainFormLocation;
        private Size mainFormSize;

        /// <summary>
        /// Defaults to 0.8 from LE_Global; it has no setter, so only the constructor or
        /// deserialization can change it.
        /// </summary>
        private float fPrintPageScaleFactor;

        private int iXPrintOffset;
        private int iYPrintOffset;
        /// <summary>
        /// PCD1 labels have their own offsets, defaulting to -64 horizontally and 13 vertically,
        /// separate from the general 30 and 31 print offsets.
        /// </summary>
        private int iXPrintOffsetPCD1Labels;
        private int iYPrintOffsetPCD1Labels;
        /// <summary>
        /// Defaults to 132 for the vertical gap before the first PCD2 label, and to 160 for the
        /// spacing between PCD1 columns.
        /// </summary>
        private int iYPrintIntervalBetweenPCD1AndFirstPCD2Label;
        private int iXPrintIntervalBetweenColomnsOfPCD1Labels;

        internal LESettings()
        {
            // Set directly to Normal, which matches LE_Global.MAINFORM_STATE, rather than reading
            // that constant.
            mainFormState = FormWindowState.Normal;
            mainFormLocation = LE_Global.MAINFORM_LOCATION;
            mainFormSize = LE_Global.MAINFORM_SIZE;

            fPrintPageScaleFactor = LE_Global.fPRINT_PAGESCALE;

            iXPrintOffset = LE_Global.iPRINT_XOFFSET;
            iYPrintOffset = LE_Global.iPRINT_YOFFSET;
            iXPrintOffsetPCD1Labels = LE_Global.iPRINTPCD1LABEL_XOFFSET;
            iYPrintOffsetPCD1Labels = LE_Global.iPRINTPCD1LABEL_YOFFSET;
            iYPrintIntervalBetweenPCD1AndFirstPCD2Label = LE_Global.iPRINTPCD1LABEL_YINTERVALBETWEENPCD1ANDPCD2LABELS;
            iXPrintIntervalBetweenColomnsOfPCD1Labels = LE_Global.iPRINTPCD1LABEL_XINTERVALBETWEENCOLUMNS;
        }

        internal FormWindowState MainFormState
        {
            get
            {
                return mainFormState;
            }
            set
            {
                mainFormState = value;
            }
        }

        internal Point MainFormLocation
        {
            get
            {
                return mainFormLocation;
            }
            set
            {
                mainFormLocation = value;
            }
        }

        internal Size MainFormSize
        {
            get
            {
                return mainFormSize;
            }
            set
            {
                mainFormSize = value;
            }
        }

        /// <summary>
        /// The print values below are read-only, so changing them means changing the LE_Global
        /// defaults.
        /// </summary>
        internal float PrintPageScaleFactor
        {
            get
            {
                return fPrintPageScaleFactor;
            }
        }

        internal int XPrintOffset
        {
            get
            {
                return iXPrintOffset;
            }
        }

        internal int YPrintOffset
        {
            get
            {
                return iYPrintOffset;
            }
        }

        internal int XPrintOffsetPCD1Labels
        {
            get
            {
                return iXPrintOffsetPCD1Labels;
            }
        }

        internal int YPrintOffsetPCD1Labels
        {
            get
            {
                return iYPrintOffsetPCD1Labels;
            }
        }

        internal int YPrintIntervalBetweenPCD1AndFirstPCD2Label
        {
            get
            {
                return iYPrintIntervalBetweenPCD1AndFirstPCD2Label;
            }
        }

        internal int XPrintIntervalBetweenColomnsOfPCD1Labels
        {
            get
            {
                return iXPrintIntervalBetweenColomnsOfPCD1Labels;
            }
        }

    }
    #endregion

    #region LE_Global
    /// <summary>
    /// Label editor globals
    /// </summary>
    class LE_Global
    {
        //The trace switch for the label editor module
        public static System.Diagnostics.TraceSwitch LabelEditorTraceSwitch = new System.Diagnostics.TraceSwitch("LabelEditorTraceSwitch",
                                                                                                                 "Label Editor trace switch");

        //Dimensions 
        public const int iDEFAULT_XSPACE = 30;
        /// <summary>
        /// Label dimensions in drawing units: a label is 98 wide and 263 high, with spacing of 30
        /// horizontally and 50 vertically.
        /// </summary>
        public const int iDEFAULT_YSPACE = 50;
        public const int iLABEL_HEIGTH = 263;
        public const int iLABEL_WIDTH = 98;
        /// <summary>
        /// Integer division, so the half width is 49 rather than 49.5.
        /// </summary>
        public const int iLABEL_HALFWIDTH = iLABEL_WIDTH / 2;
        public const int iLABEL_TITLEWIDTH = 16;
        public const int iSELECTEDBORDEROFFSET_HEIGHT = 6;
        public const int iSELECTEDBORDEROFFSET_WIDTH = 6;

        //default used when new label is created
        public const bool bDEFAULT_PRINTENABLED = true;
        public const bool bDEFAULT_PRINTINCOLUMNOF4LABELS = false;


        /// <summary>
        /// PageSettings margins are measured in hundredths of an inch, so these values mean 0.32
        /// inch at the top, 0.33 inch on the left and 0.59 inch on the right and bottom.
        /// </summary>
        public const int iMARGIN_TOP = 32;
        public const int iMARGIN_LEFT = 33;
        public const int iMARGIN_BOTTOM = 59;
        public const int iMARGIN_RIGHT = 59;

        //Others
        public const Label_Type DEFAULT_LABELTYPE = Label_Type.pcd3label;

        public static readonly Color DEFAULT_TEXTCOLOR = Color.Black;
        public static readonly Color DEFAULT_LINECOLOR = Color.Black;

        public const float fDEFAULT_LINEWIDTH = 1.0f;
        public const bool bDEFAULT_LINEVISIBLE = true;
        public const int iDEFAULT_TEXTHEIGHT = 12;
        public static readonly Font DEFAULT_TEXTFONT = new Font("Arial", 8.0f, FontStyle.Regular);
        public static readonly Text_Alignment DEFAULT_TEXTALIGNMENT = Text_Alignment.center;

        public const float fSELECTION_LINEWIDTH = 1.0f;
        public static readonly Color SELECTION_LINECOLOR = Color.Black;

        //Category IDs for saving contents
        public const string sCATID_BORDER = "border";
        public const string sCATID_HTEXT = "htext";
        public const string sCATID_VTEXT = "vtext";
        public const string sCATID_HLINE = "hline";
        public const string sCATID_VLINE = "vline";

        //Property IDs for saving contents
        public const string sPROPID_VISIBLE = "visible";
        public const string sPROPID_WIDTH = "width";
        public const string sPROPID_TEXT = "text";
        public const string sPROPID_YPOSITION = "yposition";
        public const string sPROPID_XPOSITION = "xposition";
        public const string sPROPID_HEIGHT = "height";
        public const string sPROPID_FONT = "font";
        public const string sPROPID_COLOR = "color";
        public const string sPROPID_ALIGNMENT = "alignment";
        public const string sPROPID_INVERTYPOSITIONONDRAWINVERT = "invertypositionondrawinvert";

        //Property Category and names for labels property grid
        //General
        public const string sCATNAME_SPECIFICATIONS = "specifications";
        public const string sPROPNAME_TYPE = "type";

        //Positionning and size
        public const string sCATNAME_SIZEANDPOSITION = "sizeandposition";
        public const string sPROPNAME_SIZE = "size";
        public const string sPROPNAME_XYSPACE = "xyspace";
        public const string sPROPNAME_TITLEWIDTH = "titlewidth";

        //Print
        public const string sCATNAME_PRINT = "print";
        public const string sPROPNAME_PRINTENABLED = "printenabled";
        public const string sPROPNAME_PRINTINCOLUMNOF4LABELS = "printincolumnof4";

        //Common
        public const string sCATNAME_COMMON = "common";
        public const string sPROPNAME_COMMONFONT = "commonfont";
        public const string sPROPNAME_COMMONTEXTCOLOR = "commontextcolor";
        public const string sPROPNAME_COMMONTEXTHEIGHT = "commontextheight";
        public const string sPROPNAME_COMMONWIDTH = "commonwidth";
        public const string sPROPNAME_COMMONLINECOLOR = "commonlinecolor";
        public const string sPROPNAME_COMMONLINEVISIBLE = "commonlinevisible";
        public const string sPROPNAME_COMMONTEXTALIGNMENT = "commontextalignment";

        public const string sSPECSETTINGS_INIFILE = "LabelEditor";

        //Main form definitions
        public const FormWindowState MAINFORM_STATE = FormWindowState.Normal;
        /// <summary>
        /// Default window placement used by LESettings: top-left corner at (50,50) and an 800 by
        /// 500 size.
        /// </summary>
        public static readonly Point MAINFORM_LOCATION = new Point(50,50);
        public static readonly Size MAINFORM_SIZE = new Size(800,500);


        //Print modes
        public const int iPRINT_NUMBEROFLABELSPERLINE = 7;
        public const int iPRINT_NUMBEROFLINEPERPAGE = 4;
        public const int iPRINTPCD1LABEL_NUMBEROFCOLUMNSINPAGE = 4;
        public const int iPRINTPCD2LABEL_DEFAULTNUMBEROFLABELSPERCOULUMN = 4;
        public const float fPRINT_PAGESCALE = 0.8f;
        public const int iPRINT_XOFFSET = 30;
        public const int iPRINT_YOFFSET = 31;
        /// <summary>
        /// The negative value moves PCD1 labels 64 units left of the general print origin.
        /// </summary>
        public const int iPRINTPCD1LABEL_XOFFSET = -64;
        public const int iPRINTPCD1LABEL_YOFFSET = 13;
        public const int iPRINTPCD1LABEL_YINTERVALBETWEENPCD1ANDPCD2LABELS = 132;
        public const int iPRINTPCD1LABEL_XINTERVALBETWEENCOLUMNS = 160;

        //help topic IDs
        public const string sHELPTOPIC_PRINTCONTENT = "TPC_LabelEditor_PrintSettingsContents";
        public const string sHELPTOPIC_GENERAL = "TPC_LabelEditor_General";

        public const int iVTHTEXT_OFFSETWHENDRAWINVERTED = 2;

        /// <summary>
        /// Computed from the two constants on each call: 4 lines times 7 labels equals 28.
        /// </summary>
        public static int NumberOfLabelsPerPage
        {
            get
            {
                return iPRINT_NUMBEROFLINEPERPAGE * iPRINT_NUMBEROFLABELSPERLINE;
            }
        }
    }


    #endregion

    #region PositionAndSizeManager
    /// <summary>
    /// A simple helper class to maange positionand size
    /// </summary>
    class PositionAndSizeManager
    {
        //member position and size
        private int iX;
        /// <summary>
        /// The rectangle in local coordinates; the referenced points add iXOrigine and iYOrigine to
        /// it.
        /// </summary>
        private int iY;
        private int iHeight;
        private int iWidth;

        //a member to manage pcd2 label where the title is vertical and a graph over it
        private int iVerticalTitleWidth;

        /// <summary>
        /// A reference position that can change
        /// </summary>
        private int iXOrigine;
        /// <summary>
        /// Both default to 0 in each constructor, so referenced and unreferenced points agree until
        /// Origine is set.
        /// </summary>
        private int iYOrigine;

        /// <summary>
        /// Create a position and size manager
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="iY"></param>
        /// <param name="iWidth"></param>
        /// <param name="iHeight"></param>
        public PositionAndSizeManager(int iX, int iY, int iWidth, int iHeight)
        {
            this.iX = iX;
            this.iY = iY;
            this.iWidth = iWidth;
            this.iHeight = iHeight;
            // With a title width of 0, RefTopTitleLeft and RefTopTitleRight equal RefTopLeft and
            // RefTopRight.
            this.iVerticalTitleWidth = 0;
            this.iXOrigine = this.iYOrigine = 0;
        } //public PositionAndSizeManager(int iX, int iY, int iWidth, int iHeight)

        /// <summary>
        /// Create a position and size manager with vertical title
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="iY"></param>
        /// <param name="iWidth"></param>
        /// <param name="iHeight"></param>
        /// <param name="iVerticalTitleWidth"></param>
        public PositionAndSizeManager(int iX, int iY, int iWidth, int iHeight, int iVerticalTitleWidth)
        {
            this.iX = iX;
            this.iY = iY;
            this.iWidth = iWidth;
            this.iHeight = iHeight;
            this.iVerticalTitleWidth = iVerticalTitleWidth;
            this.iXOrigine = this.iYOrigine = 0;
        } //public PositionAndSizeManager(int iX, int iY, int iWidth, int iHeight, int iVerticalTitleWidth)

        /// <summary>
        /// Top left point
        /// </summary>
        public System.Drawing.Point TopLeft
        {
            get
            {
                // The unreferenced corners ignore Origine, so they stay in label-local coordinates
                // after the origin moves.
                return new System.Drawing.Point(iX, iY);
            }
        } //public System.Drawing.Point TopLeft

        /// <summary>
        /// Top right point
        /// </summary>
        public System.Drawing.Point TopRight
        {
            get
            {
                return new System.Drawing.Point(iX + iWidth, iY);
            }
        } //public System.Drawing.Point TopRight

        /// <summary>
        /// Bottom left point
        /// </summary>
        public System.Drawing.Point BottomLeft
        {
            get
            {
                return new System.Drawing.Point(iX, iY + iHeight);
            }
        } //public System.Drawing.Point BottomLeft

        /// <summary>
        /// Bottom right point
        /// </summary>
        public System.Drawing.Point BottomRight
        {
            get
            {
                return new System.Drawing.Point(iX + iWidth, iY + iHeight);
            }
        } //public System.Drawing.Point BottomRight

        /// <summary>
        /// Top left point referenced
        /// </summary>
        public System.Drawing.Point RefTopLeft
        {
            get
            {
                // With origin (100,50) and iX 10, iY 20, this returns (110,70).
                return new System.Drawing.Point(iXOrigine + iX, iYOrigine + iY);
            }
        } //public System.Drawing.Point RefTopLeft

        /// <summary>
        /// Top middle point referenced
        /// </summary>
        public System.Drawing.Point RefTopMiddle
        {
            get
            {
                // Integer division by 2; with iX 10, width 98 and origin X 100, the middle X is
                // 100 + 10 + 49 = 159.
                return new System.Drawing.Point(iXOrigine + iX + iWidth / 2, iYOrigine + iY);
            }
        } //public System.Drawing.Point RefTopMiddle

        /// <summary>
        /// Top left after title point referenced
        /// </summary>
        public System.Drawing.Point RefTopTitleLeft
        {
            get
            {
                // Moves right past the vertical title: with the example above and a title width of
                // 16, X becomes 126.
                return new System.Drawing.Point(iXOrigine + iX + iVerticalTitleWidth, iYOrigine + iY);
            }
        } //public System.Drawing.Point RefTopTitleLeft

        /// <summary>
        /// Top rigth before title point referenced
        /// </summary>
        public System.Drawing.Point RefTopTitleRight
        {
            get
            {
                // Stops short of the title on the right side: 100 + 10 + 98 - 16 = 192.
                return new System.Drawing.Point(iXOrigine + iX + iWidth - iVerticalTitleWidth, iYOrigine + iY);
            }
        } //public System.Drawing.Point RefTopTitleRight

        /// <summary>
        /// Top right point referenced
        /// </summary>
        public System.Drawing.Point RefTopRight
        {
            get
            {
                return new System.Drawing.Point(iXOrigine + iX + iWidth, iYOrigine + iY);
            }
        } //public System.Drawing.Point RefTopRight

        /// <summary>
        /// Bottom left point referenced 
        /// </summary>
        public System.Drawing.Point RefBottomLeft
        {
            get
            {
                return new System.Drawing.Point(iXOrigine + iX, iYOrigine + iY + iHeight);
            }
        } //public System.Drawing.Point RefBottomLeft

        /// <summary>
        /// Bottom middle point referenced 
        /// </summary>
        public System.Drawing.Point RefBottomMiddle
        {
            get
            {
                return new System.Drawing.Point(iXOrigine + iX + iWidth / 2, iYOrigine + iY + iHeight);
            }
        } //public System.Drawing.Point RefBottomMiddle

        /// <summary>
        /// Bottom right point referenced
        /// </summary>
        public System.Drawing.Point RefBottomRight
        {
            get
            {
                return new System.Drawing.Point(iXOrigine + iX + iWidth, iYOrigine + iY + iHeight);
            }
        } //public System.Drawing.Point RefBottomRight

        /// <summary>
        /// Reference point
        /// </summary>
        public Point Origine
        {
            get
            {
                return new Point(iXOrigine, iYOrigine);
            }
            // Changing the origin moves every Ref point and the IsInRef area together, without
            // changing the size.
            set
            {
                iXOrigine = value.X;
                iYOrigine = value.Y;
            }
        } //public System.Drawing.Point origine

        /// <summary>
        /// Height and width
        /// </summary>
        public Size Size
        {
            get
            {
                return new Size(iWidth, iHeight);
            }
        } //public System.Drawing.Size Size

        /// <summary>
        /// Check if a point is in ref.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool IsInRef(Point point)
        {
            // Both bounds are inclusive: for origin (0,0), iX 0 and width 98, a point at X 98 is
            // still inside, while X 99 is not.
            if ((point.X >= RefTopLeft.X) && (point.X <= RefTopRight.X))
            {
                if ((point.Y >= RefTopLeft.Y) && (point.Y <= RefBottomLeft.Y))
                {
                    return true;
                }
            } //if((point.X >= RefTopLeft.X) && (point.X <= RefTopRight.X))

            //otherwise
            return false;
        } //public bool IsInRef(System.Drawing.Point point)

    } //class PositionAndSizeManager 
    #endregion

    #region LESpecificPrintSettings
    [Serializable] 
    public class LESpecificPrintSettings : SpecificPrintSettings
    {
        #region fields
        /// <summary>
        /// Serialized with the settings; the two IsUsed flags below are not, so they return as
        /// false after deserialization.
        /// </summary>
        private int iStartPosition;
        private int iColumnNumber;

        [NonSerialized]
        private bool bStartPositionIsUsed;
        [NonSerialized]
        private bool bColumnNumberIsUsed;
        #endregion

        #region construction
        public LESpecificPrintSettings()
            : base()
        {
            InitializeSpecificValue();
        } //public LESpecificPrintSettings() : base()

        public override void InitializeSpecificValue()
        {
            // Both values start at 1 on construction and whenever the base resets specific values
            // through this override.
            iStartPosition = 1;
            iColumnNumber = 1;
        } //public override void InitializeSpecificValue()
        #endregion

        #region public methods
        public int StartPosition
        {
            get
            {
                return iStartPosition;
            }
            set
            {
                iStartPosition = value;
            }
        } //public int StartPosition

        public int ColumnNumber
        {
            get
            {
                return iColumnNumber;
            }
            set
            {
                iColumnNumber = value;
            }
        } //public int ColumnNumber

        public bool StartPositionParameterIsUsed
        {
            get
            {
                return bStartPositionIsUsed;
            }
            set
            {
                bStartPositionIsUsed = value;
            }
        } //public bool StartPositionParameterIsUsed

        public bool ColumnNumberParameterIsUsed
        {
            get
            {
                return bColumnNumberIsUsed;
            }
            set
            {
                bColumnNumberIsUsed = value;
            }
        } //public bool ColumnNumberParameterIsUsed

        /// <summary>
        /// Writes the four LE_Global margins onto the Margins object obtained from the given page
        /// settings.
        /// </summary>
        public void UpdatePageSettingsMargins(PageSettings pageSettings)
        {
            pageSettings.Margins.Left = LE_Global.iMARGIN_LEFT;
            pageSettings.Margins.Top = LE_Global.iMARGIN_TOP;
            pageSettings.Margins.Right = LE_Global.iMARGIN_RIGHT;
            pageSettings.Margins.Bottom = LE_Global.iMARGIN_BOTTOM;
        }
        #endregion
    } //public class LESpecificPrintSettings : SpecificPrintSettings
    #endregion

    #region HText

    /// <summary>
    /// One horizontal text line on a label, placed vertically by an offset from the label's
    /// referenced top edge and limited to the left half of its width.
    /// </summary>
    class HText : LabelElement
    {
        //member parameters
        string sText;
        /// <summary>
        /// Offset below RefTopLeft.Y and line height, both in the same units as the label
        /// rectangle.
        /// </summary>
        int iYPosition;
        int iHeight;
        Font font;
        Color textColor;
        bool bVisible;

        /// <summary>
        /// Create an horizontal text with redefined positioning. 
        /// </summary>
        /// <param name="positionAndSizeManager">Provide a position and size manager that will be referenced by the text (half width).</param>
        /// <param name="xLabelSubElement">Provide the xml element anf the graphic object will look for its parameter in its xmlproperty child</param>
        /// <param name="commonLabelProperties">Common element font, color, etc. used if properties are not provide in xml</param>
        public HText(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
            : base(positionAndSizeManager, xLabelSubElement, commonLabelProperties)
        {
        } //public HText(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties) : base(positionAndSizeManager, xLabelSubElement, commonLabelProperties)

        /// <summary>
        /// Implement draw method of the base.
        /// </summary>
        /// <param name="graphic"></param>
        public override void Draw(Graphics graphic)
        {
            // Draws nothing when hidden, which includes the case where the text or its position
            // was missing from the XML.
            if (bVisible)
            {
                //create a rectangle for text drawing  
                Rectangle textRectangle = new Rectangle(positionAndSizeManager.RefTopLeft.X,
                                                        positionAndSizeManager.RefTopLeft.Y +  iYPosition,
                                                        positionAndSizeManager.RefTopMiddle.X - positionAndSizeManager.RefTopLeft.X,
                                                        iHeight);


                // The text is centered both horizontally and vertically inside that half-width
                // box.
                StringFormat stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;

                Brush brush = new SolidBrush(textColor);
                graphic.DrawString(sText, font, brush, textRectangle, stringFormat);

                // The brush and the format are created and disposed on every draw, so nothing is
                // kept between calls.
                brush.Dispose();
                stringFormat.Dispose();
            } //if(bVisible)
        } //public override void Draw(Graphics graphic)

        /// <summary>
        /// Overwritting generic member used in the base constructor
        /// </summary>
        /// <param name="xTextElement"></param>
        protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xTextElement, CommonLabelProperties commonLabelProperties)
        {
            // These flags record which values the XML supplied, so that the defaults and the
            // visibility rule below apply only to missing items.
            bool bTextProvided = false;
            bool bPositionProvided = false;
            bool bHeightProvided = false;
            bool bFontProvided = false;
            bool bColorProvided = false;
            bool bVisibleProvided = false;

            // Only direct children named Item are read; any other child nodes are ignored.
            XmlNodeList xParameterElementlist = xTextElement.SelectNodes("Item");
            foreach (XmlNode xParameterElement in xParameterElementlist)
            {
                // Items without a name attribute are skipped without a warning.
                if (((XmlElement)xParameterElement).HasAttribute("name"))
                {
                    string itemName = xParameterElement.Attributes["name"].Value;
                    if (itemName.StartsWith(LE_Global.sPROPID_TEXT))
                    {
                        try
                        {
                            // InnerText resolves escaped markup, so entities such as "&amp;"
                            // appear as the characters they stand for.
                            sText = xParameterElement.InnerText;
                            bTextProvided = true;
                        } //try
                        catch
                        {
                            System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, 
                                                                String.Format("Warning : text not valid ('{0}').", itemName));
                        } //catch
                    } //if (itemName.StartsWith(LE_Global.sPROPID_TEXT))
                    else if (itemName.StartsWith(LE_Global.sPROPID_YPOSITION))
                    {
                        try
                        {
                            // A value that does not parse is traced, the flag stays false, and the
                            // text is hidden later for lack of a position.
                            iYPosition = Int32.Parse(xParameterElement.InnerXml);
                            bPositionProvided = true;
                        } //try
                        catch
                        {
                            System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, 
                                                                String.Format("Warning : y position not valid ('{0}').", itemName));
                        } //catch
                    } //if (itemName.StartsWith(LE_Global.sPROPID_YPOSITION))
                    else if (itemName.StartsWith(LE_Global.sPROPID_HEIGHT))
                    {
                        try
                        {
                            // A height that does not parse leaves the flag false, so the common
                            // text height is used instead.
                            iHeight = Int32.Parse(xParameterElement.InnerXml);
                            bHeightProvided = true;
                        } //try
                        catch
                        {
                            System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, 
                                                                String.Format("Warning : text height not valid ('{0}').", itemName));
                        } //catch
                    } //if (itemName.StartsWith(LE_Global.sPROPID_HEIGHT))
                    else if (itemName.StartsWith(LE_Global.sPROPID_FONT))
                    {
                        try
                        {
                            font = FontPropConverter.FontObjectFromString(xParameterElement.InnerXml);
                            bFontProvided = true;
                        } //try
                        catch
                        {
                            System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, 
                                                                String.Format("Warning : line width not valid ('{0}').", itemName));
                        } //catch
                    } //if (itemName.StartsWith(LE_Global.sPROPID_FONT))
                    else if (itemName.StartsWith(LE_Global.sPROPID_COLOR))
                    {
                        try
                        {
                            // The converter is passed the default black so it has a fallback
                            // color; if it throws, the common text color is used instead.
                            textColor = ColorPropConverter.ColorFromXmlText(xParameterElement.InnerXml, LE_Global.DEFAULT_TEXTCOLOR);
                            bColorProvided = true;
                        } //try
                        catch
                        {
                            System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, 
                                                                String.Format("Warning : line color not valid ('{0}').", itemName));
                        } //catch
                    } //if (itemName.StartsWith(LE_Global.sPROPID_COLOR))
                    else if (itemName.StartsWith(LE_Global.sPROPID_VISIBLE))
                    {
                        try
                        {
                            // Only the exact string "1" makes the text visible; "true", " 1" or
                            // any other value hides it.
                            bVisible = (xParameterElement.InnerXml == "1");
                            bVisibleProvided = true;
                        } //try
                        catch
                        {
                            System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, 
                                                                String.Format("Warning : text visible not valid ('{0}').", itemName));
                        } //catch
                    } //if (itemName.StartsWith(LE_Global.sPROPID_VISIBLE))
                } //if (((XmlElement)xParameterElement).HasAttribute("name"))
            }//foreach (XmlNode xParameterElement in xParameterElementlist)

            if (!bTextProvided)
            {
                System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, 
                                                    "Warning : no text found for text element.");
            } //if (!bTextProvided)

            if (!bPositionProvided)
            {
                System.Diagnostics.Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, 
                                                    "Warning : no position found for text element.");
            } //if (!bPositionProvided)

            // Missing style values come from the label's common properties, so one label-wide
            // setting applies to all texts that leave them out.
            if (!bHeightProvided)
            {
                iHeight = commonLabelProperties.TextHeight; ;
            } //if (!bHeightProvided)
            if (!bFontProvided)
            {
                font = commonLabelProperties.TextFont;

            } //if (!bFontProvided)
            if (!bColorProvided)
            {
                textColor = commonLabelProperties.TextColor; ;
            } //if (!bColorProvided)
            // When no visible item is present the text defaults to visible.
            if (!bVisibleProvided)
            {
                bVisible = true;
            } //if (!bVisibleProvided)

            // Text and position are required: for example, visible "1" with no yposition item
            // still hides the element.
            if (!bTextProvided || !bPositionProvided)
            {
                bVisible = false;
            } //if (!bTextProvided || !bPositionProvided)

        } //protected override void GetPropertiesFromXMLPropertyCategory(XmlElement xTextElement, CommonLabelProperties commonLabelProperties)
    }//class HText : LabelElement
    #endregion
}
