using System.Collections.Generic;
using System.IO;

namespace Base
{
    /// <summary>
    /// INI 文件读写: [section] 下的 key=value
    /// </summary>
    public class IniHelper
    {
        private readonly string m_file;

        public IniHelper(string _file)
        {
            m_file = _file;
        }

        public string ReadValue(string _section, string _key, string _default)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, _section, _key);
            return index < 0 ? _default : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        public void WriteValue(string _section, string _key, string _value)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, _section, _key);
            if (index >= 0)
            {
                lines[index] = _key + "=" + _value;
            }
            else
            {
                int section = lines.FindIndex(l => l.Trim() == "[" + _section + "]");
                if (section < 0)
                {
                    lines.Add("[" + _section + "]");
                    section = lines.Count - 1;
                }
                lines.Insert(section + 1, _key + "=" + _value);
            }
            MCDirectory.CreateDirectoryFromFileName(m_file);
            File.WriteAllLines(m_file, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(m_file) ? new List<string>(File.ReadAllLines(m_file)) : new List<string>();
        }

        private static int FindKey(List<string> _lines, string _section, string _key)
        {
            bool in_section = false;
            for (int i = 0; i < _lines.Count; i++)
            {
                string line = _lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    in_section = line == "[" + _section + "]";
                else if (in_section && line.Contains("=") && line.Substring(0, line.IndexOf('=')).Trim() == _key)
                    return i;
            }
            return -1;
        }
    }
}
