/*
 * Tokenizes source text one line at a time for the build. One of the Start...Scan methods picks
 * the source: a string, a byte stream, a delegate returning lines, or a file. NextLine then reads
 * from that source. Files sit on a stack, so DoInclude pushes a new file, and reaching its end
 * pops back to the parent with ENDINCLUDE. NextToken classifies the text at the cursor and leaves
 * the token span in StartIndex and NextIndex and any constant in Value and ValueUnits. Callers
 * read these through GetTokenString, CompareToken or GetDataType before the next call. Failures
 * come back as ERROR or FATAL with ErrorID, ErrorIndex and sErrorInfo set.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace ElveRo.PG5.Build
	{
	/// <summary>
	/// Each instance holds a single cursor over a single current line (m_sLine with m_startIndex,
	/// m_nextIndex and m_ch), so tokens must be consumed in order, and UngetToken can push back
	/// only the last token.
	/// </summary>
	public class Scanner
		{
		/// <summary>
		/// Open source files, with the main file at the bottom. It stays null until the first
		/// StartFileScan, which is how LineNumber and MainFileLineNumber tell a file scan from
		/// string, stream and delegate scans.
		/// </summary>
		protected Stack<SrcFile>  m_srcFileStack;

		/// <summary>
		/// Character at m_nextIndex as last loaded by SkipWhite or NextChar. incIndex moves the
		/// index without updating it, so after incIndex this can lag behind the index.
		/// </summary>
		public char m_ch;
		protected bool m_bPopFile;
		/// <summary>
		/// Nesting depth of skip blocks. DoSkip raises it and DoEndSkip lowers it; while it is
		/// above zero, nextToken turns every line into COMMENT except the $SKIP and $ENDSKIP
		/// directives.
		/// </summary>
		protected int m_inSkip = 0;
		protected int m_inComment = 0;
		/// <summary>
		/// When true, the next nextToken call fetches a new line before scanning. init and an EOL
		/// set it; NextLine and a single-line StartStringScan clear it.
		/// </summary>
		protected bool m_bReadNextLine = true;
		protected bool m_bStringScan = false;
		protected string m_sString = null;
		/// <summary>
		/// Read position in m_sString; NextLine leaves it just past the '\n' of the line it
		/// returned.
		/// </summary>
		protected int m_iStringPos = 0;
		protected bool m_bStreamScan = false;
		/// <summary>
		/// Reused buffer in which NextLine assembles a stream line byte by byte.
		/// </summary>
		protected StringBuilder m_sb = null;
		protected Stream m_stream = null;
		protected bool m_bDelegateScan = false;
		public delegate string GetNextLineDelegate ();
		/// <summary>
		/// Called by NextLine in delegate mode; returning null ends the scan with EOF.
		/// </summary>
		protected GetNextLineDelegate m_getNextLineDelegate = null;

		/// <summary>
		/// Counts constructed Scanner objects across all instances; nothing here decreases it.
		/// </summary>
		protected static int m_iInstanceCount = 0;

		/// <summary>
		/// True until NextToken returns the first token of the current line, whatever its kind. A
		/// '$' directive and a 'name:' label are only recognized while it holds.
		/// </summary>
		protected bool m_bFirstToken = true;
		/// <summary>
		/// Set by UngetToken so that the next NextToken returns m_curToken again instead of
		/// scanning. NextToken, SkipLine and init clear it.
		/// </summary>
		protected bool m_bGotToken = false;
		/// <summary>
		/// Directory of the first file pushed on an empty stack. FindFilePath looks there before it
		/// tries the search directories.
		/// </summary>
		protected string m_sFirstDir = null;

		protected StringCollection m_searchDirs = null;

		public bool IsFirstTokenOnLine { get { return m_bFirstToken; } } 
		public bool GotToken { get { return m_bGotToken; } } 
		public StringCollection SearchDirs { get { return m_searchDirs; } }
		/// <summary>
		/// Counts every open file, the main file included, so 1 means no include is active.
		/// </summary>
		public int IncludeFileDepth { get { if (m_srcFileStack != null) return m_srcFileStack.Count; return 0; } }

		/// <summary>
		/// Line of the innermost open file. In string, stream and delegate modes, where the stack
		/// is null, it is the running count of lines read.
		/// </summary>
		public int LineNumber { get {
				if (m_srcFileStack == null)
					return m_totalLines;
				if (m_srcFileStack.Count == 0)
					return 0;
				SrcFile  t = m_srcFileStack.Peek();
				return t.m_lineNumber;
				} }
		public int MainFileLineNumber { get {
				if (m_srcFileStack == null)
					return m_totalLines;
				// A stack enumerates from the top, so the last file it gives is the main one.
				int lineNumber = 0;
				foreach (SrcFile sf in m_srcFileStack)
					lineNumber = sf.m_lineNumber;
				return lineNumber;
			} }
		public long FilePosition { get {
				if (m_srcFileStack.Count == 0)
					return 0;
				SrcFile  t = m_srcFileStack.Peek();
				return t.m_filePosition;
				} }
		public string FilePath { get { if (m_srcFileStack.Count == 0) return null;
				SrcFile  t = m_srcFileStack.Peek();
				return t.m_sFilePath; } }

		public string sLine { get { return m_sLine; } }

		protected string m_sLine = null;
		public ScannerToken CurrentToken { get { return m_curToken; } }
		public int StartIndex { get { return m_startIndex; } }
		public int NextIndex {
			get {
				return m_nextIndex;
				}
			}
		public int ErrorIndex {
			get {
				return m_errorIndex;
				}
			}
		public BuildError ErrorID {
			get {
				return m_errorID;
				}
			}
		public string sErrorInfo {
			get {
				return m_sErrorInfo;
				}
			}
		public int TotalLines {
			get {
				return m_totalLines;
				}
			}
		public DataUnits ValueUnits {
			get {
				return m_units;
				}
			}
		/// <summary>
		/// Numeric result of the last value token: the integer, the packed characters of a CHAR,
		/// the time count, or the number the FFP or IEEE conversion produced.
		/// </summary>
		public uint Value {
			get {
				return m_value;
				}
			}
		/// <summary>
		/// Length of the current token, which NextToken takes from the span. For COMMENT it is the
		/// length nextToken set, with trailing whitespace excluded.
		/// </summary>
		public int TokenLength {
			get {
				return m_tokenLength;
				}
			}
		public ScanCtrl ScanControl {
			get {
				return m_scanControl;
				}
			set {
				m_scanControl = value;
				}
			}
		public enum ScanCtrl { NONE = 0, TEXT, CSF, NOCOMMENTS };
		/// <summary>
		/// No source is active after construction, so one of the Start...Scan methods must be
		/// called before NextToken.
		/// </summary>
		public Scanner ()
			{
			init ();
			m_srcFileStack = null;
			m_scanControl = ScanCtrl.NONE;
			m_inSkip = 0;
			m_inComment = 0;
			m_totalLines = 0;
			m_sFirstDir = null;
			m_searchDirs = null;
			m_sb = null;
			m_iInstanceCount++;
			}
		/// <summary>
		/// Resets the per-scan state and clears every mode flag, so starting a new scan switches
		/// mode. It leaves the file stack, search dirs, first directory, scan control, skip and
		/// comment depth and line total alone; callers reset those themselves where needed.
		/// </summary>
		protected void init ()
			{
			m_sLine = null;
			m_sString = null;
			m_iStringPos = 0;
			m_curToken = ScannerToken.NONE;
			m_startIndex = 0;
			m_nextIndex = 0;
			m_errorIndex = 0;
			m_ch = '\0';
			m_errorID = BuildError.NONE;
			m_sErrorInfo = null;
			m_bGotToken = false;
			m_bPopFile = false;
			m_value = 0;
			m_units = DataUnits.NONE;
			m_bStringScan = false;
			m_bFirstToken = true;
			m_bReadNextLine = true;
			m_tokenLength = 0;
			m_bStreamScan = false;
			m_stream = null;
			m_bDelegateScan = false;
			m_getNextLineDelegate = null;
			m_encoder = null;
			m_byte = null;
			}
		~Scanner ()
			{
			}
		/// <summary>
		/// Keeps a reference to the caller's collection, so later changes made by either side are
		/// shared.
		/// </summary>
		public void SetSearchDirs (StringCollection SearchDirs)
			{
			m_searchDirs = SearchDirs;
			}
		/// <summary>
		/// Appends to the current collection, creating one if none was set.
		/// </summary>
		public void SetSearchDirs (string[] SearchDirs)
			{
			if (m_searchDirs == null)
				m_searchDirs = new StringCollection ();
			m_searchDirs.AddRange (SearchDirs);
			}
		/// <summary>
		/// A string without '\n' becomes the current line at once, and m_sString is left empty, so
		/// the following NextLine reports EOF. Otherwise NextLine cuts lines at each '\n'. A null
		/// string is scanned as empty.
		/// </summary>
		public bool StartStringScan (string str)
			{
			init ();
			if (str == null)
				str = string.Empty;
			m_bStringScan = true;
			if (str.Contains ("\n"))
				m_sString =  str;
			else
				{
				m_sLine = str;
				m_bReadNextLine = false;
				m_sString = string.Empty;
				}
			m_inSkip = 0;
			m_inComment = 0;
			m_totalLines = 0;
			m_bFirstToken = true;
			return true;
			}
		/// <summary>
		/// NextLine reads the stream byte by byte. False is returned for a null stream, although
		/// stream mode has already been set.
		/// </summary>
		public bool StartStreamScan (Stream stream)
			{
			init ();
			m_bStreamScan = true;
			m_stream = stream;
			m_inSkip = 0;
			m_inComment = 0;
			m_totalLines = 0;
			if (m_sb == null)
				m_sb = new StringBuilder (1024 * 2);
			// convertToChar decodes each byte on its own through this encoding, so a multi-byte
			// sequence is never decoded as one character.
			m_encoder = Encoding.GetEncoding (0);
			m_byte = new byte [1];
			if (stream == null)
				return false;
			return true;
			}
		private char convertToChar (int ch)
			{
			m_byte [0] = (byte)ch;
			return m_encoder.GetChars (m_byte)[0];
			}
		/// <summary>
		/// Also used for includes. The path is made absolute against the current directory and
		/// pushed on the stack; its directory becomes m_sFirstDir only when the stack was empty.
		/// Skip and comment depth and the line total restart at zero on every call. If the file
		/// fails to open, nothing is pushed, and ErrorID and sErrorInfo describe the failure.
		/// </summary>
		public bool StartFileScan (string sFilePath)
			{
			init ();
			m_inSkip = 0;
			m_inComment = 0;
			m_totalLines = 0;
			sFilePath = LanverexLib.GetFullPath(Directory.GetCurrentDirectory(), sFilePath);
			if (m_srcFileStack == null)
				m_srcFileStack = new Stack<SrcFile> ();
			if (m_srcFileStack.Count == 0)
				m_sFirstDir = Path.GetDirectoryName (sFilePath);
			SrcFile  t = new SrcFile ();
			BuildError  err = t.Open (sFilePath);
			if (err != BuildError.NONE)
				{
				m_sErrorInfo = sFilePath;
				m_errorID = err;
				return false;
				}
			m_srcFileStack.Push (t);
			return true;
			}
		/// <summary>
		/// Closes and pops the innermost file, returning true only when an outer file remains. Its
		/// init call sets m_bReadNextLine again, so the next token comes from the parent's next
		/// line.
		/// </summary>
		public bool EndFileScan ()
			{    
			init ();
			if (m_srcFileStack == null || m_srcFileStack.Count == 0)
				return false;
			SrcFile  t = m_srcFileStack.Pop ();
			t.Close ();
			if (m_srcFileStack.Count > 0)
				return true;
			return false;
			}
		public bool StartDelegateScan (GetNextLineDelegate GetNextLine)
			{
			init ();
			m_inSkip = 0;
			m_inComment = 0;
			m_totalLines = 0;
			m_bDelegateScan = true;
			m_getNextLineDelegate = GetNextLine;
			return true;
			}
		/// <summary>
		/// Returns the text from m_startIndex to m_nextIndex with trailing whitespace trimmed; for
		/// example, a ';' comment ending in spaces comes back without them. Returns false and an
		/// empty string when there is no token or the span is empty.
		/// </summary>
		public bool GetTokenString (ref string sTokenString)
			{
			if (m_curToken == ScannerToken.NONE || m_startIndex >= m_nextIndex)
				{
				sTokenString = string.Empty;
				return false;
				}
			int  endIx = m_nextIndex;
			while (endIx > 0 && char.IsWhiteSpace (m_sLine[endIx - 1]))
				endIx--;
			sTokenString = m_sLine.Substring (m_startIndex, endIx - m_startIndex);
			return true;
			}
		public bool GetTokenStringUpper (ref string sTokenString)
			{
			if (!GetTokenString (ref sTokenString))
				return false;
			sTokenString = sTokenString.ToUpper ();
			return true;
			}
		/// <summary>
		/// Same span as GetTokenString, appended to sb without building a separate string.
		/// </summary>
		public bool AppendTokenString (ref StringBuilder sb)
			{
			if (m_curToken == ScannerToken.NONE || m_startIndex >= m_nextIndex)
				return false;
			int  endIx = m_nextIndex;
			while (endIx > 0 && char.IsWhiteSpace (m_sLine[endIx - 1]))
				endIx--;
			sb.Append (m_sLine, m_startIndex, endIx - m_startIndex);
			return true;
			}
		/// <summary>
		/// Matches only when the lengths are equal, then checks case-insensitively that str occurs
		/// at m_startIndex. So "cob" matches the token COB but not COBX.
		/// </summary>
		public bool CompareToken (string str)
			{
			if (m_curToken == ScannerToken.NONE || m_tokenLength == 0)
				return false;
			if (str.Length != m_tokenLength)
				return false;
			return m_sLine.IndexOf (str, m_startIndex, StringComparison.OrdinalIgnoreCase) == m_startIndex;
			}
		/// <summary>
		/// True when str, ignoring case, begins at m_startIndex. The length test rejects a str
		/// longer than the rest of the line.
		/// </summary>
		protected bool tokenStartsWith (string str)
			{
			return m_startIndex + str.Length <= m_sLine.Length && m_sLine.IndexOf (str, m_startIndex, StringComparison.OrdinalIgnoreCase) == m_startIndex;
			}
		/// <summary>
		/// Advances m_nextIndex over whitespace and Ctrl-Z (0x1A) and leaves m_ch on the first
		/// other character, returning true. False means the line ran out.
		/// </summary>
		public bool SkipWhite ()
			{
			if (m_sLine == null)
				return false;
			while (m_nextIndex < m_sLine.Length)
				{
				m_ch = m_sLine[m_nextIndex];
				if (!char.IsWhiteSpace (m_ch) && m_ch != 0x00001A)
					return true;
				m_nextIndex++;
				}
			return false;
			}
		/// <summary>
		/// Moves one character forward and loads m_ch. Once m_nextIndex reaches the line end it
		/// returns false with m_ch set to '\0', leaving m_nextIndex equal to the length.
		/// </summary>
		public bool NextChar ()
			{
			if (m_sLine == null)
				{
				m_ch = '\0';
				return false;
				}
			if (m_nextIndex >= m_sLine.Length)
				{
				m_ch = '\0';
				return false;
				}
			if (++m_nextIndex == m_sLine.Length)
				{
				m_ch = '\0';
				return false;
				}
			else
				{
				m_ch = m_sLine [m_nextIndex];
				return true;
				}
			}
		/// <summary>
		/// Jumps to the line end so that the next nextToken returns EOL, and drops any ungotten
		/// token.
		/// </summary>
		public void SkipLine ()
			{
			if (m_sLine == null)
				return;
			// Tokenizer line only so throw away any characters we don't need
			m_bGotToken = false;
			m_nextIndex = m_sLine.Length;
			}
		public void SkipToken ()
			{
			if (m_sLine == null)
				return;
			SkipWhite ();
			m_startIndex = m_nextIndex;
			}
		/// <summary>
		/// Returns the character lookAhead places past m_nextIndex, where 0 is the current one, or
		/// '\0' past the end of the line.
		/// </summary>
		public char PeekChar (int lookAhead)
			{
			if (m_sLine == null)
				return '\0';
			int  chIndex = m_nextIndex + lookAhead;
			if (chIndex >= m_sLine.Length)
				return '\0';
			return m_sLine [chIndex];
			}
		/// <summary>
		/// Returns the next word of letters, digits, '_' and '.' after any whitespace, without
		/// moving the scan position. The whitespace loop stops at the line end because PeekChar
		/// returns '\0' there, which is not whitespace.
		/// </summary>
		public string PeekIdent ()
			{
			if (m_sLine == null)
				return string.Empty;
			char  ch = '\0';
			int  lookAhead = 0;
			for (;;)
				{
				ch = PeekChar (lookAhead);
				if (!char.IsWhiteSpace (ch))
					break;
				lookAhead++;
				}
			int  pos = lookAhead;
			for (;;)
				{
				ch = PeekChar (pos);
				if (!char.IsLetterOrDigit (ch) && ch != '_' && ch != '.')
					break;
				pos++;
				}
			int  len = pos - lookAhead;
			if (len == 0)
				return string.Empty;
			return sLine.Substring (lookAhead + m_nextIndex, len);
			}
		/// <summary>
		/// Reads either a quoted name up to the closing quote, leaving m_nextIndex after that
		/// quote, or a bare name up to whitespace or the end of the line. For example, "my
		/// file.src" in quotes gives my file.src. ErrorIndex marks where the name starts.
		/// </summary>
		public bool ParseFileName (out string sFileName)
			{
			sFileName = null;
			m_errorIndex = m_nextIndex;
			if (!SkipWhite ())
				{
				m_errorID = BuildError.MISSINGFILENAME;
				return false;
				}
			m_errorIndex = m_nextIndex;
			if (m_ch == '"')
				{
				int  sIndex = m_nextIndex + 1;
				do
					{
					if (!NextChar ())
						{
						m_errorID = BuildError.MISSINGCLOSINGQUOTE;
						return false;
						}
					}
				while (m_ch != '"');
				sFileName = m_sLine.Substring (sIndex, m_nextIndex - sIndex);
				m_nextIndex++;
				}
			else
				{
				int  sIndex = m_nextIndex;
				while (NextChar ())   // Allow path to be terminated by EOL
					{
					if (char.IsWhiteSpace (m_ch))
						break;
					}
				sFileName = m_sLine.Substring (sIndex, m_nextIndex - sIndex);
				}
			if (!LanverexLib.IsValidPath (sFileName, false))
				{
				m_sErrorInfo = sFileName;
				m_errorID = BuildError.INVALIDPATH;
				return false;
				}
			return true;
			}
		/// <summary>
		/// A parsed name that cannot be found is reported as CANTOPENFILE, with the name in
		/// sErrorInfo.
		/// </summary>
		public bool ParseFileNameAndFind (out string sFilePath)
			{
			sFilePath = null;
			string  fileName = null;
			if (!ParseFileName (out fileName))
				return false;
			if (!FindFilePath (fileName, out sFilePath))
				{
				m_sErrorInfo = fileName;
				m_errorID = BuildError.CANTOPENFILE;
				return false;
				}
			return true;
			}
		/// <summary>
		/// Tries the main file's directory first, then each search directory in order, and takes
		/// the first file that exists. On failure sFullPath is the bare name and false is returned.
		/// </summary>
		public bool FindFilePath (string sFileName, out string sFullPath)
			{
			string  s = LanverexLib.GetFullPath (m_sFirstDir, sFileName);
			if (File.Exists (s))
				{
				sFullPath = s;
				return true;
				}
			if (m_searchDirs != null)
				{
				foreach (string sdir in m_searchDirs)
					{
					s = LanverexLib.GetFullPath (sdir, sFileName);
					if (File.Exists (s))
						{
						sFullPath = s;
						return true;
						}
					}
				}
			sFullPath = sFileName;
			return false;
			}
		/// <summary>
		/// After the file name, the rest of the line must be empty or a ';' or '//' comment;
		/// otherwise the result is SYNTAX. A path matching, ignoring case, any file already on the
		/// stack is refused as RECURSIVEINCLUDE. Otherwise the file is pushed, and the next token
		/// comes from its first line.
		/// </summary>
		public bool DoInclude ()
			{
			string  sFilePath = null;
			if (!ParseFileNameAndFind (out sFilePath))
				{
				if (m_errorID == BuildError.CANTOPENFILE)
					m_errorID = BuildError.CANTOPENINCLUDEFILE;
				return false;
				}
			switch (nextToken ())
				{
				case ScannerToken.EOL:
				case ScannerToken.COMMENT:
					string  newFilePath = sFilePath.ToUpper ();
					foreach (SrcFile sf in m_srcFileStack)
					{
					if (newFilePath == sf.m_sFilePath.ToUpper())
					{
						m_sErrorInfo = sFilePath;
						m_errorID = BuildError.RECURSIVEINCLUDE;
						return false;
						}
					}
					return StartFileScan (sFilePath);
				default:
					m_errorID = BuildError.SYNTAX;
					return false;
				}
			}
		public bool IsInSkip () { return m_inSkip != 0; }
		public void DoSkip () { m_inSkip++; }
		public bool DoEndSkip ()
			{
			if (m_inSkip <= 0)
				{
				m_errorID = BuildError.ENDSKIPWITHOUTSKIP;
				return false;
				}
			m_inSkip--;
			return true;
			}
		public bool IsInComment () { return m_inComment > 0; }
		/// <summary>
		/// Token kinds whose Value carries a constant.
		/// </summary>
		public bool IsValue ()
			{
			switch (m_curToken)
				{
				case ScannerToken.DECNUM:
				case ScannerToken.HEXNUM:
				case ScannerToken.BINNUM:
				case ScannerToken.FFPNUM:
				case ScannerToken.IEEENUM:
				case ScannerToken.TIME:
				case ScannerToken.CHAR:
				case ScannerToken.TEXT:
					return true;
				}
			return false;
			}
		/// <summary>
		/// Allows only one token of pushback. The next NextToken returns m_curToken without
		/// scanning, and the span fields still describe that token.
		/// </summary>
		public void UngetToken ()
			{
			m_bGotToken = true;
			}
		/// <summary>
		/// Fetches the next line from the active source, checked in the order delegate, stream,
		/// string, then file stack, and moves the cursor to its start. Returns NONE when a line was
		/// read, EOF at the end, FATAL on a read error, or ENDINCLUDE when an included file ended
		/// and its parent continues.
		/// </summary>
		public ScannerToken NextLine ()
			{
			m_bFirstToken = true;
			m_nextIndex = 0;
			m_startIndex = 0;
			m_ch = '\0';
			m_bReadNextLine = false;
			if (m_bDelegateScan == true)
				{
				m_sLine = m_getNextLineDelegate ();
				if (m_sLine == null)
					return ScannerToken.EOF;
				m_totalLines++;
				return ScannerToken.NONE;
				}
			if (m_bStreamScan == true)
				{
				int  val = 0;
				// Bytes are added until '\n', which stays in the line, until NUL, which ends the
				// line and is dropped, or until the end of the stream. At the end of the stream
				// with no bytes gathered, EOF is returned; otherwise the partial line is returned.
				m_sb.Length = 0;
				for (;;)
					{
					try
						{
						val = m_stream.ReadByte ();
						}
					catch (System.Exception e)
						{
						m_sErrorInfo = e.Message;
						m_errorID = BuildError.FILEREAD;
						return ScannerToken.FATAL;
						}
					if (val == -1)  // EOF
						{
						if (m_sb.Length == 0)
							return ScannerToken.EOF;
						else
							break;
						}
					if (val == 0)  // NUL
						break;   // Treat NUL as end of line because we are not interested in binary data
					m_sb.Append (convertToChar (val));
					if (val == '\n')  // EOL
						break;
					}
				m_sLine = m_sb.ToString ();
				m_totalLines++;
				return ScannerToken.NONE;
				}
			if (m_bStringScan == true)
				{
				// Lines end at '\n', which is stepped over but not kept. For example, "a\n\nb"
				// yields "a", "" and "b", then EOF.
				int  startIndex = m_iStringPos;
				for (;;)
					{
					if (m_iStringPos >= m_sString.Length)
						{
						if (startIndex == m_iStringPos)
							return ScannerToken.EOF;
						break;
						}
					if (m_sString [m_iStringPos] == '\n')   // EOL
						break;
					m_iStringPos++;
					}
				m_sLine = m_sString.Substring (startIndex, m_iStringPos - startIndex);
				m_iStringPos++;
				m_totalLines++;
				return ScannerToken.NONE;
				}
			// File mode: with nothing on the stack there is nothing left to read.
			if (m_srcFileStack.Count == 0)
				return ScannerToken.EOF;
			SrcFile  srcFile = m_srcFileStack.Peek ();
			BuildError  err = srcFile.ReadNextLine (ref m_sLine);
			if (err != BuildError.NONE)
				{
				m_sErrorInfo = srcFile.m_sFilePath;
				m_errorID = err;
				return ScannerToken.FATAL;
				}
			// A null line means the innermost file is exhausted. It is popped, and EOF is returned
			// only when no file remains.
			if (m_sLine == null)
				{
				if (EndFileScan () == false)
					return ScannerToken.EOF;
				return ScannerToken.ENDINCLUDE;
				}
			m_totalLines++;
			return ScannerToken.NONE;
			}
		/// <summary>
		/// Public entry point for tokens. It honours UngetToken and turns any exception from
		/// scanning into FATAL. It also clears IsFirstTokenOnLine and sets an unset error to
		/// SYNTAX. ErrorIndex is kept no earlier than the token start, and TokenLength is set from
		/// the span, except for COMMENT, whose length nextToken set.
		/// </summary>
		public ScannerToken NextToken ()
			{
			if (m_bGotToken)
				{
				m_bGotToken = false;
				return m_curToken;
				}
			try
				{
				m_curToken = nextToken ();
				}
			catch (System.Exception e)
				{
				m_curToken = ScannerToken.FATAL;
				m_sErrorInfo = e.Message;
				m_errorID = BuildError.FATAL;
				return m_curToken;
				}
			m_bFirstToken = false;
			if (m_curToken == ScannerToken.ERROR || m_curToken == ScannerToken.FATAL)
				{
				if (m_errorID == BuildError.NONE)
					m_errorID = BuildError.SYNTAX;
				if (m_errorIndex < m_startIndex)
					m_errorIndex = m_startIndex;
				}
			if (m_curToken != ScannerToken.COMMENT)
				m_tokenLength = m_nextIndex - m_startIndex;
			return m_curToken;
			}
		/// <summary>
		/// Scans one token at m_nextIndex; EOF and FATAL stay in place until a new scan calls init.
		/// The fixed order of checks resolves overlaps: skip blocks, then comments (so ';' and '//'
		/// never become operators), then directives, CSF data, time literals, '.', identifiers,
		/// numbers, quoted literals and finally operators.
		/// </summary>
		protected ScannerToken nextToken ()
			{
			if ((m_curToken == ScannerToken.EOF) || (m_curToken == ScannerToken.FATAL))
				return m_curToken;
			// A new line is read only after the previous one returned EOL, so each line finishes
			// with an EOL token before the next line starts.
			if (m_bReadNextLine == true)
				{
				ScannerToken  res = NextLine ();
				if (res != ScannerToken.NONE)
					return res;
				m_bFirstToken = true;
				}
			SkipWhite ();
			m_startIndex = m_nextIndex;
			m_errorIndex = m_startIndex;
			m_units = DataUnits.NONE;
			m_value = 0;
			char  ch = '\0';
			m_sErrorInfo = null;
			m_errorID = BuildError.NONE;
			// An empty or exhausted line reports EOL and flags the next call to read a new line.
			if (m_nextIndex >= m_sLine.Length)
				{
				m_bReadNextLine = true;
				return ScannerToken.EOL;
				}
			//  Check if we are skipping $SKIP...$ENDSKIP marked lines
			if (m_inSkip > 0)
				{
				// Only a '$' word matters here. It is scanned as letters only and returned as
				// DIRECTIVE when it is $SKIP or $ENDSKIP, so callers can track nesting. Anything
				// else drops the rest of the line as COMMENT.
				if (m_ch == '$')
					{
					while (NextChar ())
						{
						if (!char.IsLetter (m_ch))
							break;
						}
					// The length is set here so that CompareToken sees the '$' word just scanned.
					m_tokenLength = m_nextIndex - m_startIndex;
					if (CompareToken ("$SKIP"))
						return ScannerToken.DIRECTIVE;
					if (CompareToken ("$ENDSKIP"))
						return ScannerToken.DIRECTIVE;
					}
				SkipLine ();
				return ScannerToken.COMMENT;
				}
			//  Check if we are reading a C type comment
			if (m_scanControl != ScanCtrl.NOCOMMENTS)
				{
				if (m_ch == '/' && PeekChar (1) == '*')
					{
					m_inComment++;
					incIndex ();      // move past '/'
					NextChar ();      // continue with '*'
					}
				if (m_inComment > 0)  // Still in comment after the above check ?
					{
					while (true)
						{
						if (m_ch == '*' && PeekChar (1) == '/')
							{
							incIndex ();   // move past '*'
							incIndex ();   // move past '/'
							m_inComment--;
							break;
							}
						if (!NextChar())
							break;
						}
					return ScannerToken.COMMENT2;
					}
				if (m_ch == '*' && PeekChar (1) == '/')
					{
					incIndex ();      // move past '*'
					incIndex ();      // move past '/'
					m_errorID = BuildError.SYNTAX;
					return ScannerToken.ERROR;
					}
				//  Check for semicolon ';' or double slash ( i.e. '// ')
				if (m_ch == ';' || (m_ch == '/' && PeekChar (1) == '/'))
					{
					SkipLine ();
					// The comment runs to the end of the line, and its length excludes trailing
					// whitespace, such as a '\n' kept in stream mode.
					int  endIx = m_nextIndex;
					while (endIx > 0 && char.IsWhiteSpace (m_sLine[endIx - 1]))
						endIx--;
					m_tokenLength = endIx - m_startIndex;
					return ScannerToken.COMMENT;
					}
				}
			//  Check if it is a directive '$' or '$$'
			if (m_ch == '$')
				{
				// A '$' followed by a letter, as the first token of the line, is a directive word
				// of letters and digits, such as $SKIP. Elsewhere '$$' and '$' are separate
				// tokens.
				ch = PeekChar (1);
				if (m_bFirstToken && char.IsLetter (ch))
					{
					while (NextChar ())
						{
						if (!char.IsLetterOrDigit (m_ch))
							break;
						}
					return ScannerToken.DIRECTIVE;
					}
				if (ch == '$')
					{
					incIndex ();   // move past '$'
					incIndex ();   // move past second '$'
					return ScannerToken.TWODOLLARS;
					}
				incIndex ();      // move past '$'
				return ScannerToken.DOLLAR;
				}
			//  Comma-Separated-File lines contain hex data
			if (m_scanControl == ScanCtrl.CSF)
				{
				// In CSF mode only runs of hex digits are tokens, and any other character that
				// gets this far is a SYNTAX error.
				if (IsHexDigit (m_ch))
					{
					while (NextChar ())
						{
						if (!IsHexDigit (m_ch))
							break;
						}
					return ScannerToken.CSFHEXDATA;
					}
				m_errorID = BuildError.SYNTAX;
				return ScannerToken.ERROR;
				}
			//  Check for time constants (i.e. T#1m32s)
			if (m_ch == 'T' || m_ch == 't')
				{
				// The accepted forms are T#<digits>ms, giving TIME_MS, and T#<digits>s, giving
				// TIME_S, in either case; for example, T#250ms sets Value to 250. Any other unit
				// after the digits is an ERROR.
				if (PeekChar (1) == '#' && char.IsDigit (PeekChar (2)))
					{
					incIndex ();   // move past #
					uint  value = 0;
					while (NextChar ())
						{
						if (!char.IsDigit (m_ch))
							break;
						value = value * 10 + (uint)(m_ch - '0');
						}
					m_value = value;
					if (m_ch == 'm' || m_ch == 'M')
						{
						NextChar ();   // move past m
						if (m_ch != 's' && m_ch != 'S')
							{
							m_errorID = BuildError.SYNTAX;
							return ScannerToken.ERROR;
							}
						incIndex ();   // move past s
						m_units = DataUnits.TIME_MS;
						return ScannerToken.TIME;
						}
					else if (m_ch == 's' || m_ch == 'S')
						{
						incIndex ();   // move past s
						m_units = DataUnits.TIME_S;
						return ScannerToken.TIME;
						}
					m_errorID = BuildError.SYNTAX;
					return ScannerToken.ERROR;
					}
				}
			//  Check for range operator '..' or a TEXT format
			if (m_ch == '.')
				{
				// A lone '.' must lead into a name or a number; for example, '.5' scans as FFPNUM
				// starting at the '.'. In TEXT mode a format such as '.12H' is taken whole as
				// TEXTFORMAT.
				ch = PeekChar (1);
				if (ch == '.')
					{
					incIndex ();   // move past first '.'
					incIndex ();   // move past second '.'
					return ScannerToken.RANGE;
					}
				if (m_scanControl == ScanCtrl.TEXT && isTextFormat (true))
					return ScannerToken.TEXTFORMAT;
				if (!char.IsLetterOrDigit (ch) && ch != '_')
					{
					m_errorID = BuildError.SYNTAX;
					return ScannerToken.ERROR;
					}
				NextChar (); // Move past '.'
				}
			//  Check for identifier
			if (char.IsLetter (m_ch) || m_ch == '_')
				{
				// Identifiers take letters, digits, '_' and '.', stopping before '..' or a TEXT
				// format. As the first token, a trailing ':' makes a LABEL that includes the
				// colon, such as LOOP:. An identifier 'I' or 'T' followed by '|O' or '|C' becomes
				// the single identifier I|O or T|C unless a name character follows. In every other
				// case '|' is left for the OR operator.
				while (true)
					{
					if (m_ch == ':' && m_bFirstToken)
					{
						incIndex ();
						return ScannerToken.LABEL;
					}
					if (m_ch == '.')
						{
						ch = PeekChar (1);
						if (ch != '.' && (char.IsLetterOrDigit (ch) || ch == '_'))
							{
							if (m_scanControl == ScanCtrl.TEXT && isTextFormat (false))
								break;  // It's a TEXT format like TEXT.M.....
							}
						else
							break;  // It is not a TEXT format but a range ".." or a '.'
						}
					if (!char.IsLetterOrDigit (m_ch) && m_ch != '_' && m_ch != '.')
					{
						if (m_ch == '|' && char.IsLetter (PeekChar (1)))
							{
							if (tokenStartsWith ("I|O") || tokenStartsWith ("T|C"))
								{
								char  c = PeekChar (2);
								if (char.IsLetterOrDigit (c) || c == '_' || c == '.')
									break;
								incIndex ();   // Move past '|'
								incIndex ();   // Move past 'O' or 'C'
								}
							}
						break;
					}
					if (!NextChar ())
						break;
					}
				return ScannerToken.IDENT;
				}
			//  Check for number
			if (char.IsDigit (m_ch))
				{
				// The token runs over letters, digits and '_', so a base suffix is included, and
				// over '.' and an exponent with an optional sign. It ends early at '..', a TEXT
				// format, or an 'e' not followed by a digit, a letter or a signed digit. So '1e+5'
				// is one token, while in '1e+x' the number stops before 'e'.
				while (true)
					{
					if (m_ch == '.')
						{
						if (PeekChar (1) == '.')
							break;
						if (m_scanControl == ScanCtrl.TEXT && isTextFormat (false))
							break;  // It's a TEXT format like TEXT12.M.....
						}
					else if (m_ch == 'e' || m_ch == 'E')
						{
						ch = PeekChar (1);
						if (ch == '-' || ch == '+')
							{
							if (!char.IsDigit (PeekChar (2)))
								break;   // Number terminated by 'e(+/-)'
							incIndex (); // Include the sign after 'e' in the number
							}
						else
							{
							if (!char.IsLetterOrDigit (ch))
								break;   // Number terminated by 'e'
							}
						}
					else if (!char.IsLetterOrDigit (m_ch) && m_ch != '_')
						break;
					if (!NextChar ())
						break;
					}
				// The last character of the token selects the kind: y or q for binary, h for hex,
				// i for IEEE float. Otherwise the number is floating point if it contains '.', 'E'
				// or 'e', and decimal if not. Because the suffixes are tested first, '0Eh' is hex
				// 14, not a float.
				ch = m_sLine[m_nextIndex - 1];

				int  valIx          = m_startIndex;
				bool bOverflow      = false;

				// Check for binary number
				if (ch == 'y' || ch == 'Y' || ch == 'q' || ch == 'Q')
					{
					m_value = GetBinaryValue (m_sLine, ref valIx, out bOverflow);
					if (bOverflow)
						{
						m_errorID = BuildError.INVALIDVALUE;
						return ScannerToken.ERROR;
						}
					// The suffix must directly follow the digits. In '12y', parsing stops at '2',
					// so the error index points there.
					if (m_sLine[valIx] != ch)
						{
						m_errorIndex = valIx;
						m_errorID = BuildError.SYNTAX;
						return ScannerToken.ERROR;
						}
					m_units = DataUnits.BIN;
					return ScannerToken.BINNUM;
					}
				// Check for hexadecimal number
				if (ch == 'h' || ch == 'H')
					{
					// For example, '1Fh' gives 31 with units HEX.
					m_value = GetHexValue (m_sLine, ref valIx, out bOverflow);
					if (bOverflow)
						{
						m_errorID = BuildError.INVALIDVALUE;
						return ScannerToken.ERROR;
						}
					if (m_sLine[valIx] != ch)
						{
						m_errorIndex = valIx;
						m_errorID = BuildError.SYNTAX;
						return ScannerToken.ERROR;
						}
					m_units = DataUnits.HEX;
					m_errorID = BuildError.SYNTAX;
					return ScannerToken.HEXNUM;
					}
				if (ch == 'i' || ch == 'I')
					{
					// Check for IEEE number
					string  sNumber = m_sLine.Substring (m_startIndex, m_nextIndex - m_startIndex - 1);
					double  d;
					if (!double.TryParse (sNumber, out d))
						{
						m_errorID = BuildError.SYNTAX;
						return ScannerToken.ERROR;
						}
					// The 'i' suffix is dropped, the rest is parsed as a double and narrowed to
					// float, and Value holds the float's bit pattern; for example, '1.0i' gives
					// 0x3F800000.
					m_value = BitConverter.ToUInt32 (BitConverter.GetBytes ((float)d), 0);
					m_units = DataUnits.IEEE;
					return ScannerToken.IEEENUM;
					}
				// Check for floating point number
				if (m_sLine.IndexOfAny (m_ffpChars, m_startIndex, m_nextIndex - m_startIndex) >= 0)
					{
					// The token kind is set before GetTokenString, because that method returns
					// nothing while the current token is NONE.
					m_curToken = ScannerToken.FFPNUM;
					string  sNumber = null;
					GetTokenString (ref sNumber);
					int overflow = 0;
					m_value = LanverexLib.PcdAToFFP (sNumber, out overflow);
					// The PcdAToFFP status of 0 means success. Statuses 1 and 2 become
					// INVALIDVALUE, and any other status becomes SYNTAX.
					switch (overflow)
						{
						case 0:
							m_units = DataUnits.FFP;
							return ScannerToken.FFPNUM;
						case 1:
						case 2:
							m_errorID = BuildError.INVALIDVALUE;
							break;
						default:
							m_errorID = BuildError.SYNTAX;
							break;
						}
					return ScannerToken.ERROR;
					}
				// Ok it is a decimal number
				m_value = GetDecimalValue (m_sLine, ref valIx, out bOverflow);
				if (bOverflow)
					{
					m_errorID = BuildError.INVALIDVALUE;
					return ScannerToken.ERROR;
					}
				// The whole token must be digits. '12ab' stops at 'a' and reports SYNTAX at that
				// position.
				if (valIx != m_nextIndex)
					{
					m_errorIndex = valIx;
					m_errorID = BuildError.SYNTAX;
					return ScannerToken.ERROR;
					}
				m_units = DataUnits.NONE;
				return ScannerToken.DECNUM;
				}
			//  Check for char value
			if (m_ch == '\'')
				{
				// Scans to the closing quote, stepping over the <'> escape so that its quote does
				// not end the literal. GetCharValue then computes Value from the whole span; for
				// example, 'AB' gives 0x4142 with units CHAR. A line with no closing quote gives
				// MISSINGCLOSINGQUOTE.
				while (NextChar())
					{
					if (m_ch == '\'')
						{
						incIndex ();   // move past '
						int  valIx = m_startIndex;
						bool bOverflow = false;
						m_value = GetCharValue (m_sLine, ref valIx, out bOverflow);
						if (bOverflow)
							{
							m_errorID = BuildError.INVALIDVALUE;
							return ScannerToken.ERROR;
							}
						if (valIx != m_nextIndex)
							{
							m_errorIndex = valIx;
							m_errorID = BuildError.SYNTAX;
							return ScannerToken.ERROR;
							}
						m_units = DataUnits.CHAR;
						return ScannerToken.CHAR;
						}
					if (m_ch == '<' && PeekChar (1) == '\'' && PeekChar (2) == '>')
						{
						incIndex ();   // move past '<'
						incIndex ();   // move past '''
						}
					}
				m_errorID = BuildError.MISSINGCLOSINGQUOTE;
				return ScannerToken.ERROR;
				}
			//  Check for text
			if (m_ch == '"')
				{
				// Text runs to the next '"', stepping over the <"> escape. The token span includes
				// both quotes, and no value is computed here.
				while (NextChar ())
					{
					if (m_ch == '"')
						{
						incIndex ();   // move past '"'
						return ScannerToken.TEXT;
						}
					if (m_ch == '<' && PeekChar (1) == '"' && PeekChar (2) == '>')
						{
						incIndex ();   // move past '<'
						incIndex ();   // move past '"'
						}
					}
				m_errorID = BuildError.MISSINGCLOSINGQUOTE;
				return ScannerToken.ERROR;
				}
			//  Check for other things
			char  cSw = m_ch;
			// Single-character operators, plus the two-character forms '!=', ':=', '<<', '<=',
			// '<>', '>>' and '>='.
			switch (cSw)
				{
				case '+': incIndex (); return ScannerToken.PLUS;
				case '-': incIndex (); return ScannerToken.MINUS;
				case '*': incIndex (); return ScannerToken.MUL;
				case '/': incIndex (); return ScannerToken.DIV;
				case '%': incIndex (); return ScannerToken.MOD;
				case '&': incIndex (); return ScannerToken.AND;
				case '|': incIndex (); return ScannerToken.OR;
				case '^': incIndex (); return ScannerToken.XOR;
				case '=': incIndex (); return ScannerToken.EQUALS;
				case '~': incIndex (); return ScannerToken.TILDE;
				case '!':
					{
					if (PeekChar (1) == '=')  // allow form '!='
						{
						incIndex (); // move past '!'
						incIndex (); // move past '='
						return ScannerToken.NE;
						}
					incIndex ();   // move past '!'
					return ScannerToken.NOT;
					}
				case ',': { incIndex (); return ScannerToken.COMMA; }
				case '#': { incIndex (); return ScannerToken.HASH; }
				case '(': { incIndex (); return ScannerToken.OPENBRACKET; }
				case ')': { incIndex (); return ScannerToken.CLOSEBRACKET; }
				case '[': { incIndex (); return ScannerToken.OPENSQUARE; }
				case ']': { incIndex (); return ScannerToken.CLOSESQUARE; }
				case '{': { incIndex (); return ScannerToken.OPENCURLY; }
				case '}': { incIndex (); return ScannerToken.CLOSECURLY; }
				case '?': { incIndex (); return ScannerToken.QUESTION; }
				case '\\': { incIndex (); return ScannerToken.BACKSLASH; }
				case ':':
					{
					// NextChar moves past ':' and loads the next character, so a lone ':' already
					// has its span complete.
					NextChar ();
					if (m_ch == '=')   // Allow form ':='
						{
						incIndex ();   // move past '='
						return ScannerToken.ASSIGN;
						}						
					return ScannerToken.COLON;
					}
				default:
					if (m_ch == '<')
						{
						// As with ':', NextChar has already moved past '<', so the one-character
						// LT needs no further step. '<>' is a second spelling of NE.
						NextChar ();
						switch (m_ch)
							{
							case '<': incIndex (); return ScannerToken.SHL;
							case '=': incIndex (); return ScannerToken.LE;
							case '>': incIndex (); return ScannerToken.NE;
							default: return ScannerToken.LT;
							}
						}
					if (m_ch == '>')
						{
						NextChar ();
						switch (m_ch)
							{
							case '>':  incIndex (); return ScannerToken.SHR;
							case '=':  incIndex (); return ScannerToken.GE;
							default: return ScannerToken.GT;
							}
						}
					// An '@' followed by letters is a SPECIALOP whose span covers those letters; a
					// lone '@' is AT.
					if (m_ch == '@')
						{
						if (char.IsLetter (PeekChar(1)))
							{
							while (NextChar ())
							{
								if (!char.IsLetter (m_ch))
									break;
							}
							return ScannerToken.SPECIALOP;
							}
						incIndex (); // move past '@'
						return ScannerToken.AT;
						}
					m_errorID = BuildError.SYNTAX;
					return ScannerToken.ERROR;
				}
			}
		public bool IsHexDigit (char ch)
			{
			ch = char.ToUpper (ch);
			return char.IsDigit (ch) || (ch >= 'A' && ch <= 'F');
			}
		/// <summary>
		/// Parses an escape such as &lt;65&gt;, &lt;41h&gt;, &lt;1000001y&gt; or &lt;CR&gt; at
		/// index, which must be on '&lt;'. On success ch is the byte value and index is past the
		/// closing '&gt;'. A single '&lt;', '&gt;', quote or double quote inside stands for itself.
		/// Numbers must be 0 to 255, and letter names are looked up in m_sCtrlMnemonics.
		/// </summary>
		public static bool GetValueInAngleBrackets (string sLine, ref int index, out char ch)
			{
			ch = '\0';
			int  ix = index;
			char c = sLine[ix];
			if (c != '<')
				return false;
			ix++;
			int  closeIx = sLine.IndexOf ('>', ix);
			if (closeIx < 0)
				return false;
			int  len = closeIx - ix;
			// An empty '<>' directly followed by '>' is read as '<>>', which holds '>'.
			if (len == 0 && closeIx + 1 < sLine.Length)
				{
				if (sLine[closeIx + 1] == '>')
					{
					len = 1;
					closeIx++;
					}
				}
			if (len <= 0)
				return false;
			index = closeIx + 1;
			c = sLine[ix];
			if (len == 1)
				{
				switch (c)
					{
					case '<':
					case '>':
					case '\'':
					case '"':
						ch = c;
						return true;
					}
				}
			string  s = sLine.Substring (ix, len);
			if (char.IsDigit (c))
				{
				c = char.ToUpper (s[s.Length - 1]);
				uint  val = 0;
				bool  bOverflow = false;
				int  valIx = 0;
				if (c == 'H')
					{
					val = GetHexValue (s, ref valIx, out bOverflow);
					if (bOverflow || char.ToUpper(s[valIx]) != 'H')
						return false;
					}
				else if (c == 'Y' || c == 'Q')
					{
					val = GetBinaryValue (s, ref valIx, out bOverflow);
					char  ch2 = char.ToUpper (s[valIx]);
					if (bOverflow || c != ch2)
						return false;
					}
				else
					{
					val = GetDecimalValue (s, ref valIx, out bOverflow);
					if (bOverflow || valIx != s.Length)
						return false;
					}
				if (val < 0x00000000 || val > 0x000000FF)
					return false;
				ch = (char)val;
				return true;
				}
			if (char.IsLetter (c))
				{
				if (len == 2 || len == 3)
					{
					s = s.ToUpper ();
					// The table position is the control code, so CR at position 13 gives 13. The
					// final entry, DEL, maps to 127.
					for (int i = 0; i < m_sCtrlMnemonics.Length; i++)
						{
						if (s == m_sCtrlMnemonics [i])
							{
							if (i == m_sCtrlMnemonics.Length - 1)  // Last one is DEL = 127
								ch = (char)127;
							else
								ch = (char)i;
							return true;
							}
						}
					}
				}
			return false;
			}
		/// <summary>
		/// Reads decimal digits from index and leaves index on the first non-digit. Overflow is
		/// flagged whenever a digit is appended to a running value of 429496729 or more; for
		/// example, 4294967290 is flagged at its last digit.
		/// </summary>
		public static uint GetDecimalValue (string sLine, ref int index, out bool bOverflow)
			{
			bOverflow = false;
			uint  result = 0;
			int  ix = index;
			while (ix < sLine.Length)
				{
				char ch = sLine [ix];
				if (!char.IsDigit (ch))
					break;
				if (result >= 429496729)
					bOverflow = true;
				result = (result * 10) + (uint)(ch - '0');
				ix++;
				}
			index = ix;
			return result;
			}
		/// <summary>
		/// Reads hex digits of either case and leaves index on the first other character. Appending
		/// a digit to a value above 0x0FFFFFFF flags overflow, so FFFFFFFF passes and a ninth
		/// significant digit fails. Leading zeros cost nothing.
		/// </summary>
		public static uint GetHexValue (string sLine, ref int index, out bool bOverflow)
			{
			bOverflow = false;
			uint  result = 0;
			int  ix = index;
			while (ix < sLine.Length)
				{
				char ch = sLine [ix];
				if (ch >= '0' && ch <= '9')
					ch = (char)(ch - '0');
				else if (ch >= 'A' && ch <= 'F')
					ch = (char)(ch - 'A' + 10);
				else if (ch >= 'a' && ch <= 'f')
					ch = (char)(ch - 'a' + 10);
				else
					break;
				if (result > 268435455)
					bOverflow = true;
				result = (result * 16) + (uint)ch;
				ix++;
				}
			index = ix;
			return result;
			}
		/// <summary>
		/// Reads '0' and '1' digits and leaves index after them. The first '1' goes into bit 31 and
		/// each later digit moves the mask down, so the bits are collected left-aligned and shifted
		/// right at the end. Leading zeros advance index instead of the mask, which keeps them out
		/// of the digit count.
		/// </summary>
		public static uint GetBinaryValue (string sLine, ref int index, out bool bOverflow)
			{
			bOverflow = false;
			uint  mask = 0x80000000;
			uint  result = 0;
			bool  bSetLeadingZeros = true;
			int  ix = index;
			while (ix < sLine.Length)
				{
				char ch = sLine [ix];
				if (ch == '1')
					{
					// A '1' arriving after the mask has run out means more than 32 significant
					// digits.
					if (mask == 0)
						bOverflow = true;
					result |= mask;
					bSetLeadingZeros = false;
					}
				else if (ch != '0')
					break;
				if (bSetLeadingZeros == false)
					mask >>= 1;
				else
					index++;	// leading zeros are not counted below
				ix++;
				}
			// For all-zero input, count is 0 and result stays 0.
			int  count = ix - index;
			// Only inputs shorter than 32 digits need realigning; with 32 or more digits the value
			// already sits in the low bits. Leading zeros are not counted, so "0101" shifts by 29
			// like "101" and gives 5.
			if (count < 32)
				result >>= 32 - count;
			index = ix;
			return result;
			}
		/// <summary>
		/// Reads a quoted character constant starting at the opening quote. Up to four characters,
		/// each plain or an angle-bracket escape, are packed big-endian into the result; for
		/// example, 'AB' gives 0x4142 and '&lt;CR&gt;&lt;LF&gt;' gives 0x0D0A. A missing opening
		/// quote, a bad escape, a character above 0xFF or more than four characters leave bInvalid
		/// true, return 0 and do not move index.
		/// </summary>
		public static uint GetCharValue (string sLine, ref int index, out bool bInvalid)
			{
			bInvalid = true;
			if (index >= sLine.Length || sLine[index] != '\'')
				return 0;
			uint  val = 0;
			int  valLen = 0;
			int  i = index + 1;
			while (i < sLine.Length)
				{
				char  ch = sLine[i];
				if (ch == '\'')
					{
					i++;
					break;
					}
				if (valLen == 0)
					{
					// A first character '<' or '>' directly followed by the closing quote, where
					// that quote does not start a <'> escape, is that character alone; for
					// example, '<' gives 0x3C.
					if (ch == '<' || ch == '>')
						{
						int  j = i + 1;
						if (j < sLine.Length && sLine[j] == '\'')
							{
							j++;
							if (j == sLine.Length || (j < sLine.Length && sLine[j] != '>'))
								{
								index = j;
								bInvalid = false;
								return ch;
								}
							}
						}
					}
				if (ch == '<')
					{
					if (!GetValueInAngleBrackets (sLine, ref i, out ch))
						return 0;
					}
				else
					i++;
				if (ch > 0x000000FF)
					return 0;
				val = (val << 8) + (ch & 0x000000FFu);
				valLen++;
				}
			if (valLen > 4)
				return 0;
			index = i;
			bInvalid = false;
			return val;
			}
		/// <summary>
		/// Maps the current identifier to a DataType, ignoring case. X and TEXT both give TEXT, and
		/// S and SEMA both give SEMA. I|O and T|C arrive from nextToken as one identifier. Anything
		/// else, or a token that is not an identifier, gives INVALID.
		/// </summary>
		public DataType GetDataType ()
			{
			if (m_curToken != ScannerToken.IDENT)
				return DataType.INVALID;
			switch (m_tokenLength)
				{
				case 1:
					{
					char  ch = char.ToUpper (m_sLine[m_startIndex]);
					switch (ch)
						{
						case 'C': return DataType.C;
						case 'F': return DataType.F;
						case 'R': return DataType.R;
						case 'I': return DataType.I;
						case 'O': return DataType.O;
						case 'T': return DataType.T;
						case 'K': return DataType.K;
						case 'X': return DataType.TEXT;
						case 'S': return DataType.SEMA;
						}
					}
					break;
				case 2:
					if (CompareToken ("FB")) return DataType.FB;
					if (CompareToken ("ST")) return DataType.ST;
					if (CompareToken ("TR")) return DataType.TR;
					if (CompareToken ("PB")) return DataType.PB;
					if (CompareToken ("DB")) return DataType.DB;
					if (CompareToken ("SB")) return DataType.SB;
					if (CompareToken ("IB")) return DataType.IB;
					break;
				case 3:
					if (CompareToken ("COB")) return DataType.COB;
					if (CompareToken ("XOB")) return DataType.XOB;
					if (CompareToken ("DBX")) return DataType.DBX;
					if (CompareToken ("IST")) return DataType.IST;
					if (CompareToken ("I|O")) return DataType.IO;
					if (CompareToken ("T|C")) return DataType.TC;
					break;
				case 4:
					if (CompareToken ("TEXT")) return DataType.TEXT;
					if (CompareToken ("SEMA")) return DataType.SEMA;
					break;
				}
			return DataType.INVALID;
			}
		/// <summary>
		/// Accepts one-letter identifiers only, in either case; for example, 'z' gives ZERO.
		/// </summary>
		public CondCode GetCC ()
			{
			if (m_curToken != ScannerToken.IDENT)
				return CondCode.INVALID;
			if (m_tokenLength == 1)
				{
				char  ch = char.ToUpper (m_sLine[m_startIndex]);
				switch (ch)
					{
					case 'E': return CondCode.ERR;
					case 'C': return CondCode.COM;
					case ' ': return CondCode.NONE;
					case 'H': return CondCode.HIGH;
					case 'L': return CondCode.LOW;
					case 'P': return CondCode.POS;
					case 'Z': return CondCode.ZERO;
					case 'N': return CondCode.NEG;
					}
				}
			return CondCode.INVALID;
			}
		/// <summary>
		/// Accepts one-letter identifiers only, in either case: B, W, L, D, N and Q select the move
		/// width.
		/// </summary>
		public MovType GetMovType ()
			{
			if (m_curToken == ScannerToken.IDENT && m_tokenLength == 1)
				{
				char  ch = char.ToUpper (m_sLine[m_startIndex]);
				switch (ch)
					{
					case 'B': return MovType.BYTE;
					case 'L': return MovType.DWORD;
					case 'D': return MovType.DIGIT;
					case 'N': return MovType.NIBBLE;
					case 'Q': return MovType.BIT;
					case 'W': return MovType.WORD;
					}
				}
			return MovType.INVALID;
			}
		/// <summary>
		/// Advances past the current character without loading m_ch, for places where the token
		/// ends and m_ch is not needed. Returns false at the line end.
		/// </summary>
		protected bool incIndex ()
			{
			if (m_nextIndex >= m_sLine.Length)
				return false;
			m_nextIndex++;
			return true;
			}
		/// <summary>
		/// Tests, from the '.' at m_nextIndex, for a format made of an optional '-' or '0', digits,
		/// and at most one letter from m_sTextFormatChars, ended by a character that cannot
		/// continue a name. For example, '.12H ' passes with i = 4, and with bParse set,
		/// m_nextIndex moves onto the space, so the format becomes the token.
		/// </summary>
		protected bool isTextFormat (bool bParse)
			{
			int  i = 1;
			char ch = PeekChar (i);
			if (ch == '-' || ch == '0')
				ch = PeekChar (++i);
			while (char.IsDigit (ch))
				ch = PeekChar (++i);
			if (char.IsLetter (ch))
				{
				ch = char.ToUpper (ch);
				if (m_sTextFormatChars.IndexOf (ch) == -1)
					return false;
				ch = PeekChar (++i);
				}
			if (char.IsLetterOrDigit (ch) || ch == '.' || ch == '_')
				return false;
			if (bParse)
				m_nextIndex += i;
			return true;
			}
		/// <summary>
		/// Any of these characters in a number token without a base suffix makes it a floating
		/// point number.
		/// </summary>
		protected static char[] m_ffpChars = new char[] { '.', 'E', 'e' };
		protected static char[] m_binChars = new char[] { 'q', 'Q', 'y', 'Y' };
		/// <summary>
		/// Letters allowed as the single unit letter of a TEXT format.
		/// </summary>
		protected static string m_sTextFormatChars = "TCSDH";
		private static string[] m_sCtrlMnemonics = new string[]
			{
			"NUL", "SOH", "STX", "ETX", "EOT", "ENQ", "ACK", "BEL",
			"BS",  "HT",  "LF",  "VT",  "FF",  "CR",  "SO",  "SI",
			"DLE", "DC1", "DC2", "DC3", "DC4", "NAK", "SYN", "ETB",
			"CAN", "EM",  "SUB", "ESC", "FS",  "GS",  "RS",  "US",
			"DEL"
			};
		/// <summary>
		/// Kind of the last token. EOF or FATAL here stops nextToken from scanning further.
		/// </summary>
		protected ScannerToken m_curToken;
		/// <summary>
		/// Span of the current token in m_sLine: m_startIndex is its first character, and
		/// m_nextIndex is one past its end and the scan position for the next token.
		/// </summary>
		protected int m_startIndex;
		protected int m_nextIndex;
		/// <summary>
		/// Position reported for the current error; after NextToken it is never before
		/// m_startIndex.
		/// </summary>
		protected int m_errorIndex;
		protected BuildError m_errorID;
		protected string m_sErrorInfo;
		/// <summary>
		/// Lines read since the current scan started. StartFileScan restarts it for each file it
		/// opens, includes as well.
		/// </summary>
		protected int m_totalLines;
		protected DataUnits m_units;
		protected uint m_value;
		protected int m_tokenLength;
		protected ScanCtrl m_scanControl;
		private Encoding m_encoder;
		private byte[] m_byte;
		}
	}
