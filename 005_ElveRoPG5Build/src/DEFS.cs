using System;

namespace ElveRo.PG5.Build
{
	/// <summary>
	/// The numeric value is shown as "Error B" plus four digits and is also the key for the message
	/// text lookup, e.g. SYNTAX prints "Error B0005". Existing numbers must not change.
	/// </summary>
	public enum BuildError
	{
		// don't change aout this to u16
		NONE = 0,
		FATAL = 1,
		INVALIDPATH = 2,			// command path for M ... cannot be processed, path does not exist of is too long
		CANTOPENFILE = 3,			// M OUT code, tried to open m_clDownloadFilePos file for writing, couldn't open
		FILEREAD = 4,				// M OUT code, encountered problems while reading source file
		SYNTAX = 5,					// plain syntax error
		LINETOOLONG = 6,			// source line to long, maximum 128 chararcters per line
		MISSINGENDIF = 7,			// search for ENDIF failed, not found
		ENDIFWITHOUTIF = 8,			// search for IF failed, not found
		INVALIDCHARSET = 9,			// source file has invalid chars in it. (?)
		MISSINGGROUPNAME = 10,		// groupname is missing in PRIVATE/PUBLIC GROUP command.
		GROUPNESTING = 11,			// group is inside another group
		WRONGENDGROUPNAME = 12,		// end group name does not match start group name
		ENDGROUPWITHOUTGROUP = 13,	// found end group but not start group
		EXPECTEDDATATYPE = 14,			// expected K,F,T,C,TC,SEMA, or DB/TEXT
		INVALIDDATATYPE = 15,			// expected K,F,T,C,TC,SEMA, or DB/TEXT
		EXPECTEDEQU = 16,			// equal sign missing in fromt of media address   	K:=3
		EXPECTEDMEDIAADDRESS = 17,	// no media address		K:= 	or 	K := 
		EXPECTEDINITVALUE = 18,		// no init values		F:= 	or 	F := 
		EXPECTEDSIZE = 19,			// no array size		DB[] or DB[]
		MISSINGCLOSINGSQUARE = 20,	// expected closing square brakcet
		UNEXPECTEDENDOFDB = 21,		// missing end db?
		UNEXPECTEDENDOFTEXT = 22,	// missing end text?
		BADENCRYPTEDFILE = 23,		// encrypted file couldn't be properly processed
		MISSINGFILENAME = 24,		// INCLUDE/LIB was used without a filename argument
		MISSINGCLOSINGQUOTE = 25,	// Include/Lib filename string type argument did miss closing quote
		RECURSIVEINCLUDE = 26,		// Include/Lib directive not supported as recursive include, endless loop?
		/// <summary>
		/// Also raised when a constant address is outside the range of its data type, e.g. K above
		/// 0x3FFF.
		/// </summary>
		INVALIDVALUE = 27,			// expression evaluates to invalid number (too high too low)....
		DIVIDEBYZERO = 28,			// Division by zero in expression?, 
		MISSINGCLOSINGBRACKET = 29,	// ')' expected in expression
		ILLEGALFLOATOP = 30,		// Only + and - are allowed with ffp?
		SYMBOLNOTFOUND = 31,		// symbol required by expression cannot be looked up.
		ENDSKIPWITHOUTSKIP = 32,	// encounted end skip without skip?
		INVALIDGROUPNAME = 33,		// to long or invalid name
		INVALIDFBNUMBER = 34,		// >801
		EXPECTEDFBNAMEORNUMBER = 35,	// only alnum?
		INVALIDSYMBOL = 36,			// same rules as for group names?
		RESERVEDWORD = 37,			// expected symbol was a reserved word
		INVALIDFBPARAMNUMBER = 38,	// number of FB parameters is out of proper range, also refers to FBEND and FBEXIT?
		INVALIDDIRECTION = 39,		// direction of a FP parameter does not match direction of formal parameter in fb header of fb expression
		CANTOPENINCLUDEFILE = 40,	// Sasm could not open one of the include/lib files
		MISSINGENDM = 41,			// no endm found for a macro
		UNEXPECTEDENDOFFILE = 42,	// no . found at end of file?
		TAGGROUPNESTING = 43,		// use of tag group nesting
		ENDTAGGROUPWITHOUTTAGGROUP = 44,	// expcted taggroup defintion at end of tag group
		WRONGENDTAGGROUPNAME = 45,	// wrong namings?
		MISSINGENDTAGGROUP = 46,	// no endtaggroup found
		MISSINGENDOFBLOCK = 47,		// endstru/endrec/endty/endui not found?
		UNEXPECTEDENDOFBLOCK = 48,	// endstru/endrect without structure/record/type/ui definitition
		WRONGENDOFBLOCK = 49,		// endstru used after an uir defition?
		EXPECTEDSFLIBNAMEORNUMBER = 50,		//	SFNAMESPACE ARRAY incorrect
		EXPECTEDSFLIBFUNCNAMEORNUMBER = 51,
		EXPECTEDSFLIBNPARAMS = 52,
		INVALIDNUMBEROFPARAMETERS = 53,
		/// <summary>
		/// Raised when there are more init values than the array size, or more than one without a
		/// constant size.
		/// </summary>
		TOOMANYINITVALUES = 54,
		ILLEGALTIMEOP = 55,				// Only + and - are allowed with T?
		/// <summary>
		/// Raised for a constant above 1 on F, I, O or IO, and for a negative value on any type
		/// except R.
		/// </summary>
		INVALIDINITVALUE = 56,			// when an initial value is given for C/F/I/O/IO/R
		/// <summary>
		/// Raised for a size of zero or less, a size above max+1, or an array running past the last
		/// address. For example, F 16380 with size 5 would end at 16384, past 0x3FFF.
		/// </summary>
		INVALIDARRAYSIZE = 57,			// Array size is too big for that type of data+addr combination
		ARRAYSIZENOTALLOWED = 58,		// an array size was given where it's  not allowed
		INITVALUESNOTALLOWED = 59,		// same as ARRAYSIZENOTALLOWED?
		INVALIDSUBTYPE = 60,

	};

	public enum CondCode
	{
		/// <summary>
		/// The only value below NONE. The rest count up from 0, so HIGH is 1 and COM is 7.
		/// </summary>
		INVALID = -1,
		NONE = 0,
		HIGH,
		LOW,
		POS,
		ZERO,
		NEG,
		ERR,
		COM
	};

	public enum DEPFILETYPE
	{
		UKNOWN = 0,
		MAIN = 1,
		INCLUDE = 2,
		LIB = 3,
		USE = 4
	};
}
