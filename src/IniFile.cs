using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Termie
{
    /// <summary>
    /// Reads and writes keys of an .ini file ([section] lines, then key=value lines) with plain
    /// file I/O, so it runs under Mono as well as on Windows. Section and key names ignore case.
    /// A value is kept exactly as written, spaces, '=' and a lone carriage return included: lines
    /// end in "\r\n" and only the one '\r' before each '\n' is taken as part of the line end.
    /// </summary>
    public class IniFile
    {
        private String path;

        public IniFile(String path)
        {
            this.path = path;
        }

        public String ReadValue(String section, String key, String defaultValue)
        {
            List<String> lines = Load();
            int sectionEnd;
            int index = Find(lines, section, key, out sectionEnd);
            if (index < 0)
            {
                return defaultValue;
            }
            return lines[index].Substring(lines[index].IndexOf('=') + 1);
        }

        public int ReadValue(String section, String key, int defaultValue)
        {
            int value;
            return Int32.TryParse(ReadValue(section, key, null), out value) ? value : defaultValue;
        }

        /// <summary>
        /// Sets the key in place, or adds it at the end of its section, or adds the section at the
        /// end of the file, which is created when missing. A null value removes the key.
        /// </summary>
        public void WriteValue(String section, String key, String value)
        {
            List<String> lines = Load();
            int sectionEnd;
            int index = Find(lines, section, key, out sectionEnd);
            if (value == null)
            {
                if (index < 0)
                {
                    return;
                }
                lines.RemoveAt(index);
            }
            else if (index >= 0)
            {
                lines[index] = key + "=" + value;
            }
            else if (sectionEnd >= 0)
            {
                lines.Insert(sectionEnd, key + "=" + value);
            }
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }

            StringBuilder text = new StringBuilder();
            foreach (String line in lines)
            {
                text.Append(line).Append("\r\n");
            }
            File.WriteAllText(path, text.ToString());
        }

        public void WriteValue(String section, String key, int value)
        {
            WriteValue(section, key, value.ToString());
        }

        private List<String> Load()
        {
            List<String> lines = new List<String>();
            if (File.Exists(path))
            {
                foreach (String line in File.ReadAllText(path).Split('\n'))
                {
                    lines.Add(line.EndsWith("\r") ? line.Substring(0, line.Length - 1) : line);
                }
                // The text ends with a line end, which leaves one empty piece after it.
                if (lines[lines.Count - 1].Length == 0)
                {
                    lines.RemoveAt(lines.Count - 1);
                }
            }
            return lines;
        }

        /// <summary>
        /// Returns the index of the key's line in the section, or -1. sectionEnd is the index just
        /// after the section's last non-blank line, or -1 when the section is missing.
        /// </summary>
        private static int Find(List<String> lines, String section, String key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                String line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (inSection)
                    {
                        return -1;
                    }
                    inSection = String.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        sectionEnd = i + 1;
                    }
                }
                else if (inSection && line.Length > 0)
                {
                    int equals = lines[i].IndexOf('=');
                    if (equals > 0 && String.Equals(lines[i].Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                    sectionEnd = i + 1;
                }
            }
            return -1;
        }
    }
}
