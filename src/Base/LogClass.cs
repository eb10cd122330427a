using System;
using System.IO;

namespace Base
{
    /// <summary>
    /// 日志: 每行带时间写入 App.InitLog 给出的两个文件
    /// </summary>
    public static class LogClass
    {
        private static string m_file_name = "Log.log";
        private static string m_error_file_name = "Error.log";
        private static readonly object m_lock = new object();

        public static void SetFileName(string _file_name)
        {
            m_file_name = _file_name;
        }

        public static void SetErrorFileName(string _file_name)
        {
            m_error_file_name = _file_name;
        }

        public static void Write(string _text)
        {
            WriteLine(m_file_name, _text);
        }

        public static void WriteError(string _text)
        {
            WriteLine(m_error_file_name, _text);
        }

        private static void WriteLine(string _file, string _text)
        {
            try
            {
                lock (m_lock)
                {
                    File.AppendAllText(_file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + _text + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
