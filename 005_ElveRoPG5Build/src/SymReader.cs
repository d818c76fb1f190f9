/////////////////////////////////////////////////////////////////////////////
//	Sbuild52
//
/////////////////////////////////////////////////////////////////////////////
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;


namespace ElveRo.PG5.Build
{
    /// <summary>
    /// Reads a source or symbol file one item at a time and turns symbol declarations, text and
    /// data blocks, groups, block begin and end lines, directives, comments and plain code lines
    /// into typed items for a caller. Open runs a first pass over the file that follows groups,
    /// skips and hidden sections to collect PUBL names from hidden sections, then restarts the scan
    /// so each GetNextItem call reads the next item from the shared Scanner. Group prefixes, the
    /// open block, pending $ATTR data, the character set and queued EXTN symbols live in instance
    /// fields between calls, so the reader handles one input at a time and each Open call resets
    /// it. Failures come back as a false return plus the error properties, while any partly built
    /// item is still handed to the caller.
    /// </summary>
    public class SymReader
    {
        ///////////////////////////////////////////////////////////////////////////////
        // Public Classes
        ///////////////////////////////////////////////////////////////////////////////
        public enum ItemType
        {
			/// <summary>
			/// GetNextItem pairs the kinds with Item objects: COMMENT and CODELINE carry line text,
			/// UNKNOWN the line text or null, GROUP and ENDGROUP a Group, SYMBOL, DOC and EXTN a
			/// SymDecl, TEXTDEF a TextDef, DBDEF a DBDef, BLOCKDEF and ENDBLOCKDEF a BlockDef,
			/// DIRECTIVE a Directive, and ENDOFFILE null.
			/// </summary>
			UNKNOWN,
			ENDOFFILE,
            COMMENT,
            GROUP,
            ENDGROUP,
            SYMBOL,
            DOC,
            EXTN,
            TEXTDEF,
            DBDEF,
            DBXDEF,
            FBPARAMLIST,
            SFPARAMLIST,
            OVERRIDE,
            BLOCKDEF,
            ENDBLOCKDEF,
            CODELINE,
            DIRECTIVE,
            TAG,
            ENDTAG
        };

        /// <summary>
        /// Chosen by the $CHARSET directive; doCharSet falls back to ANSI for a missing or
        /// unrecognised name, and each TextDef records the setting current when it is read.
        /// </summary>
        public enum CharSet
        {
            ANSI,
			OEM,
			GSM
        };

        public enum AttrType
        {
            UNKNOWN,
            EDIT,
            TAGS
        };

        /// <summary>
        /// Bit flags on SymDecl.Flags. doEQU starts from exactly one of EQU, PEQU, LEQU, TEQU, XEQU
        /// or OEQU, doDOC from DOC and doEXTN from EXTN; the remaining bits are ORed in from
        /// subtypes, comment markers, $ATTR data and errors.
        /// </summary>
        [FlagsAttribute]
        public enum SymDeclFlag : uint
        {
            EQU         = 0x0001,
            PEQU        = 0x0002,
            LEQU        = 0x0004,
            TEQU        = 0x0008,
            DOC         = 0x0010,
            EXTN        = 0x0020,
            USELOCALDEC = 0x0040,
            INSIDEBLOCK = 0x0080,
            KTYPE       = 0x1000,
            FLOAT       = 0x2000,
            IST         = 0x4000,
            IEEE        = 0x8000,
			/// <summary>
			/// Set by doEQU whenever the expression text contains a '[' anywhere.
			/// </summary>
			ARRAY		= 0x10000,
            VOLFLAG     = 0x20000,
            RAMXDB      = 0x40000,
            AUTOALLOC   = 0x80000,
			XEQU		= 0x100,
			OEQU		= 0x200,
            SPARE1      = 0x400,
            SPARE2      = 0x800,
			HASTAGS     = 0x1000000,
            HASATTR     = 0x2000000,
            HASDATA		= 0x4000000,
			HASFTINIT	= 0x8000000,
            /// <summary>
            /// Set on a symbol when its declaration hit an error; the error path of GetNextItem
            /// also sets it on any SYMBOL item it returns with false.
            /// </summary>
            ERROR       = 0x80000000
        };

        /// <summary>
        /// One declaration from an EQU-family line, a DOC line or an EXTN list. nAttributes and
        /// sAttributes hold the raw $ATTR lines joined by newlines, nTagNames and sTagNames the
        /// $ATTR TAGS names joined by tabs, both copied from pending data by assignAttributes.
        /// </summary>
        public class SymDecl
        {
            public string     sName;
            public DataType   Type;
            public string     sExpression;
            public string     sComment;         
            public SymDeclFlag Flags;
            /// <summary>
            /// Only doEQU fills BlockType and sBlockName, with the block open when the line was
            /// read, or NONE and null outside any block.
            /// </summary>
            public DataType   BlockType;
            public string     sBlockName;
            public int        nTagNames;
            public string     sTagNames;
			public int		  nAttributes;
			public string     sAttributes;
        }

        /// <summary>
        /// Built by doBlock for both opening and closing block lines; sLine is the whole source
        /// line, and for a closing line sName is the name of the block being closed.
        /// </summary>
        public class BlockDef
        {
            public string     sName;
            public DataType   Type;
            public string     sComment;
            public string     sTimebase;
            public string     sLine;
        }

        /// <summary>
        /// sSize is the raw text between the brackets and may be non-numeric. sInitValues stays
        /// null when nothing follows the size, otherwise it holds one string per value, with a
        /// trailing comment appended to the value just before it.
        /// </summary>
        public class DBDef
        {
            public string     sName;
            public string     sSize;
            public ArrayList  sInitValues;
        }

        /// <summary>
        /// sText holds every collected line, each right-trimmed and ended by a newline; it stays
        /// empty when the TEXT line ends right after the size.
        /// </summary>
        public class TextDef
        {
            public string		sName;
            public string		sSize;
            public CharSet      CharSet;
            public string		sText;
        }

        public class Tag
        {
            public string       sName;
            public string       sComment;
        }

        /// <summary>
        /// sName is the full dotted prefix, such as "Plant.Motor.", after the push or pop, and
        /// Level is the nesting depth at that point.
        /// </summary>
        public class Group
        {
            public string       sName;
            public string       sComment;
            public int          Level;
        }

        public class Directive
        {
            public string       sDirective;
            public string       sParams;
            public string       sComment;
        }

        /// <summary>
        /// INOUT is the two single-direction bits combined: IN 0x01 | OUT 0x02 = 0x03.
        /// </summary>
        public enum Direction
        {
            IN      = 0x01,
            OUT     = 0x02,
            INOUT   = 0x03
        }

        public class FBParamList
        {
            public string       sFBName;
            public ArrayList    ParamList;
        }

        public class FBParam
        {
            public int          Number;
            public string       sParamName;
            public DataType     Type;
            public int          ArraySize;
            public Direction    Dir;
            public string       sComment;
        }

        public class SFParamList
        {
            public string       sLibraryName;
            public int          LibraryNumber;
            public string       sFunctionName;
            public int          FunctionNumber;
            public string       sNumParams;
            public int          NumParams;
            public ArrayList    ParamList;
        }

        public class SFParam
        {
            public int          Number;
            public DataType     Type;
            public int          ArraySize;
            public Direction    Dir;
            public string       sComment;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // Protected Type Definitions
        ///////////////////////////////////////////////////////////////////////////////
        protected const int MAXSYMBOLLEN = 80;
        /// <summary>
        /// Capacity of m_iGroupStack; pushGroup refuses a push at level 10, so at most ten groups
        /// can be open at once.
        /// </summary>
        protected const int MAXGROUPLEVEL = 10;
        protected const int MAXTAGGROUPLEVEL = 10;

        ///////////////////////////////////////////////////////////////////////////////
        // Protected Instance Variables
        ///////////////////////////////////////////////////////////////////////////////
        protected Scanner m_scanner;
        /// <summary>
        /// The token last read from m_scanner. The parse helpers advance it and leave it on the
        /// first token they did not consume, which is how they hand their position back to the
        /// caller.
        /// </summary>
        protected ScannerToken m_token;
        protected bool m_bSymFile;
        protected SymbolNameComparer m_symbolNameComparer;
        protected CharSet m_charSet;
        /// <summary>
        /// Dotted prefix of all open groups, e.g. "Plant.Motor."; m_iGroupStack holds the prefix
        /// length before each push so popGroup can cut back to it.
        /// </summary>
        protected StringBuilder m_sbGroupName;
        protected int[] m_iGroupStack;
        protected int m_iGroupLevel;
        protected bool m_bGroupNestingErr;
        /// <summary>
        /// True while an ST, TR or IST block is open inside an SB block; m_sSBName keeps the SB
        /// name to restore when that inner block ends.
        /// </summary>
        protected bool m_bNestedInSB;
        protected string m_sSBName;
        protected StringBuilder m_sbTagGroupNames;
        protected int[] m_iTagGroupStack;
        protected int m_iTagGroupLevel;
        protected bool m_bTagGroupNestingErr;
        /// <summary>
        /// Case-insensitive set of group-prefixed names seen after PUBL in the first pass; doEQU
        /// turns an EQU for such a name into a PEQU. Stays null until the first pass meets one.
        /// </summary>
        protected Hashtable m_hashPUBL;
        /// <summary>
        /// Further symbols from one EXTN line after the first; GetNextItem hands them out one per
        /// call before reading on.
        /// </summary>
        protected List<SymReader.SymDecl> m_listExtns;
        /// <summary>
        /// Pending $ATTR data awaiting the next declaration: raw attribute lines, TAGS names and
        /// INFO flags. assignAttributes moves them onto a SymDecl and resetAttributes clears them.
        /// </summary>
        protected int m_nAttrs;
        protected StringBuilder m_sbAttrs;
        protected int m_nTags;
        protected StringBuilder m_sbTags;
        protected SymReader.SymDeclFlag m_attrInfoFlags;
        /// <summary>
        /// Scratch buffer reused by most parse helpers; its content only holds until the next
        /// helper writes to it.
        /// </summary>
        protected StringBuilder m_sb;
        protected string m_sErrorMessage;
        protected string m_sErrorInfo;
        /// <summary>
        /// Zero unless the current item failed. GetNextItem clears the message, info, ID and line
        /// for every token it reads, while m_errorCount keeps growing until init.
        /// </summary>
        protected int m_errorLine;
        protected int m_errorCount;
        protected BuildError m_errorID;
        /// <summary>
        /// Type and name of the block currently open, NONE and null outside any block; doEQU stamps
        /// them on each symbol.
        /// </summary>
        protected DataType m_blockType;
        protected string m_sBlockName;
        /// <summary>
        /// Set by isBlock for the token just tested, one to the block it opens or closes and the
        /// other to NONE; doBlock reads them right after.
        /// </summary>
        protected DataType m_beginBlockType;
        protected DataType m_endBlockType;

        ///////////////////////////////////////////////////////////////////////////////
        // Public Instance Properties
        ///////////////////////////////////////////////////////////////////////////////
        public string sErrorMessage
        {
            get { return m_sErrorMessage; }
        }

        public int ErrorLine
        {
            get { return m_errorLine; }
        }

        public int ErrorCount
        {
            get { return m_errorCount; }
        }

        public BuildError ErrorID
        {
            get { return m_errorID; }
        }

        public DataType BlockType
        {
            get { return m_blockType; }
        }

        public string sBlockName
        {
            get { return m_sBlockName; }
        }

        /// <summary>
        /// The current dotted group prefix, empty at top level.
        /// </summary>
        public string GroupName
        {
            get
            {
                if (m_sbGroupName != null)
                    return m_sbGroupName.ToString();
                else
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Both forward to the scanner and describe its current position.
        /// </summary>
        public int LineNumber
        {
            get { return m_scanner.LineNumber; }
        }

        public string sLine
        {
            get { return m_scanner.sLine; }
        }

        ///////////////////////////////////////////////////////////////////////////////
        // Constructor
        ///////////////////////////////////////////////////////////////////////////////
        public SymReader()
        {
            // Buffers and the group stack are allocated once and reused; the attribute and tag
            // buffers are created on first use by storeAttribute and doAttrTags.
            m_scanner = new Scanner();
            m_sbGroupName = new StringBuilder(MAXSYMBOLLEN);
            m_iGroupStack = new int[MAXGROUPLEVEL];
            m_sb = new StringBuilder();
            m_hashPUBL = null;
            m_sbAttrs = null;
            m_sbTags = null;
            m_symbolNameComparer = new SymbolNameComparer();
            init(); 
        }

        ///////////////////////////////////////////////////////////////////////////////
        // Init
        ///////////////////////////////////////////////////////////////////////////////
        protected void init()
        {
            // Puts the reader back in its starting state for a new input: errors, group prefix,
            // pending attributes, character set, open block, EXTN queue and SB nesting. m_hashPUBL
            // is left as it is here; pass1 clears it.
            m_errorCount = 0;
            m_sErrorInfo = null;
            m_sErrorMessage = null;
            m_errorID = BuildError.NONE;
            m_errorLine = 0;
            m_sbGroupName.Length = 0;
            m_iGroupLevel = 0;
            m_iGroupStack.Initialize();
            m_bGroupNestingErr = false;
            m_nAttrs = 0;
            m_nTags = 0;
            m_attrInfoFlags = (SymReader.SymDeclFlag)0;
            m_charSet = CharSet.ANSI;
            m_blockType = DataType.NONE;
            m_sBlockName = null;
            m_listExtns = null;
            m_bSymFile = false;
            m_bNestedInSB = false;
            m_sSBName = null;
            resetAttributes();
        }

        ///////////////////////////////////////////////////////////////////////////////
        // Open and Close
        ///////////////////////////////////////////////////////////////////////////////
        public bool Open(string sFilePath)
        {
            init();
            // The extension test is case-insensitive through ToLower, so "a.SY5" and "a.saiasym"
            // both mark a symbol file.
            string sExt = Path.GetExtension(sFilePath).ToLower();
            m_bSymFile = (sExt == ".sy5" || sExt == ".saiasym");

            bool bSuccess = false;            
            if (m_scanner.StartFileScan(sFilePath))
            {
                // pass1 pushes and pops groups while it scans; the second scan begins with no
                // group, also after a file with unbalanced groups.
                bSuccess = pass1();
                m_sbGroupName.Length = 0;
                m_iGroupLevel = 0;
                m_scanner.EndFileScan();
                if (bSuccess)
                {
                    // The first pass consumed the file, so a fresh scan from its start feeds the
                    // GetNextItem calls.
                    bSuccess = m_scanner.StartFileScan(sFilePath);
                }
            }

            // Any failure, from either scan start or from pass1 meeting a fatal token, counts one
            // error and takes its ID from the scanner.
            if (!bSuccess)
            {
                m_errorCount++;
                m_errorID = m_scanner.ErrorID;
                return false;
            }
            return true;
        }
        
        public bool Close()
        {
            // Ends one scan per remaining level of the scanner's IncludeFileDepth; always returns
            // true.
            while (m_scanner.IncludeFileDepth > 0)
            {
                m_scanner.EndFileScan();
            }
            return true;
        }

        public bool OpenStream(Stream stream)
        {
            // Unlike Open, no first pass runs for streams and strings, and a failed start is
            // always reported as FILEREAD.
            init();
            if (!m_scanner.StartStreamScan(stream))
            {
                m_errorCount++;
                m_errorID = BuildError.FILEREAD;
                return false;
            }
            return true;
        }

        public bool OpenString(string str)
        {
            init();
            if (!m_scanner.StartStringScan(str))
            {
                m_errorCount++;
                m_errorID = BuildError.FILEREAD;
                return false;
            }
            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // GetNextItem
        ///////////////////////////////////////////////////////////////////////////////
        public bool GetNextItem(out SymReader.ItemType Type, out object Item)
        {
            // EXTN symbols queued by doEXTN are delivered first, one per call and typed SYMBOL,
            // before the scanner is touched again.
            if (m_listExtns != null  &&  m_listExtns.Count > 0)
            {
                Type = ItemType.SYMBOL;
                Item = m_listExtns[0];
                m_listExtns.RemoveAt(0);
                return true;
            }

            Type = SymReader.ItemType.UNKNOWN;
            Item = null;

            while (true)
            {
                // Error state is cleared for every token so the error properties describe only the
                // item this call returns.
                m_errorID = BuildError.NONE;
                m_sErrorInfo = null;
                m_sErrorMessage = null;
                m_errorLine = 0;

                m_token = m_scanner.NextToken();

				//-------------------------------------------------------
				//	If we are skipping, don't attach any vital meaning
				//	to whatever line we are looking at. Just skip.
				//-------------------------------------------------------

                if (m_scanner.IsInSkip())
                {
                    // Inside a skip region every line is handed back as a COMMENT holding its raw
                    // text. Only end of file, fatal errors, line ends and the $SKIP and $ENDSKIP
                    // directives fall through to the normal handling, so the directive branch
                    // below still tracks skip nesting.
                    switch (m_token)
                    {
                        case ScannerToken.EOF:
                        case ScannerToken.FATAL:
                        case ScannerToken.EOL:
                            break;
                        case ScannerToken.DIRECTIVE:
                            if (m_scanner.CompareToken("$ENDSKIP") || m_scanner.CompareToken("$SKIP"))
                                break;
                            else
                            {
                                Type = SymReader.ItemType.COMMENT;
                                Item = m_scanner.sLine;
                                m_scanner.SkipLine();
                                return true;
                            }
                        default:
                            Type = SymReader.ItemType.COMMENT;
                            Item = m_scanner.sLine;
                            m_scanner.SkipLine();
                            return true;
                    }
                }

				//-------------------------------------------------------
				//	Any token other than end of line, directive,
				//	identifier or comment resets attributes, tags and infos.
				//-------------------------------------------------------

                switch (m_token)
                {
                    case ScannerToken.EOL:
                    case ScannerToken.DIRECTIVE:
                    case ScannerToken.IDENT:
                    case ScannerToken.COMMENT:
                        break;
                    // So pending $ATTR data survives blank lines, comment lines, other directives
                    // and identifier-led lines, and reaches the next declaration.
                    default:
                        resetAttributes();
                        break;
                }

				//-------------------------------------------------------
				//	Parse according to the type of token we just got.
				//-------------------------------------------------------

                switch (m_token)
                {
                    case ScannerToken.EOF:
                        Type = SymReader.ItemType.ENDOFFILE;
                        Item = null;
                        return true;

                    case ScannerToken.EOL:
                        // A line end after other tokens closes a line already handled and is
                        // passed over; a blank line inside a block is returned as a CODELINE so
                        // block bodies keep their blank lines.
                        if (!m_scanner.IsFirstTokenOnLine || m_blockType == DataType.NONE)
                            continue;
                        doCodeLine(ref Type, ref Item);
                        return true;

                    // Labels are dropped and the rest of the line is parsed as if they were not
                    // there.
                    case ScannerToken.LABEL:
                        continue;
                  
                    // A fatal token ends reading with an ENDOFFILE item; a plain error returns the
                    // raw line as an UNKNOWN item and skips the rest of it. Both go through the
                    // Error path.
                    case ScannerToken.FATAL:
                    case ScannerToken.ERROR:
                        if (m_token == ScannerToken.FATAL)
                        {
                            Type = SymReader.ItemType.ENDOFFILE;
                            Item = null;
                        }
                        else
                        {
                            Type = SymReader.ItemType.UNKNOWN;
                            Item = m_scanner.sLine;
                            m_scanner.SkipLine();
                        }
                        goto Error;
                                        
                    case ScannerToken.IDENT:
                        // PUBL lines yield no item: here doPUBL only checks their syntax, and on
                        // success the switch breaks and the loop reads on.
                        if (m_scanner.CompareToken("PUBL"))
                        {
                            if (!doPUBL(false))
                                goto Error;
                        }
                        else if (m_scanner.CompareToken("EXTN"))
                        {
                            // The first name is returned now as EXTN; further names wait in
                            // m_listExtns.
                            if (!doEXTN(ref Type, ref Item))
                                goto Error;
                            return true;
                        }
						else if (m_scanner.CompareToken("DOC"))
                        {
                            if (!doDOC(ref Type, ref Item))
                                goto Error;
                            return true;
                        }
                        else if (m_scanner.CompareToken("TEXT"))
                        {
							//-------------------------------------------------------
							//	Do we have TEXT "blah..."?
							//-------------------------------------------------------
                            int q = m_scanner.sLine.IndexOf('"');
							int p = m_scanner.sLine.IndexOf(';');
                            // It is a real TEXT definition only when the line has a double quote
                            // that no ';' precedes and the keyword is not a macro argument; e.g.
                            // TEXT T [4] ;"x" has its quote after the ';' and is returned as a
                            // code line.
                            if (q < 0  ||  (p > 0 && q > p) || isMacroParameter())
                            {
								//-------------------------------------------------------
								//	No, fake it.
								//-------------------------------------------------------
                                doCodeLine(ref Type, ref Item);
                                return true;
                            }
                            else
                            {
                                // Text scan control is on only for the duration of doTEXT and is
                                // set back to NONE on both the success and failure paths.
                                m_scanner.ScanControl = Scanner.ScanCtrl.TEXT;
                                if (!doTEXT(ref Type, ref Item))
								{
									m_scanner.ScanControl = Scanner.ScanCtrl.NONE;
                                    goto Error;
								}

								m_scanner.ScanControl = Scanner.ScanCtrl.NONE;
                                return true;
                            }
                        }
                        else if (m_scanner.CompareToken("DB"))
                        {
							//-------------------------------------------------------
							//	Do we have DB [ 100 ] ... ?
							//-------------------------------------------------------

                            int q = m_scanner.sLine.IndexOf('[');
							int p = m_scanner.sLine.IndexOf(';');
                            // Likewise DB needs a '[' not preceded by a ';' and must not be a
                            // macro argument.
                            if (q < 0 || (p > 0 && q > p) || isMacroParameter())
                            {
								//-------------------------------------------------------
								//	No, fake it.
								//-------------------------------------------------------
                                doCodeLine(ref Type, ref Item);
                                return true;
                            }
                            else
                            {
                                if (!doDB(ref Type, ref Item))
                                    goto Error;
                                return true;
                            }
                        }
                        else if (isBlock())
                        {
                            if (!doBlock(ref Type, ref Item))
                                goto Error;
                            return true;
                        }
                        else if (isEQU())
                        {
							bool bSuccesss = doEQU(ref Type, ref Item);

							//-------------------------------------------------------
							//	Reset EQU comments since they get copied to every EQU
							//	and if we don't watch out they will end up in a 
							//	pretty place.
							//-------------------------------------------------------
							resetAttributes();

                            if (!bSuccesss)
                                goto Error;
                            return true;
                        }
                        else
                        {
                            doCodeLine(ref Type, ref Item);
                            return true;
                        }
                        break;

                    case ScannerToken.COMMENT:
                        // A line starting with a comment is returned whole, as doCodeLine reads
                        // it, but typed COMMENT.
                        doCodeLine(ref Type, ref Item);
                        Type = SymReader.ItemType.COMMENT;
                        return true;

                    case ScannerToken.DIRECTIVE:
                        // $CSF switches the scanner into its CSF mode and any other directive
                        // switches it back to NONE; $CSF itself then falls to the generic branch
                        // and is returned as a DIRECTIVE.
                        if (m_scanner.CompareToken("$CSF"))
                            m_scanner.ScanControl = Scanner.ScanCtrl.CSF;
                        else
                            m_scanner.ScanControl = Scanner.ScanCtrl.NONE;

                        if (m_scanner.CompareToken("$ATTR"))
                        {
                            // $ATTR and $CHARSET only update reader state and produce no item; the
                            // loop goes on to the next token.
                            if (!doAttr())
                                goto Error;
                        }
                        else if (m_scanner.CompareToken("$GROUP"))
                        {
                            if (!doGroup(ref Type, ref Item))
                                goto Error;
                            return true;
                        }
                        else if (m_scanner.CompareToken("$ENDGROUP"))
                        {
                            // A failed $ENDGROUP is reported unless a group push has overflowed
                            // since the last init, in which case it is passed over without an
                            // item; a successful one returns its ENDGROUP item.
                            if (doEndGroup(ref Type, ref Item))
                                return true;
                            else if (!m_bGroupNestingErr)
                                goto Error;
                        }
                        else if (m_scanner.CompareToken("$CHARSET"))
                        {
                            if (!doCharSet())
                                goto Error;
                        }
                        else
                        {
							//-------------------------------------------------------
							//	Either $SKIP or $ENDSKIP
							//-------------------------------------------------------
							if (m_scanner.CompareToken("$SKIP"))
								m_scanner.DoSkip();
							else if (m_scanner.CompareToken("$ENDSKIP"))
								m_scanner.DoEndSkip();

                            // $SKIP and $ENDSKIP change the scanner's skip state and are then
                            // returned as DIRECTIVE items like every other directive not handled
                            // above.
                            doDirective(ref Type, ref Item);
                            return true;
                        }
                        break;

                    default:
                        doCodeLine(ref Type, ref Item);
                        return true;
                }
            }

        // Fills in whatever the failing helper left unset: the ID falls back to the scanner's and
        // then to SYNTAX, the info text to the scanner's. The message is the text returned for the
        // ID, followed by ": info" when info exists.
        Error:
            if (m_errorID == BuildError.NONE)
                m_errorID = m_scanner.ErrorID;
            if (m_errorID == BuildError.NONE)
                m_errorID = BuildError.SYNTAX;
            if (m_sErrorInfo == null  &&  m_scanner.sErrorInfo != null)
                m_sErrorInfo = m_scanner.sErrorInfo;

            if (m_sErrorInfo != null)
                m_sErrorMessage = string.Format("{0}: {1}", 
                    LanverexLib.GetSaiatextMessage("Sbuild52", "E", (int)m_errorID), m_sErrorInfo);
            else
                m_sErrorMessage = LanverexLib.GetSaiatextMessage("Sbuild52", "E", (int)m_errorID);
            // No line number is given for errors at end of file.
            if (m_token != ScannerToken.EOF)
                m_errorLine = m_scanner.LineNumber;
            m_errorCount++;
            // A fatal ID always turns the item into ENDOFFILE; otherwise, when GotToken is false
            // and the input has not ended, the rest of the line is skipped so the next call starts
            // on a fresh line.
            if (m_errorID == BuildError.FATAL)
            {
				Type = SymReader.ItemType.ENDOFFILE;
				Item = null;
            }
            else if (!m_scanner.GotToken  &&  m_token != ScannerToken.EOF)
                m_scanner.SkipLine();
            // A symbol returned with false is still handed to the caller, marked with the ERROR
            // flag.
            if (Type == SymReader.ItemType.SYMBOL)
                ((SymReader.SymDecl)Item).Flags |= SymReader.SymDeclFlag.ERROR;
            return false;
        }

		
		///////////////////////////////////////////////////////////////////////////
		// FormatValue
		//
		///////////////////////////////////////////////////////////////////////////
		private static StringBuilder m_sb1 = null;

		/// <summary>
		/// Renders a 32-bit value as source text in the given units. Examples: BIN 5 gives "101Q",
		/// CHAR 0x41420A43 gives 'AB&lt;10&gt;C' with each byte outside 0x20..0x7F written as
		/// &lt;decimal&gt;, HEX 255 gives "000000FFH", TIME_S 5 gives "T#5S" and TIME_MS 5 gives
		/// "T#5MS". Units without a case fall back to the plain decimal number. Being static, m_sb1
		/// is one buffer shared by every call.
		/// </summary>
		public static string FormatValue(UInt32 Value, DataUnits Units)
		{
			// The buffer is created for the units that write into it.
			if (Units == DataUnits.BIN  ||  Units == DataUnits.CHAR  ||  Units == DataUnits.IEEE)
			{
				if (m_sb1 == null)
					m_sb1 = new StringBuilder();
			}

			string		sValue = null;

			switch (Units)
			{
				case DataUnits.BIN:
				{
					m_sb1.Length = 0;
					bool bZeroes = true;
					// The mask walks from bit 31 down to bit 0; bZeroes stays set until the first
					// 1 bit, so only the zeros after it are written.
					for (uint mask = 0x80000000; mask != 0; mask >>= 1)
					{
						if ((Value & mask) != 0)
						{
							bZeroes = false;
							m_sb1.Append('1');
						}
						else if (!bZeroes)
							m_sb1.Append('0');
					}
                    m_sb1.Append('Q');
					sValue = m_sb1.ToString();
				}
				break;

				case DataUnits.CHAR:
				{
					m_sb1.Length = 0;
					m_sb1.Append('\'');
					for (int i = 0; i < 4; i++)
					{
						// The top byte is taken each round and Value is shifted left by 8, so the
						// four bytes come out from most to least significant.
						char c = (char)(byte)(Value >> 24);
						if (c < 0x20  ||  c > 0x7f)
						{
							m_sb1.AppendFormat("<{0}>", (int)c);
						}
						else
						{
							m_sb1.Append(c);
						}
						Value = Value << 8;
					}
					m_sb1.Append('\'');
					sValue = m_sb1.ToString();
				}
				break;

				case DataUnits.FFP:
				{
					sValue = LanverexLib.PcdFFPToA(Value);
					// A leading space from the FFP conversion is removed.
					if (sValue[0] == ' ')
						sValue = sValue.Substring(1);
				}
				break;

				case DataUnits.HEX:
				{
					sValue = string.Format("{0:X8}H", Value);
				}
				break;

				case DataUnits.TIME_S:
				{
					sValue = string.Format("T#{0}S", Value);
				}
				break;

				case DataUnits.TIME_MS:
				{
					sValue = string.Format("T#{0}MS", Value);
				}
				break;

				case DataUnits.IEEE:
				{
					// The 32 bits are reinterpreted, not converted: GetBytes and ToSingle use the
					// same byte order, so 0x3F800000 reads as 1.0f.
					byte[] array = BitConverter.GetBytes(Value);
					float f = BitConverter.ToSingle(array, 0);
					Sasm52.PcdIEEEFloatToA(f,  m_sb1);
					sValue = m_sb1.ToString();
				}
				break;


				default:
				{
					sValue = Value.ToString();
				}
				break;
			}

			return sValue;
		}

        ///////////////////////////////////////////////////////////////////////////////
        // pass1 - make one scan through the source file looking for
        // sections of the file we wish to hide - $IFNINC ... $ENDNIF
        // or $HIDE ... $ENDHIDE
        ///////////////////////////////////////////////////////////////////////////////
        protected bool pass1()
        {
            // Clears PUBL names from an earlier file. nLevel counts open $IFNINC and $HIDE
            // sections; only PUBL lines inside such a section are recorded, and every other
            // identifier-led line is skipped whole.
            if (m_hashPUBL != null)
                m_hashPUBL.Clear();
            int nLevel = 0;
            while (true)
            {
                m_token = m_scanner.NextToken();
                if (m_token == ScannerToken.EOL)
                    continue;
                if (m_token == ScannerToken.IDENT)
                {
					//-------------------------------------------------------
					//	Find out which symbols were publically declared
					//	when running in file.sym-ification mode.
					//-------------------------------------------------------

                    if (nLevel > 0  &&  m_scanner.CompareToken("PUBL"))
                    {
                        // Called with bPass1 true so the names are stored with the group prefix
                        // open at this point.
                        doPUBL(true);
                    }
                    m_scanner.SkipLine();
                    continue;
                }
                else if (m_token == ScannerToken.DIRECTIVE)
                {
                    // Sections nest: each $IFNINC or $HIDE raises the level and each $ENDIF or
                    // $ENDHIDE lowers it while it is above zero.
                    if (m_scanner.CompareToken("$IFNINC") || m_scanner.CompareToken("$HIDE"))
                    {
                        nLevel++;
                        m_scanner.SkipLine();
                        continue;
                    }

                    // Groups and skips are followed inside and outside hidden sections, so that a
                    // PUBL gets the prefix of a group opened before its section.
                    if (nLevel > 0 && (m_scanner.CompareToken("$ENDIF") || m_scanner.CompareToken("$ENDHIDE")))
                    {
                        nLevel--;
                        m_scanner.SkipLine();
                        continue;
                    }
                    else if (m_scanner.CompareToken("$GROUP"))
                    {
						//-------------------------------------------------------
						//	Look for symbol name prefix.
						//-------------------------------------------------------
                        m_token = m_scanner.NextToken();
                        if (m_token == ScannerToken.IDENT)
                        {
                            m_scanner.AppendTokenString(ref m_sb);
                            string sTok = m_sb.ToString();
                            // Only a name that passes IsValidSymbol is pushed; pushGroup reads it
                            // from the scanner's current token.
                            if (Utils.IsValidSymbol(sTok))
                                pushGroup();
                        }
                        m_scanner.SkipLine();
                    }
                    else if (m_scanner.CompareToken("$ENDGROUP"))
                    {
                        popGroup();
                        m_scanner.SkipLine();
                    }
                    else if (m_scanner.CompareToken("$SKIP"))
                    {
                        m_scanner.DoSkip();
                    }
                    else if (m_scanner.CompareToken("$ENDSKIP"))
                    {
                        m_scanner.DoEndSkip();
                    }
                    else
                    {
                        m_scanner.SkipLine();
                    }
                }
                else if (m_token == ScannerToken.EOF)
                {
                    break;
                }
                else if (m_token == ScannerToken.FATAL)
                {
                    // A fatal token makes Open fail; end of file ends the pass normally.
                    return false;
                }
                else
                    m_scanner.SkipLine();
            }
            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // checkSymbol
        ///////////////////////////////////////////////////////////////////////////////
        protected bool checkSymbol(string sSymbol)
        {
            // Validity is tested before reserved words, so an invalid name reports INVALIDSYMBOL
            // even if it is also reserved; on failure the name becomes the error info.
            if (!Utils.IsValidSymbol(sSymbol))
            {
                m_sErrorInfo = sSymbol;
				m_errorID = BuildError.INVALIDSYMBOL;
                return false;
            }
            else if (Utils.IsReservedWord(sSymbol))
            {
                m_sErrorInfo = sSymbol;
                m_errorID = BuildError.RESERVEDWORD;
                return false;
            }
            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // getExpression - get mathematical expression
        ///////////////////////////////////////////////////////////////////////////////
        protected bool getExpression(ref string sExpression, bool bWithSize, bool bGroupPrefix)
        {
            // Copies tokens from m_token onward into one string until a stopper, leaving m_token
            // on it, or on the token after ']' when a closing bracket ends it. Stoppers are ':',
            // line end, end of file, comment and text tokens; '[' and ']' stop only when bWithSize
            // is false. A comma stops unless '=' or ':=' has been seen or it is the first comma
            // after a special operator. An error or fatal token returns false with the text so
            // far.
            sExpression = null;
            ScannerToken prevToken = ScannerToken.NONE;
            bool bEqualSeen = false;
            bool bEqualShortSeen = false;
            m_sb.Length = 0;
            int count = 0;
            bool bSuccess = true;
            while (true)
            {
                bool bBreak = false;
                switch (m_token)
                {
                    case ScannerToken.OPENSQUARE:
                        if (!bWithSize)
                            bBreak = true;
                        break;
                    case ScannerToken.CLOSESQUARE:
                        if (!bWithSize)
                        {
                            m_token = m_scanner.NextToken();
                            bBreak = true;
                        }
                        break;
                    case ScannerToken.COMMA:
                        if (bEqualShortSeen)
                            bEqualShortSeen = false;
                        else if (!bEqualSeen) // "=,"?
                            bBreak = true;
                        break;
                    case ScannerToken.SPECIALOP:
                        bEqualShortSeen = true;
                        break;
                    case ScannerToken.COLON:
                    case ScannerToken.EOF:
                    case ScannerToken.EOL:
                    case ScannerToken.COMMENT:
                    case ScannerToken.TEXT:
                        bBreak = true;
                        break;

                    case ScannerToken.ERROR:
                    case ScannerToken.FATAL:
                        bSuccess = false;
                        break;
                }
                if (bBreak || !bSuccess)
                    break;

                // With bWithSize, a '[' after the first token is written as " [" in place of its
                // own text.
                if (m_token == ScannerToken.OPENSQUARE  &&  count != 0)
                    m_sb.Append(" [");

                else if (m_token == ScannerToken.ASSIGN)
                {
                    bEqualSeen = true;
                    m_sb.Append(" := ");
                }
                else if (m_token == ScannerToken.EQUALS)
                {
                    bEqualSeen = true;
                    m_sb.Append(" = ");
                }

                else
                {
					//-------------------------------------------------------
					//	If the first token is a label, add group prefix.
					//-------------------------------------------------------
					if (bGroupPrefix  &&
						count == 0  &&
						m_token == ScannerToken.IDENT  &&
                        m_scanner.sLine[m_scanner.StartIndex] != '.')
                    {
                        // Example: inside group Plant, Speed becomes Plant.Speed, while a first
                        // identifier starting with '.' is left without the prefix.
                        m_sb.Append(m_sbGroupName.ToString());
					}
                    // Two identifiers in a row get one space between them; other tokens are joined
                    // directly from their own text, and assignments are written spaced, so X:=5
                    // becomes "X := 5".
                    if (prevToken == ScannerToken.IDENT && m_token == ScannerToken.IDENT)
                        m_sb.Append(" ");
                    m_sb.Append(m_scanner.sLine, m_scanner.StartIndex, 
                                m_scanner.NextIndex - m_scanner.StartIndex);
                }
                count++;
                prevToken = m_token;
                m_token = m_scanner.NextToken();
            }
            sExpression = m_sb.ToString();
            return bSuccess;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // getNameAndSize 
        ///////////////////////////////////////////////////////////////////////////////
        protected bool getNameAndSize(ref string sName, ref string sSize)
       {
            // Reads the name up to '[' with the group prefix and, if a '[' follows, the size up to
            // ']'. Example: "Msg [20] ..." outside any group gives sName "Msg", sSize "20" and
            // m_token on the token after ']'. sSize stays null when no '[' follows the name.
            sName = null;
            sSize = null;

            m_token = m_scanner.NextToken();
            if (!getExpression(ref sName, false, true))
                return false;
            if (m_token == ScannerToken.OPENSQUARE)
            {
                m_token = m_scanner.NextToken();
                if (!getExpression(ref sSize, false, false))
                    return false;
            }
            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // isReservedWord
        ///////////////////////////////////////////////////////////////////////////////
        protected bool isReservedWord()
        {
            // True for the definition keywords and for any line whose next identifier is an
            // EQU-family keyword, since isEQU looks one identifier ahead, e.g. "Speed EQU 5"; TEXT
            // and DB bodies use it to see where a new declaration begins.
            if (m_scanner.CompareToken("EXTN") ||
                m_scanner.CompareToken("PUBL") ||
                m_scanner.CompareToken("DOC")  ||
                m_scanner.CompareToken("TEXT") || 
                m_scanner.CompareToken("ETEXT")|| 
                m_scanner.CompareToken("DB")   ||
                m_scanner.CompareToken("EDB")  ||
                isEQU())
                return true;
            return false;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // isEQU - is current token EQU, LEQU, PEQU, TEQU
        ///////////////////////////////////////////////////////////////////////////////
        protected bool isEQU()
        {
            string sIdent = m_scanner.PeekIdent(); // no $ required "EQU," is possible
			if (sIdent != null)
			{
				// PeekIdent gives the identifier after the current token; only three- or
				// four-letter words are tested, compared in upper case, so "x leQu 1" counts.
				if (sIdent.Length == 3 || sIdent.Length == 4)
                {
                    switch (sIdent.ToUpper())
                    {
                        case "EQU" : case "LEQU" : case "PEQU" : case "TEQU" : case "XEQU" : case "OEQU":
						{
                            return true;
						}
                    }
                }
			}
			return false;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doSubtype
        ///////////////////////////////////////////////////////////////////////////////
        protected void doSubtype(bool bVol, bool bRam, ref SymReader.SymDecl sym)
        {
            // Applies a VOL or RAM prefix seen before the type, then an optional subtype word
            // after it. VOL fits only type F, RAM only TEXT and DB, FLOAT and IEEE only R. A
            // misfit sets INVALIDSUBTYPE and the ERROR flag, but only when no error is recorded
            // yet, so the first error stays.
            if (bVol)
            {
                if (sym.Type == DataType.F)
                    sym.Flags |= SymDeclFlag.VOLFLAG;
                else if (m_errorID == BuildError.NONE)
                {
                    m_errorID = BuildError.INVALIDSUBTYPE;
                    sym.Flags |= SymDeclFlag.ERROR;
                }
            }
            else if (bRam)
            {
                if (sym.Type == DataType.TEXT || sym.Type == DataType.DB)
                    sym.Flags |= SymDeclFlag.RAMXDB;
                else if (m_errorID == BuildError.NONE)
                {
                    m_errorID = BuildError.INVALIDSUBTYPE;
                    sym.Flags |= SymDeclFlag.ERROR;
                }
            }

            if (m_token == ScannerToken.IDENT)
            {
                bool bValidSubType = false;
                bool bBadSubType = false;
                if (m_scanner.CompareToken("VOL"))
                {
                    bValidSubType = true;
                    if (sym.Type == DataType.F)
                        sym.Flags |= SymDeclFlag.VOLFLAG;
                    else
                        bBadSubType = true;
                }
                else if (m_scanner.CompareToken("RAM"))
                {
                    bValidSubType = true;
                    if (sym.Type == DataType.TEXT || sym.Type == DataType.DB)
                        sym.Flags |= SymDeclFlag.RAMXDB;
                    else
                        bBadSubType = true;
                }
                else if (m_scanner.CompareToken("FLOAT"))
                {
                    bValidSubType = true;
                    if (sym.Type == DataType.R)
                        sym.Flags |= SymDeclFlag.FLOAT;
                    else
                        bBadSubType = true;
                }
                else if (m_scanner.CompareToken("IEEE"))
                {
                    bValidSubType = true;
                    if (sym.Type == DataType.R)
                        sym.Flags |= SymDeclFlag.IEEE;
                    else
                        bBadSubType = true;
                }
                // A recognised subtype word is consumed even when it does not fit the type, so it
                // never ends up in the expression.
                if (bValidSubType)
                {
                    m_token = m_scanner.NextToken();
                    if (bBadSubType && m_errorID == BuildError.NONE)
                    {
                        m_errorID = BuildError.INVALIDSUBTYPE;
                        sym.Flags |= SymDeclFlag.ERROR;
                    }
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doCharSet
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doCharSet()
        {
            // A missing or unknown name selects ANSI; the rest of the line is skipped and the
            // method always returns true.
            m_charSet = CharSet.ANSI;
            m_token = m_scanner.NextToken();
            if (m_token == ScannerToken.IDENT)
            {
                if (m_scanner.CompareToken("OEM"))
                    m_charSet = CharSet.OEM;
                else if (m_scanner.CompareToken("GSM"))
                    m_charSet = CharSet.GSM;
            }
            m_scanner.SkipLine();
            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doGroup
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doGroup(ref ItemType Type, ref object Item)
        {
            // Requires an identifier after $GROUP; pushGroup takes it from the scanner's current
            // token, so the push must come before the next NextToken call. After a successful push
            // the GROUP item is returned, and the result is false when anything but the line end
            // follows the optional comment.
            m_token = m_scanner.NextToken();
            if (m_token != ScannerToken.IDENT)
                return false;

            string sToken = null;
            m_scanner.GetTokenString(ref sToken);
            // A push past MAXGROUPLEVEL fails with GROUPNESTING and leaves the prefix unchanged.
            if (!pushGroup())
            {
                m_errorID = BuildError.GROUPNESTING;
                return false;
            }

            string sComment = null;
            m_token = m_scanner.NextToken();
            if (m_token == ScannerToken.COMMENT)
            {
                m_scanner.GetTokenString(ref sComment);
                m_token = m_scanner.NextToken();
            }

            Group group = new Group();
            group.sName = m_sbGroupName.ToString();
            group.Level = m_iGroupLevel;
            group.sComment = sComment;
            Type = ItemType.GROUP;
            Item = group;
            return m_token == ScannerToken.EOL;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // pushGroup
        ///////////////////////////////////////////////////////////////////////////////
        protected bool pushGroup()
        {
            // Records the prefix length before appending "Name.": "Plant." (length 6) plus Motor
            // gives "Plant.Motor." with 6 stored for popGroup. On overflow it sets
            // m_bGroupNestingErr, which stays set until init.
            if (m_iGroupLevel >= MAXGROUPLEVEL)
            {
                m_bGroupNestingErr = true;
                return false;
            }
            m_iGroupStack[m_iGroupLevel++] = m_sbGroupName.Length;
            m_sbGroupName.Append(m_scanner.sLine, m_scanner.StartIndex, m_scanner.TokenLength);
            m_sbGroupName.Append(".");
            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doEndGorup
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doEndGroup(ref ItemType Type, ref object Item)
        {
            // Reads an optional closing name and comment, pops the group and returns ENDGROUP with
            // the prefix left after the pop. A name must match the innermost group: with
            // "Plant.Motor." (12 chars) and Motor (5), LastIndexOf gives 6 = 12-5-1, a match;
            // Plant gives 0 and sets WRONGENDGROUPNAME, though the pop still happens.
            m_token = m_scanner.NextToken();
            bool bWrongName = false;
            if (m_token == ScannerToken.IDENT)
            {
                string sGroupName = null;
                m_scanner.GetTokenString(ref sGroupName);
                int index = m_sbGroupName.ToString().LastIndexOf(sGroupName);
                if (index != m_sbGroupName.Length - sGroupName.Length - 1)
                    bWrongName = true;
                m_token = m_scanner.NextToken();
            }
            if (m_token == ScannerToken.COMMENT)
                m_token = m_scanner.NextToken();
            // Scanner errors return before the pop, so the group stays open.
            if (m_token == ScannerToken.ERROR || m_token == ScannerToken.FATAL)
                return false;

            // A pop at level 0 fails with ENDGROUPWITHOUTGROUP.
            if (!popGroup())
            {
                m_errorID = BuildError.ENDGROUPWITHOUTGROUP;
                return false;
            }

            Group group = new Group();
            group.sName = m_sbGroupName.ToString();
            group.Level = m_iGroupLevel;
            Item = group;

            Type = ItemType.ENDGROUP;

            if (bWrongName)
            {
                m_errorID = BuildError.WRONGENDGROUPNAME;
                return false;
            }

            return m_token == ScannerToken.EOL;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // popGroup
        ///////////////////////////////////////////////////////////////////////////////
        protected bool popGroup()
        {
            // Cuts the prefix back to the length saved by the matching push; at level 0 nothing
            // changes and false is returned.
            if (m_iGroupLevel == 0)
                return false;

            int length = m_iGroupStack[--m_iGroupLevel];
            if (length > 0)
                m_sbGroupName.Length = length;
            else
                m_sbGroupName.Length = 0;
            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doDOC - "DOC symbol etc...
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doDOC(ref ItemType Type, ref object Item)
        {
            // Parses "DOC [VOL|RAM] type expression ;comment". The DOC item is set up front so the
            // caller gets it even on failure. Type problems are stored in m_errorID while parsing
            // goes on; false comes from error or fatal tokens, a failed expression, or a line not
            // ending after the comment.
            SymDecl sym = new SymDecl();
            sym.Flags = SymDeclFlag.DOC;
            Type = ItemType.DOC;
            Item = sym;

            m_token = m_scanner.NextToken();
            if (m_token == ScannerToken.ERROR || m_token == ScannerToken.FATAL)
                return false;

            if (m_token != ScannerToken.IDENT)
            {
                m_errorID = BuildError.EXPECTEDDATATYPE;
            }
            else
            {
                bool bVol = false;
                bool bRam = false;
                if (m_scanner.CompareToken("VOL"))
                    bVol = true;
                else if (m_scanner.CompareToken("RAM"))
                    bRam = true;
                if (bVol || bRam)
                {
                    m_token = m_scanner.NextToken();
                    if (m_token == ScannerToken.ERROR || m_token == ScannerToken.FATAL)
                        return false;
                    if (m_token != ScannerToken.IDENT)
                    {
                        m_errorID = BuildError.EXPECTEDDATATYPE;
                    }
                }
                if (m_errorID == BuildError.NONE)
                {
                    DataType dt = m_scanner.GetDataType();
                    // Block and call types are refused as DOC types; a refused type is left
                    // unread, so it becomes the start of the expression.
                    if (dt == DataType.INVALID || dt == DataType.CALL || dt == DataType.XOB || dt == DataType.COB
                        || dt == DataType.FB || dt == DataType.SB || dt == DataType.PB)
                        m_errorID = BuildError.INVALIDDATATYPE;
                    else
                    {
                        sym.Type = dt;
                        m_token = m_scanner.NextToken();
                        doSubtype(bVol, bRam, ref sym);
                    }
                }
            }
            
            // Pending $ATTR data is attached here and cleared, so it goes to this DOC line only.
            assignAttributes(ref sym);
                    
            // bWithSize keeps bracketed sizes inside the expression text.
            if (!getExpression(ref sym.sExpression, true, false))
                return false;

            if (m_token == ScannerToken.COMMENT)
            {
                m_scanner.GetTokenString(ref sym.sComment);
                m_token = m_scanner.NextToken();
            }

            return m_token == ScannerToken.EOL;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doEQU - process EQU, LEQU, PEQU, TEQU, XEQU, OEQU
        // symbol EQU variable-type TEXT 'text to display'
        // DOC VOL/RAM data-type expression comment
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doEQU(ref ItemType Type, ref object Item)
        {
            // Parses "name EQU [VOL|RAM] [type] [subtype] expression ;comment" and its LEQU, PEQU,
            // TEQU, XEQU and OEQU forms. The name gets the group prefix unless it starts with '.',
            // and the symbol records the block open at this point. The expression and comment are
            // cut from the raw line by a character scan rather than by tokens, and the line is
            // then skipped.
            SymDecl sym = new SymDecl();
            Item = sym;
            Type = ItemType.SYMBOL;
            sym.sBlockName = m_sBlockName;
            sym.BlockType = m_blockType;
            string sToken = null;
            m_scanner.GetTokenString(ref sToken);
            if (m_iGroupLevel > 0 && sToken[0] != '.')
                sym.sName = m_sbGroupName.ToString() + sToken;
            else
                sym.sName = sToken;

            m_token = m_scanner.NextToken();
            // The keyword sets the initial flag; any word but these six makes the method return
            // false.
            if (m_scanner.CompareToken("EQU"))
                sym.Flags = SymDeclFlag.EQU;
            else if (m_scanner.CompareToken("PEQU"))
                sym.Flags = SymDeclFlag.PEQU;
            else if (m_scanner.CompareToken("LEQU"))
                sym.Flags = SymDeclFlag.LEQU;
            else if (m_scanner.CompareToken("TEQU"))
                sym.Flags = SymDeclFlag.TEQU;
            else if (m_scanner.CompareToken("XEQU"))
                sym.Flags = SymDeclFlag.XEQU;
            else if (m_scanner.CompareToken("OEQU"))
                sym.Flags = SymDeclFlag.OEQU;
            else
                return false;

            assignAttributes(ref sym);

            m_token = m_scanner.NextToken();

	        sym.Type = DataType.NONE;
            bool bVol = false;
            bool bRam = false;
            if (m_token == ScannerToken.IDENT) {
                if (m_scanner.CompareToken("VOL")) {
                    bVol = true;
                    m_token = m_scanner.NextToken();
                } 
                else if (m_scanner.CompareToken("RAM")) {
                    bRam = true;
                    m_token = m_scanner.NextToken();
                }
            }
            // Only the listed types are taken and consumed; any other identifier leaves Type NONE
            // and stays as the start of the expression.
            if (m_token == ScannerToken.IDENT) {
                sym.Type = m_scanner.GetDataType();
                switch (sym.Type) {
                    case DataType.K: case DataType.F: case DataType.I: case DataType.O: 
                    case DataType.R: case DataType.T: case DataType.C: case DataType.DB: 
                    case DataType.TEXT: case DataType.SEMA: 
                    case DataType.COB: case DataType.XOB: case DataType.FB: case DataType.PB: 
                    case DataType.SB: case DataType.IST: case DataType.ST: case DataType.TR: 
                        m_token = m_scanner.NextToken();
                        break;
                    default:
                        sym.Type = DataType.NONE;
                        break;
                }
            }

			//-------------------------------------------------------
            //    check for subtype of the variable
			//-------------------------------------------------------
            doSubtype(bVol, bRam, ref sym);

			//-------------------------------------------------------
			//	tell the world, that this EQU is really a PEQU -
			//	it was prefixed with PUBL.
			//-------------------------------------------------------
			if (m_hashPUBL != null)
			{
                // The set is case-insensitive, so a PUBL of speed also turns an EQU for Speed into
                // a PEQU; the other EQU forms keep their flag.
                if (m_hashPUBL.Contains(sym.sName) && (sym.Flags & SymDeclFlag.EQU) != 0)
					sym.Flags = (sym.Flags & ~SymDeclFlag.EQU) | SymDeclFlag.PEQU;
			}

            // scan for expression part of the PEQU line
			char cCurrentChar = '\0';
            int start = m_scanner.StartIndex;
            bool bQuote = false;
            bool bAngle = false;
            char cPreviousChar = '\0';

			int i;
            // The expression ends at a newline, at a ';' outside single quotes, or at a ';' right
            // after a tab even inside quotes; inside quotes a '<...>' span may hold a quote
            // character. Example: MSG EQU TEXT 'A;B' ; note gives the expression 'A;B' and the
            // comment "; note".
            for (i = start; i < m_scanner.sLine.Length; i++)
            {
                cCurrentChar = m_scanner.sLine[i];
				if (cCurrentChar == '\n')
					break;

				//-------------------------------------------------------
				//	'blah;blah' or '; comment
				//-------------------------------------------------------
				if (cCurrentChar == ';' && cPreviousChar == '\t')
					break;

                if (bQuote)
                {
                    if (cCurrentChar == '<')
                        bAngle = true;
                    else if (cCurrentChar == '>')
                        bAngle = false;
                    else if (cCurrentChar == '\'' && !bAngle) // '<sundry msg>'
                        bQuote = false;
                }
                else
                {
                    if (cCurrentChar == ';')
                        break;
                    if (cCurrentChar == '\'')
                        bQuote = true;
                }
                cPreviousChar = cCurrentChar;
            }

            m_sb.Length = 0;
            m_sb.Append(m_scanner.sLine, start, i-start);
            LanverexLib.TrimRight(ref m_sb);
            sym.sExpression = m_sb.ToString();
            // Any '[' in the expression marks the symbol as an array.
            if (sym.sExpression.IndexOf('[') >= 0)
                sym.Flags |= SymDeclFlag.ARRAY;

			//-------------------------------------------------------
			//	if sym contains := assignment flag it so that
			//	we can detect invalid calculation post symbols
			//-------------------------------------------------------
			if (sym.sExpression.Contains(":="))
                sym.Flags |= SymDeclFlag.HASFTINIT;

			//-------------------------------------------------------
			//	Arrive at possible inline comment marked by ';'.
			//-------------------------------------------------------
			if (cCurrentChar == ';')
			{
                m_sb.Length = 0;
                m_sb.Append(';');
				i++;

				//-------------------------------------------------------
				//	Process: ';{F}', ';{K}' and ';{I}' comment remarks.
				//-------------------------------------------------------
                int length = m_scanner.sLine.Length - (int)i;
                // A marker right after the ';' sets a flag only when the type fits and is then cut
                // from the comment: V EQU R 12 ;{F} speed gets FLOAT and the comment "; speed".
                // {K} needs type NONE, {I} turns ST into IST; a marker that does not fit stays in
                // the comment text.
                if (length >= 3 && m_scanner.sLine[i] == '{' && m_scanner.sLine[i + 2] == '}') {
                    switch (m_scanner.sLine[i + 1]) {
                        case 'F':
                            if (sym.Type == DataType.R) {
                                sym.Flags |= SymDeclFlag.FLOAT;
                                i += 3;
                            }
                            break;
                        case 'K':
                            if (sym.Type == DataType.NONE) {
                                sym.Flags |= SymDeclFlag.KTYPE;
                                i += 3;
                            }
                            break;
                        case 'I':
                            if (sym.Type == DataType.ST) {
                                sym.Type = DataType.IST;
                                i += 3;
                            }
                            break;
                    }
                }
                m_sb.Append(m_scanner.sLine, i, m_scanner.sLine.Length - i);
                LanverexLib.TrimRight(ref m_sb);
                sym.sComment = m_sb.ToString();
            }
            // The rest of the line is skipped because the character scan above, not the scanner,
            // read it.
            m_scanner.SkipLine();

            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doDB - process DB [size] initial value
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doDB(ref ItemType Type, ref object Item)
        {
            // Parses "DB name [size] v1, v2 ...", where values may run on over several lines as
            // long as each line ends with a comma. Each value is kept as raw right-trimmed text,
            // and a comment right after a value is appended to it.
            DBDef dbdef = new DBDef();
            Item = dbdef;
            Type = ItemType.DBDEF;

            if (!getNameAndSize(ref dbdef.sName, ref dbdef.sSize))
                return false;

            // GetNextItem only calls this when the line holds a '[', but the size must follow the
            // name; without it EXPECTEDSIZE is set.
            if (dbdef.sSize == null)
            {
                m_errorID = BuildError.EXPECTEDSIZE;
                return false;
            }

            // A size that is not a plain integer, such as a symbol, gives -1 and turns off the
            // count check at the end.
            int ArraySize = -1;
            if (dbdef.sSize.Length > 0)
            {
                if (!Int32.TryParse(dbdef.sSize, out ArraySize))
                    ArraySize = -1;
            }

            // A DB with no values leaves sInitValues null.
            if (m_token == ScannerToken.EOL || m_token == ScannerToken.COMMENT)
                return true;

            dbdef.sInitValues = new ArrayList();
            bool bLast = false;
            while (true)
            {
                // startIndex marks where the current value begins in the line, itemCount counts
                // its tokens, and bLast records that the last separator read was a comma.
                int startIndex = m_scanner.StartIndex;
                int itemCount = 0;
                bLast = false;
                while (true)
                {
                    if (m_token == ScannerToken.COMMA)
                    {
                        // The value is the text from startIndex up to the comma, right-trimmed, so
                        // an empty value between two commas is kept as an empty string.
                        bufferDBValue(startIndex);
                        bLast = true;
                        m_token = m_scanner.NextToken();
                        if (m_token == ScannerToken.ERROR || m_token == ScannerToken.FATAL)
                            return false;

						if (m_token == ScannerToken.COMMENT)
						{
							bufferDBComment();
                            dbdef.sInitValues.Add(m_sb.ToString());
                            m_scanner.SkipLine();
							break;
						}
						else
						{
							//-------------------------------------------------------
							//	We want to store the (possibly empty) string value before
							//	the comma token. The scanner did auto-sense the ", ".
							//-------------------------------------------------------
                            dbdef.sInitValues.Add(m_sb.ToString());
							startIndex = m_scanner.StartIndex;
							itemCount = 0;
						}
                    }
                    else if (m_token == ScannerToken.COMMENT)
                    {
                        // A comment after value tokens closes the last value, with the comment
                        // text appended to it.
                        if (!bLast && itemCount > 0)
                        {
                            bufferDBValue(startIndex);
                            bufferDBComment();
                            dbdef.sInitValues.Add(m_sb.ToString());
                        }
                        m_scanner.SkipLine();
                        break;
                    }
                    else if (m_token == ScannerToken.EOL || m_token == ScannerToken.EOF)
                    {
                        if (itemCount > 0)
                        {
                            bufferDBValue(startIndex);
                            dbdef.sInitValues.Add(m_sb.ToString());
                        }
                        break;
                    }
                    else
                    {
                        m_token = m_scanner.NextToken();
                        if (m_token == ScannerToken.ERROR || m_token == ScannerToken.FATAL)
                            return false;
                        bLast = false;
                        itemCount++;
                    }
                }
                // After a line ends: stop at end of file, else look at the next non-blank line.
                if (m_token == ScannerToken.EOF)
                    break;
                bool bInitCheck = (m_token == ScannerToken.COMMENT || m_token == ScannerToken.EOL);
                do
                {
                    m_token = m_scanner.NextToken();
                } while (m_token == ScannerToken.EOL);
                if (m_token == ScannerToken.ERROR  ||  m_token == ScannerToken.FATAL)
                    return false;
                if (bInitCheck)
                {
                    // A ;ENDDB comment or EDB ends the block and is consumed; a reserved word is
                    // put back for the next GetNextItem call; a line that does not follow a
                    // trailing comma is put back too, since only a trailing comma continues the
                    // values.
                    if (m_token == ScannerToken.COMMENT  &&  m_scanner.CompareToken(";ENDDB"))
                    {
                        m_scanner.SkipLine();
                        break;
                    }
                    else if (m_token == ScannerToken.IDENT)
                    {
                        if (m_scanner.CompareToken("EDB"))
                        {
                            m_scanner.SkipLine();
                            break;
                        }
                        else if (isReservedWord())
                        {
                            m_scanner.UngetToken();
                            break;
                        }
                    }
                    if (!bLast)
                    {
                        m_scanner.UngetToken();
                        break;
                    }
                }
            }

            // A trailing comma with nothing after it before the block ended gives
            // UNEXPECTEDENDOFDB. With a numeric size, more values than the size gives
            // TOOMANYINITVALUES: DB Tab [2] 1, 2, 3 has three values for two.
            if (bLast)
            {
                m_errorID = BuildError.UNEXPECTEDENDOFDB;
                return false;
            }

            if (ArraySize >= 0  &&  dbdef.sInitValues.Count > ArraySize)
            {
            	m_errorID = BuildError.TOOMANYINITVALUES;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Puts the line text from startIndex up to the current token's start into m_sb,
        /// right-trimmed; bufferDBComment then appends the current comment token to it.
        /// </summary>
        protected void bufferDBValue(int startIndex)
        {
            int length = m_scanner.StartIndex - startIndex;
            m_sb.Length = 0;
            m_sb.Append(m_scanner.sLine, startIndex, length);
            LanverexLib.TrimRight(ref m_sb);
        }

        protected void bufferDBComment()
        {
            m_sb.Append(m_scanner.sLine, m_scanner.StartIndex, m_scanner.TokenLength);
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doTEXT - process TEXT or ETEXT token
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doTEXT(ref ItemType Type, ref object Item)
        {

            // Parses "TEXT name [size] text..." over one or more lines. Each line's span from its
            // first token is appended right-trimmed and newline-ended. The text ends at ETEXT, at
            // a ;ENDTEXT comment starting a line, at a reserved word, which is put back for the
            // next item, or at end of file; ETEXT, ;ENDTEXT and the reserved word add no text
            // themselves.
            TextDef textdef = new TextDef();
            textdef.sText = String.Empty;
            textdef.CharSet = m_charSet;
            Type = ItemType.TEXTDEF;
            Item = textdef;

            if (!getNameAndSize(ref textdef.sName, ref textdef.sSize))
                return false;

            // Nothing after the size: the definition keeps an empty text.
            if (m_token == ScannerToken.COMMENT  ||  m_token == ScannerToken.EOL  ||  m_token == ScannerToken.EOF)
            {
                m_scanner.SkipLine();
                return true;
            }

            m_sb.Length = 0;

            bool bDone = false;
            bool bExpectingChar = false;
            bool bSkipChar = false;
            bool bReset = true;
            bool bEmptyText = false;
            int textbegin = 0;
            // A first text of "" followed only by a comma, whitespace and optionally a comment
            // starts a text that continues on the next line; bExpectingChar then demands that more
            // text follows.
            if (m_token == ScannerToken.TEXT && m_scanner.CompareToken("\"\""))
            {
                if (m_scanner.PeekChar(0) == ',')
                {
                    int i = 1;
                    char cLook;
                    do
                    {
                        cLook = m_scanner.PeekChar(i++);
                    } while (char.IsWhiteSpace(cLook));

                    if (cLook == ';' || cLook == '\0')
                    {
                        bExpectingChar = true;
                        m_scanner.SkipLine();
                        m_token = m_scanner.NextToken();
                        bSkipChar = true;
                    }
                    else
                        m_scanner.UngetToken();
                }
            }
            else
                m_scanner.UngetToken();

            while (true)
            {
                m_token = m_scanner.NextToken();
                if (m_token == ScannerToken.ERROR || m_token == ScannerToken.FATAL)
                {
                    textdef.sText = m_sb.ToString();
                    return false;
                }
                // textbegin moves to the first token of each new line; bSkipChar is set whenever a
                // line has just been skipped.
                if (bSkipChar || bReset)
                    textbegin = m_scanner.StartIndex;
                bReset = false;
                if (m_token == ScannerToken.COMMA)
                {
                    // A comma leaves the text expecting more; a later ordinary token clears that
                    // expectation.
                    bExpectingChar = true;
                    bSkipChar = false;
                    continue;
                }
                else if (m_token == ScannerToken.COMMENT)
                {
                    if (bSkipChar  &&  m_scanner.CompareToken(";ENDTEXT"))
                    {
                        bDone = true;
                        bEmptyText = true;
                        bExpectingChar = false;
                    }
                    m_scanner.SkipLine();
                    bSkipChar = true;
                }
                else
                {
                	bSkipChar = false;
                    if (m_token == ScannerToken.EOF)
                    {
                        bDone = true;
                    }
                    else if (m_token == ScannerToken.EOL  ||  m_token == ScannerToken.DIRECTIVE)
                    {
                        m_scanner.SkipLine();
                        bSkipChar = true;
                    }
                    else
                    {
                        if (m_token == ScannerToken.IDENT)
                        {
                            if (m_scanner.CompareToken("ETEXT"))
                            {
                                bDone = true;
                                bEmptyText = true;
                                m_scanner.SkipLine();
                                bSkipChar = true;
                                goto Next;
                            }
                            else if (isReservedWord())
                            {
                                m_scanner.UngetToken();
                                bDone = true;
                                bEmptyText = true;
                                goto Next;
                            }
                        }
                        bExpectingChar = false;
                        continue;
                    }
                }

            // Lines ending in a comment, line end or directive arrive here with their text span,
            // which is added unless the text has ended.
            Next:
                if (!bEmptyText  &&  m_scanner.NextIndex > textbegin)
                {
                    m_sb.Append(m_scanner.sLine, textbegin, m_scanner.NextIndex - textbegin);
                    LanverexLib.TrimRight(ref m_sb);
                    m_sb.Append("\n");
                }
                if (bDone)
                    break;
            }
            textdef.sText = m_sb.ToString();
            // Ending while still expecting text after a comma gives UNEXPECTEDENDOFTEXT; ;ENDTEXT
            // clears that expectation, the other endings do not.
            if (bExpectingChar)
            {
                m_errorID = BuildError.UNEXPECTEDENDOFTEXT;
                return false;
            }
            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doPUBL - process PUBL
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doPUBL(bool bPass1)
        {
			// Reads a list of names after PUBL, with commas between names optional. In the first
			// pass each name, prefixed with the open groups, is added to the case-insensitive
			// m_hashPUBL, and a duplicate is ignored through the ArgumentException that
			// Hashtable.Add throws. The list must end at a line end, comment or end of file and
			// not with a comma.
			if (bPass1  &&  m_hashPUBL == null)
				m_hashPUBL = CollectionsUtil.CreateCaseInsensitiveHashtable();
            bool bExpectingIdent = false;
            while (true)
            {
                m_token = m_scanner.NextToken();
                if (m_token == ScannerToken.IDENT)
                {
                    bExpectingIdent = false;
					if (bPass1)
					{
                        // PUBL can have a group prefix as well
                        m_sb.Length = 0;
                        m_sb.Append(m_sbGroupName);
                        m_sb.Append(m_scanner.sLine, m_scanner.StartIndex, m_scanner.TokenLength);
                        try
                        {
                            m_hashPUBL.Add(m_sb.ToString(), null);
                        }
                        catch (ArgumentException)
                        { 
                            // ignore duplicates
                        }
					}
                    m_token = m_scanner.NextToken();
                }

                if (m_token == ScannerToken.COMMA)
                {
                    bExpectingIdent = true;
                }
                else if(m_token == ScannerToken.IDENT) // Check for next symbol without comma as delimiter
                {
                    // Two names without a comma: the second is put back and read again at the top
                    // of the loop.
                    m_scanner.UngetToken();
                    continue;
                }                
                else
                {
                    break;
                }
            }

            if (m_token != ScannerToken.EOL && m_token != ScannerToken.COMMENT && m_token != ScannerToken.EOF)
                return false;

            if (bExpectingIdent)
                return false;

            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doEXTN - process EXTN symbol:type
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doEXTN(ref ItemType Type, ref object Item)
        {
            // Parses "EXTN name [VOL|RAM] [type] [subtype], ..." and gives every name the group
            // prefix. The first symbol is returned directly as EXTN; the others are queued and
            // come out of later GetNextItem calls as SYMBOL items. Example: EXTN A, B F returns A
            // now and queues B with type F.
            if (m_listExtns != null) 
                while (m_listExtns.Count > 0)
                    m_listExtns.RemoveAt(0);

            m_token = m_scanner.NextToken();
            if (m_token != ScannerToken.IDENT)
                return false;

            bool bReturnIt = true;
            while (true)
            {
                if (m_token != ScannerToken.IDENT)
                    return false;

                string sVarName = null;
                m_scanner.GetTokenString(ref sVarName);
                m_token = m_scanner.NextToken();

                // put group prefix into EXTN name
                m_sb.Length = 0;
                m_sb.Append(m_sbGroupName);
                m_sb.Append(sVarName);

                SymDecl sym = new SymDecl();
                sym.sName = m_sb.ToString();
                sym.Flags = SymDeclFlag.EXTN;

                if (bReturnIt)
                {
                    Type = ItemType.EXTN;
                    Item = sym;
                    bReturnIt = false;
                }
                else
                {
                    if (m_listExtns == null)
                        m_listExtns = new List<SymDecl>();
                    m_listExtns.Add(sym);
                }

                bool bVol = false;
                bool bRam = false;

                if (m_token == ScannerToken.IDENT) {
                    if (m_scanner.CompareToken("VOL")) {
                        bVol = true;
                        m_token = m_scanner.NextToken();
                    } 
                    else if (m_scanner.CompareToken("RAM")) {
                        bRam = true;
                        m_token = m_scanner.NextToken();
                    }
                }
                    
                if (m_token == ScannerToken.IDENT) // data type if present
                {
                    sym.Type = m_scanner.GetDataType();
                    // A refused type sets INVALIDDATATYPE and the ERROR flag and is not consumed,
                    // and the recorded error makes the method return false.
                    if (sym.Type == DataType.NONE 
                            || sym.Type == DataType.INVALID 
                            || sym.Type == DataType.CALL
                            || sym.Type == DataType.XOB 
                            || sym.Type == DataType.COB 
							|| sym.Type == DataType.FB
                            || sym.Type == DataType.SB 
                            || sym.Type == DataType.PB) {
                        m_errorID = BuildError.INVALIDDATATYPE;
                        sym.Flags |= SymDeclFlag.ERROR;
                    }
                    else 
                        m_token = m_scanner.NextToken();

                    doSubtype(bVol, bRam, ref sym);
                }

                // Pending $ATTR data goes to the first symbol of the list only, because
                // assignAttributes clears it.
                assignAttributes(ref sym);

                // A comment ends the list and belongs to the symbol before it.
                if (m_token == ScannerToken.COMMENT)
                {
                    m_scanner.GetTokenString(ref sym.sComment);
                    m_token = m_scanner.NextToken();
                    break;
                }
                else if (m_token == ScannerToken.COMMA)
                {
                    m_token = m_scanner.NextToken();
                    continue;
                }
                else
                {
                    break;
                }
            }
            return (m_token == ScannerToken.EOL || m_token == ScannerToken.EOF) && m_errorID == BuildError.NONE;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // doAttr - look for $ATTR TAGS = ... or $ATTTR INFO = ...
        /////////////////////////////////////////////////////////////////////////////////
        protected bool doAttr()
        {
            // Dispatches $ATTR TAGS and $ATTR INFO; any other $ATTR line keeps its text from the
            // current token to the line end as a raw attribute line, so $ATTR EDIT x stores "EDIT
            // x".
            m_token = m_scanner.NextToken();
            if (m_token == ScannerToken.IDENT)
            {
                if (m_scanner.CompareToken("TAGS"))
                    return doAttrTags();
                else if (m_scanner.CompareToken("INFO"))
                    return doAttrInfo();
            }
            storeAttribute(m_scanner.StartIndex);
            return true;
        }


        /////////////////////////////////////////////////////////////////////////////////
        // assignAttributes
        /////////////////////////////////////////////////////////////////////////////////
        protected void assignAttributes(ref SymDecl sym)
        {
            // Moves all pending $ATTR data onto the symbol and clears it, so each batch of $ATTR
            // lines goes to a single declaration.
            if (m_attrInfoFlags != 0)
                sym.Flags |= m_attrInfoFlags;

            if (m_nAttrs > 0)
            {
                sym.Flags |= SymDeclFlag.HASATTR;
                sym.nAttributes = m_nAttrs;
                sym.sAttributes = m_sbAttrs.ToString();
            }

            if (m_nTags > 0)
            {
                sym.Flags |= SymDeclFlag.HASTAGS;
                sym.nTagNames = m_nTags;
                sym.sTagNames = m_sbTags.ToString();
            }

            resetAttributes();
        }

        /////////////////////////////////////////////////////////////////////////////////
        // resetAttributes
        /////////////////////////////////////////////////////////////////////////////////
        protected void resetAttributes()
        {
            // Clears the counts, buffers and info flags but keeps the buffers allocated for reuse.
            m_nAttrs = 0;
            if (m_sbAttrs != null)
                m_sbAttrs.Length = 0;

            m_nTags = 0;
            if (m_sbTags != null)
                m_sbTags.Length = 0;

			m_attrInfoFlags = (SymReader.SymDeclFlag)0;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // doAttr - store attribute string
        /////////////////////////////////////////////////////////////////////////////////
        protected void storeAttribute(int nextChar)
        {
            // Successive raw attribute lines are joined by newlines and counted: $ATTR EDIT x then
            // $ATTR y give "EDIT x\ny" with m_nAttrs 2. The line is then skipped.
            if (m_sbAttrs == null)
                m_sbAttrs = new StringBuilder(128);
            // separate multiple lines with \n so we can expand them later.
            if (m_nAttrs > 0)
                m_sbAttrs.Append("\n");
            m_nAttrs++;
            m_sbAttrs.Append(m_scanner.sLine, nextChar, m_scanner.sLine.Length - nextChar);
            LanverexLib.TrimRight(ref m_sbAttrs);
            m_scanner.SkipLine();
        }



        /////////////////////////////////////////////////////////////////////////////////
        // doAttrTags - process $ATTR TAGS = ...
        /////////////////////////////////////////////////////////////////////////////////
        protected bool doAttrTags()
        {
            // Requires "=" and a comma-separated list of tag names, which are appended
            // tab-separated to the pending tags, so several TAGS lines add up: $ATTR TAGS = A, B
            // gives "A\tB" and m_nTags 2. A trailing comma, or anything but a line end or comment
            // after the list, makes it fail.
            m_token = m_scanner.NextToken();
            if (m_token != ScannerToken.EQUALS)
                return false;

            if (m_sbTags == null)
                m_sbTags = new StringBuilder(MAXSYMBOLLEN);

            string sTagName = null;
            bool bExpectingTag = false;

            while (true)
            {
                m_token = m_scanner.NextToken();
                if (m_token == ScannerToken.IDENT)
                {
                    bExpectingTag = false;

                    m_scanner.GetTokenString(ref sTagName);

                    if (m_sbTags.Length > 0)
                        m_sbTags.Append("\t");
                    m_sbTags.Append(m_scanner.sLine, m_scanner.StartIndex, m_scanner.TokenLength);
                    m_nTags++;                    
                    m_token = m_scanner.NextToken();
                }
                if (m_token == ScannerToken.COMMA)
                {
                    bExpectingTag = true;
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (m_token != ScannerToken.EOL  &&  m_token != ScannerToken.COMMENT)
                return false;
            if (bExpectingTag)
                return false;

            return true;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // doAttrInfo - 
        /////////////////////////////////////////////////////////////////////////////////
        protected bool doAttrInfo()
        {
			// Each INFO line replaces earlier INFO flags. The values after '=' must be FLOAT, K or
			// IST, separated by commas, mapping to the FLOAT, KTYPE and IST flags; any other word,
			// a missing '=' or a stray token makes it fail.
			m_attrInfoFlags = (SymReader.SymDeclFlag)0;

            int lastToken = m_scanner.StartIndex;

            m_token = m_scanner.NextToken();
            if (m_token != ScannerToken.EQUALS)
                return false;

            while (true)
            {
                m_token = m_scanner.NextToken();
                if (m_token != ScannerToken.IDENT)
                    return false;
                if (m_scanner.CompareToken("FLOAT"))
                    m_attrInfoFlags |= SymDeclFlag.FLOAT;
                else if (m_scanner.CompareToken("K"))
                    m_attrInfoFlags |= SymDeclFlag.KTYPE;
                else if (m_scanner.CompareToken("IST"))
                    m_attrInfoFlags |= SymDeclFlag.IST;
                else
                    return false;
                m_token = m_scanner.NextToken();
                if (m_token == ScannerToken.EOL)
                    break;
                if (m_token == ScannerToken.COMMENT)
                    break;
                if (m_token != ScannerToken.COMMA)
                    return false;
            }

            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doDirective
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doDirective(ref ItemType Type, ref object Item)
        {
            // Keeps the directive name in upper case, its parameters as the raw text from the end
            // of the name up to the comment or line end, right-trimmed, and the comment if
            // present; the rest of the line is then skipped. Always returns true.
            Type = ItemType.DIRECTIVE;
            Directive dir = new Directive();
            Item = dir;
            m_scanner.GetTokenStringUpper(ref dir.sDirective);
            int paramstart = m_scanner.NextIndex;
            do
            {
                m_token = m_scanner.NextToken();
            } while (m_token != ScannerToken.EOF && m_token != ScannerToken.EOL 
                        && m_token != ScannerToken.COMMENT && m_token != ScannerToken.FATAL
                        && m_token != ScannerToken.ERROR);
            int length = m_scanner.StartIndex - paramstart;
            m_sb.Length = 0;
            m_sb.Append(m_scanner.sLine, paramstart, length);
            LanverexLib.TrimRight(ref m_sb);
            dir.sParams = m_sb.ToString();
            if (m_token == ScannerToken.COMMENT)
                m_scanner.GetTokenString(ref dir.sComment);
            m_scanner.SkipLine();
            return true;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // isBlock - does the line specify a macro block ?
        ///////////////////////////////////////////////////////////////////////////////
        protected bool isBlock()
        {
            // Sorts the current identifier by length and then by keyword into an opening type (FB,
            // PB, ST, TR, SB, COB, XOB, IST, DBX) or a closing one (EFB, EPB, EST, ETR, ESB, ECOB,
            // EXOB, EDBX). Only FB and PB are tested against use as a macro argument.
            m_beginBlockType = DataType.NONE;
            m_endBlockType = DataType.NONE;

            int length = m_scanner.TokenLength;
            if (length == 2)
            {
                if (m_scanner.CompareToken("FB"))
                {
                    if (isMacroParameter())
                        return false;
                    m_beginBlockType = DataType.FB;
                    return true;
                }
                else if (m_scanner.CompareToken("PB"))
                {
                    if (isMacroParameter())
                        return false;
                    m_beginBlockType = DataType.PB;
                    return true;
                }
                else if (m_scanner.CompareToken("ST"))
                {
                    m_beginBlockType = DataType.ST;
                    return true;
                }
                else if (m_scanner.CompareToken("TR"))
                {
                    m_beginBlockType = DataType.TR;
                    return true;
                }
                else if (m_scanner.CompareToken("SB"))
                {
                    m_beginBlockType = DataType.SB;
                    return true;
                }
                return false;
            }
            if (length == 3)
            {
                if (m_scanner.CompareToken("EFB"))
                {
                    m_endBlockType = DataType.FB;
                    return true;
                }
                else if (m_scanner.CompareToken("EPB"))
                {
                    m_endBlockType = DataType.PB;
                    return true;
                }
                else if (m_scanner.CompareToken("EST"))
                {
                    // EST closes either ST or IST, depending on which is open, since no separate
                    // end keyword for IST is tested.
                    m_endBlockType = (m_blockType == DataType.IST) ? DataType.IST : DataType.ST;
                    return true;
                }
                else if (m_scanner.CompareToken("ETR"))
                {
                    m_endBlockType = DataType.TR;
                    return true;
                }
                else if (m_scanner.CompareToken("COB"))
                {
                    m_beginBlockType = DataType.COB;
                    return true;
                }
                else if (m_scanner.CompareToken("XOB"))
                {
                    m_beginBlockType = DataType.XOB;
                    return true;
                }
                else if (m_scanner.CompareToken("ESB"))
                {
                    m_endBlockType = DataType.SB;
                    return true;
                }
                else if (m_scanner.CompareToken("IST"))
                {
                    m_beginBlockType = DataType.IST;
                    return true;
                }
                else if (m_scanner.CompareToken("DBX"))
                {
                    m_beginBlockType = DataType.DBX;
                    return true;
                }
                return false;
            }
            if (length == 4)
            {
                if (m_scanner.CompareToken("ECOB"))
                {
                    m_endBlockType = DataType.COB;
                    return true;
                }
                else if (m_scanner.CompareToken("EXOB"))
                {
                    m_endBlockType = DataType.XOB;
                    return true;
                }
                else if (m_scanner.CompareToken("EDBX"))
                {
                    m_endBlockType = DataType.DBX;
                    return true;
                }
                return false;
            }
            return false;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // isMacroParameter - is token followed by a comma?
        ///////////////////////////////////////////////////////////////////////////////
        protected bool isMacroParameter()
        {
            // Looks ahead character by character from the scanner's position: a ',' or ')' before
            // any '[', ']', '"', ';' or '\0' means the keyword is a macro argument. Example: FB, x
            // returns true; FB Motor [3] stops at '[' and returns false.
            int index = 0;
            while (true)
            {
                char c = m_scanner.PeekChar(index);
                if (c == '[' || c == '"' || c == ']' || c == '\0' || c == ';')
                    break;
                if (c == ',' || c == ')')
                    return true;
                index++;
            }
            return false;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doBlock
        ///////////////////////////////////////////////////////////////////////////////
        protected bool doBlock(ref ItemType Type, ref object Item)
        {
            // Handles opening and closing lines using the types isBlock just set. Errors are
            // recorded but the block state is still updated, so later lines see the new state.
            bool bSuccess = true;
            BlockDef blockdef = new BlockDef();
            Item = blockdef;

            blockdef.sLine = m_scanner.sLine;

            if (m_beginBlockType != DataType.NONE)
            {
                Type = ItemType.BLOCKDEF;

                // ST, TR and IST may open inside an SB; any other opening while a block is open
                // reports MISSINGENDOFBLOCK naming the open block, and the new block replaces it.
                bool bInsideSB = (m_beginBlockType == DataType.ST
                                || m_beginBlockType == DataType.TR || m_beginBlockType == DataType.IST);
                m_bNestedInSB = (m_blockType == DataType.SB && bInsideSB) ? true : false;
                if (m_blockType != DataType.NONE && !m_bNestedInSB)
                {
                    m_errorID = BuildError.MISSINGENDOFBLOCK;	
                    m_sErrorInfo = string.Format("{0} {1}", Utils.GetDataTypeString(m_blockType), m_sBlockName);
                    bSuccess = false;
                }

                m_blockType = m_beginBlockType;
                blockdef.Type = m_beginBlockType;
                
                m_token = m_scanner.NextToken();
                // The block name is read with the group prefix applied.
                if (!getExpression(ref m_sBlockName, false, true))
                    bSuccess = false;
                
                blockdef.sName = m_sBlockName;

                // The SB name is saved so it can be restored when an inner ST, TR or IST closes.
                if (m_blockType == DataType.SB)
                    m_sSBName = m_sBlockName;

                if (m_token == ScannerToken.COMMENT)
                {
                    m_scanner.GetTokenString(ref blockdef.sComment);
                    m_token = m_scanner.NextToken();
                }
            }
            if (m_endBlockType != DataType.NONE)
            {
                Type = ItemType.ENDBLOCKDEF;
                // A closing keyword with no open block gives UNEXPECTEDENDOFBLOCK, and one of the
                // wrong kind gives WRONGENDOFBLOCK naming the open block.
                if (m_blockType == DataType.NONE)
                {
					m_errorID = BuildError.UNEXPECTEDENDOFBLOCK;					
                    bSuccess = false;
                }
                else if (m_blockType != m_endBlockType)
                {
                    m_errorID = BuildError.WRONGENDOFBLOCK;
                    m_sErrorInfo = string.Format("{0} {1}", 
                        Utils.GetDataTypeString(m_blockType), m_sBlockName);
                    bSuccess = false;
                }
                blockdef.Type = m_endBlockType;
                blockdef.sName = m_sBlockName;

                bool bInsideSB = (m_endBlockType == DataType.ST
                                || m_endBlockType == DataType.TR || m_endBlockType == DataType.IST);
                // Example: SB S1, ST A, EST, ESB. ST sets the nested flag; EST restores SB and S1;
                // ESB is not an inner type, so it closes everything and clears the flag.
                if (bInsideSB && m_bNestedInSB)
                {
                    m_blockType = DataType.SB;
                    m_sBlockName = m_sSBName;
                }
                else
                {
                    m_blockType = DataType.NONE;
                    m_sBlockName = null;
                    m_bNestedInSB = false;
                }
            }
            return bSuccess;
        }

        ///////////////////////////////////////////////////////////////////////////////
        // doCodeLine
        ///////////////////////////////////////////////////////////////////////////////
        protected void doCodeLine(ref ItemType Type, ref object Item)
        {
            // Returns the whole current line, trailing whitespace removed, as a CODELINE. Unless
            // the current token already ends the line, the rest of the line is skipped and the
            // next token is read into m_token.
            Type = ItemType.CODELINE;
            Item = m_scanner.sLine.TrimEnd();
            switch (m_token)
            {
                case ScannerToken.EOL:
                case ScannerToken.EOF:
                case ScannerToken.FATAL:
                    break;
                default:
                    m_scanner.SkipLine();
                    m_token = m_scanner.NextToken();
                    break;
            }
        }
    }
}
