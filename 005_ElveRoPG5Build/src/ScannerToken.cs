/*
 * Lists the kinds of token a scanner can report, from end-of-input and error results through
 * numbers, text and names to operator and punctuation symbols.
 */
namespace ElveRo.PG5.Build
{
    public enum ScannerToken
    {
        /// <summary>
        /// No member has an explicit value, so NONE is 0 and each later member is one more; moving
        /// a member changes its value.
        /// </summary>
        NONE,
        EOF,
        EOL,
        FATAL,
        ERROR,
        DIRECTIVE,
        IDENT,
        LABEL,
        DECNUM,
        HEXNUM,
        BINNUM,
        FFPNUM,
        COMMENT,
        COMMENT2,
        SPECIALOP,
        DOLLAR,
        TWODOLLARS,
        TIME,
        CHAR,
        TEXT,

        RANGE,
        SHL,
        LT,
        GT,
        LE,
        NE,
        GE,
        SHR,
        PLUS,
        MINUS,
        MUL,
        DIV,
        MOD,
        AND,
        OR,
        XOR,
        NOT,
        EQUALS,
        COMMA,
        HASH,
        OPENBRACKET,
        CLOSEBRACKET,
        OPENSQUARE,
        CLOSESQUARE,
        OPENCURLY,
        CLOSECURLY,
        TILDE,
        QUESTION,
        COLON,
        SEMICOLON,
        ASSIGN,
        AT,
        BACKSLASH,
        ENDINCLUDE,
        TEXTFORMAT,
        CSFHEXDATA,
        IEEENUM,

        /// <summary>
        /// LAST follows the other 57 members, so its value is 57, the count of members before it.
        /// </summary>
        LAST
    }
}
