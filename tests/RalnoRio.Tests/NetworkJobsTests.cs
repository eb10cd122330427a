/*
 * Tests the launcher's HTTP jobs against a local server: mod lists, mod files, client lists,
 * libraries, assets, update info, resource data and plain downloads. The fixture starts the server
 * once for the whole class and points WebRequest.DefaultWebProxy at it. Plain-http requests to
 * named hosts then reach the local server, which serves responses from the "data" folder next to
 * the test binaries. Because the proxy and, in one test, the current directory are process-wide,
 * the class runs in the "Sequential" collection.
 */
using System;
using System.IO;
using System.Net;
using Base;
using MCHash;
using Newtonsoft.Json.Linq;
using RalnoRio.MinecraftBase;
using Updata;
using Xunit;

namespace RalnoRio.Tests
{
    /// <summary>
    /// Starts the stand-in server of stubs/LauncherServer on a free port and sends the launcher's
    /// plain-http traffic to it through the proxy setting.
    /// </summary>
    public class LauncherServerFixture : IDisposable
    {
        /// <summary>
        /// Exposed so tests could reach the running server; it is disposed together with the
        /// fixture.
        /// </summary>
        public readonly LauncherServer.Server Server;

        public LauncherServerFixture()
        {
            // FindFreePort avoids clashing with a port already in use on the machine; the data
            // path is resolved from the test output folder, not the current directory, which one
            // test changes.
            Server = new LauncherServer.Server(LauncherServer.Server.FindFreePort(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            Server.Start();
            // The setting is global for the process, so any request that uses the default proxy in
            // any test is routed to this server while the fixture lives.
            WebRequest.DefaultWebProxy = new WebProxy(Server.BaseUrl);
        }

        public void Dispose()
        {
            // The proxy is cleared before the server stops, so later requests do not go to a
            // closed port.
            WebRequest.DefaultWebProxy = null;
            Server.Dispose();
        }
    }

    /// <summary>
    /// The collection disables parallel runs, which matters here because the global proxy and the
    /// current directory would otherwise leak into tests running at the same time.
    /// </summary>
    [Collection("Sequential")]
    public class NetworkJobsTests : IClassFixture<LauncherServerFixture>
    {
        [Fact]
        public void ModListIsFetchedByVersionOrByClientId()
        {
            // An empty RalnoRioId makes the lookup go by MinecraftId; a non-empty id such as "1"
            // is looked up by id instead.
            MOD_LIST by_version = MCDownloadMod.GetModList(new MCGAMECLIENT { RalnoRioId = "", MinecraftId = "1.8.9-forge1.8.9-11.15.1.2318" });
            Assert.Equal(ModListStateType.OK, by_version.type);
            Assert.Equal("StubMod-1.0.jar", by_version.json["list"][0]["FileName"].ToString());

            MOD_LIST by_id = MCDownloadMod.GetModList(new MCGAMECLIENT { RalnoRioId = "1" });
            Assert.Equal(ModListStateType.OK, by_id.type);
            Assert.Equal("101", by_id.json["list"][0]["ModElfId"].ToString());
        }

        [Fact]
        public void ModListReportsSnapshotsAndMissingLists()
        {
            // A snapshot-style id such as "18w10a" is expected to report NoVersion, while a
            // release id or client id without a list on the server reports HttpError.
            Assert.Equal(ModListStateType.NoVersion, MCDownloadMod.GetModList(new MCGAMECLIENT { RalnoRioId = "", MinecraftId = "18w10a" }).type);
            Assert.Equal(ModListStateType.HttpError, MCDownloadMod.GetModList(new MCGAMECLIENT { RalnoRioId = "", MinecraftId = "1.2.5" }).type);
            Assert.Equal(ModListStateType.HttpError, MCDownloadMod.GetModList(new MCGAMECLIENT { RalnoRioId = "999" }).type);
        }

        [Fact]
        public void ModFilesAreFetchedByModId()
        {
            JObject files = MCDownloadMod.GetModListFromModId("101");
            Assert.Equal("Stub Mod", files["files"][0]["name"].ToString());
            // A mod id with no file data is expected to give null rather than an error object.
            Assert.Null(MCDownloadMod.GetModListFromModId("102"));
        }

        [Fact]
        public void ClientListAndTheResourcePackOfAClientsVersion()
        {
            JObject list = MCDownloadClient.GetClientList();
            // The client list keeps its entries in an array under the EasyJson.jclientlist key;
            // the first entry is passed on whole to the resource-pack lookup.
            JObject client = (JObject)list[EasyJson.jclientlist][0];
            Assert.Equal("Stub Client 1.8.9", client[MCAPI._JSON_KEY_NAME].ToString());

            JObject pack = MCDownloadClient.GetVersionRespackJson(client);
            Assert.Equal("Stub Pack 1.8.9", pack[MCAPI._JSON_KEY_NAME].ToString());
            // A client object whose version has no pack is expected to give null.
            Assert.Null(MCDownloadClient.GetVersionRespackJson(new JObject { ["version"] = "1.12.2" }));
        }

        [Fact]
        public void LibraryFallsBackToTheSecondMirror()
        {
            // The current directory is saved because the test changes it for the whole process and
            // must restore it in finally, even when an assertion fails.
            string old_dir = Directory.GetCurrentDirectory();
            string dir = Path.Combine(Path.GetTempPath(), "ralnorio-lib-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Directory.SetCurrentDirectory(dir);
                string maven_path = "com/example/stublib/1.0/stublib-1.0.jar";
                string target = Path.Combine(dir, "libraries", "stublib-1.0.jar");

                Assert.True(new MCLibraries().DownLibraries(maven_path, target, maven_path));

                // Checking the SHA-1 of the written file proves the bytes arrived intact, not
                // merely that a file was created.
                Assert.Equal("90d209c971dc3b1d255680c4a60218e3403fea0c", MCHashSHA1.HashSHA1File(target));
                // A Maven path that cannot be found is expected to return false rather than throw.
                Assert.False(new MCLibraries().DownLibraries("com/example/none/1.0/none-1.0.jar", Path.Combine(dir, "none.jar"), "none.jar"));
            }
            finally
            {
                Directory.SetCurrentDirectory(old_dir);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AssetDownloadReplacesACorruptFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ralnorio-asset-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The asset hash doubles as the file name and as the expected content hash, and
                // the URL puts its first two hex digits in a folder: "2c/" followed by the full
                // hash.
                string hash = "2ce27b4845f7420af7e8e9697384d0f06e7b077f";
                string target = Path.Combine(dir, hash);
                // Writing other content first means the existing file's hash no longer matches, so
                // the call has to replace it.
                File.WriteAllText(target, "corrupt");

                Assert.True(new MCDownloadAPI().DownloadAndCopy(MCDownloadAPI.URL_RESOURCES_BMCL + "2c/" + hash, Path.Combine(dir, "cache"), target, hash));
                Assert.Equal(hash, MCHashSHA1.HashSHA1File(target));

                File.WriteAllText(target, "corrupt");
                // The same cache folder as the first call is passed with an unrelated URL, and the
                // call is still expected to succeed and restore the file.
                Assert.True(new MCDownloadAPI().DownloadAndMove("http://none.example/", Path.Combine(dir, "cache"), target, hash));
                Assert.Equal(hash, MCHashSHA1.HashSHA1File(target));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void UpdateListIsRead()
        {
            JObject json = ELFUpdata.GetUpdataJson();
            Assert.Equal("1.15", json["remote_version"].ToString());
            // need_update is read as an integer, so the JSON may hold it as a number.
            Assert.Equal(0, json["need_update"].ToObject<int>());
        }

        [Fact]
        public void ResourceDataBehindAClientLink()
        {
            // The client link carries gameID and id as query parameters; a path with no data
            // behind it is expected to give null.
            JObject json = MCDownloadWeb.GetResourceJsonData("http://www.launcher-home.example/api/resource/client.json?gameID=6&id=1");
            Assert.Equal(0, json["status"].ToObject<int>());
            Assert.Equal("Stub Client 1.8.9", json["data"]["name"].ToString());
            Assert.Null(MCDownloadWeb.GetResourceJsonData("http://www.launcher-home.example/api/resource/none.json"));
        }

        [Fact]
        public void DownloadCreatesTheMissingFolder()
        {
            // The folder is not created beforehand, so the download itself must create both it and
            // the shaderpacks subfolder.
            string dir = Path.Combine(Path.GetTempPath(), "ralnorio-down-" + Guid.NewGuid().ToString("N"));
            string target = Path.Combine(dir, "shaderpacks", "StubPack.zip");
            try
            {
                Assert.Equal(DownloadReturn.OK, MCHttpRequest.DownloadBase("http://test.download.examplewww.launcher-home.example/files/respack/StubPack.zip", target, null, null));
                // The downloaded bytes are compared with the file the server reads from
                // data/<host>/<path>, which proves the response body is saved unchanged.
                Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "www.launcher-home.example", "files", "respack", "StubPack.zip")), File.ReadAllBytes(target));
            }
            finally
            {
                // This delete works only if the download created the folder, so a failed download
                // also fails the test here.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DownloadedClientPackageUnpacksToAReadableClient()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ralnorio-client-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string zip = Path.Combine(dir, "StubClient-1.8.9.zip");
                Assert.Equal(DownloadReturn.OK, MCHttpRequest.DownloadBase("http://www.launcher-home.example/files/client/StubClient-1.8.9.zip", zip, null, null));

                // The package is expected to hold a .minecraft/versions/StubClient folder, which
                // the client reader then parses.
                Assert.True(Zip.UnZipAll(zip, dir));

                MCGAMECLIENT client = new GetGameClientData(Path.Combine(dir, ".minecraft", "versions", "StubClient")).GetGameClientMCStruct();
                // MinecraftId is expected to match the version folder name and RalnoRioId to come
                // from data inside the package.
                Assert.Equal("StubClient", client.MinecraftId);
                Assert.Equal("1", client.RalnoRioId);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
