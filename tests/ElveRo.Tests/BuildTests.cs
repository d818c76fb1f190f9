/*
 * Drives the ElveRo.PG5.Build classes through their public calls and checks what they return,
 * using throwaway folders of source, device, error and record files made by Folder. Items turns
 * SymReader's item stream into one string per item so a whole source can be compared with one
 * array, and Evaluate wraps a string scan for ExpressionEvaluator. Each reader needs its start
 * call before reading: StartFileScan or StartStringScan before NextToken, Open or OpenString
 * before GetNextItem, and Create through Close before a RecFile is opened again. Scanner,
 * SymReader, DependencyChecker, Utils, SasmErrorFile, RecFile and ResWordTable each get their own
 * facts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using ElveRo.PG5.Build;
using Xunit;

namespace ElveRo.Tests
{
    public class BuildTests
    {
        // A new folder holding the given files: name, text, name, text...
        private static string Folder(params string[] namesAndTexts)
        {
            // Each call makes a new folder under the temp path named by a GUID, so facts never see
            // one another's files; the folders are not removed afterwards.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Arguments are read in pairs of name then text, so an odd count would index past the
            // end; Folder() with no arguments gives an empty folder, as the record-file fact uses.
            for (int i = 0; i < namesAndTexts.Length; i += 2)
                File.WriteAllText(Path.Combine(dir, namesAndTexts[i]), namesAndTexts[i + 1]);
            return dir;
        }

        /// <summary>
        /// Symbols become "SYMBOL name type expression comment" with empty parts left out, groups
        /// and blocks their item type and name, directives their own text, and any other item its
        /// type and trimmed ToString.
        /// </summary>
        private static List<string> Items(SymReader reader)
        {
            var items = new List<string>();
            SymReader.ItemType type;
            object item;
            // The loop also stops when GetNextItem returns false, so after a read error the list
            // holds the items read before it.
            while (reader.GetNextItem(out type, out item) && type != SymReader.ItemType.ENDOFFILE)
            {
                var sym = item as SymReader.SymDecl;
                if (sym != null)
                    items.Add(string.Join(" ", new[] { "SYMBOL", sym.sName, Utils.GetDataTypeString(sym.Type), sym.sExpression, sym.sComment }
                        .Where(s => !string.IsNullOrEmpty(s))));
                else if (item is SymReader.Group)
                    items.Add(type + " " + ((SymReader.Group)item).sName);
                else if (item is SymReader.BlockDef)
                    items.Add(type + " " + ((SymReader.BlockDef)item).Type + " " + ((SymReader.BlockDef)item).sName);
                else if (item is SymReader.Directive)
                    items.Add(((SymReader.Directive)item).sDirective);
                else
                    items.Add(type + " " + item.ToString().Trim());
            }
            return items;
        }

        /// <summary>
        /// Scans the bare expression string from position 0 and keeps only the returned error and
        /// the value; type, units and the evaluated flag are dropped.
        /// </summary>
        private static BuildError Evaluate(string expression, SymTab symTab, out int value)
        {
            var scanner = new Scanner();
            scanner.StartStringScan(expression);
            DataType type;
            DataUnits units;
            bool evaluated;
            return new ExpressionEvaluator().Evaluate(scanner, symTab, 0, out value, out type, out units, out evaluated);
        }

        [Fact]
        public void ScannerListsTheTokensOfASourceAndItsIncludes()
        {
            // Sub.inc sits in a second folder reached only through the search dirs, so the scan
            // has to find it there.
            string lib = Folder("Sub.inc", "\nB EQU 0FFH\n");
            string dir = Folder("Main.src", "$INCLUDE \"Sub.inc\"\nA EQU 1 ; one\n");
            var scanner = new Scanner();
            scanner.SetSearchDirs(new[] { lib });
            Assert.True(scanner.StartFileScan(Path.Combine(dir, "Main.src")));

            var tokens = new List<string>();
            // EOL tokens are read but not listed; ENDINCLUDE marks the return from Sub.inc to
            // Main.src.
            for (var t = scanner.NextToken(); t != ScannerToken.EOF; t = scanner.NextToken())
            {
                string s = null;
                scanner.GetTokenString(ref s);
                if (t != ScannerToken.EOL)
                    tokens.Add(t + " " + s);
                if (s == "B")
                    Assert.Equal(new[] { 2, 1 }, new[] { scanner.LineNumber, scanner.MainFileLineNumber });
                // DoInclude is called right after the DIRECTIVE token, so the file name is taken
                // by it and never listed, and the next token comes from the included file.
                if (t == ScannerToken.DIRECTIVE)
                    Assert.True(scanner.DoInclude());
            }
            Assert.Equal(new[] { "DIRECTIVE $INCLUDE", "IDENT B", "IDENT EQU", "HEXNUM 0FFH", "ENDINCLUDE ",
                "IDENT A", "IDENT EQU", "DECNUM 1", "COMMENT ; one" }, tokens);
        }

        [Fact]
        public void IncludesAreFoundInTheMainFolderFirstAndMissingOrRecursiveOnesAreRefused()
        {
            // Sub.inc exists in both folders, so the path FindFilePath picks shows the main file's
            // folder is searched before the search dirs; Lib.inc exists only in the library
            // folder.
            string lib = Folder("Sub.inc", "", "Lib.inc", "");
            string dir = Folder("Main.src", "$INCLUDE Missing.inc\n", "Sub.inc", "", "Self.inc", "$INCLUDE Self.inc\n");
            var scanner = new Scanner();
            scanner.SetSearchDirs(new[] { lib });
            Assert.True(scanner.StartFileScan(Path.Combine(dir, "Main.src")));
            string path;
            Assert.True(scanner.FindFilePath("Sub.inc", out path));
            Assert.Equal(Path.Combine(dir, "Sub.inc"), path);
            Assert.True(scanner.FindFilePath("Lib.inc", out path));
            Assert.Equal(Path.Combine(lib, "Lib.inc"), path);

            Assert.Equal(ScannerToken.DIRECTIVE, scanner.NextToken());
            // Missing.inc is in neither folder, so DoInclude returns false and ErrorID tells which
            // failure it was.
            Assert.False(scanner.DoInclude());
            Assert.Equal(BuildError.CANTOPENINCLUDEFILE, scanner.ErrorID);

            // A new scan on Self.inc, whose include names itself; DoInclude refuses it as
            // recursive.
            Assert.True(scanner.StartFileScan(Path.Combine(dir, "Self.inc")));
            Assert.Equal(ScannerToken.DIRECTIVE, scanner.NextToken());
            Assert.False(scanner.DoInclude());
            Assert.Equal(BuildError.RECURSIVEINCLUDE, scanner.ErrorID);
        }

        /// <summary>
        /// Each row gives a literal, its token, value, units and the text FormatValue writes back.
        /// Hex comes back padded to eight digits, binary without leading zeros and with a Q suffix,
        /// and characters padded to four bytes shown as &lt;0&gt;. For example, 'AB' gives 0x41
        /// then 0x42, so 0x4142, formatted as '&lt;0&gt;&lt;0&gt;AB'.
        /// </summary>
        [Theory]
        [InlineData("12", ScannerToken.DECNUM, 12u, DataUnits.DEC, "12")]
        [InlineData("0FFH", ScannerToken.HEXNUM, 0xFFu, DataUnits.HEX, "000000FFH")]
        [InlineData("00000101Y", ScannerToken.BINNUM, 5u, DataUnits.BIN, "101Q")]
        [InlineData("1.5", ScannerToken.FFPNUM, 0xC0000041u, DataUnits.FFP, "1.5")]
        [InlineData("2.5i", ScannerToken.IEEENUM, 0x40200000u, DataUnits.IEEE, "2.5")]
        [InlineData("'AB'", ScannerToken.CHAR, 0x4142u, DataUnits.CHAR, "'<0><0>AB'")]
        [InlineData("T#5S", ScannerToken.TIME, 5u, DataUnits.TIME_S, "T#5S")]
        public void LiteralsOfEachBaseAreReadAndFormattedBack(string literal, ScannerToken token, uint value, DataUnits units, string formatted)
        {
            var scanner = new Scanner();
            scanner.StartStringScan(literal);
            Assert.Equal(token, scanner.NextToken());
            Assert.Equal(value, scanner.Value);
            Assert.Equal(units, scanner.ValueUnits);
            Assert.Equal(formatted, SymReader.FormatValue(scanner.Value, units));
        }

        /// <summary>
        /// 102Y holds the digit 2 in a binary literal, so it is a syntax error. 100000000H needs 33
        /// bits, more than the uint value holds. The exponents E30 and E-30 are refused as invalid
        /// values, and 1.x is a syntax error.
        /// </summary>
        [Theory]
        [InlineData("102Y", BuildError.SYNTAX)]
        [InlineData("100000000H", BuildError.INVALIDVALUE)]
        [InlineData("1.0E30", BuildError.INVALIDVALUE)]
        [InlineData("1.0E-30", BuildError.INVALIDVALUE)]
        [InlineData("1.x", BuildError.SYNTAX)]
        public void BadLiteralsAreErrors(string literal, BuildError error)
        {
            var scanner = new Scanner();
            scanner.StartStringScan(literal);
            Assert.Equal(ScannerToken.ERROR, scanner.NextToken());
            Assert.Equal(error, scanner.ErrorID);
        }

        [Fact]
        public void SymReaderReadsTheDeclarationsOfASource()
        {
            // Speed, declared inside $GROUP Motor, is listed as Motor.Speed, and the group item's
            // name ends in a dot. PUBL Limit gives no item of its own, and COB 0 ... ECOB comes
            // out as BLOCKDEF, CODELINE and ENDBLOCKDEF.
            string dir = Folder("Main.src",
                "$GROUP Motor\nSpeed EQU R 100 ; speed\n$ENDGROUP\nLimit EQU Motor.Speed + 0FFH\nPUBL Limit\n" +
                "COB 0\n INC Motor.Speed\nECOB\n");
            var reader = new SymReader();
            Assert.True(reader.Open(Path.Combine(dir, "Main.src")));
            Assert.Equal(new[] { "GROUP Motor.", "SYMBOL Motor.Speed R 100 ; speed", "ENDGROUP ",
                "SYMBOL Limit Motor.Speed + 0FFH", "BLOCKDEF COB 0", "CODELINE INC Motor.Speed", "ENDBLOCKDEF COB 0" },
                Items(reader));
            reader.Close();

            SymReader.ItemType type;
            object item;
            reader = new SymReader();
            // An $ENDGROUP with no open group: A is read, the second call fails, and ErrorLine 2
            // is the $ENDGROUP line.
            Assert.True(reader.OpenString("A EQU 1\n$ENDGROUP\nB EQU 2\n"));
            Assert.True(reader.GetNextItem(out type, out item));
            Assert.False(reader.GetNextItem(out type, out item));
            Assert.Equal("End group without group", reader.sErrorMessage);
            Assert.Equal(2, reader.ErrorLine);

            // a PUBL in a hidden section makes the EQU of its group public
            dir = Folder("Main.src", "$GROUP Motor\n$HIDE\nPUBL Speed\n$ENDHIDE\nSpeed EQU R 100\n$ENDGROUP\n");
            reader = new SymReader();
            Assert.True(reader.Open(Path.Combine(dir, "Main.src")));
            // Passes over the group and hide items up to the first symbol, Speed; the mask keeps
            // only the two EQU flags, so the check needs PEQU set and EQU clear.
            do
                Assert.True(reader.GetNextItem(out type, out item));
            while (type != SymReader.ItemType.SYMBOL);
            Assert.Equal(SymReader.SymDeclFlag.PEQU, ((SymReader.SymDecl)item).Flags & (SymReader.SymDeclFlag.PEQU | SymReader.SymDeclFlag.EQU));
        }

        [Fact]
        public void SkippedLinesComeOnceAsCommentsAndNestedSkipsAreCounted()
        {
            var reader = new SymReader();
            // Skips nest: the inner $ENDSKIP closes only the inner one, so D stays a comment until
            // the outer $ENDSKIP and E is a symbol again; the skip directives themselves still
            // come as items.
            reader.OpenString("A EQU 1\n$SKIP\nB EQU 2\n$SKIP\nC EQU 3\n$ENDSKIP\nD EQU 4\n$ENDSKIP\nE EQU 5\n");
            Assert.Equal(new[] { "SYMBOL A 1", "$SKIP", "COMMENT B EQU 2", "$SKIP", "COMMENT C EQU 3", "$ENDSKIP",
                "COMMENT D EQU 4", "$ENDSKIP", "SYMBOL E 5" }, Items(reader));
        }

        [Fact]
        public void DependencyTreeListsIncludesWithTheirTimes()
        {
            // Main.src includes Sub.inc, which includes Main.src back, and names a library that
            // does not exist.
            string dir = Folder("Main.src", "$INCLUDE Sub.inc\n$LIB \"Missing.lib\"\n", "Sub.inc", "$INCLUDE Main.src\n");
            List<DependencyFileInfo> list;
            new DependencyChecker().BuildDependencyList(new StringCollection(), new[] { Path.Combine(dir, "Main.src") }, out list);

            var main = list.Single();
            Assert.True(main.bExists);
            Assert.Equal(File.GetLastWriteTime(main.sPath), main.ModTime);
            Assert.Equal(new[] { DEPFILETYPE.INCLUDE, DEPFILETYPE.LIB }, main.DependencyList.Select(d => d.FileType).ToArray());
            var sub = main.DependencyList[0];
            Assert.True(sub.bExists);
            Assert.Equal(Path.Combine(dir, "Sub.inc"), sub.sPath);
            // The cycle ends at one level: Sub.inc lists Main.src once as its only dependency.
            Assert.Equal(main.sPath, sub.DependencyList.Single().sPath);
            var missing = main.DependencyList[1];
            // A missing file gets bExists false and DateTime.MaxValue as its ModTime.
            Assert.False(missing.bExists);
            Assert.Equal(DateTime.MaxValue, missing.ModTime);
        }

        [Fact]
        public void ExpressionsAreEvaluatedWithDeclaredSymbols()
        {
            var symTab = new SymTab();
            symTab.Add(new Symbol { Name = "Motor.Speed", Value = 100 });
            int value;
            // Name lookup ignores case, so motor.speed finds Motor.Speed: 100 * 2 + 0FFH = 200 +
            // 255 = 455.
            Assert.Equal(BuildError.NONE, Evaluate("motor.speed * 2 + 0FFH", symTab, out value));
            Assert.Equal(455, value);
            // (1 + 2) * -3 = -9, and 100Y is 4; bit 2 of -9 is already set, so the OR leaves -9.
            Assert.Equal(BuildError.NONE, Evaluate("(1 + 2) * -3 | 100Y", symTab, out value));
            Assert.Equal(-9 | 4, value);

            // Each line triggers one error: an unknown name, a reserved word, R12 as a symbol, a
            // zero divisor, an open bracket, and a float in integer arithmetic.
            Assert.Equal(BuildError.SYMBOLNOTFOUND, Evaluate("Unknown + 1", symTab, out value));
            Assert.Equal(BuildError.RESERVEDWORD, Evaluate("EQU + 1", symTab, out value));
            Assert.Equal(BuildError.INVALIDSYMBOL, Evaluate("R12 + 1", symTab, out value));
            Assert.Equal(BuildError.DIVIDEBYZERO, Evaluate("4 / 0", symTab, out value));
            Assert.Equal(BuildError.MISSINGCLOSINGBRACKET, Evaluate("(1 + 2", symTab, out value));
            Assert.Equal(BuildError.ILLEGALFLOATOP, Evaluate("1.5 + 1", symTab, out value));

            // CheckExpression accepts a name that is in no table, but refuses a float and two
            // operands with no operator between them.
            Assert.True(Utils.CheckExpression("Speed + 1"));
            Assert.False(Utils.CheckExpression("1.5"));
            Assert.False(Utils.CheckExpression("1 2"));
        }

        [Fact]
        public void AddressValuesAreCheckedAgainstTheirType()
        {
            // Values take the form "address [size] := initial values". COB may be empty but K may
            // not, and an R array of two takes two values and refuses three. A K array, DB initial
            // values and a CALL address are refused outright.
            Assert.Null(Utils.CheckAddressValue(DataType.K, "100"));
            Assert.Null(Utils.CheckAddressValue(DataType.COB, ""));
            Assert.Null(Utils.CheckAddressValue(DataType.R, "10 [2] := -1, 2"));
            Assert.Null(Utils.CheckAddressValue(DataType.F, "Base [4] := 1"));
            Assert.Equal("Error B0005: Syntax error", Utils.CheckAddressValue(DataType.K, ""));
            Assert.Equal("Error B0027: Invalid value", Utils.CheckAddressValue(DataType.K, "4000H"));
            Assert.Equal("Error B0057: Invalid array size", Utils.CheckAddressValue(DataType.F, "16380 [5]"));
            Assert.Equal("Error B0058: Array size not allowed", Utils.CheckAddressValue(DataType.K, "5 [2]"));
            Assert.Equal("Error B0056: Invalid initial value", Utils.CheckAddressValue(DataType.F, "10 := 2"));
            Assert.Equal("Error B0056: Invalid initial value", Utils.CheckAddressValue(DataType.T, "1 := -5"));
            Assert.Equal("Error B0054: Too many initial values", Utils.CheckAddressValue(DataType.R, "10 [2] := 1, 2, 3"));
            Assert.Equal("Error B0059: Initial values not allowed", Utils.CheckAddressValue(DataType.DB, "10 := 1"));
            Assert.Equal("Error B0030: Illegal floating point operation", Utils.CheckAddressValue(DataType.R, "1.5"));
            Assert.Equal("Error B0015: Invalid data type", Utils.CheckAddressValue(DataType.CALL, "1"));

            string formatted;
            // FormatAddressValue puts single spaces around the brackets and :=, and keeps each
            // number as written.
            Assert.True(Utils.FormatAddressValue("10[0AH]:=255", out formatted));
            Assert.Equal("10 [0AH] := 255", formatted);
        }

        [Fact]
        public void SymbolNamesAndEditAttributesFollowTheRules()
        {
            Assert.True(Utils.IsReservedWord("EQU"));
            Assert.False(Utils.IsReservedWord("Motor"));

            // A leading underscore and an empty part between two dots are refused.
            Assert.True(Utils.IsValidUserSymbol("Motor.Speed2"));
            Assert.False(Utils.IsValidUserSymbol("_Motor"));
            Assert.False(Utils.IsValidSymbol("Motor..Speed"));
            // A positive result means 10 is weighed above 9. Plain ordinal order would give the
            // opposite, since '1' < '9' and 'M' < 'm'.
            Assert.True(Utils.CompareSymbolName("Motor10", "motor9") > 0);
            Assert.Equal(1, Utils.CompareValues(0xC0000041, 0x800000C2, DataUnits.FFP));
            // RegNumToOpa and OpaToRegNum undo each other for register 7023.
            Assert.Equal(7023u, Utils.OpaToRegNum(Utils.RegNumToOpa(7023)));

            Utils.AttrEditFlag flags;
            // TYPE:RK sets TYPE plus one flag per letter, and SCOPE:BM likewise. A NO among other
            // attributes, or the unknown scope letter X, makes the parse fail.
            Assert.True(Utils.ParseEditAttr("EDIT = TYPE:RK, SCOPE:BM, COMMENT", out flags));
            Assert.Equal(Utils.AttrEditFlag.TYPE | Utils.AttrEditFlag.TYPER | Utils.AttrEditFlag.TYPEK | Utils.AttrEditFlag.SCOPE
                | Utils.AttrEditFlag.SCOPEB | Utils.AttrEditFlag.SCOPEM | Utils.AttrEditFlag.COMMENT, flags);
            Assert.False(Utils.ParseEditAttr("EDIT = NO, COMMENT", out flags));
            Assert.False(Utils.ParseEditAttr("EDIT = SCOPE:X", out flags));
        }

        [Fact]
        public void DeviceFileListsItsLinkedSources()
        {
            // Of three entries, Main.src is linked and listed, Lib.src is unlinked but has Flags=1
            // and is listed, and Other.src is unlinked and left out. Names are resolved against
            // the .pcd file's folder.
            string dir = Folder("Cpu.pcd", "[Device]\r\nNumberOfFiles=3\r\n[File1]\r\nName=Main.src\r\nLinked=1\r\n" +
                "[File2]\r\nName=Lib.src\r\nLinked=0\r\nFlags=1\r\n[File3]\r\nName=Other.src\r\nLinked=0\r\n");
            string[] files;
            Assert.True(Utils.GetDeviceFilesList(Path.Combine(dir, "Cpu.pcd"), out files));
            Assert.Equal(new[] { Path.Combine(dir, "Main.src"), Path.Combine(dir, "Lib.src") }, files);
            Assert.False(Utils.GetDeviceFilesList(Path.Combine(dir, "None.pcd"), out files));
        }

        [Fact]
        public void ErrorFileBesideTheDeviceIsReadForOneSource()
        {
            // Sasmwin.err is looked up beside the device file, not by a path given to Read.
            string dir = Folder("Cpu.pcd", "", "Sasmwin.err",
                "Error B0031: Main.src: Line 24: Symbol not found\r\nError B0005: Main.src: Syntax error\r\n" +
                "Warning: Defs.inc: Line 3: Not used\r\n 1 error\r\n");
            var errors = new SasmErrorFile();
            // Filtering on Main.src drops the Defs.inc warning and the summary line. The file name
            // is cut out of each message and stored without its extension, a message with no line
            // gets nLine 0, and GetAt past the end returns null.
            Assert.True(errors.Read(Path.Combine(dir, "Cpu.pcd"), "Main.src", true));
            Assert.Equal(2, errors.NumErrors);
            Assert.Equal(24, errors.GetAt(0).nLine);
            Assert.Equal("Error B0031: Line 24: Symbol not found", errors.GetAt(0).sMsg);
            Assert.Equal("Main", errors.GetAt(0).sFname);
            Assert.Equal(0, errors.GetAt(1).nLine);
            Assert.Null(errors.GetAt(2));

            // With no file filter all three messages are read, the warning included; a device file
            // with no error file beside it returns false.
            Assert.True(errors.Read(Path.Combine(dir, "Cpu.pcd"), null, false));
            Assert.Equal(3, errors.NumErrors);
            Assert.Equal("Defs", errors.GetAt(2).sFname);
            Assert.False(errors.Read(Path.Combine(dir, "None.pcd"), null, false));
        }

        [Fact]
        public void RecordFileIsWrittenReadBackAndVerified()
        {
            string path = Path.Combine(Folder(), "Test.sdf");
            var rec = new RecFile(false);
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            // Writes a header with version 3 and a description, then one record in a single call;
            // the pointer saved before the second record marks where it starts.
            Assert.True(rec.Create(path, RecFile.FILETYPE.SDF, 3, "test"));
            Assert.True(rec.WriteRec(RecFile.RECTYPE.SDF_INFO, RecFile.RECFLAG.TEXT, Encoding.ASCII.GetBytes("info\n"), 5));
            long pointer = rec.GetRecFilePointer();
            // The second record is written in two pieces of 4 and 5 bytes between WriteRecBegin
            // and WriteRecEnd.
            Assert.True(rec.WriteRecBegin(RecFile.RECTYPE.SDF_PCDFILE, 0));
            Assert.True(rec.WriteRecData(data, 4));
            Assert.True(rec.WriteRecData(data.Skip(4).ToArray(), 5));
            Assert.True(rec.WriteRecEnd());
            Assert.True(rec.Close());

            Assert.True(rec.Open(path, RecFile.FILETYPE.SDF, false));
            uint version;
            string desc;
            Assert.True(rec.GetVersion(out version));
            Assert.True(rec.GetDesc(out desc));
            Assert.Equal(3u, version);
            Assert.Equal("test", desc);
            // ReadRec hands back both pieces joined as the nine bytes; seeking to the saved
            // pointer reads the same record again, and no record follows it.
            Assert.True(rec.FindNextRec(RecFile.RECTYPE.SDF_PCDFILE));
            byte[] read;
            Assert.True(rec.ReadRec(out read));
            Assert.Equal(data, read);
            Assert.True(rec.SeekToRecord(pointer));
            Assert.True(rec.ReadRec(out read));
            Assert.Equal(data, read);
            Assert.False(rec.FindNextRec(RecFile.RECTYPE.NEXT));
            rec.Close();

            string dump = path + ".txt";
            Assert.True(rec.Dump(path, dump));
            // 0xCBF43926 is the CRC-32 check value of the ASCII string 123456789, so the checksum
            // covers both written pieces as one run of data.
            Assert.Contains("Type=SDF_PCDFILE (3), Flags=0, Length=9, Csum=0xCBF43926", File.ReadAllText(dump));
            Assert.True(rec.Verify(path, RecFile.FILETYPE.SDF));
            // Verify and Open check the file type in the header: a BKP type is refused, and the
            // file is still there after the failed Open.
            Assert.False(rec.Verify(path, RecFile.FILETYPE.BKP));
            Assert.False(rec.Open(path, RecFile.FILETYPE.BKP, true));
            Assert.True(File.Exists(path));

            // Flipping one bit of the last byte gives Invalid CRC; cutting off that byte gives
            // Invalid format, and Dump then fails as well.
            byte[] bytes = File.ReadAllBytes(path);
            bytes[bytes.Length - 1] ^= 1;
            File.WriteAllBytes(path, bytes);
            Assert.False(rec.Verify(path, RecFile.FILETYPE.SDF));
            Assert.Equal("Invalid CRC", rec.GetErrMsg());
            File.WriteAllBytes(path, bytes.Take(bytes.Length - 1).ToArray());
            Assert.False(rec.Verify(path, RecFile.FILETYPE.SDF));
            Assert.Equal("Invalid format", rec.GetErrMsg());
            Assert.False(rec.Dump(path, dump));
        }

        [Fact]
        public void InstructionSetFileDefinesTheMnemonics()
        {
            var table = new ResWordTable();
            // The fixed reserved words go in first; Sasm32.ins is read from the program folder and
            // its mnemonics are then found with Get.
            table.AddReservedWords();
            string ins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sasm32.ins");
            Assert.True(table.ReadInstructionSetFile(ins, new OperandParser(null)), table.GetLastError());
            var ld = table.Get("LD");
            Assert.Equal(ResWordTable.ResWordType.MNEMONIC, ld.Type);
            Assert.Equal(3, ld.InstDef.Opcode1);
            Assert.Equal(2, ld.InstDef.MaxOpas);
            Assert.True(ld.InstDef.GetOperandDef(0).bWritten);
            var call = table.Get("CALL").InstDef;
            Assert.Equal(1, call.MinOpas);
            Assert.Equal(2, call.MaxOpas);
            Assert.NotNull(call.GetOperandDef(5).Parser);
            Assert.Equal(ResWordTable.ResWordType.EQU, table.Get("EQU").Type);
            Assert.Null(table.Get("NONE"));

            string dir = Folder("Twice.ins", "LD = 1, 0, 0\nST = 1, 0, 0\n", "Word.ins", "DB = 2, 0, 0\n", "Bad.ins", "LD = 1, 0, 1, Q\n");
            table = new ResWordTable();
            Assert.False(table.ReadInstructionSetFile(Path.Combine(dir, "Twice.ins"), null));
            Assert.StartsWith("Multidefined opcode: Line: 2", table.GetLastError());
            table.AddReservedWords();
            Assert.False(table.ReadInstructionSetFile(Path.Combine(dir, "Word.ins"), null));
            Assert.StartsWith("Multi-defined mnemonic: DB: Line: 1", table.GetLastError());
            Assert.False(new ResWordTable().ReadInstructionSetFile(Path.Combine(dir, "Bad.ins"), null));
        }
    }
}
