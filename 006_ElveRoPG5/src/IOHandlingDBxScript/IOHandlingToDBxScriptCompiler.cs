/*
 * Compiles generated C# source into an in-memory assembly for the IO-to-DBx scripts, either
 * throwing on the first error (Check) or tracing errors and returning null (Compile). The
 * reference list combines framework assemblies found by name with one library addressed by an
 * absolute path under the application directory. Warnings do not stop compilation; only real
 * errors make the result null.
 */
using System;
using ElveRo.PG5.ConfigurationConversion;
using System.Xml;

namespace ElveRo.PG5.IOHandlingDBxScript
{
    class IOHandlingToDBxScriptCompiler
    {
        string[] references;
        string sName;

        public IOHandlingToDBxScriptCompiler()
        {
            //Create string arry of referenced assemblies
            sName = string.Empty;

            // Only entry 4 is rewritten to an absolute path below, so its position must be kept if
            // entries are added or reordered.
            references = new string[] { "System.dll", "System.Xml.dll", "System.Data.dll", "System.Windows.Forms.dll", "LanverexLib52.dll" };

            references[4] = LanverexLib.GetLanverexPG5ApplicationDirectory() + @"\" + references[4];
        }

        public System.Reflection.Assembly Check(string sCode)
        {
            return CompileCheck(sCode, true);
        }

        public System.Reflection.Assembly Compile(string sCode)
        {
            return CompileCheck(sCode, false);
        }

        private System.Reflection.Assembly CompileCheck(string sCode, bool check)
        {
            System.CodeDom.Compiler.CompilerParameters rCompilerParams = new System.CodeDom.Compiler.CompilerParameters();
            rCompilerParams.GenerateInMemory = true;
            rCompilerParams.TreatWarningsAsErrors = false;
            rCompilerParams.WarningLevel = 4;
            rCompilerParams.ReferencedAssemblies.AddRange(references);

            System.CodeDom.Compiler.CompilerResults compilerResults;
            try
            {
                // An exception from the code provider itself, as opposed to errors reported in its
                // results, is handled by the catch below.
                compilerResults = (new Microsoft.CSharp.CSharpCodeProvider()).CompileAssemblyFromSource(rCompilerParams, sCode);
            }
            catch (Exception ex)
            {
                if (check)
                {
                    throw new Exception(string.Format("Error : '{0}' compilation error", Name), ex);
                }
                System.Diagnostics.Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format("Error : '{0}' compilation error", Name));
                compilerResults = null;
            }

            if (compilerResults != null)
            {
                // Warnings are listed with the errors; only errors fail the script.
                if (compilerResults.Errors.HasErrors)
                {
                    foreach (System.CodeDom.Compiler.CompilerError ce in compilerResults.Errors)
                    {
                        // Warnings are skipped one by one so that check mode throws on the first
                        // real error, not on a preceding warning.
                        if (ce.IsWarning) continue;
                        if (check)
                        {
                            // The file name is included so errors point to the label set by any
                            // #line directive in the generated source.
                            throw new Exception(string.Format("Compilation error in '{0}': Line {1}, Col {2}, {3}: Error {4} - {5}", Name, ce.Line, ce.Column, ce.FileName, ce.ErrorNumber, ce.ErrorText));
                        }
                        System.Diagnostics.Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format("Compilation error in '{0}': Line {1}, Col {2}, {3}: Error {4} - {5}", Name, ce.Line, ce.Column, ce.FileName, ce.ErrorNumber, ce.ErrorText));
                    }
                }
                else
                {
                    // Reached only when HasErrors is false, so warnings alone still yield an
                    // assembly.
                    return compilerResults.CompiledAssembly;
                }
            }
            return null;
        }
        public string Name
        {
            get
            {
                return sName;
            }
            set
            {
                sName = value;
            }
        }
    }
}
