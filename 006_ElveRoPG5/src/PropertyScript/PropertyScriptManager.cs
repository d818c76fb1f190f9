using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using ElveRo.PG5.IOHandlingDBxScript;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.PropertyScript
{
    /// <summary>
    /// Runs the notification script of a module's property list: C# statements its template may
    /// give the list (element "Script"), compiled at run time against LanverexLib52.dll. It runs
    /// when a property changed (sModifiedProperty names it) or for the whole list ("") when the
    /// module was put into a slot or is shown; it reads and sets the list's values through PropTool
    /// (PropTool.xPropertiesRoot is the list) and the device through DevTool, and sees
    /// sModifiedProperty, sSlotCategory, sSlot and sSlotFullPath.
    /// </summary>
    public class PropertyScriptManager
    {
        private static readonly Dictionary<string, MethodInfo> compiledScripts = new Dictionary<string, MethodInfo>();

        private string sScript;

        public void SetScript(XmlElement xProperties)
        {
            XmlNode xScript = xProperties == null ? null : xProperties.SelectSingleNode("Script");
            sScript = xScript == null ? null : xScript.InnerText;
        }

        public void RunNotification(XmlElement xProperties, string sModifiedProperty, XmlElement xDevice, string sSlotCategory, string sSlot, string sSlotFullPath)
        {
            if (string.IsNullOrEmpty(sScript))
            {
                return;
            }
            MethodInfo run;
            if (!compiledScripts.TryGetValue(sScript, out run))
            {
                IOHandlingToDBxScriptCompiler compiler = new IOHandlingToDBxScriptCompiler();
                compiler.Name = "notification script";
                Assembly assembly = compiler.Compile("using System; using System.Xml; using ElveRo.PG5.XMLTools;\r\n"
                    + "public static class NotificationScript { public static void Run(string sModifiedProperty, string sSlotCategory, string sSlot, string sSlotFullPath) {\r\n"
                    + sScript + "\r\n} }");
                run = assembly == null ? null : assembly.GetType("NotificationScript").GetMethod("Run");
                compiledScripts[sScript] = run;
            }
            if (run == null)
            {
                Trace.WriteLine(string.Format("Error : the notification script of '{0}' does not compile.", sSlotFullPath));
                return;
            }
            PropTool.xPropertiesRoot = xProperties;
            DevTool.xDeviceRoot = xDevice;
            run.Invoke(null, new object[] { sModifiedProperty ?? string.Empty, sSlotCategory, sSlot, sSlotFullPath });
        }
    }
}
