/*
 * Holds the fixed text pieces that are joined around user script code to form a compilable class,
 * plus the type and method names used to find and run that class by reflection. Also holds the
 * trace switch for this area. The names here must stay consistent with the text templates, since
 * the lookup relies on them matching.
 */
using System.Diagnostics;

namespace ElveRo.PG5.IOHandlingDBxScript
{
	public sealed class IOToDBx_Global
	{
		/// <summary>
		/// The switch level is read from application configuration under the name IOToDBx_Switch
		/// and gates the runner's error traces.
		/// </summary>
		public static TraceSwitch IOToDBx_Switch = new TraceSwitch( "IOToDBx_Switch", "DBx to IO handling script handler trace switch" );

		public const string sSCRIPT_REFERENCES = @"using System;
using System.Xml;
using System.Collections.Generic;
using ElveRo.PG5;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.Messages;
using ElveRo.PG5.SymbolDefinitionBuilder;
using ElveRo.PG5.DBBuilder;
";

		public const string sSCRIPT_NAMESPACE = @"namespace Script
{
";

		public const string sSCRIPT_CLASSHEADER = @"public class IOHandlingScript
{
";
		/// <summary>
		/// The parameter list fixes the order of the arguments array the caller passes to the
		/// invoked method. The method brace opened here is closed by sSCRIPT_GENERATION_RET.
		/// </summary>
		public const string sSCRIPT_GENERATION = @"public static bool GenerateDBx(XmlElement xDeviceRoot, XmlElement xSlot, ushort usSlotNumber, DBConfVersion configuratorVersion, DBSourceBuilder onboardConfiguration, DBSourceBuilder slotConfiguration, DBSourceBuilder onboardCommConfiguration, List<DBSourceBuilder> inputTransferDefinitionList, List<DBSourceBuilder> outputTransferDefinitionList, List<DBSourceBuilder> ILCodeToAdd, DBSourceBuilder slotDescription, List<SymbolDefinition> symbolDefinitionList)
{
DevTool.xDeviceRoot = xDeviceRoot;
";
		public const string sSCRIPT_GENERATION_RET = @"
return true;
}
";
		/// <summary>
		/// Defaults firmwareVersion to an empty VersionEx and replaces it only when the device
		/// defines the firmware version property; version guards in the script code compare against
		/// this local.
		/// </summary>
		public const string sSCRIPT_VERSIONLOAD = @"
ElveRo.PG5.VersionEx firmwareVersion = new ElveRo.PG5.VersionEx();
if ( DevTool.IsPropertyDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) )
{
	firmwareVersion = ElveRo.PG5.VersionEx.Parse( DevTool.GetStringProperty( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ), '.' );
}
";

		/// <summary>
		/// Format templates: the placeholders take version values, and doubled braces become single
		/// braces after string.Format.
		/// </summary>
		public const string sSCRIPT_VERSIONTESTMINMAX = @"
if ( (new ElveRo.PG5.VersionEx({0}) <= firmwareVersion) && (firmwareVersion < new ElveRo.PG5.VersionEx({1})) ) {{
";
		public const string sSCRIPT_VERSIONTESTMIN = @"
if (new ElveRo.PG5.VersionEx({0}) <= firmwareVersion) {{
";
		public const string sSCRIPT_VERSIONTESTMAX = @"
if ( firmwareVersion < new ElveRo.PG5.VersionEx({0}) ) {{
";
		public const string sSCRIPT_VERSIONTEST_RET = @"}}
";
		/// <summary>
		/// Must equal the namespace in sSCRIPT_NAMESPACE plus the class in sSCRIPT_CLASSHEADER, or
		/// the type lookup finds nothing.
		/// </summary>
		public const string sTYPE_SCRIPT = @"Script.IOHandlingScript";
		public const string sMETHOD_GENERATION = @"GenerateDBx";

	}
}
