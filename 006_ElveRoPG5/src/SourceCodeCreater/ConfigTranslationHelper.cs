/*
 * Reads typed values from an IniStructure and writes entries into it for the Eline translators. A
 * missing entry reads as an empty string, never null, and the numeric getters turn an empty value
 * into 0. A number that cannot be parsed is logged through ElineFileGeneratorHelper.Error and also
 * comes back as 0, so callers keep running with a zero value instead of stopping.
 */
using System.Linq;
using ElveRo.PG5.IniHandler;

namespace ElveRo.PG5.SourceCodeCreater
{
    internal class ConfigTranslationHelper
    {
        public static string GetString(IniStructure ini, string section, string entry)
        {
            return ini.GetValue(section, entry) ?? string.Empty;
        }

        /// <summary>
        /// When parsing fails, TryParse leaves int32Value at 0, so after the error is logged the
        /// method still returns 0; for example "12a" logs an error and yields 0.
        /// </summary>
        public static int GetInt(IniStructure ini, string section, string entry)
        {
            var value = GetString(ini, section, entry);
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            int int32Value;
            if (!int.TryParse(value, out int32Value))
            {
                ElineFileGeneratorHelper.Error("Invalid integer value: " + entry);
            }
            return int32Value;
        }

        public static double GetDouble(IniStructure ini, string section, string entry)
        {
            var value = GetString(ini, section, entry);
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            double doubleValue;
            if (!double.TryParse(value, out doubleValue))
            {
                ElineFileGeneratorHelper.Error("Invalid floating point value: " + entry);
            }
            return doubleValue;
        }

        /// <summary>
        /// Returns false and sets elineType to 0 when there is no [Pcd] section. Otherwise the
        /// result is int.TryParse of Pcd/ElineType, which also leaves 0 in elineType when the entry
        /// is missing or is not a number.
        /// </summary>
        public static bool GetElineType(IniStructure ini, out int elineType)
        {
            if (!ini.CategoryExist("Pcd"))
            {
                ElineFileGeneratorHelper.Error("Missing [Pcd] section");
                elineType = 0;
                return false;
            }
            return int.TryParse(ini.GetValue("Pcd", "ElineType"), out elineType);
        }

        /// <summary>
        /// Creates the section first when it is absent, then checks the existing keys so a second
        /// call for the same entry goes through ModifyValue instead of AddValue.
        /// </summary>
        public static void AddOrUpdateValue(IniStructure ini, string section, string entry, string value)
        {
            if (!ini.CategoryExist(section))
            {
                ini.AddCategory(section);
            }
            if (ini.GetKeys(section).Contains(entry))
            {
                ini.ModifyValue(section, entry, value);
            }
            else
            {
                ini.AddValue(section, entry, value);
            }
        }
    }
}
