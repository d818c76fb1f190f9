using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace ElveRo.PG5.Build
{
	/// <summary>
	/// utility functions around the Sasmwin.err file, that lies next to the pcd file.
	/// </summary>
	public class SasmErrorFile
	{
		#region ErrorFile structure

		/// <summary>
		/// One accepted line of Sasmwin.err.
		/// </summary>
		public class ErrItem
		{
			/// <summary>
			///  the message, for example: USER! Hi
			/// </summary>
			public string sMsg;

			/// <summary>
			/// source-code-line number, zero based
			/// </summary>
			public int nLine;

			/// <summary>
			/// filename corresponding to the code line
			/// </summary>
			public string sFname;

			/// <summary>
			/// default ctor setting all members
			/// </summary>
			/// <param name="nline"></param>
			/// <param name="smsg"></param>
			/// <param name="sfname"></param>
			public ErrItem(int nline, string smsg, string sfname)
			{
				sMsg = smsg;
				nLine = nline;
				sFname = sfname;
			}
		}

		#endregion

		public int NumErrors
		{
			// 0 before the first Read.
			get { return (null == m_errList ? 0 : m_errList.Count); }
		}

		/// <summary>
		/// Get an item at a given index.
		/// </summary>
		/// <param name="ix"></param>
		/// <returns>null, if index out of range.</returns>
		public ErrItem GetAt(int ix)
		{
			if (ix < 0 || ix >= NumErrors)
				return null;
			return m_errList[ix];
		}

		/// <summary>
		/// Reads the Sasmwin.err file from the directory of the given device file. 
		/// pays attention to the given filename. if eg a file contains errors "file2.h"
		/// and the filename is "file1.h", those errors will be neglected.
		/// </summary>
		/// <param name="sDevicePath">path of the device file</param>
		/// <param name="sFileName">Filename that the error lines refer to. Either full filename or just the filename part (without path) is acceptable. "file.ext". if null, then all errors will be taken into account</param>
		/// <param name="bRemoveFilenameFromMessages">true will remove m_sFilename from any error message when refering to the def/inc file itself</param>
		/// <returns>true on success, else false.</returns>
		public bool Read(string sDevicePath,
						 string sFileName,
						 bool bRemoveFilenameFromMessages)
		{

			// Cleared first, so after a failed Read only the items read before the failure remain.
			if (null == m_errList)
				m_errList = new List<ErrItem>();
			else
				m_errList.Clear();

			// A missing device file or error file returns false, just like a read failure.
			if (!File.Exists(sDevicePath))
				return false;		// no pcd file

			string sErrFullPath = Path.GetDirectoryName(sDevicePath) + "\\Sasmwin.err";
			if (!File.Exists(sErrFullPath))
				return false;				// no errors

			// remove the path and the extension from the filename
			bool bErrFilter = (null == sFileName); // take all errors
			string sErrorFilename =  (bErrFilter ? null : Path.GetFileNameWithoutExtension(sFileName));
			
			try
			{
				StringBuilder sb = null;
				if (bRemoveFilenameFromMessages)
				{
					// messages may contain a filename that is the same as the
					// one we're queried about, in that case that name and the colon
					// will be removed.
					sb = new StringBuilder(300);
				}

				// open file
				using (StreamReader sr = new StreamReader(sErrFullPath))
				{
					// loop over lines
					string line;
					while ((line = sr.ReadLine()) != null)
					{
						// decompose into three parts: 
						// 1.  filename without path
						// 2.  error message
						// 3.  line nr

						// 0"def.h: SYNTAX error"
						// 1"sasmwin.err"
						// 2"def.h: INTERNAL error"
						// 3"def.h: Unknown Data Type=OUTPUT"
						// 4"def.h: Line 1: Wrong File(end xy)"
						// 5"def.h: Line 148: Unknown Directive"
						// 6"def.h: Not enough space in datablock or symtab"
						// 7""
						// 8"def.h: Line 26: Exceed Total Data Len 32470"

						if (line.Length ==0 || !Char.IsLetter(line[0]))
						{
							// not a correct log-line, skip it
							continue;
						}

						// find the colon after filename
						int cColonMES = line.IndexOf(':', 0, line.Length);
						// Lines with fewer than two colons are skipped.
						if (cColonMES > 0)
						{
							// find the colon after error message - if any
							int cColonLNR = line.IndexOf(':', cColonMES + 1, line.Length - cColonMES - 1);

							// found solon after message, so there must be "Line NNN:"
							if (cColonLNR > 0)
							{
								int ixMsg = -1;
								int nOutputLineNbr=0;
								// ": Line " is 7 characters. The number is the text from there to
								// the next colon, so ": Line 26: ..." gives 26.
								if (String.Compare(line, cColonLNR, ": Line ", 0, 7) == 0)
								{
									ixMsg = line.IndexOf(':', cColonLNR+1,line.Length-cColonLNR-1);
									// A ": Line " part with no colon after it drops the line.
									if (ixMsg <= 0) 	continue;

									string sNbr = line.Substring(cColonLNR + 7, ixMsg-cColonLNR-7);
									// Text that does not parse leaves the line number at 0.
									Int32.TryParse(sNbr, out nOutputLineNbr);

								}
								else
								{
									// no line nbr available, so start the message directly after the 2nd colon in the line
									ixMsg = cColonLNR;
								}

								// get filename - and pay attention to the filter
								string sFilename = line.Substring(cColonMES + 2, cColonLNR - cColonMES - 2);
								// Names are compared without path or extension, so a filter of
								// "def.h" also matches errors reported for "def.inc".
								sFilename = Path.GetFileNameWithoutExtension(sFilename);

								// With no filter, each item carries the name taken from its own
								// line.
								if (bErrFilter)
								{
									// take all errors - no filter
									sErrorFilename = sFilename;
								}
								else if (String.Compare(sErrorFilename, sFilename, StringComparison.OrdinalIgnoreCase) != 0)
								{
									// not our file - continue
									continue;
								}

								// remove file and separator from the message, if required
								if (bRemoveFilenameFromMessages)
								{
									// remove the filename in the error message if it
									// equals the file we're currently processing
									// ie "def.h: INTEGER(1)" and remove "def.h: " from
									// the message
									sb.Length = 0;
									// Keeps the text before the first colon and everything from
									// the second colon on, so the span taken as the filename is
									// cut out with its leading ": ".
									sb.Append(line, 0, cColonMES);      // message part
									sb.Append(line, cColonLNR, line.Length - cColonLNR); // line-nr part

									m_errList.Add(new ErrItem(nOutputLineNbr, sb.ToString(), sErrorFilename));
								}
								else
								{
									// pass errors PLUS filename as we read it
									m_errList.Add(new ErrItem(nOutputLineNbr, line, sErrorFilename));
								}
							}
						}
					}// while line:=ReadLine

				}//using
			}
			catch (Exception)
			{
				// Items added before the exception stay in the list.
				return false;
			}

			// True even when no line matched the filter.
			return true;
		}

		protected List<ErrItem> m_errList;


	}// class SasmErrorFile

}// namespace
