/*
 * Tests mod metadata reading, library rule filtering and Java download URL selection without any
 * network access. Each test gets a fresh xUnit class instance, so the constructor makes a new
 * temporary folder for every test and Dispose deletes it with its contents. MakeMod writes small
 * jar archives into that folder so GetMCMod can read real files.
 */
using System;
using System.IO;
using Base;
using Ionic.Zip;
using Mods;
using Newtonsoft.Json.Linq;
using RalnoRio.MinecraftBase;
using Xunit;

namespace RalnoRio.Tests
{
    public class ModsAndDownloadsTests : IDisposable
    {
        /// <summary>
        /// The folder name has a GUID in "N" form, 32 hex digits with no dashes, so parallel test
        /// runs never share or clash on a folder.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "ralnorio-mods-" + Guid.NewGuid().ToString("N"));

        public ModsAndDownloadsTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Builds a zip-format jar with one dummy class entry; passing null for the info text
        /// leaves out mcmod.info entirely, which gives a jar with no metadata.
        /// </summary>
        private string MakeMod(string _name, string _mcmod_info)
        {
            string file = Path.Combine(m_dir, _name);
            using (ZipFile zip = new ZipFile())
            {
                if (_mcmod_info != null)
                    zip.AddEntry("mcmod.info", _mcmod_info);
                zip.AddEntry("a.class", "x");
                zip.Save(file);
            }
            return file;
        }

        [Fact]
        public void ModMetadataIsReadFromArrayAndFormatTwoLayouts()
        {
            MCMods mods = new MCMods(new MCGAMECLIENT { MinecraftPath = m_dir });

            // The five jars cover a bare array of mods, the formatVersion 2 object, the
            // modListVersion 2 object, no mcmod.info at all, and an array whose element is a
            // number rather than an object.
            MCMOD array = mods.GetMCMod(MakeMod("array.jar", "[{'modid':'a','name':'Array Mod','version':'1.0','mcversion':'1.7.10'}]"));
            MCMOD format2 = mods.GetMCMod(MakeMod("format2.jar", "{'formatVersion':2,'modList':[{'modid':'b','name':'Format Mod'}]}"));
            MCMOD listVersion = mods.GetMCMod(MakeMod("list.jar", "{'modListVersion':2,'modList':[{'modid':'c','name':'List Mod'}]}"));
            MCMOD none = mods.GetMCMod(MakeMod("plain.jar", null));
            MCMOD broken = mods.GetMCMod(MakeMod("broken.jar", "[1]"));

            Assert.Equal("Array Mod", array.Mod_Name);
            Assert.Equal("1.7.10", array.Mod_MCVer);
            Assert.Equal("Format Mod", format2.Mod_Name);
            Assert.Equal("List Mod", listVersion.Mod_Name);
            // When metadata is missing or unreadable, the expected name is the file name without
            // its extension, so "broken.jar" gives "broken".
            Assert.Equal("broken", broken.Mod_Name);
            Assert.Equal("array.jar", array.Mod_FileName);
            Assert.Equal("plain", none.Mod_Name);
            Assert.Equal(Path.Combine(m_dir, "plain.jar"), none.Mod_FullPath);
            // A path that does not exist is expected to give null rather than throw.
            Assert.Null(mods.GetMCMod(Path.Combine(m_dir, "gone.jar")));
        }

        [Fact]
        public void LibraryRulesKeepOnlyWhatWindowsLoads()
        {
            // No rules key means the library is kept; the JSON uses single quotes, which
            // Newtonsoft's parser accepts.
            Assert.True(MCLibraries.CheckLibrariesRules(JObject.Parse("{'name':'a'}")));
            // An allow for all systems followed by a disallow that names only osx still keeps the
            // library on Windows.
            Assert.True(MCLibraries.CheckLibrariesRules(JObject.Parse("{'rules':[{'action':'allow'},{'action':'disallow','os':{'name':'osx'}}]}")));
            Assert.True(MCLibraries.CheckLibrariesRules(JObject.Parse("{'rules':[{'action':'allow','os':{'name':'windows'}}]}")));
            Assert.False(MCLibraries.CheckLibrariesRules(JObject.Parse("{'rules':[{'action':'allow','os':{'name':'osx'}}]}")));
            // A disallow that names windows overrides the earlier allow.
            Assert.False(MCLibraries.CheckLibrariesRules(JObject.Parse("{'rules':[{'action':'allow'},{'action':'disallow','os':{'name':'windows'}}]}")));
            // Rules given as an object instead of an array are expected to reject the library.
            Assert.False(MCLibraries.CheckLibrariesRules(JObject.Parse("{'rules':{'action':'allow'}}")));
        }

        [Fact]
        public void JavaDownloadUrlMatchesTheAskedVersion()
        {
            MCDownloadJava java = new MCDownloadJava();

            // Both "jre1.8.0_202" and "1.8.0" pick the 1.8 URLs; the boolean picks the 64-bit URL
            // when true and the x86 URL when false.
            Assert.Equal(MCDownloadJava.javaUrl_180_64, java.GetDownloadUrl("jre1.8.0_202", true).url);
            Assert.Equal(MCDownloadJava.javaUrl_180_86, java.GetDownloadUrl("1.8.0", false).url);
            Assert.Equal(MCDownloadJava.javaUrl_170_64, java.GetDownloadUrl("jre1.7.0_80", true).url);
            Assert.Equal(MCDownloadJava.javaUrl_170_86, java.GetDownloadUrl("1.7.0", false).url);
            // The returned label joins the version with the architecture, so "1.7.0" with false
            // gives "1.7.0 x86".
            Assert.Equal("1.7.0 x86", java.GetDownloadUrl("1.7.0", false).java_version);
        }
    }
}
