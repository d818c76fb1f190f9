/*
 * Turns a list of XML script nodes into the source text of one complete C# class whose static
 * generation method runs each node's code, each optionally guarded by a firmware version check.
 * GetClassSourceCode wraps the body built by SourceCodeVersionManagment in the fixed headers and
 * footers from IOToDBx_Global. The Name property labels the trace output and the #line file names.
 * The resulting text is compiled elsewhere and run through the class and method names those
 * constants declare.
 */
using System.Xml;
using System.Text;
using Lanverex;

namespace ElveRo.PG5.IOHandlingDBxScript
{
	class IOHandlingToDBxScriptSourceBuilder
	{
		string sName;
		public IOHandlingToDBxScriptSourceBuilder()
		{
			sName = string.Empty;
		}

		public string GetClassSourceCode( XmlNodeList xScriptCode )
		{
			// An empty list returns an empty string at once. A list whose nodes all lack text also
			// ends empty, through the check below, and is traced.
			if ( xScriptCode.Count == 0 )
				return string.Empty;
			string sCode = string.Empty;
			sCode = SourceCodeVersionManagment( xScriptCode, sName );

			if ( string.IsNullOrEmpty( sCode ) )
			{
				System.Diagnostics.Trace.WriteLine( string.Format( @"Info: '{0}' no IO To DBx Script found in XML.", sName ) );
				return string.Empty;
			}
			StringBuilder sClass = new StringBuilder();
			// Order matters: the generation header sets DevTool.xDeviceRoot before the version
			// block reads device properties, and firmwareVersion must be declared before the node
			// code whose if-guards test it.
			sClass.Append( IOToDBx_Global.sSCRIPT_REFERENCES );
			sClass.Append( IOToDBx_Global.sSCRIPT_NAMESPACE );
			sClass.Append( IOToDBx_Global.sSCRIPT_CLASSHEADER );
			sClass.Append( IOToDBx_Global.sSCRIPT_GENERATION );
			sClass.Append( IOToDBx_Global.sSCRIPT_VERSIONLOAD );
			sClass.Append( "#line 1\r\n" );
			sClass.Append( sCode );
			sClass.Append( IOToDBx_Global.sSCRIPT_GENERATION_RET );
			// Closes the class and the namespace opened by the header constants;
			// sSCRIPT_GENERATION_RET has already closed the method with return true.
			sClass.Append( "\r\n}\r\n}" );

			return sClass.ToString();
		}

		string SourceCodeVersionManagment( XmlNodeList sourceNodeList, string sectionName )
		{          
			bool bHasSourceCode = false;
			int iSourceIndex = 0;
			StringBuilder sSourceCode = new StringBuilder();
			foreach ( XmlNode node in sourceNodeList )
			{
				// Nodes without text are skipped and do not consume an index, so index numbers
				// count only the nodes that contribute code.
				if ( node.FirstChild != null && node.FirstChild.Value.Length > 0 )
				{
					bHasSourceCode = true;
					XmlAttribute minVersion = node.Attributes["minfwver"];
					XmlAttribute maxVersion = node.Attributes["maxfwver"];
					// Bit 1 marks a minfwver attribute and bit 2 a maxfwver attribute, so both
					// present gives 3 and selects the range check. The minimum is inclusive and
					// the maximum exclusive.
					int iSourceSelector = 0;
					VersionEx minimalVersion = new VersionEx();
					VersionEx maximalVersion = VersionEx.MaxVersion;
					if ( minVersion != null )
					{
						minimalVersion = VersionEx.Parse( minVersion.Value, '.' );
						iSourceSelector += 1;
					}
					if ( maxVersion != null )
					{
						maximalVersion = VersionEx.Parse( maxVersion.Value, '.' );
						iSourceSelector += 2;
					}
					switch ( iSourceSelector )
					{
						// Only 0 can reach default, since the selector is built from bits 1 and 2
						// alone.
						default: // (0) select source code, minimal and maximal version are unset.
							sSourceCode.AppendFormat(
								"\r\n#line 1 \"Template File -> IOHandlingToDBx {0} Script index={1}\"\r\n",
								sectionName, iSourceIndex );
							sSourceCode.Append( node.FirstChild.Value );
							break;

						case 1: // (1) select source code with minimal version comparison.
							// The ToString(',') text is placed inside a VersionEx constructor call
							// in the generated code, whereas the #line label uses the default
							// ToString.
							sSourceCode.AppendFormat(
								"\r\nif (new ElveRo.PG5.VersionEx({0}) <= firmwareVersion) {{\r\n",
								minimalVersion.ToString( ',' ) );
							sSourceCode.AppendFormat(
								"\r\n#line 1 \"Template File -> IOHandlingToDBx {0} Script index={1} minfwver={2}\"\r\n",
								sectionName, iSourceIndex, minimalVersion );
							sSourceCode.Append( node.FirstChild.Value );
							// AppendFormat turns the doubled brace into a single } that closes the
							// if-block opened above.
							sSourceCode.AppendFormat(@"}}
" );
							break;

						case 2: // (2) select source code with maximal version comparison.
							sSourceCode.AppendFormat(
								"\r\nif ( firmwareVersion < new ElveRo.PG5.VersionEx({0}) ) {{\r\n",
								maximalVersion.ToString( ',' ) );
							sSourceCode.AppendFormat(
								"\r\n#line 1 \"Template File -> IOHandlingToDBx {0} Script index={1} maxfwver={2}\"\r\n",
								sectionName, iSourceIndex, maximalVersion );
							sSourceCode.Append( node.FirstChild.Value  );
							sSourceCode.AppendFormat(@"}}
" );
							break;

						case 3: // select source code with minimal and maximal version comparison.
							sSourceCode.AppendFormat(
								"\r\nif ( (new ElveRo.PG5.VersionEx({0}) <= firmwareVersion) && (firmwareVersion < new ElveRo.PG5.VersionEx({1})) ) {{\r\n",
								minimalVersion.ToString( ',' ),
								maximalVersion.ToString( ',' ) );
							sSourceCode.AppendFormat(
								"\r\n#line 1 \"Template File -> IOHandlingToDBx {0} Script index={1} minfwver={2} maxfwver={3}\"\r\n",
								sectionName, iSourceIndex, minimalVersion, maximalVersion );
							sSourceCode.Append( node.FirstChild.Value );
							sSourceCode.AppendFormat(@"}}
" );
							break;
					}
					iSourceIndex += 1;
				}
			}
			return bHasSourceCode ? sSourceCode.ToString() : string.Empty;
		}

		public string Name
		{
			get { return sName; }
			set { sName = value; }
		}
	}
}
