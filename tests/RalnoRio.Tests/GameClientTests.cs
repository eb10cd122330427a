/*
 * Tests reading of version folders into MCGAMECLIENT, building launch arguments with
 * StartMinecraft, reading Java folders from their release file, picking a Java, and finding a
 * client for a setup pack. Each test builds throwaway folders under two fresh temp trees. Several
 * tests also change the process's current directory or fill the static lists
 * SearchGame.m_mc_client_list and SearchJava.m_java_list directly. The constructor resets both
 * lists before a test, and Dispose restores the directory, resets the lists and deletes both
 * trees.
 */
using System;
using System.Collections;
using System.IO;
using Base;
using Newtonsoft.Json.Linq;
using RalnoRio.MCClient;
using Xunit;

namespace RalnoRio.Tests
{
    /// <summary>
    /// 版本目录读取、Java 读取与选择、安装包启动时找客户端。
    /// 会改当前目录和静态列表，所以顺序执行。
    /// </summary>
    [Collection("Sequential")]
    public class GameClientTests : IDisposable
    {
        /// <summary>
        /// Captured when the test object is built, before any test changes the current directory,
        /// so Dispose can put it back.
        /// </summary>
        private readonly string m_old_cwd = Directory.GetCurrentDirectory();
        private readonly string m_root;
        /// <summary>
        /// Second temp tree that lies outside the current directory the tests set. Javas and
        /// clients placed here must lose to the ones under m_root.
        /// </summary>
        private readonly string m_other;

        public GameClientTests()
        {
            m_root = NewDir();
            m_other = NewDir();
            // Fresh lists for every test, because GetJavaVerWithJavaPath adds what it finds to
            // m_java_list (see JavaFolder_ReleaseFileIsRead), and the tests push entries in by
            // hand.
            SearchGame.m_mc_client_list = new ArrayList();
            SearchJava.m_java_list = new ArrayList();
        }

        public void Dispose()
        {
            // The directory is restored before the deletes below. On Windows, a directory that is
            // still the process's current directory cannot be removed.
            Directory.SetCurrentDirectory(m_old_cwd);
            SearchGame.m_mc_client_list = new ArrayList();
            SearchJava.m_java_list = new ArrayList();
            Directory.Delete(m_root, true);
            Directory.Delete(m_other, true);
        }

        private static string NewDir()
        {
            // The "N" format gives 32 hex digits with no hyphens, so every call makes a new,
            // unique folder.
            string dir = Path.Combine(Path.GetTempPath(), "ralnorio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        //写入 <game>/versions/<name>/<name>.json，返回版本目录
        private static string MakeVersion(string _game, string _name, string _json)
        {
            string dir = Path.Combine(_game, "versions", _name);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, _name + ".json"), _json);
            return dir;
        }

        /// <summary>
        /// javaVersion.majorVersion 8 is expected to come back as "1.8" in MinecraftJaveVersion.
        /// </summary>
        private const string Vanilla = "{'id':'1.12.2','type':'release','assets':'1.12','mainClass':'net.minecraft.client.main.Main','javaVersion':{'majorVersion':8},'libraries':[{'name':'com.mojang:authlib:1.5.25'}]}";
        /// <summary>
        /// Has no assets or javaVersion of its own and names 1.12.2 in inheritsFrom. The Forge
        /// tests therefore write Vanilla into the same versions folder first, so assets "1.12" and
        /// Java "1.8" can be taken from it.
        /// </summary>
        private const string Forge = "{'id':'1.12.2-forge1.12.2-14.23.5.2847','inheritsFrom':'1.12.2','type':'release','mainClass':'net.minecraft.launchwrapper.Launch','libraries':[{'name':'net.minecraftforge:forge:1.12.2-14.23.5.2847'}]}";

        private static MCGAMECLIENT Read(string _version_dir)
        {
            // Gives null for a folder that has no version json (see FolderWithoutJson_IsNoClient).
            return new GetGameClientData(_version_dir).GetGameClientMCStruct();
        }

        [Fact]
        public void VanillaFolder_IsRead()
        {
            string game = Path.Combine(m_root, ".minecraft");
            string dir = MakeVersion(game, "1.12.2", Vanilla);
            // The files are empty: the counts checked below (2 mods, 1 resource pack, 2 worlds)
            // depend only on which entries exist, not on level.dat contents.
            foreach (string file in new[] { "mods/a.jar", "mods/b.jar", "resourcepacks/r.zip", "saves/World1/level.dat", "saves/World2/level.dat" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(game, file)));
                File.WriteAllText(Path.Combine(game, file), "");
            }

            MCGAMECLIENT c = Read(dir);

            Assert.Equal("1.12.2", c.MinecraftName);
            Assert.Equal("1.12.2", c.MinecraftId);
            Assert.Equal("release", c.MinecraftType);
            Assert.Equal("1.12", c.MinecraftAssets);
            Assert.False(c.MinecraftOldVersion);
            Assert.Equal("1.12.2", c.MinecraftGameVersion);
            Assert.False(c.MinecraftForge);
            Assert.Equal(dir, c.MinecraftJarPath);
            Assert.Equal(Path.Combine(dir, "1.12.2.json"), c.MinecraftJsonFile);
            Assert.Equal(Path.Combine(dir, "1.12.2.jar"), c.MinecraftJarFile);
            // The game path is expected as the full path of the folder that holds versions.
            Assert.Equal(new DirectoryInfo(game).FullName, c.MinecraftPath);
            // With no RalnoRioClient.json the client is not independent: it runs from the game
            // folder and its mods folder sits there.
            Assert.Equal(c.MinecraftPath, c.MinecraftRunPath);
            Assert.Equal(Path.Combine(c.MinecraftPath, "mods"), c.MinecraftModPath);
            Assert.Equal(Path.GetFullPath(Path.Combine(game, "assets")), Path.GetFullPath(c.MinecraftAssetsPathFull));
            Assert.Equal(2, c.MinecraftModCount);
            Assert.Equal(1, c.MinecraftResPackCount);
            Assert.Equal(2, c.MinecraftWorldCount);
            Assert.Equal(new[] { "1.8" }, c.MinecraftJaveVersion.ToObject<string[]>());
            // With no RalnoRioClient.json the id is expected to be empty and the server null.
            Assert.Equal("", c.RalnoRioId);
            Assert.False(c.MinecraftIndependent);
            Assert.Null(c.MinecraftServer);
        }

        [Fact]
        public void ForgeFolder_TakesAssetsAndJavaFromParent()
        {
            string game = Path.Combine(m_root, ".minecraft");
            MakeVersion(game, "1.12.2", Vanilla);
            string dir = MakeVersion(game, "1.12.2-forge", Forge);
            // A RalnoRioClient.json beside the version json replaces the display name and sets the
            // id. ralnorio_independent true moves the run path and the mods folder into the
            // version folder itself.
            File.WriteAllText(Path.Combine(dir, "RalnoRioClient.json"), "{'ralnorio_name':'我的整合包','ralnorio_id':'7','ralnorio_independent':true}");

            MCGAMECLIENT c = Read(dir);

            Assert.Equal("我的整合包", c.MinecraftName);
            Assert.Equal("1.12.2-forge1.12.2-14.23.5.2847", c.MinecraftId);
            // Both values are inherited from the parent 1.12.2 folder written above.
            Assert.Equal("1.12", c.MinecraftAssets);
            Assert.Equal("1.12.2", c.MinecraftGameVersion);
            Assert.True(c.MinecraftForge);
            Assert.Equal(new[] { "1.8" }, c.MinecraftJaveVersion.ToObject<string[]>());
            Assert.Equal(0, c.MinecraftModCount);
            Assert.Equal(0, c.MinecraftWorldCount);
            Assert.Equal("7", c.RalnoRioId);
            Assert.Equal(dir, c.MinecraftRunPath);
            Assert.Equal(Path.Combine(dir, "mods"), c.MinecraftModPath);
        }

        [Fact]
        public void OldJarVersion_IsLegacyAndVersionFromJar()
        {
            string dir = MakeVersion(m_root, "1.6.4-Forge", "{'id':'1.6.4-Forge9.11.1.965','jar':'1.6.4','libraries':[{'name':'net.minecraftforge:minecraftforge:9.11.1.965'}]}");

            MCGAMECLIENT c = Read(dir);

            Assert.Equal("", c.MinecraftAssets);
            Assert.True(c.MinecraftOldVersion);
            Assert.Equal("1.6.4", c.MinecraftGameVersion);
            Assert.True(c.MinecraftForge);
            Assert.Null(c.MinecraftJaveVersion);
        }

        [Fact]
        public void ModLauncherForge_IsForge_AndJava17IsNot18()
        {
            // Libraries are empty, so only the BootstrapLauncher mainClass marks this as Forge.
            // majorVersion 17 is expected to stay "17", unlike 8, which becomes "1.8".
            string dir = MakeVersion(m_root, "1.18.2-forge", "{'id':'1.18.2-forge-40.2.0','inheritsFrom':'1.18.2','mainClass':'cpw.mods.bootstraplauncher.BootstrapLauncher','javaVersion':{'majorVersion':17},'libraries':[]}");

            MCGAMECLIENT c = Read(dir);

            Assert.True(c.MinecraftForge);
            Assert.Equal(new[] { "17" }, c.MinecraftJaveVersion.ToObject<string[]>());
        }

        [Fact]
        public void FolderWithoutJson_IsNoClient()
        {
            // The folder holds a jar but no json.
            string dir = Path.Combine(m_root, "versions", "empty");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "empty.jar"), "");

            Assert.Null(Read(dir));
        }

        //启动参数: MainUIStartGame.CoreRun 用所选窗口大小的 cmd 调 RunGame，即 InitRun 再 SetArguments
        [Fact]
        public void LaunchArguments_AssetsAndWindowSize()
        {
            // Only minecraftArguments placeholders are substituted. Traced: ${game_assets} gives
            // "./assets", ${assets_index_name} gives "1.12", and ${version_type} gives "release".
            string dir = MakeVersion(Path.Combine(m_root, ".minecraft"), "1.12.2", "{'id':'1.12.2','type':'release','assets':'1.12','mainClass':'net.minecraft.client.main.Main','libraries':[],"
                + "'minecraftArguments':'--username ${auth_player_name} --assetsDir ${game_assets} --assetIndex ${assets_index_name} --versionType ${version_type}'}");
            MCGAMECLIENT game = Read(dir);
            JAVA_VER java = new JAVA_VER { ver = "1.8", exe = "java", x64 = true };

            StartMinecraft preset = new StartMinecraft(java, game, 2048);
            Assert.True(preset.InitRun());
            // The last argument is appended as given, leading space included. The empty string in
            // the second run below adds nothing after "release".
            string args = preset.SetArguments("Steve", "uuid", "token", "RalnoRio", "legacy", " --width 854 --height 480");
            Assert.Equal("--username Steve --assetsDir ./assets --assetIndex 1.12 --versionType release --width 854 --height 480", args);

            StartMinecraft fit = new StartMinecraft(java, game, 2048);
            Assert.True(fit.InitRun());
            Assert.EndsWith("--versionType release", fit.SetArguments("Steve", "uuid", "token", "RalnoRio", "legacy", ""));
        }

        //游戏目录和版本名带空格时，natives 路径和 -cp 各是一个参数
        [Fact]
        public void LaunchArguments_PathsWithSpaceAreQuoted()
        {
            string game = Path.Combine(m_root, "my game", ".minecraft");
            string dir = MakeVersion(game, "my 1.12.2", "{'id':'1.12.2','assets':'1.12','mainClass':'net.minecraft.client.main.Main','minecraftArguments':'','libraries':[]}");
            File.WriteAllText(Path.Combine(dir, "my 1.12.2.jar"), "");
            Directory.CreateDirectory(Path.Combine(game, "natives"));
            StartMinecraft start = new StartMinecraft(new JAVA_VER { ver = "1.8", exe = "java", x64 = true }, Read(dir));

            Assert.True(start.InitRun());
            // The natives path is absolute and the jar path is relative to the game folder, each
            // wrapped in quotes. The expected text is built with backslashes, so it assumes
            // Windows separators.
            Assert.EndsWith(" -Djava.library.path=\"" + game + "\\natives\" -cp \"versions\\my 1.12.2\\my 1.12.2.jar\" net.minecraft.client.main.Main", start.GetBaseCommand());
        }

        //建一个 Java 目录: release 文件和 bin/java.exe
        private static string MakeJava(string _parent, string _name, string _arch)
        {
            string dir = Path.Combine(_parent, _name);
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            File.WriteAllText(Path.Combine(dir, "bin", "java.exe"), "");
            // The release file has KEY="value" lines joined by CRLF. OS_ARCH alone decides the x64
            // flag (see JavaFolder_ArchMarkers).
            File.WriteAllText(Path.Combine(dir, "release"), "JAVA_VERSION=\"1.8.0_301\"\r\nOS_NAME=\"Windows\"\r\nOS_VERSION=\"5.2\"\r\nOS_ARCH=\"" + _arch + "\"\r\n");
            return dir;
        }

        [Fact]
        public void JavaFolder_ReleaseFileIsRead()
        {
            string dir = MakeJava(m_root, "jdk1.8.0_301", "amd64");

            // Returns the parsed Java and also appends it to m_java_list, as the Assert.Same below
            // shows.
            JAVA_VER java = SearchJava.GetJavaVerWithJavaPath(dir);

            Assert.NotNull(java);
            Assert.Equal("1.8.0_301", java.ver);
            Assert.Equal("Windows", java.os_name);
            Assert.Equal("5.2", java.os_version);
            // osself is expected as the lowercase form of OS_NAME "Windows".
            Assert.Equal("windows", java.osself);
            Assert.True(java.x64);
            Assert.Equal("Java 1.8.0_301 (64位)", java.show_name);
            Assert.Equal(dir, java.path);
            Assert.True(File.Exists(java.exe));
            Assert.Same(java, SearchJava.m_java_list[0]);
            //JDK 8 里的 jre 子目录也有 bin/java.exe，不算另一个 Java
            Assert.Null(SearchJava.GetJavaVerWithJavaPath(MakeJava(dir, "jre", "amd64")));
        }

        [Theory]
        [InlineData("amd64", true)]
        [InlineData("x86_64", true)]
        [InlineData("i586", false)]
        public void JavaFolder_ArchMarkers(string _arch, bool _x64)
        {
            // amd64 and x86_64 are expected to count as 64-bit, and i586 as 32-bit.
            JAVA_VER java = SearchJava.GetJavaVerWithJavaPath(MakeJava(m_root, "jdk-" + _arch, _arch));

            Assert.Equal(_x64, java.x64);
            Assert.EndsWith(_x64 ? "(64位)" : "(32位)", java.show_name);
        }

        //搜索时跳过没有 release 文件或名字不足三个字符的目录，其余照常找到
        [Fact]
        public void JavaFolder_SearchSkipsUnreadableFolders()
        {
            string jdks = Path.Combine(m_root, "jdks");
            string good = MakeJava(jdks, "jdk1.8.0_301", "amd64");
            foreach (string name in new[] { "jdk-norelease", "8" })
            {
                Directory.CreateDirectory(Path.Combine(jdks, name, "bin"));
                File.WriteAllText(Path.Combine(jdks, name, "bin", "java.exe"), "");
            }

            // The search starts at m_root yet finds the JDK inside jdks, so it looks below the
            // given folder.
            Assert.Equal(good, Assert.Single(SearchJava.SearchJavaPathFromPath(m_root)).path);
        }

        //刷新后不再合格的 Java 从列表中去掉，不留空项
        [Fact]
        public void JavaFolder_ReloadDropsRuntimeThatNoLongerQualifies()
        {
            string old = MakeJava(m_root, "jdk1.8.0_old", "amd64");
            string good = MakeJava(m_root, "jdk1.8.0_301", "amd64");
            // The old entry loses its java.exe. Both entries are given only a path, so
            // ReloadJavaVer must re-read ver and the other fields from each release file. That is
            // why "1.8" later matches good's 1.8.0_301.
            File.Delete(Path.Combine(old, "bin", "java.exe"));
            SearchJava.m_java_list.AddRange(new[] { new JAVA_VER { path = old }, new JAVA_VER { path = good } });

            SearchJava.ReloadJavaVer();

            Assert.Equal(good, ((JAVA_VER)Assert.Single(SearchJava.m_java_list)).path);
            Assert.Equal(good, SearchJava.AutoSelectJava().path);
            Assert.Equal(good, SearchJava.AutoSelectJava(new JArray("1.8")).path);
            Assert.Equal(good, SearchJava.GetJavaVer("1.8").path);
            Assert.Equal(good, SearchJava.GetJavaFromPath(good).path);
        }

        /// <summary>
        /// Makes only bin/java.exe, with no release file. The JAVA_VER is filled in by hand and is
        /// not added to any list.
        /// </summary>
        private static JAVA_VER Java(string _parent, string _ver, bool _x64)
        {
            string exe = Path.Combine(_parent, "jdk" + _ver, "bin", "java.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(exe));
            File.WriteAllText(exe, "");
            return new JAVA_VER { ver = _ver, exe = exe, x64 = _x64 };
        }

        [Fact]
        public void AutoSelectJava_PicksHighestRank()
        {
            Directory.SetCurrentDirectory(m_root);
            bool sys64 = MCSysem.Is64BitSys();
            // far is older, of the other architecture and outside the current directory. gone
            // points at an exe that does not exist. best matches the system architecture and lies
            // under the current directory, so it wins on every point.
            JAVA_VER far = Java(m_other, "1.7.0_80", !sys64);
            JAVA_VER gone = new JAVA_VER { ver = "1.8", exe = Path.Combine(m_root, "gone", "java.exe"), x64 = sys64 };
            JAVA_VER best = Java(Directory.GetCurrentDirectory(), "1.8", sys64);
            SearchJava.m_java_list.AddRange(new[] { far, gone, best });

            Assert.Same(best, SearchJava.AutoSelectJava());
        }

        [Fact]
        public void AutoSelectJava_WithClientVersion_PicksOnlyMatching()
        {
            Directory.SetCurrentDirectory(m_root);
            bool sys64 = MCSysem.Is64BitSys();
            // java8 wins on location and architecture. Even so, a client that asks for 17 is
            // expected to get java17, and "11", which nothing matches, gives null rather than
            // another Java.
            JAVA_VER java8 = Java(Directory.GetCurrentDirectory(), "1.8", sys64);
            JAVA_VER java17 = Java(m_other, "17.0.2", !sys64);
            SearchJava.m_java_list.AddRange(new[] { java8, java17 });
            // This json has no libraries array, and reading it is still expected to succeed.
            string dir = MakeVersion(m_root, "1.18.2", "{'id':'1.18.2','javaVersion':{'majorVersion':17}}");

            Assert.Same(java17, SearchJava.AutoSelectJava(Read(dir).MinecraftJaveVersion));
            Assert.Same(java8, SearchJava.AutoSelectJava(new JArray("1.8")));
            Assert.Null(SearchJava.AutoSelectJava(new JArray("11")));
        }

        [Fact]
        public void SetupPackStart_FindsClientInCurrentDirectory()
        {
            Directory.SetCurrentDirectory(m_root);
            string game = Path.Combine(Directory.GetCurrentDirectory(), ".minecraft");
            MCGAMECLIENT vanilla = Read(MakeVersion(game, "1.12.2", Vanilla));
            MCGAMECLIENT forge = Read(MakeVersion(game, "1.12.2-forge", Forge));
            // A parent is written in m_other too, so far reads with the same id and version as the
            // local forge client and differs only in location.
            MakeVersion(Path.Combine(m_other, ".minecraft"), "1.12.2", Vanilla);
            MCGAMECLIENT far = Read(MakeVersion(Path.Combine(m_other, ".minecraft"), "1.12.2-forge", Forge));
            // A null entry is included, so the lookup must skip nulls in the client list.
            SearchGame.m_mc_client_list.AddRange(new[] { far, null, vanilla, forge });

            // The second argument's text picks the kind of client: the first string is expected to
            // give the Forge client and the second the vanilla one. For a game version with no
            // client, null is expected.
            Assert.Same(forge, FindClientInfo.GetCurrentDirectoryVersion("1.12.2", "需要Forge版本Mod"));
            Assert.Same(vanilla, FindClientInfo.GetCurrentDirectoryVersion("1.12.2", "不需要Forge"));
            Assert.Null(FindClientInfo.GetCurrentDirectoryVersion("1.7.10", "需要Forge版本Mod"));
        }
    }
}
