/*
 * ZIP helpers built on Ionic.Zip: pack a folder, read a text entry, extract archives under
 * different name encodings, and count entries. The extraction methods pass every entry name
 * through IsInsideFolder and extract only entries whose full path stays under the target folder.
 * Failures are caught and reported as "", false or -1, depending on the method.
 */
using Ionic.Zip;
using System;
using System.IO;
using System.Text;

namespace Base
{
    internal class Zip
    {
        public static void ToZip(string _source, string _save)
        {
            MCDirectory.CheckAndCreateDirectory(Path.GetDirectoryName(_save));
            // Entry names are written in the system's default code page.
            using (var zip = new ZipFile(_save, Encoding.Default))
            {
                // The source folder's contents are placed at the root of the archive.
                zip.AddDirectory(_source);
                zip.Save();
            }
        }

        //在压缩包中找到需要的文本文件
        public static string GetZipFile(string _zip_file, string _file)
        {
            if (_zip_file == "" || !File.Exists(_zip_file))
            {
                return "";
            }

            try
            {
                using (ZipFile zip = ZipFile.Read(_zip_file))
                {
                    try
                    {
                        Stream _ms = new MemoryStream();
                        zip[_file].Extract(_ms);
                        _ms.Position = 0;
                        StreamReader sr = new StreamReader(_ms);
                        string _string_file = sr.ReadToEnd();
                        sr.Close();
                        return _string_file;
                    }
                    catch (Exception ex)
                    {
                        LogClass.Write(ex.ToString());
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {

                return "";
            }
        }

        //专门获取1.13版本的Mod信息
        public static string GetZipFileModInfo(string _zip_file)
        {
            if (_zip_file == "" || !File.Exists(_zip_file))
            {
                return "";
            }

            try
            {
                using (ZipFile zip = ZipFile.Read(_zip_file))
                {
                    try
                    {
                        // An mcmod.info entry is read first. Otherwise the text of the first entry
                        // selected for "mods.toml" is returned, and if there is none, the method
                        // falls through to the final "".
                        if (zip.SelectEntries("mcmod.info", "/").Count > 0)
                        {
                            Stream _ms = new MemoryStream();
                            zip["mcmod.info"].Extract(_ms);
                            _ms.Position = 0;
                            StreamReader sr = new StreamReader(_ms);
                            string _string_file = sr.ReadToEnd();
                            sr.Close();
                            return _string_file;
                        }
                        else
                        {
                            foreach (ZipEntry item in zip.SelectEntries("mods.toml", "/"))
                            {
                                LogClass.Write(item.FileName);
                                Stream _ms = new MemoryStream();
                                zip[item.FileName].Extract(_ms);
                                _ms.Position = 0;
                                StreamReader sr = new StreamReader(_ms);
                                string _string_file = sr.ReadToEnd();
                                sr.Close();
                                return _string_file;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogClass.Write(_zip_file);
                        LogClass.Write(ex.ToString());
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
                return "";
            }

            return "";
        }

        //zip包解压
        public static bool UnZip(string _zip_file, string _path)
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(_zip_file))
                {
                    foreach (ZipEntry item in zip)
                    {
                        // Only entries whose name contains no "/" are extracted, which means
                        // top-level files only, overwriting any existing files.
                        if (item.FileName.IndexOf("/") < 0 && IsInsideFolder(_path, item.FileName))
                        {
                            item.Extract(_path, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogClass.Write(ex.ToString());
                return false;
            }
        }


        //zip包解压 根据默认的编码解压缩
        public static bool UnZipBase(string _zip_file, string _path)
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(_zip_file, new ReadOptions { Encoding = Encoding.Default }))
                {
                    foreach (ZipEntry item in zip)
                    {
                        // Each entry is extracted into memory before the path check, so entries
                        // that are later skipped are read too.
                        Stream stream = new MemoryStream();
                        item.Extract(stream);
                        stream.Position = 0;
                        // Names without the UTF-8 flag are read in the system's default code page.
                        string fname = item.FileName;
                        if (!IsInsideFolder(_path, fname))
                        {
                            stream.Close();
                            continue;
                        }

                        // The parent folder is created first because File.WriteAllBytes doesn't
                        // create directories; directory entries get only this folder and no file.
                        string file_path = Path.GetDirectoryName(_path + "\\" + fname);
                        if (!Directory.Exists(file_path))
                        {
                            Directory.CreateDirectory(file_path);
                        }
                        if (!item.IsDirectory)
                            File.WriteAllBytes(_path + "\\" + fname, StreamToBytes(stream));
                        stream.Close();
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                LogClass.Write(ex.ToString());
                return false;
            }
        }

        //判断压缩包内的路径是否仍在目标目录之内
        private static bool IsInsideFolder(string _path, string _name)
        {
            // Both paths are normalised by GetFullPath. With _path "C:\\out", the name "../x.txt"
            // resolves to "C:\\x.txt" and the name "../out2/y" to "C:\\out2\\y"; neither starts
            // with "C:\\out\\", so both are rejected. The trailing separator on root is what
            // rejects the second case.
            string root = Path.GetFullPath(_path + "\\");
            string target = Path.GetFullPath(_path + "\\" + _name);
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        //流转换字节
        public static byte[] StreamToBytes(Stream stream)
        {
            // The buffer is sized from Length and filled by one Read from the current position, so
            // the caller must rewind first, as UnZipBase does; the stream is rewound again
            // afterwards.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            // 设置当前流的位置为流的开始 
            stream.Seek(0, SeekOrigin.Begin);
            return bytes;
        }

        //zip包解压 强制以UTF8
        public static bool UnZipAll(string _zip_file, string _path)
        {
            try
            {
                // The target folder is created before extraction, and entry names are decoded as
                // UTF-8. Errors return false without logging.
                if (!Directory.Exists(_path))
                {
                    Directory.CreateDirectory(_path);
                }

                using (ZipFile zip = new ZipFile(_zip_file, Encoding.UTF8))
                {
                    foreach (ZipEntry item in zip)
                    {
                        if (IsInsideFolder(_path, item.FileName))
                        {
                            item.Extract(_path, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //zip包解压 强制以设定的压缩方式
        public static bool UnZipAll(string _zip_file, string _path, Encoding _cod)
        {
            try
            {
                // Same as the UTF-8 overload, but entry names are decoded with the encoding the
                // caller passes in.
                if (!Directory.Exists(_path))
                {
                    Directory.CreateDirectory(_path);
                }

                using (ZipFile zip = new ZipFile(_zip_file, _cod))
                {
                    foreach (ZipEntry item in zip)
                    {
                        if (IsInsideFolder(_path, item.FileName))
                        {
                            item.Extract(_path, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //获取压缩包中有多少个文件
        public static int GetZipFileCount(string _zip_file, string _path)
        {
            // Returns -1 for an empty name, a missing file or an unreadable archive.
            if (_zip_file == "" || !File.Exists(_zip_file))
            {
                return -1;
            }

            try
            {
                using (ZipFile zip = ZipFile.Read(_zip_file))
                {
                    int _count = 0;
                    foreach (ZipEntry item in zip)
                    {
                        // Counts entries whose name starts with _path: "assets/" counts both
                        // "assets/" and "assets/a.png", and an empty _path counts every entry.
                        if (item.FileName.IndexOf(_path) == 0)
                        {
                            _count++;
                        }
                    }
                    zip.Dispose();

                    return _count;
                }
            }
            catch (Exception ex)
            {

                return -1;
            }
        }

        //读出ZipEntry文件
        public static string GetZipEntryString(ZipEntry _entry)
        {
            Stream _ms = new MemoryStream();
            _entry.Extract(_ms);
            _ms.Position = 0;
            StreamReader sr = new StreamReader(_ms);
            string _string_file = sr.ReadToEnd();
            _ms.Close();
            sr.Close();
            return _string_file;
        }
    }
}
