// Stand-in for the Substrate Minecraft map library: only the members this launcher uses.

using System;
using System.IO;
using System.IO.Compression;

namespace Substrate.Core
{
    /// <summary>How an NBT file is compressed on disk.</summary>
    public enum CompressionType
    {
        GZip,
    }

    /// <summary>A compressed NBT file, such as a world's level.dat.</summary>
    public class NBTFile
    {
        private readonly string _path;

        public NBTFile(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Returns the decompressed content as a seekable stream. The whole file is read and
        /// decompressed at once, so no file handle stays open when callers do not dispose it.
        /// </summary>
        public Stream GetDataInputStream(CompressionType compression)
        {
            if (compression != CompressionType.GZip)
            {
                throw new ArgumentOutOfRangeException("compression");
            }

            MemoryStream data = new MemoryStream();
            using (MemoryStream packed = new MemoryStream(File.ReadAllBytes(_path)))
            using (GZipStream gzip = new GZipStream(packed, CompressionMode.Decompress))
            {
                gzip.CopyTo(data);
            }
            data.Position = 0;
            return data;
        }
    }
}
