/*
 * Keeps options as string pairs in memory and mirrors them to a text file with one key:value pair
 * per line. The constructor loads the file at once, creating it empty if it is missing. WriteKey
 * changes the map and writes the whole map back only when asked, and ReadKey answers from memory,
 * giving "" for an absent key.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace MinecraftBase
{
    class MCOptions
    {
        private Dictionary<string,string> dict;
        private string m_options_file;

        public MCOptions(string _file)
        {
            dict = new Dictionary<string, string>();
            m_options_file = _file;
            Load();
        }


        public void Load()
        {
            if (!File.Exists(m_options_file))
                File.Create(m_options_file).Close();
            

            string [] str = Regex.Split(File.ReadAllText(m_options_file, Encoding.GetEncoding("")), Environment.NewLine);
            foreach (string e in str)
            {
                // Blank lines, including the one left after the final line break that Save writes,
                // are skipped here.
                if (!string.IsNullOrEmpty(e))
                {
                    // The line splits at the first colon only, so values may contain colons:
                    // "volume:0.5:x" gives key "volume" and value "0.5:x".
                    int point = e.IndexOf(":");
                    string key = e.Substring(0, point);
                    string value = e.Substring(point + 1, e.Length - point - 1);

                    // Add throws if the key is already in the map, whether it comes from a
                    // repeated line or from calling Load a second time.
                    dict.Add(key, value);
                }
            }
        }


        public void Save()
        {
            string Data = "";
            foreach (KeyValuePair<string, string> kvp in dict)
            {
                Data += kvp.Key + ":" + kvp.Value + Environment.NewLine;
            }
            File.WriteAllText(m_options_file, Data, Encoding.GetEncoding(""));
        }


        public void WriteKey(string _key, string _value, bool _save)
        {
            if (dict.ContainsKey(_key))
            {
                dict[_key] = _value;
            }
            else
            {
                dict.Add(_key, _value);
            }
            if (_save)
                Save();
        }


        public string ReadKey(string _key)
        {
            if (dict.ContainsKey(_key))
                return dict[_key].ToString();
            return "";
        }
    }
}
