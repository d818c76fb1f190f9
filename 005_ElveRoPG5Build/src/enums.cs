namespace ElveRo.PG5.Build
{
	public enum DataType
	{
		INVALID = -1,
		NONE = 0,
		/// <summary>
		/// UNTYPED and CONST share the value 0 with NONE, so they can't be told apart at runtime,
		/// and Enum.ToString may print any of the three names.
		/// </summary>
		UNTYPED     = NONE,
		CONST       = NONE,     // Lanverex: = 0
		K           = 1,        // Lanverex: = 1
		F           = 2,        // Lanverex: = 2
		I           = 3,        // Lanverex: = 3
		O           = 4,        // Lanverex: = 4
		IO          = 5,        // Lanverex: = 5
		R           = 6,        // Lanverex: = 6
		T           = 7,        // Lanverex: = 7
		C           = 8,        // Lanverex: = 8
		TC          = 9,        // Lanverex: = 9
		DB          = 10,       // Lanverex: = 10
		TEXT        = 11,       // Lanverex: = 11
		SEMA        = 12,       // Lanverex: = 12
		DBX         = 13,       // Lanverex: = 13
		IB          = 14,       // Lanverex: = 14
		COB         = 15,       // Lanverex: = 15
		XOB         = 16,       // Lanverex: = 16
		FB          = 17,       // Lanverex: = 17
		PB          = 18,       // Lanverex: = 18
		SB          = 19,       // Lanverex: = 19
		IST         = 20,       // Lanverex: = 20
		ST          = 21,       // Lanverex: = 21
		TR          = 22,       // Lanverex: = 22
		GROUP       = 23,       // Lanverex: = 23
		MACRO       = 24,       // Lanverex: = 24
		M           = 25,       // Lanverex: = 25
		SF          = 26,       // Lanverex: = 26
		/// <summary>
		/// LAST sits one above the highest kind, so it can bound loops or arrays; add new kinds
		/// before it and raise LAST to match.
		/// </summary>
		CALL        = 27,
		Int8        = 28,       // data types of a built program's symbols
		Int10       = 29,
		Int32       = 30,
		LAST        = 31,
	}
	public enum DataUnits
	{
		INVALID = -1,
		NONE = 0,
		/// <summary>
		/// DEC equals NONE, so an unset format means decimal.
		/// </summary>
		DEC = NONE,
		HEX = 1,
		BIN = 2,
		FFP = 3,
		CHAR = 4,
		TIME_S = 5,
		TIME_MS = 6,
		IEEE = 7,
	}

	public enum MovType
	{
		INVALID = -1,
		NONE = 0,
		BIT = 1,
		DIGIT = 2,
		NIBBLE = 3,
		BYTE = 4,
		WORD = 5,
		DWORD = 6
	}
}
