/*
 * Converts between an IniStructure and the binary IO configuration file, in both directions.
 * TranslateTo writes the ElineType as a dword, followed by one record per section in a fixed
 * order: digital inputs, DALI, analogue inputs, digital outputs, analogue outputs, triacs, and the
 * permission record. Each record is opened with BeginRecord and closed with EndRecord.
 * TranslateFrom reads that dword back into Pcd/ElineType and handles each record by the number
 * RdHeader returns, which matches the number passed to BeginRecord when writing. Both entry points
 * put the IniStructure and the ElineType into fields read by the Wr and Rd helpers, so those
 * helpers rely on TranslateTo or TranslateFrom having set them first.
 */
using System;
using System.Linq;
using ElveRo.PG5.IniHandler;

namespace ElveRo.PG5.SourceCodeCreater
{
    internal class IniIoConfigTranslator : ITranslator<IniStructure, string>
    {
        /// <summary>
        /// The writer and the reader are created on each call from the file path and closed in the
        /// finally block of the method that created them.
        /// </summary>
        private RecWriter recWriter;
        private RecReader recReader;

        private IniStructure iniStructure;
        /// <summary>
        /// Set in TranslateTo from [Pcd] and in TranslateFrom from the file's leading dword;
        /// WrDaliConfig and WrDigitalOutputConfig branch on it.
        /// </summary>
        private int elineType;

        public void TranslateTo(IniStructure translateFrom, string translateToFile)
        {
            this.iniStructure = translateFrom;

            recWriter = new RecWriter(translateToFile);
            try
            {
                // Whatever GetElineType leaves in elineType is written. Without [Pcd] the leading
                // dword is 0 after the error is logged, and the sections are still written.
                ConfigTranslationHelper.GetElineType(iniStructure, out elineType);
                recWriter.WrDword(elineType);

                // TranslateFrom handles each record by its header, so reading does not depend on
                // this order.
                WrDigitalInputConfig();
                WrDaliConfig();
                WrAnalogueInputConfig();
                WrDigitalOutputConfig();
                WrAnalogueOutputConfig();
                WrTriacOutputConfig();
                WrConfigPermission();
            }
            catch (Exception ex)
            {
                ElineFileGeneratorHelper.Error(ex.Message);
            }
            finally
            {
                // Closing in finally releases the writer whether or not one of the sections threw.
                recWriter.Close();
            }
        }

        /// <summary>
        /// Writes two records. The first holds one entry for each input group (inputs 0-3 and
        /// inputs 4-7) that is configured. The second holds one switch-type entry for each of
        /// numFilters inputs.
        /// </summary>
        private void WrDigitalInputConfig()
        {
            if (!iniStructure.CategoryExist("DigitalInputs"))
            {
                return;
            }

            int value;
            int numFilters = 0;
            recWriter.BeginRecord(1024);
            // A group is written only when its Mode key is non-empty, and it adds 4 to numFilters.
            // RdGeneralDigitalInputConfig reads back the leading 4 and checks it.
            if (!string.IsNullOrEmpty(iniStructure.GetValue("DigitalInputs", "Mode03")))
            {
                numFilters += 4;
                recWriter.WrByte(4);
                value = ConfigTranslationHelper.GetInt(iniStructure, "DigitalInputs", "Mode03");
                recWriter.WrByte(value);
                // The filter time is stored multiplied by 5 and truncated: FilterTime03 = 2.5
                // gives 12, which the reader divides by 5 with integer division to get 2.
                value = (int)(ConfigTranslationHelper.GetDouble(iniStructure, "DigitalInputs", "FilterTime03") * 5d);
                recWriter.WrByte(value);
                recWriter.WrByte(0);
            }
            if (!string.IsNullOrEmpty(iniStructure.GetValue("DigitalInputs", "Mode47")))
            {
                numFilters += 4;
                recWriter.WrByte(4);
                value = ConfigTranslationHelper.GetInt(iniStructure, "DigitalInputs", "Mode47");
                recWriter.WrByte(value);
                value = (int)(ConfigTranslationHelper.GetDouble(iniStructure, "DigitalInputs", "FilterTime47") * 5d);
                recWriter.WrByte(value);
                recWriter.WrByte(0);
            }
            recWriter.EndRecord();

            recWriter.BeginRecord(1040);
            // numFilters counts inputs, not groups: with only Mode47 set it is 4 and SwType0 to
            // SwType3 are written; with both groups set it is 8.
            for (var i = 0; i < numFilters; i++)
            {
                // A missing SwType logs an error and ends the loop, leaving the record with only
                // the entries written before it.
                if (string.IsNullOrEmpty(iniStructure.GetValue("DigitalInputs",
                    "SwType" + i.ToString())))
                {
                    ElineFileGeneratorHelper.Error("Missing DigitalInput SwType values");
                    break;
                }
                recWriter.WrByte(i);
                value = ConfigTranslationHelper.GetInt(iniStructure, "DigitalInputs",
                    "SwType" + i.ToString());
                recWriter.WrByte(value);
                recWriter.WrWord(0);
            }
            recWriter.EndRecord();
        }

        private void WrDaliConfig()
        {
            if (elineType != ElineFileGeneratorHelper.ELINE_TYPE_PCD1F2611)
            {
                // if not DALI type, do not write this record
                return;
            }

            int value = ConfigTranslationHelper.GetInt(iniStructure, "DALI",
                "InternalPower");
            // Any non-zero InternalPower is written as 1, so a value of 5 becomes 1; a missing
            // entry reads as 0 and stays 0.
            value = value != 0 ? 1 : 0;
            recWriter.BeginRecord(1184);
            recWriter.WrByte(value);
            recWriter.WrByte(0);
            recWriter.WrByte(0);
            recWriter.WrByte(0);
            recWriter.EndRecord();
        }

        private void WrAnalogueInputConfig()
        {
            if (!iniStructure.CategoryExist("AnalogueInputs"))
            {
                return;
            }

            string value;
            recWriter.BeginRecord(1056);
            // Channels 0 to 3 are written in order and the loop stops at the first missing Type,
            // so a gap at Type1 also drops channels 2 and 3.
            for (int i = 0; i < 4; i++)
            {
                if (string.IsNullOrEmpty(iniStructure.GetValue("AnalogueInputs", "Type" + i.ToString())))
                {
                    break;
                }
                recWriter.WrByte(i);

                value = ConfigTranslationHelper.GetString(iniStructure, "AnalogueInputs", 
                    "Type" + i.ToString());
                // An empty or unknown range name falls back to code 0, which is read back as
                // "0..10000".
                var type = !string.IsNullOrEmpty(value) && ElineFileGeneratorHelper.AnalogRangeDictionary.ContainsKey(value) ? 
                        ElineFileGeneratorHelper.AnalogRangeDictionary[value] : 0;
                recWriter.WrByte(type);

                int intValue = ConfigTranslationHelper.GetInt(iniStructure, "AnalogueInputs",
                    "Filter" + i.ToString());
                recWriter.WrByte(intValue);
                recWriter.WrByte(0);

                intValue = ConfigTranslationHelper.GetInt(iniStructure, "AnalogueInputs",
                    "MinScale" + i.ToString());
                recWriter.WrWord(intValue);
                intValue = ConfigTranslationHelper.GetInt(iniStructure, "AnalogueInputs",
                    "MaxScale" + i.ToString());
                recWriter.WrWord(intValue);

                // Each analogue input entry ends with the fixed pair -32000 and 32000, which
                // RdAnalogueInputConfig reads and discards.
                recWriter.WrWord(-32000);
                recWriter.WrWord(32000);
            }
            recWriter.EndRecord();
        }

        private void WrDigitalOutputConfig()
        {
            if (!iniStructure.CategoryExist("DigitalOutputs"))
            {
                return;
            }
            int value;
            recWriter.BeginRecord(1072);
            for (int i = 0; i < 8; i++)
            {
                // For ELINE_TYPE_PCD1G1100 the loop stops before output 2, so only outputs 0 and 1
                // can be written. Other types allow up to 8 outputs, ending at the first missing
                // SafeState.
                if (string.IsNullOrEmpty(iniStructure.GetValue("DigitalOutputs", 
                    "SafeState" + i.ToString()))
                    || (i == 2 && this.elineType == ElineFileGeneratorHelper.ELINE_TYPE_PCD1G1100))
                {
                    break;
                }
                recWriter.WrByte(i);
                value = ConfigTranslationHelper.GetInt(iniStructure, "DigitalOutputs", 
                    "SafeState" + i.ToString());
                recWriter.WrByte((byte)value);
                recWriter.WrWord(0);
            }
            recWriter.EndRecord();
        }

        private void WrAnalogueOutputConfig()
        {
            if (!iniStructure.CategoryExist("AnalogueOutputs"))
            {
                return;
            }
            string rangeValue;
            recWriter.BeginRecord(1088);
            for (int i = 0; i < 4; i++)
            {
                if (string.IsNullOrEmpty(iniStructure.GetValue("AnalogueOutputs", 
                    "Type" + i.ToString())))
                {
                    break;
                }
                recWriter.WrByte(i);

                rangeValue = ConfigTranslationHelper.GetString(iniStructure, "AnalogueOutputs", 
                    "Type" + i.ToString());
                var type = !string.IsNullOrEmpty(rangeValue) && ElineFileGeneratorHelper.AnalogRangeDictionary.ContainsKey(rangeValue) ?
                        ElineFileGeneratorHelper.AnalogRangeDictionary[rangeValue] : 0;
                recWriter.WrByte(type);

                int intValue = ConfigTranslationHelper.GetInt(iniStructure, "AnalogueOutputs",
                    "SafeState" + i.ToString());
                recWriter.WrWord(intValue);

                intValue = ConfigTranslationHelper.GetInt(iniStructure, "AnalogueOutputs",
                    "MinScale" + i.ToString());
                recWriter.WrWord(intValue);

                intValue = ConfigTranslationHelper.GetInt(iniStructure, "AnalogueOutputs",
                    "MaxScale" + i.ToString());
                recWriter.WrWord(intValue);
            }
            recWriter.EndRecord();
        }

        private void WrTriacOutputConfig()
        {
            if (!iniStructure.CategoryExist("TriacOutputs"))
            {
                return;
            }

            // A missing PWM time reads as 0. Whenever [TriacOutputs] exists, both common entries
            // are written, each starting with the values 2 and 0.
            int pwmTime0 = ConfigTranslationHelper.GetInt(iniStructure, "TriacOutputs",
                "PWMTime0");
            int pwmTime1 = ConfigTranslationHelper.GetInt(iniStructure, "TriacOutputs",
                "PWMTime1");
            recWriter.BeginRecord(1104);
            recWriter.WrByte(2);
            recWriter.WrByte(0);
            recWriter.WrWord(pwmTime0);
            recWriter.WrByte(2);
            recWriter.WrByte(0);
            recWriter.WrWord(pwmTime1);
            recWriter.EndRecord();

            recWriter.BeginRecord(1120);
            // Writes up to four triac channels and stops at the first missing Type. Type and
            // SafeState are parsed as integers here rather than looked up in the range table.
            for (int i = 0; i < 4; i++)
            {
                if (string.IsNullOrEmpty(iniStructure.GetValue("TriacOutputs",
                    "Type" + i.ToString())))
                {
                    break;
                }
                recWriter.WrByte(i);
                int value = ConfigTranslationHelper.GetInt(iniStructure, "TriacOutputs",
                    "Type" + i.ToString());
                recWriter.WrByte(value);

                value = ConfigTranslationHelper.GetInt(iniStructure, "TriacOutputs", 
                    "SafeState" + i.ToString());
                recWriter.WrWord(value);
            }

            recWriter.EndRecord();
        }

        private void WrConfigPermission()
        {
            // A missing [NFC] section is only logged; the record of four zero values is still
            // written.
            if (!iniStructure.CategoryExist("NFC"))
            {
                ElineFileGeneratorHelper.Error("Missing [NFC] section");
            }
            recWriter.BeginRecord(1136);
            recWriter.WrByte(0);
            recWriter.WrByte(0);
            recWriter.WrByte(0);
            recWriter.WrByte(0);
            recWriter.EndRecord();
        }

        public void TranslateFrom(string translateFrom, IniStructure translateTo)
        {
            iniStructure = translateTo;

            recReader = new RecReader(translateFrom);
            try
            {
                // The leading dword is the ElineType. It is stored through AddOrUpdateValue, so an
                // existing Pcd/ElineType entry is modified rather than added again.
                elineType = recReader.RdDword();
                ConfigTranslationHelper.AddOrUpdateValue(iniStructure, "Pcd",
                    "ElineType", elineType.ToString());

                int len;
                // A return value of -1 from RdHeader ends the loop; any other value is compared
                // with the record numbers used by the Wr methods.
                while ((len = recReader.RdHeader()) != -1)
                {
                    switch (len)
                    {
                        case 1024:
                            RdGeneralDigitalInputConfig();
                            break;
                        case 1040:
                            RdDigitalInputConfig();
                            break;
                        case 1184:
                            RdDaliConfig();
                            break;
                        case 1056:
                            RdAnalogueInputConfig();
                            break;
                        case 1072:
                            RdDigitalOutputConfig();
                            break;
                        case 1088:
                            RdAnalogueOutputConfig();
                            break;
                        case 1104:
                            RdTriacCommonConfig();
                            break;
                        case 1120:
                            RdTriacOutputConfig();
                            break;
                        case 1136:
                            RdConfigPermission();
                            break;
                        default:
                            // An unknown record is logged with its number in hex (1200 shows as
                            // 4B0) and skipped, so reading continues at the next header.
                            ElineFileGeneratorHelper.Error("Unknown record, type=" + len.ToString("X"));
                            recReader.SkipRecord();
                            break;
                    }
                }
                return;

            }
            catch (Exception ex)
            {
                // An exception while reading is logged, and whatever was already added to the
                // IniStructure stays there.
                ElineFileGeneratorHelper.Error(ex.Message);
            }
            finally
            {
                recReader.Close();
            }
        }

        /// <summary>
        /// F_GLOB_IN_CFG
        /// </summary>
        private void RdGeneralDigitalInputConfig()
        {
            // filterNum counts the entries in this record. The first entry fills
            // Mode03/FilterTime03 and the second fills Mode47/FilterTime47. Any further entry is
            // only logged as an error.
            int filterNum = 0;

            while (recReader.RemainingLength > 0)
            {
                int dataIndex = recReader.RdByte();
                int mode = recReader.RdByte();
                // Dividing by 5 with integer division reverses the scaling in
                // WrDigitalInputConfig: 10 becomes 2.
                int filterTime = recReader.RdByte() / 5;
                recReader.RdByte();

                // The writer puts 4 in this position; any other value is logged, but the entry is
                // still stored.
                if (dataIndex != 4)
                {
                    ElineFileGeneratorHelper.Error("numDigitalInputs");
                }

                if (!iniStructure.CategoryExist("DigitalInputs"))
                {
                    iniStructure.AddCategory("DigitalInputs");
                }
                if (filterNum == 0)
                {
                    iniStructure.AddValue("DigitalInputs",
                        "Mode03", mode.ToString());
                    iniStructure.AddValue("DigitalInputs", 
                        "FilterTime03", filterTime.ToString());
                }
                else if (filterNum == 1)
                {
                    iniStructure.AddValue("DigitalInputs",
                        "Mode47", mode.ToString());
                    iniStructure.AddValue("DigitalInputs",
                        "FilterTime47", filterTime.ToString());
                }
                else
                {
                    ElineFileGeneratorHelper.Error("RdGeneralDigitalInputConfig");
                }

                filterNum++;
            }
        }

        /// <summary>
        /// FILTERS
        /// </summary>
        private void RdDigitalInputConfig()
        {
            // Each entry is an index, a switch type and a padding word. It becomes SwType{index},
            // keyed by the stored index rather than by the entry's position.
            while (recReader.RemainingLength > 0)
            {
                int index = recReader.RdByte();
                int swType = recReader.RdByte();
                recReader.RdWord();

                if (!iniStructure.CategoryExist("DigitalInputs"))
                {
                    iniStructure.AddCategory("DigitalInputs");
                }
                iniStructure.AddValue("DigitalInputs", 
                    "SwType" + index.ToString(), swType.ToString());
            }
        }

        /// <summary>
        /// F_DALI_CFG
        /// </summary>
        private void RdDaliConfig()
        {
            // Only the first value is used. A value above 1 is logged, but only after it has
            // already been stored as InternalPower.
            int dataIndex = recReader.RdByte();
            recReader.RdByte();
            recReader.RdByte();
            recReader.RdByte();

            iniStructure.AddCategory("DALI");
            iniStructure.AddValue("DALI", "InternalPower",
                dataIndex.ToString());
            if (dataIndex > 1) 
            {
                ElineFileGeneratorHelper.Error("RdDaliConfig");
            }
        }

        /// <summary>
        /// F_ANA_IN_CFG
        /// </summary>
        private void RdAnalogueInputConfig()
        {
            while (recReader.RemainingLength > 0)
            {
                int index = recReader.RdByte();
                int typeInt = recReader.RdByte();
                // Looks up the name for the code, so code 4 gives "pt1000". An unknown code yields
                // the default pair, whose null Key becomes an empty string.
                string type = ElineFileGeneratorHelper.AnalogRangeDictionary
                    .FirstOrDefault(pair => pair.Value == typeInt).Key ?? string.Empty;
                int filter = recReader.RdByte();
                recReader.RdByte();
                int min = recReader.RdWord();
                int max = recReader.RdWord();
                // The two trailing words, the fixed -32000 and 32000 from the writer, are read and
                // discarded to stay in step with the next entry.
                recReader.RdWord();
                recReader.RdWord();

                iniStructure.AddCategory("AnalogueInputs");
                iniStructure.AddValue("AnalogueInputs",
                    "Type" + index.ToString(), type.ToString());
                iniStructure.AddValue("AnalogueInputs",
                    "Filter" + index.ToString(), filter.ToString());
                iniStructure.AddValue("AnalogueInputs",
                    "MinScale" + index.ToString(), min.ToString());
                iniStructure.AddValue("AnalogueInputs",
                    "MaxScale" + index.ToString(), max.ToString());
            }
        }

        /// <summary>
        /// PIN_DIG_CFG
        /// </summary>
        private void RdDigitalOutputConfig()
        {
            // Each entry becomes SafeState{index}, keyed by the index value stored in the file,
            // with the padding word skipped.
            while (recReader.RemainingLength > 0)
            {
                int index = recReader.RdByte();
                int safeState = recReader.RdByte();
                recReader.RdWord();

                iniStructure.AddCategory("DigitalOutputs");
                iniStructure.AddValue("DigitalOutputs",
                    "SafeState" + index.ToString(), safeState.ToString());
            }
        }

        /// <summary>
        /// F_ANA_OUT_CFG
        /// </summary>
        private void RdAnalogueOutputConfig()
        {
            while (recReader.RemainingLength > 0)
            {
                int index = recReader.RdByte();
                int typeInt = recReader.RdByte();
                // Same reverse range lookup as for analogue inputs. This layout has no filter or
                // padding byte, matching WrAnalogueOutputConfig.
                string type = ElineFileGeneratorHelper.AnalogRangeDictionary
                    .FirstOrDefault(pair => pair.Value == typeInt).Key ?? string.Empty;
                int safeState = recReader.RdWord();
                int min = recReader.RdWord();
                int max = recReader.RdWord();

                iniStructure.AddCategory("AnalogueOutputs");
                iniStructure.AddValue("AnalogueOutputs",
                    "Type" + index.ToString(), type);
                iniStructure.AddValue("AnalogueOutputs",
                    "SafeState" + index.ToString(), safeState.ToString());
                iniStructure.AddValue("AnalogueOutputs",
                    "MinScale" + index.ToString(), min.ToString());
                iniStructure.AddValue("AnalogueOutputs",
                    "MaxScale" + index.ToString(), max.ToString());

            }
        }

        /// <summary>
        /// FTRIAC_COMMON
        /// </summary>
        private void RdTriacCommonConfig()
        {
            // numRange numbers the entries as PWMTime0, PWMTime1 and so on; the two leading values
            // of each entry are skipped.
            int numRange = 0;
            while (recReader.RemainingLength > 0)
            {
                recReader.RdByte();
                recReader.RdByte();
                int pwmTime = recReader.RdWord();

                if (!iniStructure.CategoryExist("TriacOutputs"))
                {
                    iniStructure.AddCategory("TriacOutputs");
                }
                // PWMTimeRanges is set to 2 on every entry whatever the actual count. Entries
                // beyond the second are still stored before the count is logged as an error.
                ConfigTranslationHelper.AddOrUpdateValue(iniStructure, "TriacOutputs", 
                    "PWMTimeRanges", "2");

                iniStructure.AddValue("TriacOutputs", 
                    "PWMTime" + numRange.ToString(), pwmTime.ToString());

                numRange++;
            }
            if(numRange > 2)
            {
                ElineFileGeneratorHelper.Error("numRange");
            }
        }

        /// <summary>
        /// TRIAC_OUT_CFG
        /// </summary>
        private void RdTriacOutputConfig()
        {
            // Type and SafeState are kept as integers keyed by the stored channel index, reversing
            // the second record written by WrTriacOutputConfig.
            while (recReader.RemainingLength > 0)
            {
                int index = recReader.RdByte();
                int type = recReader.RdByte();
                int safeState = recReader.RdWord();

                if (!iniStructure.CategoryExist("TriacOutputs"))
                {
                    iniStructure.AddCategory("TriacOutputs");
                }

                iniStructure.AddValue("TriacOutputs", 
                    "Type" + index.ToString(), type.ToString());
                iniStructure.AddValue("TriacOutputs", 
                    "SafeState" + index.ToString(), safeState.ToString());
            }
        }

        /// <summary>
        /// F_CONFIG_PERMISSION
        /// </summary>
        private void RdConfigPermission()
        {
            // All four values of the record are consumed, so the next RdHeader starts at the
            // following record.
            int dataIndex = recReader.RdByte();
            dataIndex = 0;
            recReader.RdByte();
            recReader.RdByte();
            recReader.RdByte();

            if (dataIndex > 7) 
            {
                ElineFileGeneratorHelper.Error("Invalid ConfigPermission: " + dataIndex);
            }
            iniStructure.AddCategory("NFC");
            iniStructure.AddValue("NFC", "Enabled", 
                (dataIndex & 1) == 1 ? "1" : "0");
        }
    }
}
