/*
 * Builds the IO handling DBx source text and the symbol list for one device described by an XML
 * element. GeneratesData checks the device's IO handling properties, then walks three slot
 * categories in a fixed order: onboard IO, onboard slots and onboard communications. For each slot
 * object it runs that object's IO handling script through one shared IOHandlingDBxScriptManager
 * and merges the per-slot results into lists that all passes share; expansion modules are walked
 * recursively. The merged lists go to CpuFilesGenerator.CreateOutput, and the results are then
 * read through DBxString, DBxSize and SymbolList, so GeneratesData must be called before those
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.XPath;

using ElveRo.PG5.DBBuilder;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.SymbolDefinitionBuilder;
using ElveRo.PG5.IOHandlingDBxScript;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.SourceCodeCreater
{
    /// <summary>
    /// Keeps the results of the most recent GeneratesData call in its fields, so each instance
    /// reflects only the last device it processed.
    /// </summary>
    public class IOHandlingDBxBuilder
    {
        /// <summary>
        /// Passed by ref to CreateOutput; DBxSize reports 0 while it is still null.
        /// </summary>
        private DBSourceBuilder dbBuilder;
        /// <summary>
        /// Set to the empty string on each early return of GeneratesData, or to the generated text
        /// followed by CRLF when data was found.
        /// </summary>
        private string sDBxString;
        /// <summary>
        /// Assigned only when GeneratesData gets past its device and IO handling checks, so
        /// SymbolList is null before that.
        /// </summary>
        private List<SymbolDefinition> symbolDefinitionList;

        /// <summary>
        /// Does nothing; all state is set by GeneratesData.
        /// </summary>
        public IOHandlingDBxBuilder()
        {
        }

        /// <summary>
        /// Returns false only for a null device or a device whose IO handling is unsupported or
        /// disabled; otherwise it returns true, even when no IO handling or IL data was found.
        /// </summary>
        public bool GeneratesData(XmlElement xDevice, LanverexObjectManager objectManager, CpuFilesGenerator cpuFlsGen)
        {
			if (xDevice == null)
			{
				Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, "Error : Device not found in XML data file.");
				sDBxString = String.Empty;
				return false;
			}
            // Must be assigned before the property and slot-list lookups below, because those
            // DevTool calls take no device argument.
            DevTool.xDeviceRoot = xDevice;

            // Support is checked first, then the enabled flag; both must be true to go on.
            if (!DevTool.GetBoolProperty("this", "this", "iohandling", "iohandlingsupported"))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : IO handling not supported by this device type.");
                sDBxString = String.Empty;
                return false;
            }

            if (!DevTool.GetBoolProperty("this", "this", "iohandling", "iohandlingenabled"))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : IO handling not enabled.");
                sDBxString = String.Empty;
                return false;
            }

            //-------------------------------
            // Create the data
			IOHandlingDBxScriptManager ioHandlingScriptManager = new IOHandlingDBxScriptManager();

            // source file
            DBConfVersion dbConfVersion = new DBConfVersion();
            // These accumulators are shared by all three passes, so entries appear in pass order:
            // onboard IO, then onboard slots, then communications.
            List<DBSourceBuilder> onboardConfigurationList = new List<DBSourceBuilder>();
            List<DBSourceBuilder> slotsConfigurationsList = new List<DBSourceBuilder>();
            List<DBSourceBuilder> onboardCommConfigurationsList = new List<DBSourceBuilder>();
            List<DBSourceBuilder> inputTransferDefinitionsList = new List<DBSourceBuilder>();
            List<DBSourceBuilder> outputTransferDefinitionsList = new List<DBSourceBuilder>();
            List<DBSourceBuilder> ILCodeToAdd = new List<DBSourceBuilder>();
            List<DBSourceBuilder> slotsDescriptionsList = new List<DBSourceBuilder>();
            List<SymbolDefinition> symbolList = new List<SymbolDefinition>();

            // Onboard IO
            XmlNodeList xml_onboardIOSlotsList = DevTool.GetSlotList("onboardio");
            // Starts at -1 because the helper increments it before each IO slot is used, so the
            // first IO slot gets number 0.
            int iSlotNumber = -1;
            GetIOHandlingDataFromSlotList(xDevice, xml_onboardIOSlotsList, objectManager, ref iSlotNumber,
				ioHandlingScriptManager, dbConfVersion, onboardConfigurationList, slotsConfigurationsList, inputTransferDefinitionsList, outputTransferDefinitionsList, ILCodeToAdd, slotsDescriptionsList, symbolList, true);

            // Onboard slots
            XmlNodeList xml_onboardSlotsList = DevTool.GetSlotList("onboardslots");
            // Reset so that onboard slots are numbered from 0 again instead of continuing after
            // the onboard IO slots.
            iSlotNumber = -1;
            GetIOHandlingDataFromSlotList(xDevice, xml_onboardSlotsList, objectManager, ref iSlotNumber,
				ioHandlingScriptManager, dbConfVersion, onboardConfigurationList, slotsConfigurationsList, inputTransferDefinitionsList, outputTransferDefinitionsList, ILCodeToAdd, slotsDescriptionsList, symbolList, true);

            // Onboard communications slots
            XmlNodeList xml_onboardCommSlotsList = DevTool.GetSlotList("onboardcomms");
            // The communications pass overwrites this value from each socket name, so this -1 is
            // not used as a slot number there.
            iSlotNumber = -1;
			// Only this pass receives onboardCommConfigurationsList, so it is the only pass that
			// can fill it.
			GetIOHandlingDataFromOnboardCommSlotList(xDevice, xml_onboardCommSlotsList, objectManager, ref iSlotNumber,
				ioHandlingScriptManager, dbConfVersion, onboardConfigurationList, slotsConfigurationsList, onboardCommConfigurationsList, inputTransferDefinitionsList, outputTransferDefinitionsList, ILCodeToAdd, slotsDescriptionsList, symbolList, true);

			// Output is created only if a configuration list or the IL code is non-empty; transfer
			// definitions, slot descriptions or symbols alone do not trigger it, though symbols
			// are still kept below.
			if (onboardConfigurationList.Count == 0 && slotsConfigurationsList.Count == 0 &&
				onboardCommConfigurationsList.Count == 0 &&
				ILCodeToAdd.Count == 0)
			{
				Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no IO handling data or IL data found.");
			}
			else
			{
				// A CRLF is appended after the generated text, so DBxString ends with a line
				// break.
				sDBxString = cpuFlsGen.CreateOutput(
					dbConfVersion, slotsDescriptionsList, onboardConfigurationList, slotsConfigurationsList, onboardCommConfigurationsList,
					inputTransferDefinitionsList, outputTransferDefinitionsList,
					ILCodeToAdd, xDevice, ref dbBuilder) + "\r\n";
			}

			// Symbols
			symbolDefinitionList = symbolList;

            // Reached both when output was created and when nothing was found, so callers cannot
            // tell the two cases apart from the return value.
            return true;
        }
        /// <summary>
        /// Walks one slot list, recursing into expansion modules. iSlotNumber is passed by ref so
        /// nested slots keep counting from the parent's number. When bSupportIOHandling is false,
        /// the script runs for any named object whether or not it supports IO handling;
        /// GeneratesData always passes true.
        /// </summary>
        private void GetIOHandlingDataFromSlotList(XmlElement        xDevice,
                                                   XmlNodeList       xSlotList,
												   LanverexObjectManager objectManager,
												   ref int		     iSlotNumber,
                                                   IOHandlingDBxScriptManager ioHandlingScriptManager,
                                                   DBConfVersion     configuratorVersion,
                                                   List<DBSourceBuilder>    onboardConfigurationList,
                                                   List<DBSourceBuilder>    slotsConfigurationsList,
                                                   List<DBSourceBuilder>    inputTransferDefinitionsList,
                                                   List<DBSourceBuilder>     outputTransferDefinitionsList,
                                                   List<DBSourceBuilder>	ILCodeToAdd,
												   List<DBSourceBuilder>    slotsDescriptionsList,
												   List<SymbolDefinition>   symbolDefinitionList,
                                                   bool             bSupportIOHandling)
        {
			// Runs on every call, including each recursive call made for an expansion module.
			DBSourceBuilder.ResetILDeclaration();	// Make sure we start each device with CLEAN IL declarations!
            
			// Onboard IO
            foreach (XmlNode xSlotNode in xSlotList)
            {
                // The number is advanced only for IO slots and before the object name check, so an
                // empty IO slot still uses up a number. Example: IO, non-IO, IO from a start of -1
                // gives 0, unchanged, then 1.
                int iSlotType;
                if (DevTool.IsIOSlot(xSlotNode, out iSlotType))
                {
                    iSlotNumber++;
                }

                // Slot
                string sObjectName = DevTool.GetObjectNameFromSlot(xSlotNode);

                // Slots without an object name are skipped after numbering.
                if (!String.IsNullOrEmpty(sObjectName))
                {
                    // IO expansion module
                    if (objectManager.HasSlots(sObjectName))
                    {
                        // add internal slot description
                        slotsDescriptionsList.Add(CreateIOExpansionSlotDescription(sObjectName));

                        // add expansion elements
                        XmlNodeList xml_expansionSlotsList = xSlotNode.SelectNodes("Object/SlotList/Category[@name='slots']/Slot");                        
						// Children come from the module's "slots" category. Because iSlotNumber is
						// shared by ref, if the parent slot was number 1, its first two IO child
						// slots become 2 and 3. The expansion module itself runs no script,
						// because of the else-if below.
						GetIOHandlingDataFromSlotList(xDevice,
													  xml_expansionSlotsList, objectManager, ref iSlotNumber,
                                                      ioHandlingScriptManager,
                                                      configuratorVersion,
                                                      onboardConfigurationList,
                                                      slotsConfigurationsList,
                                                      inputTransferDefinitionsList,
                                                      outputTransferDefinitionsList,
													  ILCodeToAdd,
                                                      slotsDescriptionsList,
													  symbolDefinitionList,
                                                      bSupportIOHandling);
                    }

                    // Stand alone module or a device with a IO extention with a linked ioHandlingToDBx sript
					else if (objectManager.SupportIOHandling(sObjectName) || !bSupportIOHandling)
					{
                        // The shared script manager is retargeted before each Run, so ObjectName
                        // and the script must both be set for each slot.
                        ioHandlingScriptManager.ObjectName = sObjectName;
						ioHandlingScriptManager.SetIOHandlingToDBxScript(objectManager.GetXmlIOHandlingToDBxScriptSource(sObjectName));

						// DBX Source Builder
						DBSourceBuilder dbxOnboardConfigurationBuilder = new DBSourceBuilder(0, false);
						DBSourceBuilder dbxSlotsConfigurationsBuilder = new DBSourceBuilder(0, false);
						DBSourceBuilder dbxOnboardCommConfigurationsBuilder = new DBSourceBuilder(0, false);
						List<DBSourceBuilder> inputTransferDefinitionsListForEachSlot = new List<DBSourceBuilder>();
						List<DBSourceBuilder> outputTransferDefinitionsListForEachSlot = new List<DBSourceBuilder>();
						List<DBSourceBuilder> ILCodeToAddForEachSlot = new List<DBSourceBuilder>();
                        // Run receives iSlotNumber cast to UInt16; if no IO slot has been counted
                        // yet, -1 converts to 65535 in the default unchecked context.
                        DBSourceBuilder slotsDescriptionListForEachSlot = new DBSourceBuilder(0, false);

                        // symbol
                        List<SymbolDefinition> symbolListForEachSlot = new List<SymbolDefinition>();

                        // Result container
                        DBConfVersion cfgUtilityVersion = new DBConfVersion();

                        // Run
                        if (ioHandlingScriptManager.Run(xDevice,
                                                        (XmlElement)xSlotNode,
                                                        (UInt16)iSlotNumber,
                                                        cfgUtilityVersion,
                                                        dbxOnboardConfigurationBuilder,
                                                        dbxSlotsConfigurationsBuilder,
														dbxOnboardCommConfigurationsBuilder,
                                                        inputTransferDefinitionsListForEachSlot,
                                                        outputTransferDefinitionsListForEachSlot,
														ILCodeToAddForEachSlot,
                                                        slotsDescriptionListForEachSlot,
                                                        symbolListForEachSlot))
                        {
                            // Store if possible
							if (dbxOnboardConfigurationBuilder.dbElementsList.Count > 0 || 
								dbxSlotsConfigurationsBuilder.dbElementsList.Count > 0)
                            {
								// The full merge happens only when onboard or slot configuration
								// was produced. In this method the onboard communications builder
								// is filled by Run but never stored.
								if (dbxOnboardConfigurationBuilder.dbElementsList.Count > 0)
								{
									onboardConfigurationList.Add(dbxOnboardConfigurationBuilder);
								}

								if (dbxSlotsConfigurationsBuilder.dbElementsList.Count > 0)
								{
									slotsConfigurationsList.Add(dbxSlotsConfigurationsBuilder);
								}

								// Transfer definitions, IL code, the slot description and symbols
								// are merged together with the configuration so they stay aligned.
								inputTransferDefinitionsList.AddRange(inputTransferDefinitionsListForEachSlot);
								outputTransferDefinitionsList.AddRange(outputTransferDefinitionsListForEachSlot);
								ILCodeToAdd.AddRange(ILCodeToAddForEachSlot);
								slotsDescriptionsList.Add(slotsDescriptionListForEachSlot);
								symbolDefinitionList.AddRange(symbolListForEachSlot);

								// A later slot with a positive version overwrites an earlier one,
								// and zero leaves it alone. Example: slots that report 3, 0 and 2
								// leave the version at 2.
								if (cfgUtilityVersion.CfgUtilityVersion > 0)
                                {
                                    configuratorVersion.CfgUtilityVersion = cfgUtilityVersion.CfgUtilityVersion;
                                }
							}
							else
							{
								// Also pick up symbols from modules (like RIO and ES3) that do not generate an IOH!
								if (symbolListForEachSlot.Count > 0)
								{
									// Without configuration data only symbols and IL code are
									// kept; transfer definitions and the slot description from
									// this run are dropped.
									symbolDefinitionList.AddRange(symbolListForEachSlot);
								}

								if (ILCodeToAddForEachSlot.Count > 0)
								{
									ILCodeToAdd.AddRange(ILCodeToAddForEachSlot);
								}
									
							}
                        }
                        else
                        {
                            // A failed run only traces a warning; nothing from this slot is merged
                            // and the loop goes on.
                            Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning, String.Format("Warning : the IO handling script do not return the IO handling DBx segments for '{0}'.", sObjectName));
							// DO NOT THROW ERROR IN THIS CASE (OCCURS WHEN THE DEVICECONFIGURATOR.XML IS NOT THERE (BUG PG5-90)
                        }
                    }
                }
            }
        }
		/// <summary>
		/// Handles communication sockets. It does not recurse or check HasSlots, and it takes the
		/// slot number from the socket name instead of a counter. It also stores the onboard
		/// communications configuration.
		/// </summary>
		private void GetIOHandlingDataFromOnboardCommSlotList(XmlElement        xDevice,
													XmlNodeList       xSlotList,
													LanverexObjectManager objectManager,
													ref int           iSlotNumber,
						IOHandlingDBxScriptManager ioHandlingScriptManager,
						DBConfVersion     configuratorVersion,
						List<DBSourceBuilder>    onboardConfigurationList,
						List<DBSourceBuilder>    slotsConfigurationsList,
						List<DBSourceBuilder>    onboardCommConfigurationsList,
						List<DBSourceBuilder>    inputTransferDefinitionsList,
						List<DBSourceBuilder>     outputTransferDefinitionsList,
						List<DBSourceBuilder>     ILCodeToAdd,
						List<DBSourceBuilder>    slotsDescriptionsList,
						List<SymbolDefinition>   symbolDefinitionList,
						bool             bSupportIOHandling)
		{
			// Runs again here, after the two earlier passes for the same device.
			DBSourceBuilder.ResetILDeclaration();	// Make sure we start each device with CLEAN IL declarations!
            
			// Onboard IO
			foreach (XmlNode xSlotNode in xSlotList)
			{
                // Slot
                string sObjectName = DevTool.GetObjectNameFromSlot(xSlotNode);

                if (!String.IsNullOrEmpty(sObjectName))
                {
                    // PLC/SRIO Port and not a socket
                    if (objectManager.SupportIOHandling(sObjectName) || !bSupportIOHandling)
					{
						// Socket names map to fixed numbers: socketA 0, socketA1 1, socketA2 2,
						// socketB 3, socketB1 4, socketB2 5, socketC 6.
						string sSlotName =
							DevTool.GetSlotNameFromSlot(xSlotNode);

						switch (sSlotName)
						{
							case "socketA":
								iSlotNumber = 0;
								break;
							case "socketA1":
								iSlotNumber = 1;
								break;
							case "socketA2":
								iSlotNumber = 2;
								break;
							case "socketB":
								iSlotNumber = 3;
								break;
							case "socketB1":
								iSlotNumber = 4;
								break;
							case "socketB2":
								iSlotNumber = 5;
								break;
							case "socketC":
								iSlotNumber = 6;
								break;
							default:
								// Here continue applies to the foreach, so a slot with any other
								// name is skipped before any script runs.
								continue;
						}
                        // As in the slot-list pass, the shared manager must be retargeted before
                        // every Run.
                        ioHandlingScriptManager.ObjectName = sObjectName;
						ioHandlingScriptManager.SetIOHandlingToDBxScript(objectManager.GetXmlIOHandlingToDBxScriptSource(sObjectName));

						// DBX Source Builder
						DBSourceBuilder dbxOnboardConfigurationBuilder = new DBSourceBuilder(0, false);
						// Same per-slot containers as in the slot-list pass; here the
						// communications builder is checked and stored as well.
						DBSourceBuilder dbxSlotsConfigurationsBuilder = new DBSourceBuilder(0, false);
						DBSourceBuilder dbxOnboardCommConfigurationsBuilder = new DBSourceBuilder(0, false);
						List<DBSourceBuilder> inputTransferDefinitionsListForEachSlot = new List<DBSourceBuilder>();
						List<DBSourceBuilder> outputTransferDefinitionsListForEachSlot = new List<DBSourceBuilder>();
						List<DBSourceBuilder> ILCodeToAddForEachSlot = new List<DBSourceBuilder>();
                        DBSourceBuilder slotsDescriptionListForEachSlot = new DBSourceBuilder(0, false);

                        // symbol
                        List<SymbolDefinition> symbolListForEachSlot = new List<SymbolDefinition>();

                        // Result container
                        DBConfVersion cfgUtilityVersion = new DBConfVersion();

                        // Run
                        if (ioHandlingScriptManager.Run(xDevice,
                                                        (XmlElement)xSlotNode,
                                                        (UInt16)iSlotNumber,
                                                        cfgUtilityVersion,
                                                        dbxOnboardConfigurationBuilder,
                                                        dbxSlotsConfigurationsBuilder,
                                                        dbxOnboardCommConfigurationsBuilder,
                                                        inputTransferDefinitionsListForEachSlot,
                                                        outputTransferDefinitionsListForEachSlot,
														ILCodeToAddForEachSlot,
                                                        slotsDescriptionListForEachSlot,
                                                        symbolListForEachSlot))
                        {
                            // Store if possible
							if (dbxOnboardConfigurationBuilder.dbElementsList.Count > 0 || 
								dbxSlotsConfigurationsBuilder.dbElementsList.Count > 0 || 
								dbxOnboardCommConfigurationsBuilder.dbElementsList.Count > 0)
                            {
								// Communications configuration also counts here, so a socket that
								// produces only that still merges all its per-slot outputs.
								if (dbxOnboardConfigurationBuilder.dbElementsList.Count > 0)
								{
									onboardConfigurationList.Add(dbxOnboardConfigurationBuilder);
								}

								if (dbxSlotsConfigurationsBuilder.dbElementsList.Count > 0)
								{
									slotsConfigurationsList.Add(dbxSlotsConfigurationsBuilder);
								}

								// if user did not select any port (= portID < 0)
								// for on-board communications port, do not add its IO Handling
								// structure to the final DEVPCD source.
								if (dbxOnboardCommConfigurationsBuilder.dbElementsList.Count > 0)
								{
									onboardCommConfigurationsList.Add(dbxOnboardCommConfigurationsBuilder);
								}

								inputTransferDefinitionsList.AddRange(inputTransferDefinitionsListForEachSlot);
								outputTransferDefinitionsList.AddRange(outputTransferDefinitionsListForEachSlot);
								ILCodeToAdd.AddRange(ILCodeToAddForEachSlot);
								slotsDescriptionsList.Add(slotsDescriptionListForEachSlot);
								symbolDefinitionList.AddRange(symbolListForEachSlot);

								// Same version rule as in the slot-list pass: a positive version
								// replaces the current one, and zero leaves it unchanged.
								if (cfgUtilityVersion.CfgUtilityVersion > 0)
                                {
                                    configuratorVersion.CfgUtilityVersion = cfgUtilityVersion.CfgUtilityVersion;
                                }
							}
							else
							{
								// Also pick up symbols from modules (like RIO and ES3) that do not generate an IOH!
								if (symbolListForEachSlot.Count > 0)
								{
									// As in the slot-list pass, symbols are kept even when no
									// configuration was produced.
									symbolDefinitionList.AddRange(symbolListForEachSlot);
								}

								if (ILCodeToAddForEachSlot.Count > 0)
								{
									// IL code is likewise kept, while transfer definitions and the
									// slot description are dropped.
									ILCodeToAdd.AddRange(ILCodeToAddForEachSlot);
								}
							}
                        }
                        else
                        {                            
                            // Warning only; no data from this socket is merged.
                            Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning, String.Format("Warning : the IO handling script do not return the IO handling DBx segments for '{0}'.", sObjectName));
							// DO NOT THROW ERROR IN THIS CASE (OCCURS WHEN THE DEVICECONFIGURATOR.XML IS NOT THERE (BUG PG5-90)
                        }
                    }
                }
            }
        }
		/// <summary>
		/// Holds the text from the last GeneratesData call, or the empty string after an early
		/// return.
		/// </summary>
		public string DBxString
		{
			get { return sDBxString; }
		}
		// We need to know the PCD Sever's dbx size (e.g. to be used in the "equald2d" file).
		public int DBxSize
		{
			// Returns 0 while dbBuilder is null, which is the case at least until GeneratesData
			// reaches CreateOutput.
			get { if (dbBuilder == null) return 0; else return dbBuilder.Size; }
		}
		/// <summary>
		/// Returns the list stored by the last GeneratesData call that passed its checks; an early
		/// return leaves the earlier list in place.
		/// </summary>
		public List<SymbolDefinition> SymbolList
		{
			get { return symbolDefinitionList; }
		}
        /// <summary>
        /// Builds a fixed-layout description record for an expansion module: size, type 12,
        /// expansion flag 1, zero global and board slot numbers, the name and zero
        /// transfer-function counts. The caller adds it before recursing, so it comes before the
        /// descriptions of the module's child slots.
        /// </summary>
        private DBSourceBuilder CreateIOExpansionSlotDescription(string sExpansionModuleName)
        {
            DBSourceBuilder dbxSourceBuilder = new DBSourceBuilder(0, false);
            
            dbxSourceBuilder.AddComment("IO Slots Description (only used by the device configurator)");

            // For a 6-character module name, the struct size is 6 + 1 + 10 = 17 words.
            dbxSourceBuilder.AddWord((UInt16)(sExpansionModuleName.Length + 1 + 10), "Struct size");// In words, Non-IO slots have a length of 5 words
            dbxSourceBuilder.AddWord((UInt16)12, "Struct type");  // Struct ID, Non-IO slots have a type of 11! 
			dbxSourceBuilder.AddByte((byte)1, "Is expansion");  // Non-IO slots have a 0 on second byte (MSByte) of this 2nd word.
			dbxSourceBuilder.AddByte((byte)0, "Global Slot number");
			dbxSourceBuilder.AddByte((byte)0, "Board Slot number");
            // Uses the same length + 1 as the struct size above, so the two values must change
            // together.
            dbxSourceBuilder.AddByte((byte)(sExpansionModuleName.Length + 1), "Size of IO module indentifier");
            dbxSourceBuilder.AddString(sExpansionModuleName, "IO module indentifier");
            // Both counts are 0, so no transfer-function entries follow this record.
            dbxSourceBuilder.AddByte((byte)0, "Number of input transfer function");
            dbxSourceBuilder.AddByte((byte)0, "Number of output transfer function");

            dbxSourceBuilder.AddComment("End of IO Slots Description");

            // An empty comment is written after the end marker.
            dbxSourceBuilder.AddComment("");

            return dbxSourceBuilder;
        }
    }
}
