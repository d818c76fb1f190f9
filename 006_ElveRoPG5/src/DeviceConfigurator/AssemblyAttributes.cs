using System.Reflection;

namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// Reads the descriptive attributes of an assembly.
    /// </summary>
    public static class AssemblyAttributes
    {
        /// <returns>the assembly's copyright text, null when it has none</returns>
        public static string Copyright(Assembly assembly)
        {
            object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            return attributes.Length == 0 ? null : ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
        }
    }
}
