/*
 * Builds the assembler source for a CPU's I/O configuration data block and the PCD type constants
 * that go with it. Helper methods append tagged blocks to a DBSourceBuilder, each block opening
 * with a struct size word and a struct type word. Subclasses implement GenerateFiles and
 * CreateOutput and choose the order of helpers, which matters for the offsets
 * CreateIOAreaDefinition computes. Methods that write text use the shared fileWriter field, so a
 * subclass must open it before calling them. UpdateFile then replaces the target file only when
 * the newly written temp file differs, and always removes the temp file.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using ElveRo.PG5.DBBuilder;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.SourceCodeCreater;
using System.Xml;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.SourceCodeCreater
{
    /// <summary>
    /// Shared base for CPU-specific generators; it holds the output writer and an I/O handling DBx
    /// builder that subclasses fill and write out.
    /// </summary>
    public abstract class CpuFilesGenerator
    {
        /// <summary>
        /// Stays null until a subclass assigns it; WriteStartingComments and WriteIOHandlingDBx
        /// write through it without a null check.
        /// </summary>
        protected StreamWriter fileWriter = null;
        protected IOHandlingDBxBuilder ioHandlingDBxBuilder = null;

        public CpuFilesGenerator()
        {
            // Each generator instance gets its own fresh builder, so data from one generation run
            // is not carried into another unless the instance is reused.
            ioHandlingDBxBuilder = new IOHandlingDBxBuilder();
        }

        public abstract void GenerateFiles(string sXmlDataFilePath, XmlElement xDevice, LanverexObjectManager objectManager);
        public abstract string CreateOutput(
            DBConfVersion configuratorVersion,
                        List<DBSourceBuilder> slotsDescriptionsList,
                        List<DBSourceBuilder> onboardConfigurationsList,
                        List<DBSourceBuilder> slotsConfigurationsList,
                        List<DBSourceBuilder> onboardCommConfigurationsList,
                        List<DBSourceBuilder> inputTransferDefinitionsList,
                        List<DBSourceBuilder> outputTransferDefinitionsList,
                        List<DBSourceBuilder> ILCodeToAdd,
                        XmlElement xDevice,
                        ref DBSourceBuilder dbBuilder);

        /// <summary>
        /// Appends every IL element in list order; an empty list adds nothing.
        /// </summary>
        protected void CreateILCodeToAdd(DBSourceBuilder dbBuilder, List<DBSourceBuilder> ILCodeToAdd)
        {
            foreach (DBSourceBuilder ILElement in ILCodeToAdd)
            {
                dbBuilder.AddRange(ILElement);
            }
        }

        /// <summary>
        /// Emits the fixed leading block with struct type 0 and the constant name string, followed
        /// by a blank comment line as a separator.
        /// </summary>
        protected void CreateHeader(DBSourceBuilder dbBuilder)
        {
            dbBuilder.AddComment("DBx Header");
            dbBuilder.AddWord(22, "Struct size");
            dbBuilder.AddWord(0, "Struct type");
            dbBuilder.AddString("PIO.CONFIGURATION");
            dbBuilder.AddComment("End of DBx Header");
            dbBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Emits struct type 1 with the two version words from configuratorVersion and two zero
        /// reserved words.
        /// </summary>
        protected void CreateConfiguratorVersion(DBSourceBuilder dbBuilder, DBConfVersion configuratorVersion)
        {
            dbBuilder.AddComment("Configurator version");
            dbBuilder.AddWord(12, "Struct size");
            dbBuilder.AddWord(1, "Struct type");
            dbBuilder.AddWord(configuratorVersion.DBXStructureVersion, "DBX structure version 0");
            dbBuilder.AddWord(configuratorVersion.CfgUtilityVersion, "Cfg utility version");
            dbBuilder.AddWord(0, "Reserved");
            dbBuilder.AddWord(0, "Reserved");
            dbBuilder.AddComment("End of Configurator version");
            dbBuilder.AddComment(string.Empty);
        }

        protected void CreateIOOnboardConfiguration(DBSourceBuilder dbBuilder, List<DBSourceBuilder> onboardIOConfigurationsList)
        {
            // A null or empty list emits no block at all, not even the size and type words, so
            // readers of the output must handle the block being absent.
            if ((onboardIOConfigurationsList == null) || (onboardIOConfigurationsList.Count == 0))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no onboard IO configuration.");
                return;
            }

            ushort uSize = 0;
            foreach (DBSourceBuilder ioOnboardConfigElement in onboardIOConfigurationsList)
            {
                uSize += (ushort)ioOnboardConfigElement.Size;
            }
            // The struct size is the sum of the element sizes plus 4; for elements of size 10 and
            // 6 the size word is 20. The sum is held in a ushort and wraps past 65535 under
            // default unchecked arithmetic.
            uSize += 4;

            dbBuilder.AddComment("Onboard IO configuration");
            dbBuilder.AddWord(uSize, "Struct size");
            dbBuilder.AddWord(3, "Struct type");
            foreach (DBSourceBuilder ioOnboardConfigElement in onboardIOConfigurationsList)
            {
                dbBuilder.AddRange(ioOnboardConfigElement);
            }
            dbBuilder.AddComment("End of Onboard IO configuration");
            dbBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Same layout as the onboard block but with struct type 2; the struct size is again the
        /// sum of the slot sizes plus 4, and no block is emitted for a null or empty list.
        /// </summary>
        protected void CreateIOSlotConfiguration(DBSourceBuilder dbBuilder, List<DBSourceBuilder> slotsConfigurationsList)
        {
            if ((slotsConfigurationsList == null) || (slotsConfigurationsList.Count == 0))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no IO slot configuration.");
                return;
            }

            ushort uSize = 0;
            foreach (DBSourceBuilder ioSlot in slotsConfigurationsList)
            {
                uSize += (ushort)ioSlot.Size;
            }
            uSize += 4;

            dbBuilder.AddComment("IO slot configuration");
            dbBuilder.AddWord(uSize, "Struct size");
            dbBuilder.AddWord(2, "Struct type");
            foreach (DBSourceBuilder ioSlot in slotsConfigurationsList)
            {
                dbBuilder.AddRange(ioSlot);
            }
            dbBuilder.AddComment("End of IO slot configuration");
            dbBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Same layout with struct type 4 for the onboard communication socket elements; a null or
        /// empty list emits nothing.
        /// </summary>
        protected void CreateIOOnboardCommConfiguration(DBSourceBuilder dbBuilder, List<DBSourceBuilder> onboardCommConfigurationsList)
        {
            if ((onboardCommConfigurationsList == null) || (onboardCommConfigurationsList.Count == 0))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no IO onboard communication socket configuration.");
                return;
            }

            ushort uSize = 0;
            foreach (DBSourceBuilder ioOnboardCommConfigElement in onboardCommConfigurationsList)
            {
                uSize += (ushort)ioOnboardCommConfigElement.Size;
            }
            uSize += 4;

            dbBuilder.AddComment("IO onboard communication socket configuration");
            dbBuilder.AddWord(uSize, "Struct size");
            dbBuilder.AddWord(4, "Struct type");
            foreach (DBSourceBuilder ioOnboardCommConfigElement in onboardCommConfigurationsList)
            {
                dbBuilder.AddRange(ioOnboardCommConfigElement);
            }
            dbBuilder.AddComment("End of IO onboard communication socket configuration");
            dbBuilder.AddComment(string.Empty);
        }

        protected void CreateIOAreaDefinition(DBSourceBuilder dbBuilder, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList)
        {
            // The input area starts right after this 12-unit block, counted from the builder's
            // current size, so this must be called with no other content added between it and
            // CreateIOTransferDefinition. For example, a size of 100 with 3 input definitions
            // gives In_Offset 112 and Out_Offset 112 + 3*14 = 154.
            ushort uInOffset = (ushort)(dbBuilder.Size + 12);
            // The outputs are placed directly after the inputs, taking each input definition as 14
            // units long; the offsets are right only if every input element has that size. Both
            // lists must be non-null because Count is read.
            ushort uOutOffset = (ushort)(uInOffset + inputTransferDefinitionsList.Count * 14);

            dbBuilder.AddComment("Input / Output Area Definition");
            dbBuilder.AddWord(12, "Struct size");
            dbBuilder.AddWord(8, "Struct type");
            dbBuilder.AddWord(uInOffset, "In_Offset");
            dbBuilder.AddWord((ushort)inputTransferDefinitionsList.Count, "In_Number");
            dbBuilder.AddWord(uOutOffset, "Out_Offset");
            dbBuilder.AddWord((ushort)outputTransferDefinitionsList.Count, "Out_Number");
            dbBuilder.AddComment("End of Input / Output Area Definition");
            dbBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Inputs are appended before outputs, matching the In_Offset and Out_Offset order written
        /// by CreateIOAreaDefinition.
        /// </summary>
        protected void CreateIOTransferDefinition(DBSourceBuilder dbBuilder, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList)
        {
            foreach (DBSourceBuilder inIOTD in inputTransferDefinitionsList)
            {
                dbBuilder.AddRange(inIOTD);
            }
            foreach (DBSourceBuilder outIOTD in outputTransferDefinitionsList)
            {
                dbBuilder.AddRange(outIOTD);
            }
        }

        protected void CreateConfiguratorSettings(DBSourceBuilder dbBuilder, XmlElement xDevice)
        {
            dbBuilder.AddComment("Configuration parameters (only used by the DeviceConfigurator)");
            dbBuilder.AddWord(8, "Struct size");
            dbBuilder.AddWord(11, "Struct type");
            // The property is looked up through DevTool; any value other than exactly "auto",
            // including null, gives 0.
            string sPeripheralAddressDefinition = DevTool.GetStringProperty("this", "this", "iohandling", "peripheraladdressdefinition");
            // The flag byte, one reserved byte and one reserved word fill the block after its two
            // header words.
            dbBuilder.AddByte((byte)((sPeripheralAddressDefinition == "auto") ? 1 : 0), "AutoPeripheralAddressDef");
            dbBuilder.AddByte(0, "Reserve");
            dbBuilder.AddWord(0, "Reserve");
            dbBuilder.AddComment("End of Configuration parameters");
            dbBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Appends the slot descriptions in list order with no surrounding header of their own.
        /// </summary>
        protected void CreateIOSlotDescrition(DBSourceBuilder dbBuilder, List<DBSourceBuilder> slotsDescriptionsList)
        {
            foreach (DBSourceBuilder slotDescriptionElement in slotsDescriptionsList)
            {
                dbBuilder.AddRange(slotDescriptionElement);
            }
        }

        /// <summary>
        /// Writes a leading assembler comment line, so it should come before any other output
        /// written through fileWriter.
        /// </summary>
        protected void WriteStartingComments()
        {
            fileWriter.WriteLine("; Generated by the Device Configurator");
        }

        /// <summary>
        /// Writes the DBx text of the builder passed in, which need not be the ioHandlingDBxBuilder
        /// field; a null or empty string writes nothing and only traces.
        /// </summary>
        protected void WriteIOHandlingDBx(IOHandlingDBxBuilder ioHandlingDBxBuilder)
        {
            string sIOHandlingDBX = ioHandlingDBxBuilder.DBxString;
            if (string.IsNullOrEmpty(sIOHandlingDBX))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no IO handling DBx created.");
                return;
            }
            fileWriter.Write(sIOHandlingDBX);
        }

        protected void UpdateFile(string sExistingFile, string sNewFile)
        {
            // copier uniquement si différent.
            if (false == LanverexLib.FileCompare(sExistingFile, sNewFile))
            {
                // A failed copy is traced, not thrown, and the temp file is still deleted
                // afterwards.
                try
                {
                    File.Copy(sNewFile, sExistingFile, true);
                }
                catch (Exception ex)
                {
                    Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, string.Format("Error : unable to copy the file '{0}' into '{1}' ('{2}').", sNewFile, sExistingFile, ex.Message));
                }
            }
            try
            {
                // Deletion runs whether or not a copy happened, so sNewFile is always treated as a
                // disposable temp file.
                File.Delete(sNewFile);
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, string.Format("Error : unable to delete the temp file '{0}' ('{1}').", sNewFile, ex.Message));
            }
        }

        /// <summary>
        /// Turns a CPU name into a symbol by replacing each character found in szReplace with '_'
        /// and uppercasing the first character, so "my-cpu 1" becomes "My_cpu_1". An empty name
        /// throws IndexOutOfRangeException at the first-character step.
        /// </summary>
        internal static string GetCPUSymbolName(string sCPUName)
        {
            char[] charArray = sCPUName.ToCharArray();
            string szReplace = " $%'-@~`´~!()^#&+,=[].";
            for (int iPos = 0; iPos < charArray.Length; iPos++)
            {
                if (szReplace.IndexOf(charArray[iPos]) >= 0)
                {
                    charArray[iPos] = '_';
                }
            }
            charArray[0] = Char.ToUpper(charArray[0]);
            return new string(charArray);
        }

        protected string IPAddressToIntHex(System.Net.IPAddress ipaddress)
        {
            byte[] bytes = ipaddress.GetAddressBytes();
            int lInt = 0;

            for (int i = 0; i < bytes.Length; i++)
            {
                // XOR here acts as OR because the low 8 bits are zero after the shift.
                lInt = (lInt << 8) ^ bytes[i];
            }

            return string.Format("0{0:x}H", lInt);
        }

        /// <summary>
        /// Static and given its own writer, so it can be used without a generator instance. It
        /// emits one EQU line for each PCD type number from 1 up to the count.
        /// </summary>
        internal static void WritePCDTypes(LanverexObjectManager objectManager, StreamWriter fileWriter)
        {
            fileWriter.WriteLine("\r\n;PCD Types, values for S.CPU.PcdType");

            string pcdTypeConstant;
            string pcdTypeComment;
            int nbPCDType = objectManager.controllerTypeList.GetPCDTypeCount();
            Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceVerbose, string.Format("Verbose : PCD type count is '{0}'.", nbPCDType.ToString()));
            // Type numbers are 1-based, and the loop stops at the count.
            for (int pcdTypeIndex = 1; pcdTypeIndex <= nbPCDType; pcdTypeIndex++)
            {                
                // A number with no constant, or with an empty constant, is skipped with an info
                // trace, so the emitted numbers may have gaps.
                if (objectManager.controllerTypeList.GetPCDTypeConstantAndCommentFromNumber(pcdTypeIndex, out pcdTypeConstant, out pcdTypeComment)
                    && !string.IsNullOrEmpty(pcdTypeConstant))
                {
                    // "__PCD50__ EQU 50      ;PCD50 PG5"
                    fileWriter.Write(string.Format("{0}{1}{0} EQU {2}", "__", pcdTypeConstant, pcdTypeIndex.ToString()));
                    // The comment is tab-separated after the EQU when present; otherwise the line
                    // just ends.
                    if (!string.IsNullOrEmpty(pcdTypeComment))
                    {
                        fileWriter.WriteLine(string.Format("\t\t;{0}", pcdTypeComment));
                    }
                    else
                    {
                        fileWriter.WriteLine();
                    }
                    Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceVerbose, string.Format("Verbose : Write PCD type '{0}' with type number '{1}'.", pcdTypeConstant, pcdTypeIndex.ToString()));
                }
                else
                {
                    Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, string.Format("Info : Type constant not found for '{0}'.", pcdTypeIndex.ToString()));
                }
            }
        }

        public enum ControllerCategory { Classic, EthernetRIO, SmartRIO, XX7, BuES, Eline, Irm, NotDefined };
    }
}
