/*
 * Wraps SharpZipLib for three jobs: reading one named zip entry as text, reading one as an
 * in-memory stream, and packing a folder tree into a new zip. The readers walk the archive's
 * entries in order and stop at the first match. ZipFile creates the target folder and hands the
 * recursive walk to Compress, which writes into the stream ZipFile opened.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;

namespace Base
{
    class SharpZip
    {
        /// <summary>
        /// Matches on the entry's file name with its directory part stripped, so a same-named file
        /// in any folder matches and the first one in archive order wins. The entry is copied in
        /// 2048-byte chunks into memory, rewound and decoded by StreamReader. No match or any
        /// exception, including a missing zip, returns an empty string.
        /// </summary>
        public static string UnZipFile(string _zip_file, string _file)
        {
            ZipEntry _entry = null;
            try
            {
                using (ZipInputStream _zip_stream = new ZipInputStream(File.OpenRead(_zip_file)))
                {

                    while ((_entry = _zip_stream.GetNextEntry()) != null)
                    {
                        string _file_name = Path.GetFileName(_entry.Name);

                        System.IO.Stream _stream_out = new MemoryStream();
                        int _size = 2048;
                        byte[] data = new byte[2048];
                        if (_file_name == _file)
                        {
                            while (true)
                            {
                                _size = _zip_stream.Read(data, 0, data.Length);
                                if (_size <= 0)
                                    break;
                                _stream_out.Write(data, 0, _size);

                            }
                            _stream_out.Position = 0;
                            System.IO.StreamReader _stream_reader = new System.IO.StreamReader(_stream_out);
                            string _return = _stream_reader.ReadToEnd();
                            _stream_reader.Close();
                            _stream_out.Close();
                            return _return;
                        }

                    }

                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Matches either the bare file name or the full entry name; for example, "b.txt" and
        /// "a/b.txt" both select entry "a/b.txt". The MemoryStream is returned with its position at
        /// the end of the copied bytes. Null means no match or an exception.
        /// </summary>
        public static System.IO.Stream UnZipFileStream(string _zip_file, string _file)
        {
            ZipEntry _entry = null;
            try
            {
                using (ZipInputStream _zip_stream = new ZipInputStream(File.OpenRead(_zip_file)))
                {

                    while ((_entry = _zip_stream.GetNextEntry()) != null)
                    {
                        string _file_name = Path.GetFileName(_entry.Name);

                        System.IO.Stream _stream_out = new MemoryStream();
                        int _size = 2048;
                        byte[] data = new byte[2048];
                        if (_file_name == _file || _file==_entry.Name)
                        {
                            while (true)
                            {
                                _size = _zip_stream.Read(data, 0, data.Length);
                                if (_size <= 0)
                                    break;
                                _stream_out.Write(data, 0, _size);

                            }
                            return _stream_out;
                        }

                    }

                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void ZipFile(string _source, string _save)
        {
            // Unlike the readers, this method does not catch exceptions. Compression level 6 is
            // set before any entry is written, and Finish writes the archive's closing records
            // before disposal.
            MCDirectory.CheckAndCreateDirectory(Path.GetDirectoryName(_save));
            using (ZipOutputStream s = new ZipOutputStream(File.Create(_save)))
            {
                s.SetLevel(6);
                Compress(_source, s);
                s.Finish();
                s.Close();
            }
        }
        public static void Compress(string source, ZipOutputStream s)
        {
            // Recurses into subfolders, so only files get entries and empty folders leave no
            // trace. Each entry is named by the full path minus its root, so C:\data\a.txt becomes
            // data\a.txt, and is stamped with the current time rather than the file's own.
            string[] filenames = Directory.GetFileSystemEntries(source);
            foreach (string file in filenames)
            {
                if (Directory.Exists(file))
                {
                    Compress(file, s);
                }
                else
                {
                    using (FileStream fs = File.OpenRead(file))
                    {
                        byte[] buffer = new byte[4096];
                        ZipEntry entry = new ZipEntry(file.Replace(Path.GetPathRoot(file), ""));
                        entry.DateTime = DateTime.Now;
                        s.PutNextEntry(entry);
                        int sourceBytes;
                        // The loop ends after a read of 0 bytes, whose zero-length write adds
                        // nothing.
                        do
                        {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            s.Write(buffer, 0, sourceBytes);
                        }
                        while (sourceBytes > 0);
                    }
                }
            }
        }
    }
}
