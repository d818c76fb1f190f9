/*
 * Compiles a script held in an XML node list into an in-memory assembly and later runs it once per
 * slot with the slot's configuration builders and lists. Set ObjectName before calling Set or
 * Check, because the name is passed to the compiler and appears in every message.
 * SetIOHandlingToDBxScript or CheckIOHandlingToDBxScript must run before Run. The check variant
 * throws on a missing script or a failed setup. The set variant only traces and leaves ReadyToRun
 * false, and Run then skips the script and reports success.
 */
using Lanverex;
using System.Xml;
using ElveRo.PG5.DBBuilder;
using ElveRo.PG5.SymbolDefinitionBuilder;
using System.Collections.Generic;
using System.Diagnostics;

namespace ElveRo.PG5.IOHandlingDBxScript
{
	public class IOHandlingDBxScriptManager
	{
		/// <summary>
		/// True only when the last Set or Check call received at least one script node.
		/// </summary>
		bool bScriptDefined;
		bool bReadyToRun;

		IOHandlingToDBxScritpRunner runner;
		string sObjectName;

		public IOHandlingDBxScriptManager()
		{
			runner = new IOHandlingToDBxScritpRunner();
			sObjectName = string.Empty;
		}

		public void CheckIOHandlingToDBxScript( XmlNodeList xScriptSource )
		{
			SetIOHandlingToDBxScript( xScriptSource, true );
		}

		public void SetIOHandlingToDBxScript( XmlNodeList xScriptSource )
		{
			SetIOHandlingToDBxScript( xScriptSource, false );
		}

		void SetIOHandlingToDBxScript( XmlNodeList xScriptSource, bool check )
		{
			// An empty node list means no script, which is distinct from a script that failed to
			// compile.
			bScriptDefined = xScriptSource.Count != 0;
			if ( bScriptDefined == false )
			{
				bReadyToRun = false;
				if ( check == true )
				{
					// In check mode an absent script is an error for the caller; in normal mode it
					// is only traced below.
					throw new System.Exception( string.Format( @"Info: no script define for {0}.", sObjectName) );
				}
				Trace.WriteLineIf( IOToDBx_Global.IOToDBx_Switch.TraceInfo, string.Format( @"Info: no script define for {0}.", sObjectName ) );
				return;
			}
			IOHandlingToDBxScriptSourceBuilder builder = new IOHandlingToDBxScriptSourceBuilder();
			IOHandlingToDBxScriptCompiler compiler = new IOHandlingToDBxScriptCompiler();
			compiler.Name = sObjectName;
			// The source is generated outside the try block, so an exception from the builder
			// reaches the caller in both modes.
			string sClassSourceCode = builder.GetClassSourceCode( xScriptSource );
			try
			{
				System.Reflection.Assembly assembly;
				if ( check == true )
					assembly = compiler.Check( sClassSourceCode );
				else
					assembly = compiler.Compile( sClassSourceCode );
				if ( assembly != null )
				{
					runner.SetClassAssembly( assembly );
					bReadyToRun = true;
				}
			}
			catch( System.Exception e )
			{
				if ( check == true )
				{
					// The original exception is kept as the inner exception so the caller can see
					// the compiler or runner cause.
					throw new System.Exception( string.Format( @"Error: assembly setup fail for '{0}' ({1}).", sObjectName, e.Message ), e );
				}
				Trace.WriteLineIf( IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format( @"Error: assembly setup fail for '{0}' ({1}).", sObjectName, e.Message ) );
				bReadyToRun = false;
			}
		}

		public bool Run( XmlElement xDeviceRoot, XmlElement xSlot, ushort usSlotNumber, DBConfVersion configuratorVersion, DBSourceBuilder onboardConfiguration, DBSourceBuilder slotConfiguration, DBSourceBuilder onboardCommConfiguration, List<DBSourceBuilder> inputTransferDefinitionsListForSlot, List<DBSourceBuilder> outputTransferDefinitionsListForSlot, List<DBSourceBuilder> ILCodeToAdd, DBSourceBuilder slotDescription, List<SymbolDefinition> symbolDefinitionListForSlot )
		{
			// A missing or unusable script counts as success, so slot processing goes on without
			// it.
			if ( ( bScriptDefined == false ) || ( bReadyToRun == false ) )
				return true;
			// The runner receives the arguments as one positional array, so their order here must
			// match the parameter order the script method declares.
			object[] oArguments = new object[] { xDeviceRoot, xSlot, usSlotNumber, configuratorVersion, onboardConfiguration, slotConfiguration, onboardCommConfiguration,  inputTransferDefinitionsListForSlot, outputTransferDefinitionsListForSlot, ILCodeToAdd, slotDescription, symbolDefinitionListForSlot };
			return runner.RunIOToDBx( oArguments );
		}

		public bool ReadyToRun
		{
			get { return bReadyToRun; }
		}

		public string ObjectName
		{
			set { sObjectName = value; }
			get { return sObjectName; }
		}
	}
}
