/*
 * Finds the generated script class in a compiled assembly and invokes its static generation method
 * by reflection, reducing every outcome to a bool plus a trace line. SetClassAssembly must be
 * called first; until it has found the type, RunIOToDBx logs an error and returns false.
 */
using System;
using Lanverex;

namespace ElveRo.PG5.IOHandlingDBxScript
{
    class IOHandlingToDBxScritpRunner
    {
        string sName;
        System.Reflection.Assembly assembly;
        Type scriptType;

        public IOHandlingToDBxScritpRunner()
        {
            sName = string.Empty;
        }

        public void SetClassAssembly( System.Reflection.Assembly assembly )
        {
            this.assembly = assembly;
            try
            {
                // Assembly.GetType(string) returns null when the type is absent, so a missing
                // class leaves scriptType null without reaching the catch.
                scriptType = assembly.GetType( IOToDBx_Global.sTYPE_SCRIPT );
            }
            catch ( Exception e )
            {
                System.Diagnostics.Trace.WriteLineIf( IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format( @"Error: '{0}' getting the type of the assembly failed ({1}).", sName, e.Message ) );
                scriptType = null;
            }
        }

        public bool RunIOToDBx( object[] arguments )
        {
            if ( scriptType != null )
            {
                try
                {
                    // Invokes a public static method with no target object; the arguments array
                    // must match the generated method's parameters in count, order and type.
                    object oReturn = scriptType.InvokeMember( IOToDBx_Global.sMETHOD_GENERATION, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, null, null, arguments );
                    if ( oReturn != null )
                    {
                        // Only a boxed bool counts as a result; null or any other type is logged
                        // as invalid and gives false.
                        if ( oReturn is bool )
                        {
                            return (bool)oReturn;
                        }
                    }
                    System.Diagnostics.Trace.WriteLineIf( IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format( @"Error: run IO handling to DBx failed for '{0}' (return value is not valid).", sName ) );
                    return false;
                }
                catch ( Exception e )
                {
                    // Exceptions thrown inside the script arrive wrapped by reflection, so the
                    // inner message is logged as well.
                    System.Diagnostics.Trace.WriteLineIf( IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format( @"Error: run IO handling to DBx failed for '{0}' ({1}) - ({2}).", sName, e.Message, e.InnerException != null ? e.InnerException.Message : string.Empty ) );
                    return false;
                }
            }
            System.Diagnostics.Trace.WriteLineIf( IOToDBx_Global.IOToDBx_Switch.TraceError, string.Format( @"Error: run IO handling to DBx failed for '{0}' (script type is not set).", sName ) );
            return false;
        }

        public string Name
        {
            get { return sName; }
            set { sName = value; }
        }
    }
}
