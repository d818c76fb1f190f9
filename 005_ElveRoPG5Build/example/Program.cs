using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using ElveRo.PG5.Build;

/// <summary>
/// Example of the build library: on a source file (default: BuildExample/Main.src beside the
/// program) it lists the tokens, the declarations, the dependency tree, the value of an expression,
/// the device file's error log and a record file written and read back.
/// Usage: BuildExample.exe [source file] [expression]
/// </summary>
static class Program
{
	static int Main(string[] args)
	{
		string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BuildExample");
		// The full path is what the scanner, DependencyChecker and SymReader get, and the device
		// file is looked for in its folder.
		string source = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(dir, "Main.src"));
		string expression = args.Length > 1 ? args[1] : "Limit - Motor.MaxSpeed";
		string device = Path.Combine(Path.GetDirectoryName(source), "Example.pcd");

		Console.WriteLine("== Tokens of {0}, with its includes", source);
		Scanner scanner = new Scanner();
		if (!scanner.StartFileScan(source))
		{
			Console.WriteLine("Error B{0:D4}: {1}: {2}", (int)scanner.ErrorID,
				LanverexLib.GetSaiatextMessage("Sbuild52", "E", (int)scanner.ErrorID), scanner.sErrorInfo);
			return 1;
		}
		StringBuilder line = new StringBuilder();
		// FATAL ends the listing just as EOF does.
		for (ScannerToken t = scanner.NextToken(); t != ScannerToken.EOF && t != ScannerToken.FATAL; t = scanner.NextToken())
		{
			// A line is printed at each end of line and at each end of an included file, so tokens
			// of two files never share a line.
			if (t == ScannerToken.EOL || t == ScannerToken.ENDINCLUDE)
			{
				if (line.Length > 0)
					Console.WriteLine("{0,-9} {1,2}:{2}", Path.GetFileName(scanner.FilePath), scanner.LineNumber, line);
				line.Length = 0;
				continue;
			}
			string s = null;
			scanner.GetTokenString(ref s);
			line.AppendFormat(" {0}[{1}]", t, s);
			// TEXT tokens count as values but are shown only as their string.
			if (scanner.IsValue() && t != ScannerToken.TEXT)
				line.AppendFormat("={0}", SymReader.FormatValue(scanner.Value, scanner.ValueUnits));
			if (t == ScannerToken.DIRECTIVE && scanner.CompareToken("$INCLUDE"))
			{
				// Arguments are evaluated left to right: the file name and line are taken before
				// DoInclude, and the last argument is then the included file.
				Console.WriteLine("{0,-9} {1,2}:{2} -> {3}", Path.GetFileName(scanner.FilePath), scanner.LineNumber, line,
					scanner.DoInclude() ? scanner.FilePath : "Error B" + ((int)scanner.ErrorID).ToString("D4"));
				line.Length = 0;
			}
			else if (t == ScannerToken.DIRECTIVE && scanner.CompareToken("$SKIP"))
				scanner.DoSkip();
			else if (t == ScannerToken.DIRECTIVE && scanner.CompareToken("$ENDSKIP"))
				scanner.DoEndSkip();
		}

		List<DependencyFileInfo> dependencies;
		new DependencyChecker().BuildDependencyList(new StringCollection(), new string[] { source }, out dependencies);
		List<string> sources = new List<string>();
		// The order is included files first, so their symbols are in symTab before the files that
		// use them are evaluated.
		addSources(dependencies, sources);

		Console.WriteLine();
		Console.WriteLine("== Declarations, included files first");
		SymTab symTab = new SymTab();
		ExpressionEvaluator evaluator = new ExpressionEvaluator();
		foreach (string file in sources)
		{
			Console.WriteLine("-- {0}", file);
			SymReader reader = new SymReader();
			if (!reader.Open(file))
			{
				Console.WriteLine("{0}: Error B{1:D4}", file, (int)reader.ErrorID);
				continue;
			}
			SymReader.ItemType type;
			object item;
			while (true)
			{
				// type is checked before ok, so end of file stops the loop even on a failed read.
				// Any other failed item is printed and reading goes on.
				bool ok = reader.GetNextItem(out type, out item);
				if (type == SymReader.ItemType.ENDOFFILE)
					break;
				if (!ok)
				{
					Console.WriteLine("{0} {1}: {2}", Path.GetFileName(file), reader.ErrorLine, reader.sErrorMessage);
					continue;
				}
				SymReader.SymDecl sym = item as SymReader.SymDecl;
				if (sym != null)
				{
					int value;
					DataType valueType;
					DataUnits units;
					bool evaluated;
					Scanner exprScanner = new Scanner();
					exprScanner.StartStringScan(sym.sExpression);
					// The text starts as the error code and is replaced only when the expression
					// evaluated. A symbol that didn't evaluate is not added, so later expressions
					// naming it fail too.
					string sValue = "Error B" + ((int)evaluator.Evaluate(exprScanner, symTab, 0, out value, out valueType, out units, out evaluated)).ToString("D4");
					if (evaluated)
					{
						Symbol symbol = new Symbol();
						symbol.Name = sym.sName;
						symbol.Expression = sym.sExpression;
						// The value is stored as its bit pattern, so -1 becomes 4294967295.
						symbol.Value = (uint)value;
						symbol.Type = sym.Type;
						symbol.Units = units;
						symbol.Comment = sym.sComment;
						symTab.Add(symbol);
						sValue = SymReader.FormatValue((uint)value, units);
					}
					Console.WriteLine("SYMBOL    {0,-16} {1,-4} {2,-24} = {3,-10} {4}", sym.sName, Utils.GetDataTypeString(sym.Type),
						sym.sExpression, sValue, sym.sComment);
				}
				else if (item is SymReader.Group)
					Console.WriteLine("{0,-9} {1}", type, ((SymReader.Group)item).sName);
				else if (item is SymReader.TextDef)
					Console.WriteLine("TEXT      {0} {1}", ((SymReader.TextDef)item).sName, ((SymReader.TextDef)item).sText.TrimEnd());
				else if (item is SymReader.DBDef)
					Console.WriteLine("DB        {0} [{1}] {2}", ((SymReader.DBDef)item).sName, ((SymReader.DBDef)item).sSize,
						String.Join(", ", (string[])((SymReader.DBDef)item).sInitValues.ToArray(typeof(string))));
				else if (item is SymReader.BlockDef)
					Console.WriteLine("{0,-9} {1} {2}", type, Utils.GetDataTypeString(((SymReader.BlockDef)item).Type), ((SymReader.BlockDef)item).sName);
				else if (item is SymReader.Directive)
					Console.WriteLine("DIRECTIVE {0} {1}", ((SymReader.Directive)item).sDirective, ((SymReader.Directive)item).sParams);
				else if (type == SymReader.ItemType.CODELINE)
					Console.WriteLine("CODELINE  {0}", ((string)item).Trim());
			}
			reader.Close();
		}

		Console.WriteLine();
		Console.WriteLine("== Dependencies");
		printDependencies(dependencies, "");

		Console.WriteLine();
		Console.WriteLine("== Expression");
		{
			int value;
			DataType valueType;
			DataUnits units;
			bool evaluated;
			// The first scanner is reused on the expression, which sees the symbols of every file
			// read.
			scanner.StartStringScan(expression);
			BuildError error = evaluator.Evaluate(scanner, symTab, 0, out value, out valueType, out units, out evaluated);
			if (error == BuildError.NONE)
				Console.WriteLine("{0} = {1}", expression, SymReader.FormatValue((uint)value, units));
			else
				Console.WriteLine("{0}: Error B{1:D4}: {2}", expression, (int)error, LanverexLib.GetSaiatextMessage("Sbuild52", "E", (int)error));
		}

		Console.WriteLine();
		Console.WriteLine("== Device file {0}", device);
		string[] files;
		if (Utils.GetDeviceFilesList(device, out files))
			foreach (string file in files)
				Console.WriteLine("linked    {0}", file);
		SasmErrorFile errorFile = new SasmErrorFile();
		// Read runs before NumErrors is taken in the argument list, so the count is the one from
		// this read.
		Console.WriteLine("Sasmwin.err read: {0}, {1} messages", errorFile.Read(device, null, false), errorFile.NumErrors);
		for (int i = 0; i < errorFile.NumErrors; i++)
		{
			SasmErrorFile.ErrItem err = errorFile.GetAt(i);
			Console.WriteLine("{0} line {1}: {2}", err.sFname, err.nLine, err.sMsg);
		}

		Console.WriteLine();
		string recPath = Path.Combine(Path.GetTempPath(), "BuildExample.sdf");
		Console.WriteLine("== Record file {0}", recPath);
		// The record file embeds the device file, so the run stops with exit code 1 without it.
		if (!File.Exists(device))
		{
			Console.WriteLine("no device file {0}", device);
			return 1;
		}
		RecFile rec = new RecFile(false);
		byte[] text = Encoding.ASCII.GetBytes(Path.GetFileName(source) + "\n");
		byte[] data = File.ReadAllBytes(device);
		bool written = rec.Create(recPath, RecFile.FILETYPE.SDF, 1, "BuildExample")
			&& rec.WriteRec(RecFile.RECTYPE.SDF_INFO, RecFile.RECFLAG.TEXT, text, (uint)text.Length)
			&& rec.WriteRec(RecFile.RECTYPE.SDF_5HWFILE, 0, data, (uint)data.Length);
		// The file is closed before Verify and Dump open it again by path.
		rec.Close();
		Console.WriteLine("written: {0}, verified: {1}", written, new RecFile(false).Verify(recPath, RecFile.FILETYPE.SDF));
		string dumpPath = Path.ChangeExtension(recPath, ".txt");
		if (!rec.Dump(recPath, dumpPath))
		{
			Console.WriteLine(rec.GetErrMsg());
			return 1;
		}
		Console.Write(File.ReadAllText(dumpPath));
		return 0;
	}

	// The existing source files of the tree, each after the files it includes: a file is listed
	// before its includes are visited, which stops include cycles, and then moved behind them.
	static void addSources(List<DependencyFileInfo> list, List<string> sources)
	{
		if (list == null)
			return;
		foreach (DependencyFileInfo info in list)
			if (info.bExists && !sources.Contains(info.sPath))
			{
				sources.Add(info.sPath);
				addSources(info.DependencyList, sources);
				sources.Remove(info.sPath);
				sources.Add(info.sPath);
			}
	}

	/// <summary>
	/// This prints the include tree two spaces deeper per level; a missing file shows "missing"
	/// instead of its time.
	/// </summary>
	static void printDependencies(List<DependencyFileInfo> list, string indent)
	{
		if (list == null)
			return;
		foreach (DependencyFileInfo info in list)
		{
			Console.WriteLine("{0}{1,-8} {2} {3}", indent, info.FileType, info.sPath,
				info.bExists ? info.ModTime.ToString("yyyy-MM-dd HH:mm:ss") : "missing");
			printDependencies(info.DependencyList, indent + "  ");
		}
	}
}
