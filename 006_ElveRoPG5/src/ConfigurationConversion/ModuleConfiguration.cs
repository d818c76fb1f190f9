/*
 * Holds one module's slot settings and input/output transfer definitions, and writes its media
 * mapping into a slot XML node through DevTool property accessors. A caller fills a slot's media
 * mappings by calling FillXmlFromInput or FillXmlFromOutput repeatedly, passing mediaMappingIndex
 * and symbolIndex by reference. Each call advances mediaMappingIndex by one and symbolIndex past
 * the definitions it used, so calls must go in mapping order over the same counters. A call writes
 * either one start address for the whole mapping or rewritten per-element symbol and address
 * strings, then sets that mapping's enabled flag. The returned bool is the AND of every property
 * write the call made.
 */
using ElveRo.PG5.XMLTools;
using System.Collections.Generic;
using System.Xml;
namespace ElveRo.PG5.ConfigurationConversion
{
    public class ModuleConfiguration
    {
        /// <summary>
        /// Module identifier (I2C modules)
        /// </summary>
        public string sModuleIndentifier;
        public SlotTypes slotType;
        public ushort usBoardSlotNumber;
        public ushort usNumberOfIOSlotConfigurationUsedByModule;
        public List<IOSlotConfiguration> ioSlotConfiguration;
        public int iNumberOfInputTransferFunction;
        /// <summary>
        /// When a mapping isn't one contiguous block, the edited per-element symbol and address
        /// strings are written back only if this is true; otherwise only the enabled flag changes.
        /// </summary>
        public bool bMediaMappingEnable;
        /// <summary>
        /// Used in order by FillXmlFromInput, starting at the caller's symbolIndex; each entry
        /// supplies the enabled flag, the dynamic-address flag, the destination address and the
        /// element count for one symbol.
        /// </summary>
        public List<InputTransferDefinition> inputTransferDefinitionList;
        public int iNumberOfOutputTransferFunction;
        /// <summary>
        /// Used the same way by FillXmlFromOutput, with iSourceMediaAddress as the address of each
        /// entry.
        /// </summary>
        public List<OutputTransferDefinition> outputTransferDefinitionList;
        public uint dynFlagFirst;
        public uint dynFlagLast;
        public uint dynRegFirst;
        public uint dynRegLast;

        public bool FillXmlFromInput(XmlNode xSlot, ref int mediaMappingIndex, ref int symbolIndex, string mediaType, int mediaNumber, bool isMediaFunctionUsingArray)
        {
            bool ret = true;

            // An empty mediaType or negative mediaNumber means the caller gave none, so the value
            // is read from the slot's typemedia or numbermedia property for this mapping index.
            if (string.IsNullOrEmpty(mediaType)) mediaType = DevTool.GetPropertyValueStringFromSlot(xSlot, "typemedia" + mediaMappingIndex);
            if (mediaNumber < 0) mediaNumber = DevTool.GetPropertyValueIntFromSlot(xSlot, "numbermedia" + mediaMappingIndex);

            bool bEnableMapping = false;
            string sPropertyNameAddress_Mediamapping = "addressmedia" + mediaMappingIndex;

            // Begin mapping
            if (isMediaFunctionUsingArray)
            {
                // Array mode: one definition covers the whole mapping, so only its enabled flag
                // and, for a fixed address, its start address are written, and exactly one
                // definition is used.
                bEnableMapping = inputTransferDefinitionList[symbolIndex].bEnabled;
                if (bEnableMapping && !inputTransferDefinitionList[symbolIndex].bMediaAddressDynamic)
                {
                    uint tmpval = inputTransferDefinitionList[symbolIndex].iDestinationMediaAddress;
                    ret &= DevTool.SetPropertyValueUIntOfSlot(xSlot, sPropertyNameAddress_Mediamapping, tmpval);
                }
                symbolIndex++;
            }
            else
            {
                string sPath_PropMediaSymbols = string.Format("{0}symbols{1}", mediaType, mediaMappingIndex);
                string sPath_PropMediaAddress = string.Format("{0}address{1}", mediaType, mediaMappingIndex);
                // Each media element owns three consecutive tab-separated fields: field 3k holds
                // its symbol or address, and in the address string a field 3k+1 equal to "0" makes
                // the input side skip it. Both strings need at least three fields per element up
                // to mediaNumber, or the indexing throws.
                string[] mediaSym_StrArr = DevTool.GetPropertyValueStringFromSlot(xSlot, sPath_PropMediaSymbols).Split('\t');
                string[] mediaAdd_StrArr = DevTool.GetPropertyValueStringFromSlot(xSlot, sPath_PropMediaAddress).Split('\t');
                int tmpSymIndex = symbolIndex;
                int iMediaInput = 0;
                uint tmp_firstAdd = 0;
                // Iterate on symbol definition
                bool bMediaMappingArray = true;
                // Expands each definition from symbolIndex into byNumberOfElement media elements
                // until mediaNumber elements are covered or the list ends. A definition cut off by
                // mediaNumber still counts as used, because the outer increment runs before the
                // condition ends the loop.
                for (; tmpSymIndex < inputTransferDefinitionList.Count && (iMediaInput < mediaNumber); tmpSymIndex++)
                {
                    uint input_int_mediaAddress = inputTransferDefinitionList[tmpSymIndex].iDestinationMediaAddress;
                    // For each element
                    for (int j = 0; j < inputTransferDefinitionList[tmpSymIndex].byNumberOfElement && (iMediaInput < mediaNumber); iMediaInput++, j++)
                    {
                        // The continue still runs the iterator, so a skipped element uses up a
                        // media position and one element of the definition, but it edits neither
                        // string and doesn't affect contiguity.
                        if (mediaAdd_StrArr[iMediaInput * 3 + 1] == "0") continue;
                        if (inputTransferDefinitionList[tmpSymIndex].bEnabled)
                        {
                            bEnableMapping = true;
                            if (inputTransferDefinitionList[tmpSymIndex].bMediaAddressDynamic)
                                mediaAdd_StrArr[iMediaInput * 3] = string.Empty;
                            else
                                mediaAdd_StrArr[iMediaInput * 3] = (input_int_mediaAddress + j).ToString();
                            // Element n must sit at the first element's address plus n. Example: A
                            // at 100 with 2 elements, then B at 102, gives 100, 101, 102 and stays
                            // one block; B at 200 compares 200 with 102 and breaks it.
                            if (bMediaMappingArray)
                            {
                                if (iMediaInput == 0)
                                    tmp_firstAdd = input_int_mediaAddress;
                                else if (tmp_firstAdd + iMediaInput != input_int_mediaAddress + j)
                                    bMediaMappingArray = false;
                            }
                        }
                        else
                        {
                            // A disabled definition blanks its elements' symbol and address fields
                            // and rules out the single-address form.
                            mediaSym_StrArr[iMediaInput * 3] = string.Empty;
                            mediaAdd_StrArr[iMediaInput * 3] = string.Empty;
                            bMediaMappingArray = false;
                        }
                    }
                }
                // Update XML
                if (bMediaMappingArray)
                {
                    // For a contiguous block, the first used definition's start address stands for
                    // the whole block and the strings stay unchanged; a dynamic address writes
                    // nothing here.
                    if (!inputTransferDefinitionList[symbolIndex].bMediaAddressDynamic)
                    {
                        uint tmpval = inputTransferDefinitionList[symbolIndex].iDestinationMediaAddress;
                        ret &= DevTool.SetPropertyValueUIntOfSlot(xSlot, sPropertyNameAddress_Mediamapping, tmpval);
                    }
                }
                else if (bMediaMappingEnable)
                {
                    ret &= DevTool.SetPropertyValueStringOfSlot(xSlot, sPath_PropMediaSymbols, string.Join("\t", mediaSym_StrArr));
                    ret &= DevTool.SetPropertyValueStringOfSlot(xSlot, sPath_PropMediaAddress, string.Join("\t", mediaAdd_StrArr));
                }

                // Returns to the caller the index of the first definition not used, so the next
                // call continues from there.
                symbolIndex = tmpSymIndex;
            }
            // Written in both modes; true only if some enabled element was reached, or the
            // array-mode definition is enabled.
            ret &= DevTool.SetPropertyValueBoolOfSlot(xSlot, "enabledmediamapping" + mediaMappingIndex, bEnableMapping);

            // Moves to the next mapping's property suffix for the following call.
            mediaMappingIndex++;
            return ret;
        }

        /// <summary>
        /// Output counterpart of FillXmlFromInput, using iSourceMediaAddress. It has no skip on the
        /// triple flag.
        /// </summary>
        public bool FillXmlFromOutput(XmlNode xSlot, ref int mediaMappingIndex, ref int symbolIndex, string mediaType, int mediaNumber, bool isMediaFunctionUsingArray)
        {
            bool ret = true;

            if (string.IsNullOrEmpty(mediaType))    mediaType = DevTool.GetPropertyValueStringFromSlot(xSlot, "typemedia" + mediaMappingIndex);
            if (mediaNumber < 0)                    mediaNumber = DevTool.GetPropertyValueIntFromSlot(xSlot, "numbermedia" + mediaMappingIndex);

            bool bEnableMapping = false;
            string sPropertyNameAddress_Mediamapping = "addressmedia" + mediaMappingIndex;

            if (isMediaFunctionUsingArray)
            {
                bEnableMapping = outputTransferDefinitionList[symbolIndex].bEnabled;
                if (bEnableMapping && !outputTransferDefinitionList[symbolIndex].bMediaAddressDynamic)
                {
                    uint tmpval = outputTransferDefinitionList[symbolIndex].iSourceMediaAddress;
                    ret &= DevTool.SetPropertyValueUIntOfSlot(xSlot, sPropertyNameAddress_Mediamapping, tmpval);
                }
                symbolIndex++;
            }
            else
            {
                int iMediaInput = 0;
                string sPath_PropMediaSym = string.Format("{0}symbols{1}", mediaType, mediaMappingIndex);
                string sPath_PropMediaAdd = string.Format("{0}address{1}", mediaType, mediaMappingIndex);
                string[] symbol_Strarr = DevTool.GetPropertyValueStringFromSlot(xSlot, sPath_PropMediaSym).Split('\t');
                string[] address_Strarr = DevTool.GetPropertyValueStringFromSlot(xSlot, sPath_PropMediaAdd).Split('\t');
                int tmpSymIndex = symbolIndex;

                uint tmp_firstAdd = 0;
                bool bMediaMappingArray = true;
                // Same walk as the input side, but no element is skipped, so every media position
                // is written and counts toward contiguity.
                for (; tmpSymIndex < outputTransferDefinitionList.Count && iMediaInput < mediaNumber; tmpSymIndex++)
                {
                    uint outputeMediaAddress = outputTransferDefinitionList[tmpSymIndex].iSourceMediaAddress;
                    for (int j = 0; j < outputTransferDefinitionList[tmpSymIndex].byNumberOfElement && iMediaInput < mediaNumber; iMediaInput++, j++)
                    {
                        if (outputTransferDefinitionList[tmpSymIndex].bEnabled)
                        {
                            if (outputTransferDefinitionList[tmpSymIndex].bMediaAddressDynamic)
                                address_Strarr[iMediaInput * 3] = string.Empty;
                            else
                                address_Strarr[iMediaInput * 3] = (outputeMediaAddress + j).ToString();

                            bEnableMapping = true;
                            if (bMediaMappingArray)
                            {
                                // Same check as the input side: for example, a source at 50 with 3
                                // elements gives 50, 51, 52 and stays one block.
                                if (iMediaInput == 0)
                                    tmp_firstAdd = outputeMediaAddress;
                                else if (tmp_firstAdd + iMediaInput != outputeMediaAddress + j)
                                    bMediaMappingArray = false;
                            }
                        }
                        else
                        {
                            symbol_Strarr[iMediaInput * 3] = string.Empty;
                            address_Strarr[iMediaInput * 3] = string.Empty;
                            bMediaMappingArray = false;
                        }
                    }
                }
                // One start address for a contiguous block, otherwise the edited strings if
                // bMediaMappingEnable is set.
                if (bMediaMappingArray)
                {
                    if (!outputTransferDefinitionList[symbolIndex].bMediaAddressDynamic)
                    {
                        uint tmpval = outputTransferDefinitionList[symbolIndex].iSourceMediaAddress;
                        ret &= DevTool.SetPropertyValueUIntOfSlot(xSlot, sPropertyNameAddress_Mediamapping, tmpval);
                    }
                }
                else if (bMediaMappingEnable)
                {
                    ret &= DevTool.SetPropertyValueStringOfSlot(xSlot, sPath_PropMediaSym, string.Join("\t", symbol_Strarr));
                    ret &= DevTool.SetPropertyValueStringOfSlot(xSlot, sPath_PropMediaAdd, string.Join("\t", address_Strarr));
                }

                // Returns the index of the first definition not used, so the next output mapping
                // continues from it.
                symbolIndex = tmpSymIndex;
            }

            // True when the array-mode definition or any walked definition is enabled, even if its
            // address is dynamic.
            ret &= DevTool.SetPropertyValueBoolOfSlot(xSlot, "enabledmediamapping" + mediaMappingIndex, bEnableMapping);
            mediaMappingIndex++;
            return ret;
        }
    }
}
