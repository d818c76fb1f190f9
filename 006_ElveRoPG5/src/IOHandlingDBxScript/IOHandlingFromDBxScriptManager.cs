/*
 * Turns a plain script string into a small C# class, compiles it in memory, and invokes it by
 * reflection for one slot. The manager passes the script text to the source builder, which wraps
 * it in a fixed namespace, class and static method taken from the IOFromDBx_Global strings. The
 * compiler builds that source against a fixed reference list and returns the assembly or null. The
 * runner then finds the type by name and invokes the static method with the device root, the slot
 * element and a ModuleConfiguration. The type and method names in IOFromDBx_Global must stay in
 * step with the header strings that declare them.
 */
using System;
using ElveRo.PG5.ConfigurationConversion;
using System.Xml;

namespace ElveRo.PG5.IOHandlingDBxScript
{
    class IOHandlingFromDBxScriptCompiler
    {
        string[] references;
        string sName;

        public IOHandlingFromDBxScriptCompiler()
        {
            //Create string arry of referenced assemblies
            sName = string.Empty;

            // Framework assemblies are found by file name alone, but entries 4 and 5 are rewritten
            // below to absolute paths, so the indices must follow any change in this list's order.
            references = new string[] { "System.dll", "System.Xml.dll", "System.Data.dll", "System.Windows.Forms.dll", "LanverexLib52.dll", "SDevConf52.exe" };

            // GetLanverexPG5ApplicationDirectory is expected to return a folder with no trailing
            // separator, since a backslash is inserted before the file name.
            references[4] = LanverexLib.GetLanverexPG5ApplicationDirectory() + @"\" + references[4];
            references[5] = LanverexLib.GetLanverexPG5ApplicationDirectory() + @"\" + references[5];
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
            // The assembly is only loaded into the current process; no output file is produced
            // that would need cleaning up.
            rCompilerParams.GenerateInMemory = true;
            rCompilerParams.TreatWarningsAsErrors = false;
            rCompilerParams.WarningLevel = 4;
            rCompilerParams.ReferencedAssemblies.AddRange(references);

            System.CodeDom.Compiler.CompilerResults compilerResults;
            try
            {
                // If the code provider itself throws, rather than reporting errors in its results,
                // the catch below handles it.
                compilerResults = (new Microsoft.CSharp.CSharpCodeProvider()).CompileAssemblyFromSource(rCompilerParams, sCode);
            }
            catch (Exception ex)
            {
                if (check)
                {
                    throw new Exception(string.Format("Error : '{0}' compilation error", Name), ex);
                }
                System.Diagnostics.Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError, string.Format("Error : '{0}' compilation error", Name));
                compilerResults = null;
            }

            if (compilerResults != null)
            {
                // In check mode the first entry throws and stops the loop; otherwise every entry
                // is traced and the method falls through to return null.
                if (compilerResults.Errors.Count != 0)
                {
                    foreach (System.CodeDom.Compiler.CompilerError ce in compilerResults.Errors)
                    {
                        if (check)
                        {
                            throw new Exception(string.Format("Compilation error in '{0}': Line {1}, Col {2}: Error {3} - {4}", Name, ce.Line, ce.Column, ce.ErrorNumber, ce.ErrorText));
                        }
                        System.Diagnostics.Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format("Compilation error in '{0}': Line {1}, Col {2}: Error {3} - {4}", Name, ce.Line, ce.Column, ce.ErrorNumber, ce.ErrorText));
                    }
                }
                else
                {
                    // CompiledAssembly is read only when the Errors collection is empty.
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

    /// <summary>
    /// Produces the full compilable source for one script; Name is stored but not used when
    /// building the code.
    /// </summary>
    class IOHandlingFromDBxScriptSourceBuilder
    {
        string sName;

        public IOHandlingFromDBxScriptSourceBuilder()
        {
            sName = string.Empty;
        }

        /// <summary>
        /// A null or empty script gives an empty string, not a class with an empty method body.
        /// </summary>
        public string GetClassSourceCode(string sScriptCode)
        {
            int rowOffset = 0;
            if (string.IsNullOrEmpty(sScriptCode))
            {
                return string.Empty;
            }

            System.Text.StringBuilder sCode = new System.Text.StringBuilder();

            sCode.Append(IOFromDBx_Global.sSCRIPT_REFERENCES);
            sCode.Append(IOFromDBx_Global.sSCRIPT_NAMESPACE);
            sCode.Append(IOFromDBx_Global.sSCRIPT_CLASSHEADER);
            sCode.Append(IOFromDBx_Global.sSCRIPT_GENERATION);
            // The #line directive restarts line counting at 1 for the first script line, so
            // compiler errors report positions inside the user's script and name the template
            // label as the file.
            sCode.AppendFormat("\r\n#line 1 \"Template File -> IOHandling From DBx Script index={0}\"\r\n", rowOffset);
            sCode.Append(sScriptCode);
            sCode.Append(IOFromDBx_Global.sSCRIPT_GENERATION_RET);
            // These two braces close the class and the namespace opened by sSCRIPT_CLASSHEADER and
            // sSCRIPT_NAMESPACE; the method brace is closed by sSCRIPT_GENERATION_RET.
            sCode.Append("\r\n}\r\n}");

            return sCode.ToString();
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

    public sealed class IOFromDBx_Global
    {
        public const string sSCRIPT_REFERENCES = "using System;\r\nusing System.Xml;\r\nusing System.Collections.Generic;\r\nusing ElveRo.PG5.XMLTools;\r\nusing ElveRo.PG5.DBxBinaryReaders;\r\nusing ElveRo.PG5.ConfigurationConversion;\r\n";
        public const string sSCRIPT_NAMESPACE = "namespace Script\r\n{\r\n";
        public const string sSCRIPT_CLASSHEADER = "public class IOHandlingScript\r\n{\r\n"; 
        /// <summary>
        /// The script body is placed inside this method, so it can read the three parameters and
        /// assign bResult, which becomes the returned value.
        /// </summary>
        public const string sSCRIPT_GENERATION = "public static bool GenerateIOHandlingFromDBx(XmlElement xDeviceRoot, XmlElement xSlot, ModuleConfiguration moduleConfiguration)\r\n{\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\nbool bResult = true;\r\n";
        public const string sSCRIPT_GENERATION_RET = "\r\nreturn bResult;\r\n}\r\n";
        /// <summary>
        /// The runner passes this full name to Assembly.GetType, so it must match the namespace and
        /// class in the two header strings.
        /// </summary>
        public const string sTYPE_SCRIPT = "Script.IOHandlingScript";
        /// <summary>
        /// Must equal the method name declared in sSCRIPT_GENERATION, or the reflective call fails
        /// and Run returns false.
        /// </summary>
        public const string sMETHOD_GENERATION = "GenerateIOHandlingFromDBx";

        public static System.Diagnostics.TraceSwitch IOFromDBx_Switch = new System.Diagnostics.TraceSwitch("IOFromDBx_Switch", "IO handling from DBx script handler trace switch");
    }

    /// <summary>
    /// Owns one runner that is replaced each time a new script compiles successfully.
    /// </summary>
    public class IOHandlingFromDBxScriptManager
    {
        bool bScriptDefined;
        bool bReadyToRun;

        IOHandlingFromDBxScritpRunner runner;

        string sObjectName;

        public IOHandlingFromDBxScriptManager()
        {
            runner = new IOHandlingFromDBxScritpRunner();
            sObjectName = string.Empty;
        }

        public void CheckIOHandlingFromDBxScript(string sScriptSource)
        {
            SetIOHandlingFromDBxScript(sScriptSource, true);
        }

        public void SetIOHandlingFromDBxScript(string sScriptSource)
        {
            SetIOHandlingFromDBxScript(sScriptSource, false);
        }

        /// <summary>
        /// Check mode throws for an empty script or a failed setup; normal mode traces and leaves
        /// the manager inactive.
        /// </summary>
        void SetIOHandlingFromDBxScript(string sScriptSource, bool check)
        {
            //verify that the script is not empty
            if (string.IsNullOrEmpty(sScriptSource))
            {
                bScriptDefined = false;
                bReadyToRun = false;

                if (check)
                {
                    throw new Exception(string.Format("Info: no script define for {0}.", sObjectName));
                }
                System.Diagnostics.Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceInfo, string.Format("Info: no script define for {0}.", sObjectName));
                return;
            }
            // Set before compiling, so a script that fails to compile still counts as defined
            // while ReadyToRun stays false.
            bScriptDefined = true;
            //create class source from script
            IOHandlingFromDBxScriptSourceBuilder srcBuilder = new IOHandlingFromDBxScriptSourceBuilder();
            //compile class at runtime
            IOHandlingFromDBxScriptCompiler compiler = new IOHandlingFromDBxScriptCompiler();
            //load at runtime the compiled assembly in runner 
            string sClassSrc = srcBuilder.GetClassSourceCode(sScriptSource);
            try
            {
                System.Reflection.Assembly assembly;
                if (check)
                {
                    assembly = compiler.Check(sClassSrc);
                }
                else
                {
                    assembly = compiler.Compile(sClassSrc);
                }
                if (assembly != null)
                {
                    // The runner resolves the script type here; if that lookup fails, the manager
                    // still reports ReadyToRun and the failure shows only when Run returns false.
                    runner.SetClassAssembly(assembly);
                    bReadyToRun = true;
                }
            }
            catch (Exception ex)
            {
                if (check)
                {
                    throw new Exception(string.Format("Error: assembly setup fail for '{0}' ({1}).", sObjectName, ex.Message), ex);
                }
                System.Diagnostics.Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError, string.Format("Error: assembly setup fail for '{0}' ({1}).", sObjectName, ex.Message));
                bReadyToRun = false;
            }

        }

        public bool Run(XmlElement xDeviceRoot, XmlElement xSlot, ModuleConfiguration moduleConfiguration)
        {
            // With no usable script the call reports success, so callers continue as if nothing
            // needed doing.
            if (!bScriptDefined || !bReadyToRun)
            {
                return true;
            }

            // The order must match the generated method's parameters: device root, slot, then
            // module configuration.
            object[] arguments = new object[3] { xDeviceRoot, xSlot, moduleConfiguration };
            return runner.RunIOFromDBx(arguments);
        }

        public bool ReadyToRun
        {
            get
            {
                return bReadyToRun;
            }
        }

        public string ObjectName
        {
            get
            {
                return sObjectName;
            }
            set
            {
                sObjectName = value;
            }
        }


    }

    class IOHandlingFromDBxScritpRunner
    {
        System.Reflection.Assembly assembly;
        System.Type scriptType;
        string sName;

        public IOHandlingFromDBxScritpRunner()
        {
            sName = string.Empty;
        }


        public void SetClassAssembly(System.Reflection.Assembly assembly)
        {
            this.assembly = assembly;
            try
            {
                // Assembly.GetType returns null for an unknown name rather than throwing, so a
                // missing type leaves scriptType null and later runs fail with a trace.
                scriptType = assembly.GetType(IOFromDBx_Global.sTYPE_SCRIPT); //use a name known by compiled and the runner
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError, string.Format("Error: '{0}' getting the type of the assembly failed ({1}).", sName, ex.Message));
                scriptType = null;
            }
        }

        public bool RunIOFromDBx(object[] arguments)
        {
            if (scriptType != null)
            {
                // invoke method
                try
                {
                    // Public static binding with a null target, because the generated method is
                    // static; an exception thrown inside the script arrives wrapped by reflection
                    // and is caught below.
                    object obj = scriptType.InvokeMember(IOFromDBx_Global.sMETHOD_GENERATION, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, null, null, arguments);

                    // A result that is not a bool is traced as invalid and the method returns
                    // false.
                    if (obj != null && obj is bool)
                    {
                        return (bool)obj;
                    }

                    System.Diagnostics.Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError, string.Format("Error: run IO handling from DBx failed for '{0}' (return value is not valid).", scriptType.FullName));

                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLineIf(IOFromDBx_Global.IOFromDBx_Switch.TraceError, string.Format("Error: run IO handling from DBx failed for '{0}' ({1}).", scriptType.FullName, ex.Message));
                }
            }
            else
            {
                System.Diagnostics.Trace.WriteLineIf(IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format("Error: run IO handling from DBx failed for '{0}' (script type is not set).", sName));
            }
            // Every failure path ends here with false, which Run passes straight to the caller.
            return false;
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
