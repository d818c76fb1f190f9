/*
 * Builds one case-sensitive table that maps words to ResWordDef entries. Fixed reserved words come
 * from AddReservedWords, and instruction mnemonics, with their opcodes, operand counts and
 * per-operand definitions, come from a text file read by ReadInstructionSetFile. Both share
 * m_hashTable, and the file reader rejects any mnemonic already present, so calling
 * AddReservedWords first makes a mnemonic spelled like a reserved word fail to load. Each operand
 * field either names a handler starting with "Opa", which OperandParser.GetOpaParserDelegate
 * resolves to a delegate, or gives a '|'-separated type list that is checked here and bound to
 * OperandParser.OpaTypeList. The Is* helpers classify a ResWordType by its category bit, and
 * GetLastError reports why the last file read failed.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace ElveRo.PG5.Build
{
#region ResWordTable
  /// <summary>
  /// Lookup table of reserved words and instruction definitions.
  /// </summary>
  public class ResWordTable
  {
    /// <summary>
    /// Reserved words
    /// </summary>
    public enum ResWordType
    {
      /// <summary>
      /// Values are a category bit (0x1000, 0x2000, 0x4000, 0x8000, 0x10000, 0x20000) plus a small
      /// index in the low 12 bits, and MASK covers the category bits. For example, EQU = 0x2001 is
      /// DECL's bit plus index 1, so (EQU &amp; DECL) != 0 while (EQU &amp; MNEMONIC) == 0.
      /// </summary>
      MASK          = 0x7ffff000,

      // Mnemonics
      MNEMONIC      = 0x1000,

      // Psuedo/Declarations
      DECL          = 0x2000,
      EQU           = 0x2001,
      DEF           = 0x2002,
      LEQU          = 0x2003,
      LDEF          = 0x2004,
      GEQU          = 0x2005,
      PEQU          = 0x2006,
      TEQU          = 0x2007,
      PUBL          = 0x2008,
      EXTN          = 0x2009,
      DOC           = 0x200A,
      GROUP         = 0x200B,

      // Data type codes
      MC            = 0x4000,
      R             = 0x4001,
      T             = 0x4002,
      C             = 0x4003,
      TC            = 0x4004,
      I             = 0x4005,
      O             = 0x4006,
      IO            = 0x4007,
      F             = 0x4008,
      DB            = 0x4009,
      DBX           = 0x400A,
      IB            = 0x400B,
      M             = 0x400C,
      TEXT          = 0x400D,
      SEMA          = 0x400E,
      K             = 0x400F,
      COB           = 0x4010,
      XOB           = 0x4011,
      FB            = 0x4012,
      PB            = 0x4013,
      SB            = 0x4014,
      IST           = 0x4015,
      ST            = 0x4016,
      TR            = 0x4017,

      // Condition codes
      CC            = 0x8000,
      HIGH          = 0x8001, // Only used by MOV instr
      LOW           = 0x8002, // Only used by MOV instr
      POS           = 0x8003,
      ZERO          = 0x8004,
      NEG           = 0x8005,
      ERR           = 0x8006,
      COM           = 0x8007, // Complement

      // Special Codes
      SC            = 0x10000,
      QBIT          = 0x10001,
      DIGIT         = 0x10002,
      /// <summary>
      /// NIBBLE, WORD and LWORD take the CC values of POS, NEG and ERR rather than an SC value.
      /// They therefore compare equal to those members, IsConditionCode returns true for them, and
      /// (NIBBLE &amp; SC) is zero.
      /// </summary>
      NIBBLE        = 0x8003,  // = POS
      BYTE          = 0x10004,
      WORD          = 0x8005,  // = NEG
      LWORD         = 0x8006,  // = ERR

      // Macro
      MAC           = 0x20000,
      MACRO         = 0x20001,
      ENDM          = 0x20002,
      EXITM         = 0x20003,
    }

    /// <summary>
    /// Meta definition for operand.
    /// </summary>
    public class OpaDef
    {
      /// <summary>
      /// Bound by ReadInstructionSetFile to either a named Opa handler or
      /// OperandParser.OpaTypeList; it stays null when the file is read without an OperandParser.
      /// </summary>
      public OperandParser.ParserDelegate Parser;
      /// <summary>
      /// The operand field text after any bracketed indicators were cut off, e.g. "R|K" or "OpaRK".
      /// </summary>
      public string Method;
      /// <summary>
      /// Set when the indicator brackets contain 'x' or 'X'.
      /// </summary>
      public bool bIndexed;
      /// <summary>
      /// Set when the indicator brackets contain 'w' or 'W'.
      /// </summary>
      public bool bWritten;

      public OpaDef()
      {
      }
    }

    /// <summary>
    /// Meta definition for an instruction.
    /// </summary>
    public class InstructionDef
    {
      /// <summary>
      /// After a successful read this is 1..512 and unique across both opcode columns of every
      /// loaded line.
      /// </summary>
      public ushort Opcode1;
      /// <summary>
      /// Ranges 0..512, where 0 means no second opcode; 0 is the only value several instructions
      /// may share.
      /// </summary>
      public ushort Opcode2;
      /// <summary>
      /// MinOpas and MaxOpas are each at most 255 with MinOpas &lt;= MaxOpas, and they are equal
      /// unless the line used the min..max form.
      /// </summary>
      public ushort MinOpas;
      public ushort MaxOpas;

      /// <summary>
      /// Return OpaDef object for operand number, or null.
      /// </summary>
      public OpaDef GetOperandDef(int opaNum)
      {
        if (m_opaDefs == null)
          return null;
        // Indexes past the end reuse the last definition. A variable-count instruction stores
        // MinOpas+1 definitions, so every extra operand shares the final one; with two stored,
        // operand 5 returns index 1. A negative index is not clamped and goes straight to the
        // ArrayList.
        if (opaNum >= m_opaDefs.Count)
          opaNum = m_opaDefs.Count - 1;
        return (OpaDef)m_opaDefs[opaNum];
      }

      /// <summary>
      /// opaNum is not used: the definition is appended, so callers must add operands in order 0,
      /// 1, 2..., as ReadInstructionSetFile's loop does.
      /// </summary>
      public void SetOperandDef(int opaNum, OpaDef operandDef)
      {
        if (m_opaDefs == null)
          m_opaDefs = new ArrayList(4);
        m_opaDefs.Add(operandDef);
      }

      /// <summary>
      /// Null until the first SetOperandDef, which is how GetOperandDef tells an instruction
      /// without operand definitions.
      /// </summary>
      protected ArrayList m_opaDefs;
    }

    /// <summary>
    /// The table entry object for a reserved word.
    /// </summary>
    public class ResWordDef
    {
      /// <summary>
      /// Category-coded value from ResWordType; entries loaded from the instruction file use
      /// MNEMONIC.
      /// </summary>
      public ResWordType Type;
      /// <summary>
      /// Set only for entries from the instruction file; reserved words leave it null.
      /// </summary>
      public InstructionDef InstDef;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public ResWordTable()
    {
      // Holds both reserved words and file mnemonics. Hashtable string keys compare
      // case-sensitively here, so lookups must use the exact spelling, such as "EQU".
      m_hashTable = new Hashtable(299);
    }

    /// <summary>
    /// Defines reserved words.
    /// </summary>
    public void AddReservedWords()
    {
      // Declaration & definition types
      addWord("EQU", ResWordType.EQU);
      addWord("DEF", ResWordType.DEF);
      addWord("LEQU", ResWordType.LEQU);
      addWord("LDEF", ResWordType.LDEF);
      addWord("GEQU", ResWordType.GEQU);
      addWord("PEQU", ResWordType.PEQU);
      addWord("TEQU", ResWordType.TEQU);
      addWord("PUBL", ResWordType.PUBL);
      addWord("EXTN", ResWordType.EXTN);
      addWord("DOC", ResWordType.DOC);
      addWord("GROUP", ResWordType.GROUP);

      // Data type codes
      addWord("R", ResWordType.R);
      addWord("T", ResWordType.T);
      addWord("C", ResWordType.C);
      addWord("TC", ResWordType.TC);
      addWord("I", ResWordType.I);
      addWord("O", ResWordType.O);
      addWord("IO", ResWordType.IO);
      addWord("F", ResWordType.F);
      addWord("DB", ResWordType.DB);
      addWord("DBX", ResWordType.DBX);
      addWord("IB", ResWordType.IB);
      addWord("M", ResWordType.M);

      // Condition codes
      addWord("H", ResWordType.HIGH);   // Only used by MOV instr
      addWord("L", ResWordType.LOW);    // Only used by MOV instr
      addWord("P", ResWordType.POS);
      addWord("Z", ResWordType.ZERO);
      addWord("N", ResWordType.NEG);
      addWord("E", ResWordType.ERR);
      addWord("Q", ResWordType.QBIT);   // Preceded by 'O:'
      addWord("D", ResWordType.DIGIT);  // Preceded by 'O:'
      addWord("B", ResWordType.BYTE);   // Preceded by 'O:'
      // W is registered as NEG, whose value 0x8005 is also WORD's, so Get("W").Type equals both
      // ResWordType.NEG and ResWordType.WORD.
      addWord("W", ResWordType.NEG);    // Preceded by 'O:'

      // Macro
      addWord("MACRO", ResWordType.MACRO);
      addWord("ENDM", ResWordType.ENDM);
      addWord("EXITM", ResWordType.EXITM);
    }

    /// <summary>
    /// Add reserved word to hash table.
    /// </summary>
    protected void addWord(string sText, ResWordType Type)
    {
      // Hashtable.Add throws ArgumentException for a key already present. Calling AddReservedWords
      // twice, or after a file has loaded a mnemonic with one of these spellings, therefore throws
      // instead of replacing the entry.
      ResWordDef entry = new ResWordDef();
      entry.Type = Type;
      m_hashTable.Add(sText, entry);
    }

    public bool IsMnemonic(ResWordType Type)
    {
      // Tests the 0x1000 category bit; declaration, data type and condition values lack it, e.g.
      // 0x4001 & 0x1000 == 0.
      if ((Type & ResWordType.MNEMONIC) != 0)
        return true;
      return false;
    }

    public bool IsDeclaration(ResWordType Type)
    {
      // True for DECL and its members 0x2001..0x200B, all of which carry the 0x2000 bit.
      if ((Type & ResWordType.DECL) != 0)
        return true;
      return false;
    }

    public bool IsDataType(ResWordType Type)
    {
      // MC is the data-type category bit 0x4000, so R (0x4001) through TR (0x4017) all pass.
      if ((Type & ResWordType.MC) != 0)
        return true;
      return false;
    }

    /// <summary>
    /// Returns true if type is one used to set the processor condition codes
    /// </summary>
    public bool IsMovCode(ResWordType Type)
    {
      // Any value carrying the MNEMONIC bit returns true before the switch is reached. Otherwise
      // only HIGH, LOW and NEG do, and NEG also matches WORD and the word "W" because they share
      // 0x8005. POS, ZERO and ERR return false.
      if ((Type & ResWordType.MNEMONIC) != 0)
        return true;
      switch (Type)
      {
      case ResWordType.HIGH:
      case ResWordType.NEG:
      case ResWordType.LOW:
        return true;
      default:
        break;
      }
      return false;
    }

    public bool IsConditionCode(ResWordType Type)
    {
      // All CC members pass through the 0x8000 bit, including NIBBLE, WORD and LWORD, which share
      // their values. C (0x4003) has no CC bit and is added explicitly, so IsConditionCode(C) is
      // true while IsDataType(C) is also true.
      if ((Type & ResWordType.CC) != 0)
        return true;
      if (Type == ResWordType.C)
        return true;
      return false;
    }

    public ResWordDef Get(string strWord)
    {
      // Hashtable's indexer returns null for a missing key and throws ArgumentNullException for a
      // null key. The catch turns the null-key case into null too, so callers only need to test
      // for null.
      try
      {
        ResWordDef entry = (ResWordDef)m_hashTable[strWord];
        return entry;
      }
      catch (Exception)
      { }
      return null;
    }

    /// <summary>
    /// Read and parse the instruction set file.
    /// </summary>
    public bool ReadInstructionSetFile(string sFilePath, OperandParser OpaParser)
    {
      // Cleared first, so GetLastError returns null after a successful read and returns a message
      // only when one was set during this call.
      m_sErrMsg = null;
      try
      {
        using (StreamReader reader = File.OpenText(sFilePath))
        {
          int blockCommentCount = 0;
          // One bit per opcode value 0..511, set as each line's opcodes are accepted, so a value
          // used in either opcode column of an earlier line is rejected on a later one.
          BitArray opcodes = new BitArray(512, false);
          int lineNum = 0;
          string sLine;
          StringBuilder line = new StringBuilder(200);
          bool bError = false;
          while ((sLine = reader.ReadLine()) != null)
          {
            lineNum++;
            if (sLine.Length == 0)
              continue;
            line.Length = 0;
            line.Append(sLine);
            // Everything from the first ';' or '#' is comment, and a line starting with either
            // character is skipped outright.
            int index = line.ToString().IndexOfAny(new char[] { ';', '#' });
            if (index == 0)
              continue;
            if (index >= 0)
              line.Remove(index, line.Length - index);
            // All spaces and tabs are removed, not just trimmed, so "LD = 12, 0, 2, R" becomes
            // "LD=12,0,2,R". A line holding only whitespace, or only whitespace before a comment,
            // becomes empty and is skipped.
            line.Replace(" ", "");
            line.Replace("\t", "");
            if (line.Length == 0)
              continue;

            sLine = line.ToString();

            switch (sLine[0])
            {
            case '#':
              continue;
            case ';':
              continue;
            }

            // Block comments are counted so they can nest. The opener must begin the stripped
            // line, and the rest of that line is ignored. A closer with no open block is a syntax
            // error, and lines inside any open block are skipped.
            if (sLine[0] == '/' && sLine.Length > 1 && sLine[1] == '*')
            {
              blockCommentCount++;
              continue;
            }
            if (sLine[0] == '*' && sLine.Length > 1 && sLine[1] == '/')
            {
              if (blockCommentCount == 0)
              {
                bError = true;
                break;
              }
              blockCommentCount--;
              continue;
            }
            if (blockCommentCount > 0)
              continue;

            // A line starting with '[' must contain ']' and produces no table entry.
            if (sLine[0] == '[')
            {
              index = sLine.IndexOf(']');
              if (index < 0)
              {
                bError = true;
                break;
              }
              string sGroup = sLine.Substring(1, index - 1);
              continue;
            }

            // An '=' at index 0 or 1, or none at all (-1), means the text before it is shorter
            // than two characters, which isValidMnemonic would also reject.
            index = sLine.IndexOf('=');
            if (index < 2)
            {
              bError = true;
              break;
            }

            // The capture groups keep each separator as its own element. "LD=12,0,2,R|K,OpaR"
            // splits to LD, =, 12, ",", 0, ",", 2, ",", R|K, ",", OpaR: the mnemonic is at 0, the
            // opcodes at 2 and 4, MinOpas at 6, and operand fields at every second index from 8.
            string[] Splits = Regex.Split(sLine, @"(=)|(,)|(\.\.)");
            // A "Revision=..." line, with the key in any case, is accepted and adds no entry.
            if (Splits.Length == 3 && Splits[0].ToLower() == "revision" && Splits[1] == "=")
            {
              string s = Splits[2];
              continue;
            }
            // Fewer than seven elements, or separators out of place, means the
            // mnemonic=op1,op2,count layout is missing.
            if (Splits.Length < 7 || Splits[1] != "=" || Splits[3] != "," || Splits[5] != ",")
            {
              bError = true;
              break;
            }
            // Index of the separator before the first operand field; the min..max form moves it
            // two places, to 9.
            int iOpa = 7;
            bool bVariableOpas = false;

            string sMnemonic = Splits[0];
            if (!isValidMnemonic(sMnemonic))
            {
              bError = true;
              break;
            }
            ResWordDef entry = new ResWordDef();
            entry.InstDef = new InstructionDef();
            entry.Type = ResWordTable.ResWordType.MNEMONIC;
            // Decode instruction set info.
            try
            {
              // Convert.ToUInt16 throws on text that is not a number or lies outside 0..65535. The
              // catch below turns that into a syntax error, and the break there leaves the whole
              // read loop.
              entry.InstDef.Opcode1 = Convert.ToUInt16(Splits[2]);
              entry.InstDef.Opcode2 = Convert.ToUInt16(Splits[4]);
              entry.InstDef.MinOpas = Convert.ToUInt16(Splits[6]);
              entry.InstDef.MaxOpas = entry.InstDef.MinOpas;
              // With "ADD=5,6,1..3,R,R" the split adds ".." at index 7 and 3 at index 8, giving
              // MinOpas 1 and MaxOpas 3.
              if (Splits.Length > 7 && Splits[7] == "..")
              {
                entry.InstDef.MaxOpas = Convert.ToUInt16(Splits[8]);
                iOpa = 9;
                bVariableOpas = true;
              }

              // Validate...
              if (entry.InstDef.Opcode1 == 0
                  || entry.InstDef.Opcode1 > 512
                  || entry.InstDef.Opcode2 > 512
                  || entry.InstDef.MinOpas > 255
                  || entry.InstDef.MaxOpas > 255
                  || entry.InstDef.MinOpas > entry.InstDef.MaxOpas
              )
              {
                // Opcode1 must be 1..512 and Opcode2 0..512, with 0 meaning no second opcode.
                // Operand counts are capped at 255 and must satisfy min <= max, so "3..1" fails
                // here.
                bError = true;
                break;
              }

              // There's a little potiential here.
              // One opcode (s/b 1-511) could be used for both types of
              // memory instead of 1 for register and 2 for data memory.
              // There might be an instruction out there this would not work for.
              if (opcodes.Get(entry.InstDef.Opcode1)
                  || (entry.InstDef.Opcode2 > 0
                      && opcodes.Get(entry.InstDef.Opcode2)))
              {
                m_sErrMsg = "Multidefined opcode";
                bError = true;
                break;
              }
              // Opcode2 is recorded only when non-zero, so any number of lines may have no second
              // opcode. "A=5,6,0" followed by "B=6,0,0" stops at B with "Multidefined opcode".
              opcodes.Set(entry.InstDef.Opcode1, true);
              if (entry.InstDef.Opcode2 > 0)
                opcodes.Set(entry.InstDef.Opcode2, true);
            }
            catch (Exception)
            {
              bError = true;
              break;
            }
            // An instruction with no operands must end right after the count field. For
            // "NOP=1,0,0" Splits.Length is 7, while "NOP=1,0,0..0" is rejected because its nine
            // elements exceed that.
            if (entry.InstDef.MaxOpas == 0)
            {
              //  Must have only 7 entries on the line
              if (Splits.Length > 7)
              {
                bError = true;
                break;
              }
            }
            else
            {
              // A fixed count reads exactly MinOpas fields. The min..max form reads one more, the
              // definition GetOperandDef reuses for every operand past it, so the ADD example
              // reads two fields for 1..3. MaxOpas itself does not limit how many fields are read.
              int numOpas = entry.InstDef.MinOpas;
              if (bVariableOpas)
                numOpas++;
              for (int i = 0; i < numOpas; i++)
              {
                if (iOpa >= Splits.Length)
                {
                  bError = true;
                  break;
                }
                // Each operand field must follow a ',' element; a ".." or a missing field ends the
                // read with a syntax error.
                if (Splits[iOpa] != ",")
                {
                  bError = true;
                  break;
                }
                iOpa++;
                OpaDef operandDef = new OpaDef();
                string sIndicators = null;
                // Indicator letters sit in brackets after the field, e.g. "R[wx]" sets bWritten
                // and bIndexed and leaves Method as "R". A '[' at index 0 is not treated as an
                // indicator, so the field fails the type-list check. A missing ']' gives index2 of
                // -1, which the < 2 test catches.
                index = Splits[iOpa].IndexOf('[');
                if (index > 0)
                {
                  int index2 = Splits[iOpa].IndexOf(']', index);
                  if (index2 < 2)
                  {
                    bError = true;
                    break;
                  }
                  sIndicators = Splits[iOpa].Substring(index + 1, index2 - index - 1);
                  Splits[iOpa] = Splits[iOpa].Substring(0, index);

                  if (sIndicators.IndexOfAny(new char[] { 'w', 'W' }) >= 0)
                    operandDef.bWritten = true;
                  if (sIndicators.IndexOfAny(new char[] { 'x', 'X' }) >= 0)
                    operandDef.bIndexed = true;
                }
                // A field starting with "Opa" (case-sensitive) names a handler method; anything
                // else must be a type list.
                bool bLibrary = (Splits[iOpa].IndexOf("Opa") == 0);

                if (!bLibrary)
                {
                  if (!isValidOpaTypeList(Splits[iOpa]))
                  {
                    bError = true;
                    break;
                  }
                }
                operandDef.Method = Splits[iOpa];
                // Without an OperandParser the file is still checked and Method is recorded, but
                // Parser stays null and handler names are not verified.
                if (OpaParser != null)
                {
                  if (bLibrary)
                  {
                    operandDef.Parser = OpaParser.GetOpaParserDelegate(operandDef.Method);
                    if (operandDef.Parser == null)
                    {
                      m_sErrMsg = string.Format("Operand parser method '{0}' not found", operandDef.Method);
                      bError = true;
                      break;
                    }
                  }
                  else
                    operandDef.Parser = new OperandParser.ParserDelegate(OpaParser.OpaTypeList);
                }
                // Appended in loop order, so definition i matches operand i.
                entry.InstDef.SetOperandDef(i, operandDef);
                iOpa++;
              }
              // Leftover elements after the expected fields mean more operands were written than
              // the declared count. For "LD=12,0,1,R,R", iOpa stops at 9 against a length of 11.
              if (iOpa != Splits.Length)
                bError = true;
              // The inner break only leaves the for loop, so this re-check is what stops the read
              // loop after an operand error.
              if (bError)
                break;
            }

            // The check runs after parsing so a duplicate is reported by name. It catches both an
            // earlier line of the file and a reserved word added beforehand, e.g. "DBX" if
            // AddReservedWords ran first.
            if (m_hashTable.Contains(sMnemonic))
            {
              m_sErrMsg = string.Format("Multi-defined mnemonic: {0}", sMnemonic);
              bError = true;
              break;
            }
            m_hashTable.Add(sMnemonic, entry);
          }

          // Entries accepted before the failing line stay in the table. The message names that
          // line's number and falls back to "Syntax Error" when no specific text was set.
          if (bError)
          {
            m_sErrMsg = string.Format("{0}: Line: {1}, File: {2}", m_sErrMsg == null ? "Syntax Error" : m_sErrMsg, lineNum, sFilePath);
            return false;
          }
          // An unclosed block comment is only detected at end of file, so lineNum here is the
          // file's last line number.
          if (blockCommentCount > 0)
          {
            m_sErrMsg = string.Format("Missing closing '*/' : Line: {0}, File: {1}", lineNum, sFilePath);
            return false;
          }
        }
      }
      catch (Exception E)
      {
        // Catches failures outside the per-line handling, such as File.OpenText failing on a
        // missing file, and keeps the exception's message.
        m_sErrMsg = E.Message;
        return false;
      }

      return true;
    }

    protected bool isValidMnemonic(string mnemonic)
    {
      // Mnemonics are 2 to 7 characters: a letter first, then letters or digits. Char.IsLetter
      // accepts any Unicode letter, so "LD2" passes while "2LD" and "LD_X" fail.
      if (mnemonic.Length < 2 || mnemonic.Length > 7)
        return false;

      for (int i = 0; i < mnemonic.Length; i++)
      {
        if (i == 0)
        {
          if (!Char.IsLetter(mnemonic[i]))
            return false;
        }
        else
        {
          if (!Char.IsLetterOrDigit(mnemonic[i]))
            return false;
        }
      }

      return true;
    }

    protected bool isValidOpaTypeList(string typeList)
    {
      // Upper-casing makes "r|k" match. The list passes as soon as any one '|'-separated item is
      // known, so "R|Q" is accepted because of R, and an empty field fails since it matches no
      // case.
      string s = typeList.ToUpper();
      string[] vb = Regex.Split(s, @"\|");
      foreach (string vbi in vb)
      {
        switch (vbi)
        {
        case "R":
        case "T":
        case "C":
        case "I":
        case "O":
        case "F":
        case "TEXT":
        case "X":
        case "DB":
        case "DBX":
        case "SEMA":
        case "S":
        case "K":
        case "K16":
        case "K31":
        case "K32":
        case "K313":
        case "=":
          return true;
        }
      }
      return false;
    }

    public string GetLastError()
    {
      // Null after a successful ReadInstructionSetFile; otherwise the message built by the last
      // failed read.
      return m_sErrMsg;
    }

    protected Hashtable m_hashTable;
    protected string m_sErrMsg;
  }
#endregion

#region OperandParser
  /// <summary>
  /// Parses instruction operands.
  /// </summary>
  public class OperandParser
  {
    /// <summary>
    /// Handlers take no arguments and return nothing, so any parsing state has to live in the
    /// OperandParser instance the delegate is bound to.
    /// </summary>
    public delegate void ParserDelegate();
    /// <summary>
    /// Supplied by the constructor; delegates from GetOpaParserDelegate are bound to this instance
    /// and so share this field.
    /// </summary>
    protected Scanner m_scanner;

    public OperandParser(Scanner scanner)
    {
      m_scanner = scanner;
    }

    public OperandParser.ParserDelegate GetOpaParserDelegate(string sParserMethod)
    {
      // Names must match exactly, case included, as written in the instruction file. An unknown
      // name returns null, which ReadInstructionSetFile reports as "Operand parser method ... not
      // found". Each call builds a new delegate, so definitions naming the same handler get
      // separate delegate objects.
      switch (sParserMethod)
      {
      case "OpaF":           return new ParserDelegate(OpaF);
      case "OpaOF":          return new ParserDelegate(OpaOF);
      case "OpaOFTC":        return new ParserDelegate(OpaOFTC);
      case "OpaIOFTC":       return new ParserDelegate(OpaIOFTC);
      case "OpaOFTCRM":      return new ParserDelegate(OpaOFTCRM);
      case "OpaIOFTCRK":     return new ParserDelegate(OpaIOFTCRK);
      case "OpaR":           return new ParserDelegate(OpaR);
      case "OpaRp1":         return new ParserDelegate(OpaRp1);
      case "OpaRm1":         return new ParserDelegate(OpaRm1);
      case "OpaRm11":        return new ParserDelegate(OpaRm11);
      case "OpaRm12":        return new ParserDelegate(OpaRm12);
      case "OpaRK":          return new ParserDelegate(OpaRK);
      case "OpaRC":          return new ParserDelegate(OpaRC);
      case "OpaRTC":         return new ParserDelegate(OpaRTC);
      case "OpaOFm9":        return new ParserDelegate(OpaOFm9);
      case "OpaRTCIOFDBK":   return new ParserDelegate(OpaRTCIOFDBK);
      case "OpaIOFTCNumBits":return new ParserDelegate(OpaIOFTCNumBits);
      case "OpaOFTCNumBits": return new ParserDelegate(OpaOFTCNumBits);
      case "OpaIOFmNumDigits":return new ParserDelegate(OpaIOFmNumDigits);
      case "OpaOFmNumDigits":return new ParserDelegate(OpaOFmNumDigits);
      case "OpaDBXRTC":      return new ParserDelegate(OpaDBXRTC);
      case "OpaDBXRK":       return new ParserDelegate(OpaDBXRK);
      case "OpaRTCK":        return new ParserDelegate(OpaRTCK);
      case "OpaRF":          return new ParserDelegate(OpaRF);
      case "OpaRTCOFDBK":    return new ParserDelegate(OpaRTCOFDBK);
      case "OpaFnomc":       return new ParserDelegate(OpaFnomc);
      case "OpaTCnomc":      return new ParserDelegate(OpaTCnomc);
      case "OpaCC":          return new ParserDelegate(OpaCC);
      case "OpaCCRel":       return new ParserDelegate(OpaCCRel);
      case "OpaCCCOB":       return new ParserDelegate(OpaCCCOB);
      case "OpaCCPB":        return new ParserDelegate(OpaCCPB);
      case "OpaCCSB":        return new ParserDelegate(OpaCCSB);
      case "OpaCCFB":        return new ParserDelegate(OpaCCFB);
      case "OpaCCTest":      return new ParserDelegate(OpaCCTest);
      case "OpaCCOffset":    return new ParserDelegate(OpaCCOffset);
      case "OpaCCR":         return new ParserDelegate(OpaCCR);
      case "OpaSC":          return new ParserDelegate(OpaSC);
      case "OpaCLHPZNE":     return new ParserDelegate(OpaCLHPZNE);
      case "Opa32Positive":  return new ParserDelegate(Opa32Positive);
      case "Opa32Signed":    return new ParserDelegate(Opa32Signed);
      case "OpaNumBits":     return new ParserDelegate(OpaNumBits);
      case "OpaNumDigits":   return new ParserDelegate(OpaNumDigits);
      case "OpaTimebase":    return new ParserDelegate(OpaTimebase);
      case "OpaSEMA":        return new ParserDelegate(OpaSEMA);
      case "OpaExponent":    return new ParserDelegate(OpaExponent);
      case "OpaPriority":    return new ParserDelegate(OpaPriority);
      case "OpaTimerRes":    return new ParserDelegate(OpaTimerRes);
      case "OpaCOB":         return new ParserDelegate(OpaCOB);
      case "OpaXOB":         return new ParserDelegate(OpaXOB);
      case "OpaPB":          return new ParserDelegate(OpaPB);
      case "OpaFB":          return new ParserDelegate(OpaFB);
      case "OpaFBParamList": return new ParserDelegate(OpaFBParamList);
      case "OpaTEXT":        return new ParserDelegate(OpaTEXT);
      case "OpaChanBase":    return new ParserDelegate(OpaChanBase);
      case "OpaSignal":      return new ParserDelegate(OpaSignal);
      case "OpaChannel":     return new ParserDelegate(OpaChannel);
      case "OpaStation":     return new ParserDelegate(OpaStation);
      case "OpaSwitch":      return new ParserDelegate(OpaSwitch);
      case "OpaCtrChan":     return new ParserDelegate(OpaCtrChan);
      case "OpaSB":          return new ParserDelegate(OpaSB);
      case "OpaST":          return new ParserDelegate(OpaST);
      case "OpaTR":          return new ParserDelegate(OpaTR);
      case "OpaSTnomc":      return new ParserDelegate(OpaSTnomc);
      case "OpaSTList":      return new ParserDelegate(OpaSTList);
      case "OpaTRList":      return new ParserDelegate(OpaTRList);
      case "Opa16Unsigned":  return new ParserDelegate(Opa16Unsigned);
      case "OpaRTCIOFDBK_R": return new ParserDelegate(OpaRTCIOFDBK_R);
      case "OpaRTCOFDBK_R":  return new ParserDelegate(OpaRTCOFDBK_R);
      case "OpaRTCDBX_R":    return new ParserDelegate(OpaRTCDBX_R);
      case "OpaDBXRK_R":     return new ParserDelegate(OpaDBXRK_R);
      case "OpaRTCK_R":      return new ParserDelegate(OpaRTCK_R);
      case "OpaCSFLib":      return new ParserDelegate(OpaCSFLib);
      }
      return null;
    }

    /// <summary>
    /// Bound by ReadInstructionSetFile to every operand given as a type list rather than a handler
    /// name.
    /// </summary>
    public void OpaTypeList()
    {
    }

    protected bool parseTypes(DataType[] types)
    {
      return true;
    }

    /// <summary>
    /// Each handler below lists the data types its operand accepts, in array order, and passes them
    /// to parseTypes.
    /// </summary>
    protected void OpaF()
    {
      DataType[] types = {
        DataType.F
      };
      parseTypes(types);
    }
    protected void OpaOF()
    {
      DataType[] types = {
        DataType.O,
        DataType.F
      };
      parseTypes(types);
    }
    protected void OpaOFTC()
    {
      DataType[] types = {
        DataType.O,
        DataType.F,
        DataType.T,
        DataType.C
      };
      parseTypes(types);
    }
    protected void OpaIOFTC()
    {
      DataType[] types = {
        DataType.I,
        DataType.O,
        DataType.F,
        DataType.T,
        DataType.C
      };
      parseTypes(types);
    }
    protected void OpaOFTCRM()
    {
      DataType[] types = {
        DataType.O,
        DataType.F,
        DataType.T,
        DataType.C,
        DataType.R,
        DataType.M
      };
      parseTypes(types);
    }
    protected void OpaIOFTCRK()
    {
      DataType[] types = {
        DataType.I,
        DataType.O,
        DataType.F,
        DataType.T,
        DataType.C,
        DataType.R,
        DataType.K
      };
      parseTypes(types);
    }
    protected void OpaR()
    {
      DataType[] types = {
        DataType.R
      };
      parseTypes(types);
    }
    /// <summary>
    /// OpaRp1, OpaRm1, OpaRm11 and OpaRm12 pass the same single-R list as OpaR, so their type lists
    /// do not tell them apart.
    /// </summary>
    protected void OpaRp1()
    {
      DataType[] types = {
        DataType.R
      };
      parseTypes(types);
    }
    protected void OpaRm1()
    {
      DataType[] types = {
        DataType.R
      };
      parseTypes(types);
    }
    protected void OpaRm11()
    {
      DataType[] types = {
        DataType.R
      };
      parseTypes(types);
    }
    protected void OpaRm12()
    {
      DataType[] types = {
        DataType.R
      };
      parseTypes(types);
    }
    protected void OpaRK()
    {
      DataType[] types = {
        DataType.R,
        DataType.K
      };
      parseTypes(types);
    }
    protected void OpaRC()
    {
      DataType[] types = {
        DataType.R,
        DataType.C
      };
      parseTypes(types);
    }
    protected void OpaRTC()
    {
      DataType[] types = {
        DataType.R,
        DataType.T,
        DataType.C
      };
      parseTypes(types);
    }
    /// <summary>
    /// Uses the same O, F list as OpaOF.
    /// </summary>
    protected void OpaOFm9()
    {
      DataType[] types = {
        DataType.O,
        DataType.F
      };
      parseTypes(types);
    }
    protected void OpaRTCIOFDBK()
    {
      DataType[] types = {
        DataType.R,
        DataType.T,
        DataType.C,
        DataType.I,
        DataType.O,
        DataType.F,
        DataType.DB,
        DataType.K
      };
      parseTypes(types);
    }
    /// <summary>
    /// Same five types as OpaIOFTC; OpaOFTCNumBits below likewise repeats OpaOFTC's list.
    /// </summary>
    protected void OpaIOFTCNumBits()
    {
      DataType[] types = {
        DataType.I,
        DataType.O,
        DataType.F,
        DataType.T,
        DataType.C
      };
      parseTypes(types);
    }
    protected void OpaOFTCNumBits()
    {
      DataType[] types = {
        DataType.O,
        DataType.F,
        DataType.T,
        DataType.C
      };
      parseTypes(types);
    }

    /// <summary>
    /// Each of the remaining handlers is reachable only through its exact name in
    /// GetOpaParserDelegate.
    /// </summary>
    protected void OpaIOFmNumDigits()
    {
    }
    protected void OpaOFmNumDigits()
    {
    }
    protected void OpaDBXRTC()
    {
    }
    protected void OpaDBXRK()
    {
    }
    protected void OpaRTCK()
    {
    }
    protected void OpaRF()
    {
    }
    protected void OpaRTCOFDBK()
    {
    }
    protected void OpaFnomc()
    {
    }
    protected void OpaTCnomc()
    {
    }
    protected void OpaCC()
    {
    }
    protected void OpaCCRel()
    {
    }
    protected void OpaCCCOB()
    {
    }
    protected void OpaCCPB()
    {
    }
    protected void OpaCCSB()
    {
    }
    protected void OpaCCFB()
    {
    }
    protected void OpaCCTest()
    {
    }
    protected void OpaCCOffset()
    {
    }
    protected void OpaCCR()
    {
    }
    protected void OpaSC()
    {
    }
    protected void OpaCLHPZNE()
    {
    }
    protected void Opa32Positive()
    {
    }
    protected void Opa32Signed()
    {
    }
    protected void OpaNumBits()
    {
    }
    protected void OpaNumDigits()
    {
    }
    protected void OpaTimebase()
    {
    }
    protected void OpaSEMA()
    {
    }
    protected void OpaExponent()
    {
    }
    protected void OpaPriority()
    {
    }
    protected void OpaTimerRes()
    {
    }
    protected void OpaCOB()
    {
    }
    protected void OpaXOB()
    {
    }
    protected void OpaPB()
    {
    }
    protected void OpaFB()
    {
    }
    protected void OpaFBParamList()
    {
    }
    protected void OpaTEXT()
    {
    }
    protected void OpaChanBase()
    {
    }
    protected void OpaSignal()
    {
    }
    protected void OpaChannel()
    {
    }
    protected void OpaStation()
    {
    }
    protected void OpaSwitch()
    {
    }
    protected void OpaCtrChan()
    {
    }
    protected void OpaSB()
    {
    }
    protected void OpaST()
    {
    }
    protected void OpaTR()
    {
    }
    protected void OpaSTnomc()
    {
    }
    protected void OpaSTList()
    {
    }
    protected void OpaTRList()
    {
    }
    protected void Opa16Unsigned()
    {
    }
    protected void OpaRTCIOFDBK_R()
    {
    }
    protected void OpaRTCOFDBK_R()
    {
    }
    protected void OpaRTCDBX_R()
    {
    }
    protected void OpaDBXRK_R()
    {
    }
    protected void OpaRTCK_R()
    {
    }
    protected void OpaCSFLib()
    {
    }
  }
#endregion
}
