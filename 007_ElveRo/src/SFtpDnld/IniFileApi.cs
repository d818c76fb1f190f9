/*
 * Emulates the profile-string functions by reading the whole file into a list of lines on every
 * call, locating the section by its header line and the key by the text before the first '='
 * within that section, and, when writing, saving the entire list back. Nothing is cached between
 * calls, so each read sees the file as it is on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ElveRo.SFtpDnld
{
    /// <summary>
    /// Reads and writes INI files in managed code, as the profile-string functions do: sections
    /// and keys are found without regard to case, a missing file or key gives the default, and a
    /// null key deletes the whole section.
    /// </summary>
    internal static class IniFileApi
    {
        /// <summary>
        /// The value is the text after the key's first '=', trimmed. It is cut to size - 1
        /// characters, as if a terminator had to fit. For example, with size 5, "abcdefg" comes
        /// back as "abcd" and the method returns 4; with size 0 it comes back as "" and returns 0.
        /// </summary>
        public static uint GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnedString, uint size, string filePath)
        {
            List<string> lines = ReadLines(filePath);
            int end;
            int start = FindSection(lines, section, out end);
            // The key is searched for only inside the found section. A missing section gives the
            // default value, just as a missing key does.
            int line = start < 0 ? -1 : FindKey(lines, start, end, key);
            string value = line < 0 ? (defaultValue ?? "") : lines[line].Substring(lines[line].IndexOf('=') + 1).Trim();
            if (size == 0) value = "";
            else if (value.Length >= size) value = value.Substring(0, (int)size - 1);
            returnedString.Clear().Append(value);
            return (uint)value.Length;
        }

        public static bool WritePrivateProfileString(string section, string key, string value, string filePath)
        {
            List<string> lines = ReadLines(filePath);
            int end;
            int start = FindSection(lines, section, out end);
            // A null key removes the header and every line up to the next section header. When the
            // section is absent nothing is removed, but the file is still written out.
            if (key == null)
            {
                if (start >= 0) lines.RemoveRange(start, end - start);
            }
            else
            {
                // A new section goes at the end of the file; setting end to Count makes the insert
                // below land directly after the new header.
                if (start < 0)
                {
                    lines.Add("[" + section + "]");
                    start = lines.Count - 1;
                    end = lines.Count;
                }
                int line = FindKey(lines, start, end, key);
                // A found key's line is replaced whole, using the key as the caller spelled it. A
                // new key is inserted at end, which is just before the next section header.
                if (line >= 0) lines[line] = key + "=" + value;
                else lines.Insert(end, key + "=" + value);
            }
            // Errors from File.WriteAllLines are thrown to the caller; the method only ever
            // returns true.
            File.WriteAllLines(filePath, lines);
            return true;
        }

        private static List<string> ReadLines(string filePath)
        {
            // A missing file reads as no lines, so reads give their default and a write creates
            // the file.
            return File.Exists(filePath) ? new List<string>(File.ReadAllLines(filePath)) : new List<string>();
        }

        // index of the section's header line or -1; end is the index of the next section's header
        private static int FindSection(List<string> lines, string section, out int end)
        {
            // Only the first header that matches counts. end stays at Count when the section is
            // the last one or is not found; with "[A]","x=1","[B]" and section "a", start is 0 and
            // end is 2.
            int start = -1;
            end = lines.Count;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (!text.StartsWith("[") || !text.EndsWith("]")) continue;
                if (start >= 0)
                {
                    end = i;
                    break;
                }
                if (string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                    start = i;
            }
            return start;
        }

        private static int FindKey(List<string> lines, int start, int end, string key)
        {
            // Only the lines strictly between the header and end are searched. equals > 0 skips
            // lines without '=' and lines that start with '='.
            for (int i = start + 1; i < end; i++)
            {
                int equals = lines[i].IndexOf('=');
                if (equals > 0 && string.Equals(lines[i].Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
