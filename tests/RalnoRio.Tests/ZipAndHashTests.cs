/*
 * Tests the Zip helper's extracting, packing and mod-info reading, and the CRC-32 and SHA-1
 * helpers. Each test gets its own temporary folder from the constructor, which Dispose deletes
 * recursively. MakeZip fills each entry with "content of " plus the entry name, so assertions can
 * tell which entry a result came from.
 */
using System;
using System.IO;
using System.Text;
using Base;
using Ionic.Zip;
using MCHash;
using Xunit;

namespace RalnoRio.Tests
{
    public class ZipAndHashTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "ralnorio-zip-" + Guid.NewGuid().ToString("N"));

        public ZipAndHashTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Entry names may contain "/" to place a file in a subfolder inside the archive.
        /// </summary>
        private string MakeZip(string _name, params string[] _entries)
        {
            string file = Path.Combine(m_dir, _name);
            using (ZipFile zip = new ZipFile())
            {
                foreach (string entry in _entries)
                    zip.AddEntry(entry, "content of " + entry);
                zip.Save(file);
            }
            return file;
        }

        [Fact]
        public void UnZipExtractsOnlyTopLevelEntries()
        {
            // The manifest sits under META-INF, so it tests that entries in subfolders are skipped
            // while root entries are written.
            string zip = MakeZip("natives.jar", "lwjgl.dll", "META-INF/MANIFEST.MF");
            string target = Path.Combine(m_dir, "natives");
            Directory.CreateDirectory(target);

            Assert.True(Zip.UnZip(zip, target));

            Assert.True(File.Exists(Path.Combine(target, "lwjgl.dll")));
            Assert.False(Directory.Exists(Path.Combine(target, "META-INF")));
        }

        [Fact]
        public void UnZipFailsOnAMissingArchive()
        {
            // A missing archive is expected to give false rather than an exception.
            Assert.False(Zip.UnZip(Path.Combine(m_dir, "none.jar"), m_dir));
        }

        [Fact]
        public void UnZipBaseUnpacksWhatToZipPacks()
        {
            string source = Path.Combine(m_dir, "world");
            // Chinese folder and file names check that non-ASCII names survive packing and
            // unpacking, and the empty "region" folder checks that empty folders are kept.
            Directory.CreateDirectory(Path.Combine(source, "资源"));
            Directory.CreateDirectory(Path.Combine(source, "region"));
            File.WriteAllText(Path.Combine(source, "资源", "说明.txt"), "x");
            string zip = Path.Combine(m_dir, "world.zip");
            Zip.ToZip(source, zip);
            // The output folder is not created first, so UnZipBase has to create it.
            string target = Path.Combine(m_dir, "out");

            Assert.True(Zip.UnZipBase(zip, target));

            Assert.Equal("x", File.ReadAllText(Path.Combine(target, "资源", "说明.txt")));
            Assert.True(Directory.Exists(Path.Combine(target, "region")));
        }

        [Fact]
        public void ModInfoPrefersMcmodInfoOverModsToml()
        {
            string both = MakeZip("both.jar", "mods.toml", "mcmod.info");
            string toml = MakeZip("toml.jar", "mods.toml");
            string none = MakeZip("none.jar", "a.class");

            // With both entries present, mcmod.info wins; mods.toml is used only when mcmod.info
            // is absent.
            Assert.Equal("content of mcmod.info", Zip.GetZipFileModInfo(both));
            Assert.Equal("content of mods.toml", Zip.GetZipFileModInfo(toml));
            // Both a jar without either entry and an empty path are expected to give an empty
            // string, not null.
            Assert.Equal("", Zip.GetZipFileModInfo(none));
            Assert.Equal("", Zip.GetZipFileModInfo(""));
        }

        [Fact]
        public void HashesGiveTheStandardValues()
        {
            // 0xCBF43926 is the CRC-32 check value for "123456789", and the SHA-1 strings are the
            // digest of "abc".
            Assert.Equal(0xCBF43926UL, HashCRC32.GetCRC32Str("123456789"));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", MCHashSHA1.HashSHA1(Encoding.ASCII.GetBytes("abc")).ToLower());

            string file = Path.Combine(m_dir, "abc.txt");
            File.WriteAllText(file, "abc");
            // The file and byte-array SHA-1 helpers must agree, and ToLower makes the comparison
            // ignore hex letter case.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", MCHashSHA1.HashSHA1File(file).ToLower());
        }
    }
}
