namespace ElveRo.PG5
{
	/// <summary>
	/// Contains version information used in code
	/// All data is exposed via const string declaration to allow
	/// using in C# switch statements if desired
	/// </summary>
	class VERSION_INFO
	{
		/// <summary>
		/// Use for runtime code that wants to identify if we are running a '$' version       
		/// </summary>
		public const bool PG5_DOLLAR_VERSION = false;

		/// <summary>
		/// Majoe and minor version number combined, means we have 9 minors 
		/// '12' -> V1.2
		/// </summary>
		public const string PG5_MAJOR_MINOR = "23";

		/// <summary>
		/// Major and minor version number combined with a precedin 'V' as used commonly
		/// 'V12' -> V1.2
		/// </summary>
		public const string PG5_V_MAJOR_MINOR = "V23";

		/// <summary>
		/// Major and minor version number combinded wit a dot as minor seperator
		/// '1.2'
		/// </summary>
		public const string PG5_MAJOR_DOT_MINOR = "2.3"; 

		/// <summary>
		/// Major and minor version number combinded wit a dot as minor seperator and preceded with a 'V'
		/// 'V1.2'
		/// </summary>
		public const string PG5_V_MAJOR_DOT_MINOR = "V2.3"; 


		/// <summary>
		/// Full version information major minor build combinded wit a dot seperator
		/// '1.2.102'
		/// </summary>
		public const string PG5_MAJOR_DOT_MINOR_DOT_BUILD = "2.3.192";


		/// <summary>
		/// Full version information major minor build combinded wit a dot and preceded with a 'V'
		/// 'V1.2.102'
		/// </summary>
		public const string PG5_V_MAJOR_DOT_MINOR_DOT_BUILD = "V2.3.192";

	}

}
