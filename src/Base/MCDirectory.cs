using System.IO;

namespace Base
{
    public static class MCDirectory
    {
        /// <summary>
        /// 创建目录(已存在则不变)并返回该路径
        /// </summary>
        public static string CheckAndCreateDirectory(string _path)
        {
            Directory.CreateDirectory(_path);
            return _path;
        }

        public static void CreateDirectoryFromFileName(string _file)
        {
            string path = Path.GetDirectoryName(_file);
            if (!string.IsNullOrEmpty(path))
                Directory.CreateDirectory(path);
        }
    }
}
