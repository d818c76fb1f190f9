using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ElveRo.PG5.Build
{
	public static class Utils
	{
		[Flags] public enum AttrEditFlag : uint
		{
			TYPE	= 0x00000001,
			TYPEI	= 0x00000002,
			TYPEO	= 0x00000004,
			TYPEF	= 0x00000008,
			TYPER	= 0x00000010,
			TYPEK	= 0x00000020,
			TYPET	= 0x00000040,
			TYPEC	= 0x00000080,

			SCOPE	= 0x00001000,
			SCOPEB	= 0x00002000,
			SCOPEM	= 0x00004000,
			SCOPEG	= 0x00008000,

			VALUE	= 0x00100000,
			FTINIT	= 0x00200000,
			COMMENT	= 0x00400000,
			NO		= 0x80000000,
		}

		private static	string[]			m_sDataTypes = 
			new string[] {	"",		// INVALID
							"K", "F", "I", "O", "IO", "R", "T", "C", "TC",		// SIMPLESYMBOLS (offset is DataType.K = 1)
							"DB", "TEXT",										// BLOCKS (offset is DataType.DB = 0x0A)
							"SEMA", "DBX", "IB", "COB", "XOB", "FB", "PB", "SB", "IST", "ST", "TR"
							, "GROUP", "MACRO", "M", "SF"
						};

		private static Scanner			m_scanner = null;
		private static ExpressionEvaluator m_expressionEvaluator = null;
		private static StringBuilder	m_sb = null;
		private static Scanner			m_attrScanner = null;

		/// <summary>
		/// Check, if a string is a valid expression.
		/// </summary>
		/// <param name="s">expression string</param>
		/// <returns>
		/// true, if the expression is valid
		/// false, otherwise
		/// </returns>
		public static bool CheckExpression(string s)
		{
			if (m_scanner == null)
			{
				m_scanner = new Scanner();
			}
			if (m_expressionEvaluator == null)
			{
				m_expressionEvaluator = new ExpressionEvaluator();
			}
			m_scanner.StartStringScan(s);
			int value;
			DataType type;
			DataUnits units;
			bool isConst;
			BuildError error = m_expressionEvaluator.Evaluate(m_scanner, null, ExpressionEvaluator.ControlFlag.ALLOWSYMBOLS, out value, out type, out units, out isConst);

			if (error != BuildError.NONE)
			{
				return false;
			}
			if (units != DataUnits.HEX && units != DataUnits.NONE)
			{
				return false;
			}
			if (m_scanner.NextToken() != ScannerToken.EOL)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true, if a string is a valid symbol name
		/// </summary>
		/// <param name="sSymbol">a symbol name
		/// valid symbol contains only alphanumeric characters and period or underscore
		/// and must not start with punctuation character or decimal digit
		/// may end on name.number</param>
		/// <returns></returns>
		public static bool IsValidSymbol(string sSymbol)
		{
			if (sSymbol == null || sSymbol.Length == 0)
			{
				return false;
			}

			int cNameDotPos = - 1;
			bool bLastWasDot = false;

			for (int i = 0; i < sSymbol.Length; ++i)
			{
				char c = sSymbol[i];

				if (i == 0)
				{
					if (c == '.' || Char.IsDigit(c))
					{
						return false;
					}
				}

				// check correct syntax
				if (c == '.')
				{
					if (bLastWasDot)
					{
						return false;
					}

					bLastWasDot = true;
					cNameDotPos = i;
				}
				else
				{
					bLastWasDot = false;
					if (! Char.IsLetterOrDigit(c) && c != '_')
					{
						return false;
					}
				}
			}

			// last cannot be a dot
			if (bLastWasDot || cNameDotPos >= sSymbol.Length)
			{
				return false;
			}

			// make sure postfix begins with a character
			if (cNameDotPos > 0)
			{
				char c = sSymbol[cNameDotPos + 1];
				if (!Char.IsLetter(c))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns true if a string is a valid symbol and not a reserved system symbol name.
		/// </summary>
		/// <param name="sSymbol"> a symbol name
		/// valid user symbol contains only alphanumeric characters and period or underscore
		/// and must not start with punctuation character or decimal digit as well as 
		/// underscore.
		/// May not end on .number.</param>
		/// <returns></returns>
		public static bool IsValidUserSymbol(string sSymbol)
		{
			if(!IsValidSymbol(sSymbol) || sSymbol[0] == '_')
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Check if a symbol name is a reserved word like M or TEXT.
		/// </summary>
		/// <param name="sSymbol">the symbol the should be checked</param>
		/// <returns>true, if sSymbol is a reseved word, else false</returns>
		public static bool IsReservedWord(string sSymbol)
		{
			return Sasm52.PcdIsSymbolValid(sSymbol, true) == 3;
		}

		/// <summary>
		/// converts register number from 0..7023 into operand code
		/// </summary>
		/// <param name="regNum"></param>
		/// <returns></returns>
		public static UInt16 RegNumToOpa(UInt32 regNum)
		{
			return (Convert.ToUInt16((uint)(0x8000 + (regNum & 0x0FFF) * 4 + ((regNum >> 12) & 3))));
		}

		/// <summary>
		/// converts from operand code into register number
		/// </summary>
		/// <param name="opa"></param>
		/// <returns></returns>
		public static UInt32 OpaToRegNum(UInt16 opa)
		{
			return (Convert.ToUInt32(((opa & 3) << 12) + ((opa >> 2) & 0xFFF)));
		}

		/// <summary>
		/// returns a datatype based on a operand code
		/// </summary>
		/// <param name="opa"></param>
		/// <returns></returns>
		public static DataType GetTypeFromOpa(ushort opa)
		{
			switch (opa & 0xE000)
			{
				case 0x2000:
					return DataType.IO;
				case 0x4000:
					return DataType.F;
				case 0x6000:
					if ((opa & 0x1FFF) < 2048)
					{
						return DataType.TC;
					}
					return DataType.F;
				case 0x8000:
				case 0xA000:
					return DataType.R;
				case 0xC000:
				case 0xE000:
					return DataType.K;
				default:
					return DataType.NONE;
			}
		}

		/// <summary>
		/// Returns a string for a datatype
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string GetDataTypeString(DataType type)
		{
			if (type == DataType.INVALID) { return "INVALID"; }
			int itype = (int)type;
			if ((itype & 0x100) != 0) { itype -= 0x0E5; }
			if (itype >= m_sDataTypes.Length)
			{
				return "INVALID";
			}
			return m_sDataTypes[itype];
		}

		/// <summary>
		/// returns a DataType enum based on string value
		/// </summary>
		/// <param name="sType"></param>
		/// <returns></returns>
		public static DataType GetDataType(string sType)
		{
			int ntLen = sType.Length;
			for (int i = 0; i < m_sDataTypes.Length; i++)
			{
				string type = m_sDataTypes[i];
				if (ntLen == type.Length &&
					String.Compare(sType, type, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return (DataType)i;
				}
			}
			return DataType.NONE;
		}

		/// <summary>
		/// compares symbol names for sorting.
		/// pays attention to embedded numbers.
		/// return sa - sb
		/// </summary>
		/// <param name="sa"></param>
		/// <param name="sb"></param>
		/// <returns></returns>
		public static int CompareSymbolName(string sa, string sb)
		{
			int diff = 0;
			int i = 0;
			int j = 0;
			for (; ; )
			{
				if (i >= sa.Length || j >= sb.Length)
				{
					// different length => a < b if a shorter
					return sa.Length - sb.Length;
				}
				char a = sa[i];
				char b = sb[j];
				if (Char.IsDigit(a) && Char.IsDigit(b))
				{
					// decode embedded numbers
					int an = 0;
					do
					{
						an = an * 10 + (a - '0');
						if (++i >= sa.Length)
						{
							break;
						}
						a = sa[i];
					} while (Char.IsDigit(a) && an < 0xFFFFFFF);

					int bn = 0;
					do
					{
						bn = bn * 10 + (b - '0');
						if (++j >= sb.Length)
						{
							break;
						}
						b = sb[j];
					} while (Char.IsDigit(b) && bn < 0xFFFFFFF);

					diff = an - bn;
					if (diff != 0)
					{
						return diff;
					}
				}
				else // at least one is not a digit
				{
					// compare strings
					if (a == '_')
						a = ' ';
					if (b == '_')
						b = ' ';
					diff = Char.ToUpper(a) - Char.ToUpper(b);
					if (diff != 0)
					{
						return diff;
					}
					++i;
					++j;
				}
			}
		}

		/// <summary>
		/// compares two values with a given units
		/// right now only implemented for FFP and IEEE
		/// since these float's may very slightly because of the conversion
		/// otherwise (memcmp) used
		/// </summary>
		/// <param name="v1">first value</param>
		/// <param name="v2">second value</param>
		/// <param name="units">units of the data</param>
		/// <returns>0 if equal, -1 if v1 is lower than v2, 1 if v1 is greater than v2</returns>
		public static int CompareValues(uint v1, uint v2, DataUnits units)
		{
			switch (units)
			{
				case DataUnits.FFP:
					{
						if (v1 != v2)
						{
							float f1 = LanverexLib.PcdFFPToIEEE(v1);
							float f2 = LanverexLib.PcdFFPToIEEE(v2);
							if (f1 < f2)
							{
								return -1;
							}
							else
							{
								return 1;
							}
						}
					}
					break;

				case DataUnits.IEEE:
					{
						if (v1 != v2)
						{
							byte [] bytes = BitConverter.GetBytes(v1);
							Single f1 = BitConverter.ToSingle(bytes, 0);
							bytes = BitConverter.GetBytes(v2);
							Single f2 = BitConverter.ToSingle(bytes, 0);

							if (f1 < f2)
							{
								return -1;
							}
							else
							{
								return 1;
							}
						}
					}
					break;

				case DataUnits.HEX:
				case DataUnits.BIN:
				case DataUnits.CHAR:
				case DataUnits.TIME_S:
				case DataUnits.TIME_MS:
					{
						if (v1 < v2)
						{
							return -1;
						}
						else if (v1 > v2)
						{
							return 1;
						}
					}
					break;

				default:
					if ((int)v1 < (int)v2)
					{
						return -1;
					}
					else if ((int)v1 > (int)v2)
					{
						return 1;
					}
					break;
			}

			return 0;
		}

		/// <summary>
		/// Check, if a string, given as address value attribute, is a valid value.
		/// This function makes sure that it is either NULL (OK) or it ends in EOL
		/// token (error). This doesn't call PcdIsValid.
		/// </summary>
		/// <param name="dataType">the data type value</param>
		/// <param name="sAddressValue">the string containing the address value attribute</param>
		/// <returns></returns>
		public static string CheckAddressValue(DataType dataType, string sAddressValue)
		{
			if (m_scanner == null)
			{
				m_scanner = new Scanner();
			}
			if (m_expressionEvaluator == null)
			{
				m_expressionEvaluator = new ExpressionEvaluator();
			}
			if (m_sb == null)
			{
				m_sb = new StringBuilder(100);
			}

			m_scanner.StartStringScan(sAddressValue);

			// flags
			bool    allowInitValue = false;
			bool    allowArray = false;
			bool    addressOptional = true;
			bool    suppressMultiInitValues = false;
			bool    allowNegativeArg = false;

			// limits
			int   minMediumAddr = 0;
			int   maxMediumAddr = 0;

			switch (dataType)
			{
				case DataType.NONE:
					minMediumAddr = int.MinValue;
					maxMediumAddr = int.MaxValue;
					addressOptional = false;
					break;

				case DataType.K:
					maxMediumAddr = 0x3FFF;
					addressOptional = false;
					break;

				case DataType.SEMA:
					maxMediumAddr = 99;
					addressOptional = false;
					break;

				case DataType.DBX:
				case DataType.IB:
					maxMediumAddr = 0x3FFF;
					addressOptional = false;
					break;

				case DataType.COB:
					maxMediumAddr = 31;
					break;
				
				case DataType.XOB:
					maxMediumAddr = 63;
					break;

					
				case DataType.FB:
					maxMediumAddr = 1999;
					break;

				case DataType.PB:
					maxMediumAddr = 999;
					break;

				case DataType.SB:
					maxMediumAddr = 99;
					break;

				case DataType.IST:
				case DataType.ST:
				case DataType.TR:
					maxMediumAddr = 5999;
					break;

				case DataType.F:
					maxMediumAddr = 0x3FFF;
					allowInitValue = true;
					allowArray = true;
					suppressMultiInitValues = true;
					break;

				case DataType.I:
				case DataType.O:
				case DataType.IO:
					maxMediumAddr = 0x1FFF;
					allowInitValue = true;
					allowArray = true;
					suppressMultiInitValues = true;
					break;

				case DataType.R:
					maxMediumAddr = 0x3FFF;
					allowInitValue = true;
					allowArray = true;
					allowNegativeArg = true;
					break;

				case DataType.T:
				case DataType.C:
				case DataType.TC:
					maxMediumAddr = 1599;
					allowInitValue = true;
					allowArray = true;
					break;

				case DataType.DB:
				case DataType.TEXT:
					maxMediumAddr = 0x1FFF;
					allowArray = true;
					break;

				default:
					return formatErrorMessage(BuildError.INVALIDDATATYPE);
			}

			ScannerToken t = m_scanner.NextToken();
			if (t == ScannerToken.EOL || t == ScannerToken.EOF)
			{
				if (!addressOptional)
				{
					return formatErrorMessage(BuildError.SYNTAX);
				}

				// if a word has only the data type with no address
				return null;
			}

			int value = 0;
			DataType type = DataType.NONE;
			DataUnits units = DataUnits.NONE;
			bool isConst = false;
			BuildError error = BuildError.NONE;

			if (t == ScannerToken.OPENSQUARE)
			{
				// not allowed, supply address value
				if (!addressOptional)
				{
					return formatErrorMessage(BuildError.SYNTAX);
				}
			}
			else if (t == ScannerToken.ASSIGN)
			{
				// not allowed, supply address value
				if (!addressOptional)
				{
					return formatErrorMessage(BuildError.SYNTAX);
				}
			}
			else
			{
				m_scanner.UngetToken();
				error = m_expressionEvaluator.Evaluate(m_scanner, null, ExpressionEvaluator.ControlFlag.ALLOWSYMBOLS, out value, out type, out units, out isConst);

				if (error != BuildError.NONE)
				{
					return formatErrorMessage(error);
				}

				if (units == DataUnits.FFP && dataType != DataType.NONE)
				{
					return formatErrorMessage(BuildError.ILLEGALFLOATOP);
				}
				if (units == DataUnits.TIME_S || units == DataUnits.TIME_MS)
				{
					if (dataType != DataType.NONE)
					{
						return formatErrorMessage(BuildError.ILLEGALTIMEOP);
					}
				}

				if (isConst)
				{
					if (value < minMediumAddr || value > maxMediumAddr)
					{
						return formatErrorMessage(BuildError.INVALIDVALUE);
					}
				}
				t = m_scanner.NextToken();
			}
		     
			int size = 0;
			if (t == ScannerToken.OPENSQUARE)
			{
				if (!allowArray)
				{
					return formatErrorMessage(BuildError.ARRAYSIZENOTALLOWED);
				}

				bool sizeIsConst = false;
				error = m_expressionEvaluator.Evaluate(m_scanner, null, ExpressionEvaluator.ControlFlag.ALLOWSYMBOLS, out size, out type, out units, out sizeIsConst);

				if (error != BuildError.NONE)
				{
					return formatErrorMessage(error);
				}

				if (units == DataUnits.FFP)
				{
					return formatErrorMessage(BuildError.ILLEGALFLOATOP);
				}
				if (units == DataUnits.TIME_S || units == DataUnits.TIME_MS)
				{
					return formatErrorMessage(BuildError.ILLEGALTIMEOP);
				}
				if (units == DataUnits.CHAR)
				{
					return formatErrorMessage(BuildError.SYNTAX);
				}

				if (sizeIsConst)
				{
					if (size <= 0 || size > maxMediumAddr + 1)
					{
						return formatErrorMessage(BuildError.INVALIDARRAYSIZE);
					}

					if (isConst && (uint)(value + size - 1) > (uint)maxMediumAddr)
					{
						return formatErrorMessage(BuildError.INVALIDARRAYSIZE);
					}
				}
				else
				{
					size = 0;
				}

				t = m_scanner.NextToken();
				if (t != ScannerToken.CLOSESQUARE)
				{
					return formatErrorMessage(BuildError.SYNTAX);
				}

				t = m_scanner.NextToken();
			}
		     
			int nValues = 0;
			int pos = m_scanner.NextIndex;
			if (t == ScannerToken.ASSIGN)
			{
				if (!allowInitValue)
				{
					return formatErrorMessage(BuildError.INITVALUESNOTALLOWED);
				}

				do
				{
					// type dependent initial value - NO symbollist, NO *
					error = m_expressionEvaluator.Evaluate(m_scanner, null, ExpressionEvaluator.ControlFlag.ALLOWSYMBOLS, out value, out type, out units, out isConst);

					if (error != BuildError.NONE)
					{
						return formatErrorMessage(error);
					}
					nValues++;

					if (isConst)
					{
						if ( suppressMultiInitValues && (uint)value > 1)
						{
							return formatErrorMessage(BuildError.INVALIDINITVALUE);
						}

						if (value < 0 && !allowNegativeArg)
						{
							return formatErrorMessage(BuildError.INVALIDINITVALUE);
						}
					}

					t = m_scanner.NextToken();
				} while (t == ScannerToken.COMMA);

				if (size > 0 && nValues > size)
				{
					return formatErrorMessage(BuildError.TOOMANYINITVALUES);
				}
				if (size == 0 && nValues > 1)
				{
					return formatErrorMessage(BuildError.TOOMANYINITVALUES);
				}
			}

			if (t == ScannerToken.ERROR || t == ScannerToken.FATAL)
			{
				return formatErrorMessage(m_scanner.ErrorID);
			}
			if (t != ScannerToken.EOL)
			{
				return formatErrorMessage(BuildError.SYNTAX);
			}

			return null;
		}

		private static string formatErrorMessage(BuildError buildError)
		{
			m_sb.Length = 0;
			m_sb.AppendFormat("Error B{0:D4}: {1}", (int)buildError, LanverexLib.GetSaiatextMessage("Sbuild52", "E", (int)buildError));

			return m_sb.ToString();
		}

		/// <summary>
		/// Formats a symbol definition so it is easier to read.
		/// </summary>
		/// <param name="sInString">the symbol definition string that needs to be reformated</param>
		/// <param name="sOutString">the formated string</param>
		/// <returns>true, if sInString is changed, false if it's unscanable or there were now changes</returns>
		public static bool FormatAddressValue(string sInString, out string sOutString)
		{
			if (m_sb == null)
			{
				m_sb = new StringBuilder();
			}
			m_sb.Length = 0;
			sOutString = null;

			if (m_scanner == null)
			{
				m_scanner = new Scanner();
			}
			if (m_sb == null)
			{
				m_sb = new StringBuilder(100);
			}

			m_sb.Length = 0;
			m_scanner.StartStringScan(sInString);

			ScannerToken t;
			while (true)
			{
				t = m_scanner.NextToken();
				if (t == ScannerToken.EOL || t == ScannerToken.EOF)
				{
					break;
				}
				
				switch(t)
				{
				case ScannerToken.OPENSQUARE:
					m_sb.Append(" [");
					break;

				case ScannerToken.DECNUM:
					m_sb.AppendFormat("{0}", m_scanner.Value);
					break;

				case ScannerToken.HEXNUM:
					m_sb.AppendFormat("0{0:X}H", m_scanner.Value);
					break;

				case ScannerToken.ASSIGN:
					m_sb.Append(" := ");
					break;
				
				case ScannerToken.FATAL:
				case ScannerToken.ERROR:
					return false;
				
				case ScannerToken.DIRECTIVE:
				case ScannerToken.IDENT:
				case ScannerToken.LABEL:
				default:
					m_scanner.AppendTokenString(ref m_sb);
					break;
				}
			}

			bool bChanged = m_sb.Length != sInString.Length;
			if (!bChanged)
			{
				// different content
				for (int i = 0; i < m_sb.Length; ++i)
				{
					if (m_sb[i] != sInString[i])
					{
						bChanged = true;
						break;
					}
				}
			}
			if (bChanged)
			{
				sOutString = m_sb.ToString();
				return true;
			}

			sOutString = null;
			return false;
		}

		/// <summary>
		/// Parse a Device file and return all files that are linked and needed for symbol lookup
		/// </summary>
		/// <param name="sDeviceFilePath">path to the device file (*.pcd)</param>
		/// <param name="sArrayFiles">array of file paths for linked PlainSource files</param>
		/// <returns>false if a file cannot be read or parsed</returns>
		public static bool GetDeviceFilesList(string sDeviceFilePath, out string[] sArrayFiles)
		{
			sArrayFiles = null;

			Lanverex.IniFile iniDevice = new Lanverex.IniFile();
			if (!iniDevice.Read(sDeviceFilePath))
			{
				return false;
			}

			int deviceIndex = iniDevice.GetSectionIndex("Device");
			if (deviceIndex < 0)
			{	// no PCD?!
				deviceIndex = iniDevice.GetSectionIndex("SAIA PG5 CPU File - DO NOT EDIT");
				if (deviceIndex < 0)
				{
					return false;
				}
			}

			string sNbr = iniDevice.GetEntryValue(deviceIndex, "NumberOfFiles");
			int nbrFiles = 0;
			Int32.TryParse(sNbr, out nbrFiles);

			// first count linked files
			StringBuilder sb = new StringBuilder(10);
			int nLinkedFiles = 0;
			for (int i = 0; i < nbrFiles; ++i)
			{
				sb.Length = 0;
				sb.AppendFormat("File{0}", i + 1);
				deviceIndex = iniDevice.GetSectionIndex(sb.ToString());
				if (deviceIndex >= 0)
				{
					string sLinked = iniDevice.GetEntryValue(deviceIndex, "Linked");
					bool bLinked = sLinked.Length > 0 && sLinked[0] == '1';

					string sFlags = iniDevice.GetEntryValue(deviceIndex, "Flags");
					int nFileFlags = 0;
					Int32.TryParse(sFlags, out nFileFlags);

					if (bLinked || (nFileFlags & 0x01) == 0x01)
					{
						++nLinkedFiles;
					}
				}
			}
			sArrayFiles = new string[nLinkedFiles];
			if (nLinkedFiles == 0)
			{
				return true;
			}

			string sBaseDir = System.IO.Path.GetDirectoryName(sDeviceFilePath);

			int n = 0;
			for (int i = 0; i < nbrFiles; ++i)
			{
				sb.Length = 0;
				sb.AppendFormat("File{0}", i + 1);
				deviceIndex = iniDevice.GetSectionIndex(sb.ToString());
				if (deviceIndex >= 0)
				{
					string sLinked = iniDevice.GetEntryValue(deviceIndex, "Linked");
					bool bLinked = sLinked.Length > 0 && sLinked[0] == '1';

					string sFlags = iniDevice.GetEntryValue(deviceIndex, "Flags");
					int nFileFlags = 0;
					Int32.TryParse(sFlags, out nFileFlags);

					if (bLinked || (nFileFlags & 0x01) == 0x01)
					{
						sArrayFiles[n++] = LanverexLib.GetFullPath(sBaseDir, iniDevice.GetEntryValue(deviceIndex, "Name"));
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Parse general edit attribute settings
		/// </summary>
		/// <param name="sEditAttr"></param>
		/// <param name="Flags"></param>
		/// <returns>true, if the string has a valid syntax</returns>
		public static bool ParseEditAttr(string sEditAttr, out AttrEditFlag Flags)
		{
			Flags = 0;
			AttrEditFlag f = 0;

			if (m_attrScanner == null)
			{
				m_attrScanner = new Scanner();
			}
			if (!m_attrScanner.StartStringScan(sEditAttr))
			{
				return false;
			}

			ScannerToken t = m_attrScanner.NextToken();
			if (t != ScannerToken.IDENT || !m_attrScanner.CompareToken("EDIT"))
			{
				return false;
			}

			t = m_attrScanner.NextToken();
			if (t != ScannerToken.EQUALS)
			{
				return false;
			}

			bool bEndLoop = false;
			do
			{
				t = m_attrScanner.NextToken();
				if (t == ScannerToken.EOL)
				{
					bEndLoop = true;
				}
				else if (t == ScannerToken.IDENT)
				{
					bEndLoop = false;
					if (m_attrScanner.CompareToken("NO"))
					{
						f |= AttrEditFlag.NO;
					}
					else if (m_attrScanner.CompareToken("TYPE"))
					{
						if ((f & AttrEditFlag.TYPE) != 0)
						{
							return false;
						}
						f |= AttrEditFlag.TYPE;

						t = m_attrScanner.NextToken();
						if (t != ScannerToken.COLON)
						{
							return false;
						}

						t = m_attrScanner.NextToken();
						if (t != ScannerToken.IDENT)
						{
							return false;
						}

						for (int i = 0; i < m_attrScanner.TokenLength; i++)
						{
							char c = m_attrScanner.sLine[m_attrScanner.StartIndex + i];
							switch (Char.ToUpper(c))
							{
								case 'I':
									f |= AttrEditFlag.TYPEI;
									break;
								case 'O':
									f |= AttrEditFlag.TYPEO;
									break;
								case 'C':
									f |= AttrEditFlag.TYPEC;
									break;
								case 'F':
									f |= AttrEditFlag.TYPEF;
									break;
								case 'T':
									f |= AttrEditFlag.TYPET;
									break;
								case 'R':
									f |= AttrEditFlag.TYPER;
									break;
								case 'K':
									f |= AttrEditFlag.TYPEK;
									break;
								default:
									return false;
							}
						}
					}
					else if (m_attrScanner.CompareToken("VALUE"))
					{
						if ((f & AttrEditFlag.VALUE) != 0)
						{
							return false;
						}
						f |= AttrEditFlag.VALUE;
						if (!skipValueList())
						{
							return false;
						}
					}
					else if (m_attrScanner.CompareToken("FTINIT") || m_attrScanner.CompareToken("INIT"))
					{
						if ((f & AttrEditFlag.FTINIT) != 0)
						{
							return false;
						}
						f |= AttrEditFlag.FTINIT;
						if (!skipValueList())
						{
							return false;
						}
					}
					else if (m_attrScanner.CompareToken("SCOPE"))
					{
						if ((f & AttrEditFlag.SCOPE) != 0)
						{
							return false;
						}
						f |= AttrEditFlag.SCOPE;

						t = m_attrScanner.NextToken();
						if (t != ScannerToken.COLON)
						{
							f |= (AttrEditFlag.SCOPEB | AttrEditFlag.SCOPEM | AttrEditFlag.SCOPEG);
							m_attrScanner.UngetToken();
						}
						else
						{
							t = m_attrScanner.NextToken();
							if (t != ScannerToken.IDENT)
							{
								return false;
							}
							for (int i = 0; i < m_attrScanner.TokenLength; i++)
							{
								char c = Char.ToUpper(m_attrScanner.sLine[m_attrScanner.StartIndex + i]);
								if (c == 'B')
								{
									f |= AttrEditFlag.SCOPEB;
								}
								else if (c == 'M')
								{
									f |= AttrEditFlag.SCOPEM;
								}
								else if (c == 'G')
								{
									f |= AttrEditFlag.SCOPEG;
								}
								else
								{
									 return false;
								}
							}
						}
					}
					else if (m_attrScanner.CompareToken("COMMENT"))
					{
						if ((f & AttrEditFlag.COMMENT) != 0)
						{
							return false;
						}
						f |= AttrEditFlag.COMMENT;
					}
					else
					{
						return false;
					}

					t = m_attrScanner.NextToken();
					if (t == ScannerToken.EOL)
					{
						bEndLoop = true;
					}
					else if (t == ScannerToken.COMMA)
					{
						// do nothing
					}
					else
					{
						return false;
					}
				}
				else // wrong token type
				{
					return false;
				}
			}
			while (!bEndLoop);

			if (f == 0)
			{
				return false;       // missing parameters
			}
			if ((f & AttrEditFlag.NO) != 0 && (f & (~AttrEditFlag.NO)) != 0)
			{
				return false;           // invalid combination of parameters
			}

			Flags = f;
			return true;
		}

		private static bool skipValueList()
		{
			if (m_attrScanner.NextToken() != ScannerToken.COLON)
			{
				return false;
			}

			bool bEndLoop = false;
			do
			{
				ScannerToken t = m_attrScanner.NextToken();
				switch (t)
				{
					case ScannerToken.EOF:
					case ScannerToken.EOL:
					case ScannerToken.COMMA:
						bEndLoop = true;
						break;

					case ScannerToken.ERROR:
					case ScannerToken.FATAL:
						return false;

					default:
						break;
				}
			} while (!bEndLoop);

			m_attrScanner.UngetToken();
			return true;
		}
	}// class Utils
}// namespace
