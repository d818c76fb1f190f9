using System;
using System.Text;

namespace ElveRo.SFtpDnld
{
    /// <summary>
    /// Class to handle common functions to .ini files
    /// </summary>
    public class IniFile
    {
        private readonly string m_category;
        private readonly string m_path;

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="path">The name of the ini file</param>
        /// <param name="pValueKey">The key or category to search for e.g. FTP</param>
        public IniFile(string path, string pValueKey)
        {
            m_path = path;
            m_category = pValueKey;
        }

        /// <summary>
        /// Gets a value from the ini file for a specified key.
        /// </summary>
        /// <param name="key">The key for the value. e.g. host</param>
        /// <param name="defaultValue">the default value to be used if there is a problem, or no value found</param>
        /// <returns>The value associated with the key</returns>
        public string GetString(string key, string defaultValue)
        {
            StringBuilder sb = new StringBuilder(512);
            // The size passed is one less than the capacity, leaving room for the terminating
            // null; values longer than about 510 characters come back truncated rather than
            // failing.
            IniFileApi.GetPrivateProfileString(m_category, key, defaultValue, sb, Convert.ToUInt32(sb.Capacity - 1), m_path);
            return sb.ToString();
        }

        /// <summary>
        /// Gets a value from the ini file for a specified key, using an empty default.
        /// </summary>
        /// <param name="key">The key for the value</param>
        /// <returns>The value associated with the key, otherwise an empty string</returns>
        public string GetString(string key)
        {
            return GetString(key, "");
        }

        /// <summary>
        /// Gets an integer for a speciifed key
        /// </summary>
        public int GetInteger(string name, int defaultValue)
        {
            try
            {
                // Missing keys return the default's text, which parses back to the default; a
                // present but non-numeric or out-of-range value throws and falls to the catch.
                return int.Parse(GetString(name, defaultValue.ToString()));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets a boolean for a specifed key
        /// </summary>
        public bool GetBoolean(string name, bool defaultValue)
        {
            try
            {
                // bool.Parse accepts only "True" or "False" in any case, so entries like "yes" or
                // "1" fall back to the default.
                return bool.Parse(GetString(name, defaultValue.ToString()));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets an integer in the value file for a specifed key
        /// </summary>
        public void SetInteger(string name, int intValue)
        {
            // Written with the current culture's formatting, which int.Parse in GetInteger reads
            // back the same way.
            WriteString(name, intValue.ToString());
        }

        /// <summary>
        /// Sets a boolean in the ini file for a specified key
        /// </summary>
        public void SetBoolean(string name, bool boolValue)
        {
            // Written as "True"/"False" so GetBoolean can read it back with bool.Parse.
            WriteString(name, boolValue.ToString());
        }

        /// <summary>
        /// Writes a string to the ini file.
        /// </summary>
        public void WriteString(string key, string keyValue)
        {
            IniFileApi.WritePrivateProfileString(m_category, key, keyValue, m_path);
        }

        /// <summary>
        /// Cleans up all entries in this category
        /// </summary>
        public void CleanAll()
        {
            // Passing null for both key and value makes WritePrivateProfileString delete the whole
            // section, so every key in this category is removed, not just blanked.
            IniFileApi.WritePrivateProfileString(m_category, null, null, m_path);
        }
    }
}
