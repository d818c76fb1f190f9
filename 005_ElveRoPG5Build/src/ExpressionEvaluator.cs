/*
 * Evaluates an integer expression read token by token from a Scanner, using recursive descent in
 * which heir1 through heir10 each handle one precedence level, lowest first: |, ^, &, relational,
 * equality, shifts, additive, multiplicative, unary, then primaries. Each binary level reads one
 * token past its operand and pushes it back with UngetToken when it is not its operator, so the
 * scanner must allow one token of pushback. Errors anywhere are thrown as ExprException and turned
 * into a BuildError return by Evaluate, which also resets all member state so an instance can be
 * reused.
 */
using System;

namespace ElveRo.PG5.Build
{
    public class ExpressionEvaluator
    {
        protected Scanner m_scanner;
        protected SymTab m_symTab;
        protected ControlFlag m_controlFlags;
        /// <summary>
        /// Counts operands read so far; once it exceeds one, float and time units are rejected.
        /// </summary>
        protected int m_nValues;
        protected int m_value;
        protected DataType m_type;
        protected DataUnits m_units;

        /// <summary>
        /// Cleared when an identifier is accepted without a symbol table; the result is then a
        /// placeholder and division by zero is not reported.
        /// </summary>
        protected bool m_bEvaluated;
        
        [Flags]
        public enum ControlFlag
        {
            Normal = 0x00,
            ALLOWCOMPAREOPS = 0x01,
            ALLOWSYMBOLS = 0x02,
        }

        /// <summary>
        /// Carries the BuildError out of the recursive calls to Evaluate, the only place where it
        /// is caught.
        /// </summary>
        protected class ExprException : Exception
        {
            protected BuildError m_errNo;

            public BuildError ErrNo
            {
                get { return m_errNo; }
            }

            public ExprException(BuildError errNo)
                : base()
            {
                m_errNo = errNo;
            }
        }

        protected void error(BuildError errNo)
        {
            throw new ExprException(errNo);
        }

        /// <summary>
        /// On success returns BuildError.NONE and the token after the expression is pushed back, so
        /// the caller reads it next. On failure all outputs are zero or NONE and bEvaluated is
        /// false, whatever was parsed before the error.
        /// </summary>
        public BuildError Evaluate(Scanner Scanner, SymTab SymTab, ControlFlag ControlFlags,
            out int Value, out DataType Type, out DataUnits Units, out bool bEvaluated)
        {
            m_scanner      = Scanner;
            m_symTab       = SymTab;
            m_controlFlags = ControlFlags;
            m_nValues      = 0;
            m_value        = 0;
            m_type         = DataType.NONE;
            m_units        = DataUnits.NONE;
            m_bEvaluated   = true;

            try
            {
                m_value = heir1();
            }
            catch (ExprException e)
            {
                Value = 0;
                Type = DataType.NONE;
                Units = DataUnits.NONE;
                bEvaluated = false;
                return e.ErrNo;
            }

            Value     = m_value;
            Type      = m_type;
            Units     = m_units;
            bEvaluated = m_bEvaluated;
            return BuildError.NONE;
        }

        protected int heir1()
        {
            int value = heir2();
            while (m_scanner.NextToken() == ScannerToken.OR)
            {
                value |= heir2();
            }
            m_scanner.UngetToken();
            return (value);
        }

        protected int heir2()
        {
            int value = heir3();
            while (m_scanner.NextToken() == ScannerToken.XOR)
            {
                value ^= heir3();
            }
            m_scanner.UngetToken();
            return (value);
        }

        protected int heir3()
        {
            int value = heir4();
            while (m_scanner.NextToken() == ScannerToken.AND)
            {
                value &= heir4();
            }
            m_scanner.UngetToken();
            return (value);
        }

        protected int heir4()
        {
            int value = heir5();
            // Without ALLOWCOMPAREOPS no token is read at this level, so none needs pushing back.
            if ((m_controlFlags & ControlFlag.ALLOWCOMPAREOPS) == 0)
                return value;
            // Relational operators bind looser than == and != here, so 1 < 2 == 0 parses as 1 < (2
            // == 0), giving 1 < 0 = 0; each comparison yields 1 or 0 and chains left to right.
            for (;;)
            {
                switch (m_scanner.NextToken())
                {
                    case ScannerToken.LE: value = (value <= heir5()) ? 1 : 0; break;
                    case ScannerToken.GE: value = (value >= heir5()) ? 1 : 0; break;
                    case ScannerToken.LT: value = (value <  heir5()) ? 1 : 0; break;
                    case ScannerToken.GT: value = (value >  heir5()) ? 1 : 0; break;
                    default: goto outOfLoop;
                }
            }
            outOfLoop:
            m_scanner.UngetToken();
            return (value);
        }

        protected int heir5()
        {
            int value = heir6();
            if ((m_controlFlags & ControlFlag.ALLOWCOMPAREOPS) == 0)
                return value;
            for (;;)
            {
                switch (m_scanner.NextToken())
                {
                    case ScannerToken.NE:     value = (value != heir6()) ? 1 : 0; break;
                    case ScannerToken.EQUALS: value = (value == heir6()) ? 1 : 0; break;
                    default: goto outOfLoop;
                }
            }
            outOfLoop:
            m_scanner.UngetToken();
            return (value);
        }

        protected int heir6()
        {
            int value = heir7();                                        //  heir6 -> heir7
            for (;;)
            {
                switch (m_scanner.NextToken())
                {
                    // C# uses only the low five bits of an int shift count, so 1 << 33 gives 2.
                    case ScannerToken.SHL: value <<= heir7(); break;    //  heir6 -> heir6 << heir7
                    case ScannerToken.SHR: value >>= heir7(); break;    //  heir6 -> heir6 >> heir7
                    default: goto outOfLoop;
                }
            }
            outOfLoop:
            m_scanner.UngetToken();
            return (value);
        }

        protected int heir7()
        {
            int value = heir8();        //  heir7 -> heir8
            for (;;)
            {
                switch (m_scanner.NextToken())
                {
                    case ScannerToken.PLUS:  value += heir8(); break;    //  heir7 -> heir7 + heir8
                    case ScannerToken.MINUS: value -= heir8(); break;    //  heir7 -> heir7 - heir8
                    default: goto outOfLoop;
                }
            }
            outOfLoop:
            m_scanner.UngetToken();
            return (value);
        }

        protected int heir8()
        {
            int n;
            int value = heir9();        //  heir8 -> heir9
            for (;;)
            {
                n = 0;
                switch (m_scanner.NextToken())
                {
                    case ScannerToken.MUL: value *= heir9(); break;    //  heir8 -> heir8 * heir9
                    // When m_bEvaluated is false a zero divisor is a placeholder from an
                    // unresolved symbol, so the break leaves value unchanged instead of raising
                    // DIVIDEBYZERO; for X / Y with no symbol table the result is 0.
                    case ScannerToken.DIV: n = heir9();
                        if (n == 0)
                        {
                            if (m_bEvaluated == false)
                                break;
                            error(BuildError.DIVIDEBYZERO);
                        }
                        value /= n;
                        break;    //  heir8 -> heir8 / heir9
                    case ScannerToken.MOD: n = heir9();
                        if (n == 0)
                        {
                            if (m_bEvaluated == false)
                                break;
                            error(BuildError.DIVIDEBYZERO);
                        }
                        value %= n;
                        break;    //  heir8 -> heir8 % heir9
                    default: goto outOfLoop;
                }
            }
            outOfLoop:
            m_scanner.UngetToken();
            return (value);
        }

        protected int heir9()
        {
            DataType Type;
            switch (m_scanner.NextToken())
            {
                case ScannerToken.IDENT:
                    // An identifier naming a data type acts as a prefix: it is consumed and the
                    // value of the following unary expression is returned unchanged. Any other
                    // identifier is pushed back for heir10 to treat as an operand.
                    Type = m_scanner.GetDataType();
                    if (Type == DataType.INVALID)
                    {
                        m_scanner.UngetToken();
                        goto tryHeir10;
                    }
                    else
                        return heir9();
                // NOT is bitwise complement, so -~0 evaluates ~0 = -1 and then -(-1) = 1.
                case ScannerToken.NOT:      return (~heir9());
                case ScannerToken.MINUS:    return (-heir9());
                case ScannerToken.PLUS:     return ( heir9());
                default:
                    m_scanner.UngetToken();
                    break;
            }
        tryHeir10:
            return heir10();
        }

        protected int heir10()
        {
            int value;
            switch (m_scanner.NextToken())
            {
                case ScannerToken.OPENBRACKET:
                    value = heir1();
                    // The bracketed part is a full expression starting from the lowest precedence
                    // level, so (1 | 2) * 3 gives 9.
                    if (m_scanner.NextToken() != ScannerToken.CLOSEBRACKET)
                        error(BuildError.MISSINGCLOSINGBRACKET);
                    break;
                case ScannerToken.DECNUM:
                case ScannerToken.HEXNUM:
                case ScannerToken.BINNUM:
                case ScannerToken.FFPNUM:
                case ScannerToken.TIME:
                case ScannerToken.CHAR:
                case ScannerToken.IEEENUM:
                    // Units come from the first literal only; later literals never change them.
                    if (m_units == DataUnits.NONE)
                        m_units = m_scanner.ValueUnits;
                    m_nValues++;
                    // A float or time value may stand alone, but as soon as a second operand is
                    // read while such units are set, the expression is rejected; found symbols add
                    // to the count without this check.
                    if (m_nValues > 1)
                    {
                        if (m_units == DataUnits.FFP || m_units == DataUnits.IEEE)
                            error(BuildError.ILLEGALFLOATOP);
                        if (m_units == DataUnits.TIME_S || m_units == DataUnits.TIME_MS)
                            error(BuildError.ILLEGALTIMEOP);
                    }

                    value = (int)m_scanner.Value;
                    break;
                case ScannerToken.IDENT:
                    string sTokenString = null;
                    m_scanner.GetTokenString(ref sTokenString);
                    // A compiler keyword gives RESERVEDWORD and any other nonzero result gives
                    // INVALIDSYMBOL, both before any symbol lookup.
                    int n = Sasm52.PcdIsInternalSymbolValid(sTokenString, true);
                    if (n == (int) Sasm52.SYMVALID.Symb_foundCompilerKeyword) error(BuildError.RESERVEDWORD);
                    if (n != 0) error(BuildError.INVALIDSYMBOL);

                    if (m_symTab == null)
                    {
                        // Without a symbol table, ALLOWSYMBOLS decides between a SYNTAX error and
                        // a zero placeholder.
                        if ((m_controlFlags & ControlFlag.ALLOWSYMBOLS) == 0)
                            goto default;
                        m_bEvaluated = false;   // Tell caller that this expression is not really evaluated yet
                        value = 0;
                    }
                    else
                    {
                        string tokenString = null;
                        m_scanner.GetTokenString(ref tokenString);
                        Symbol symbol = m_symTab.Find(tokenString);
                        // error throws, so symbol.Value is never read for a missing symbol.
                        if (symbol == null)
                            error(BuildError.SYMBOLNOTFOUND);
                        m_nValues++;
                        value = (int)symbol.Value;
                    }
                    break;
                case ScannerToken.FATAL:
                case ScannerToken.ERROR:
                    error(m_scanner.ErrorID);
                    // These assignments only satisfy C# definite assignment, since error always
                    // throws.
                    value = 0;
                    break;
                default:
                    error(BuildError.SYNTAX);
                    value = 0;
                    break;
            }
            return value;
        }

    }
}
