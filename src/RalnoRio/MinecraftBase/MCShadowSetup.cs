/*
 * Sets up shader support for a client. Setup reads the client's version and checks its Forge flag,
 * then queues the mod named in idMods for that version plus a shader pack download. The checks run
 * in order: an unreadable version gives VersionNull before a non-Forge client gives ForgeError.
 * Only a Forge client with a listed version reaches OK.
 */
namespace RalnoRio {
    namespace MinecraftBase {
        internal class MCShadowSetup {
            /// <summary>
            /// Maps the exact version text from GetGameVersion to the mod id handed to
            /// AddCenterWithModIdNum. It is filled once by the static constructor.
            /// </summary>
            public static readonly System.Collections.Generic.Dictionary<string, string> idMods;

            public static MCShadowSetup.ShadowSetupResult Setup(global::Base.MCGAMECLIENT _game) {
                string mc_version = RalnoRio.MCClient.FindClientInfo.GetGameVersion(_game);
                if (string.IsNullOrEmpty(mc_version)) {
                    return MCShadowSetup.ShadowSetupResult.VersionNull;
                }

                if ((_game.MinecraftForge == false)) {
                    return MCShadowSetup.ShadowSetupResult.ForgeError;
                }

                // The lookup is exact: "1.7.10" is listed, but "1.7.9" or "1.8.9" gives
                // VersionError.
                if (idMods.ContainsKey(mc_version)) {
                    global::Base.MCDownloadMod.AddCenterWithModIdNum(_game, idMods[mc_version]);
                    // The returned download item is ignored. Setup returns OK once both requests
                    // are handed over, without waiting for either download.
                    AddShadowPackCenter(_game);
                }
                else {
                    return MCShadowSetup.ShadowSetupResult.VersionError;
                }

                return MCShadowSetup.ShadowSetupResult.OK;
            }

            public static UIThread.MAIN_DOWNLOAD_ITEM AddShadowPackCenter(global::Base.MCGAMECLIENT _game) {
                UIThread.MAIN_DOWNLOAD_ITEM down_item = new UIThread.MAIN_DOWNLOAD_ITEM() {
                    type = UIThread.DownloadType.ShadowPack,
                    game = _game,
                    showName = "OptiFine光照",
                    url = "https://downloads.example/cdn/resource/Shaders/LC_1.8.9.zip",
                    cachePath = (System.IO.Directory.GetCurrentDirectory() + ((@"\.minecraft\shaderpacks\" + System.IO.Path.GetFileName("https://downloads.example/cdn/resource/Shaders/LC_1.8.9.zip"))))
                };
                UIThread.MainUIDownload.AddDownloadItem(down_item);
                return down_item;
            }

            static MCShadowSetup() {
                idMods = new System.Collections.Generic.Dictionary<string, string>() {
                        {
                            "1.8",
                            "optifine"},
                        {
                            "1.7.10",
                            "optifine"},
                        {
                            "1.7.2",
                            "optifinehdu"},
                        {
                            "1.6.4",
                            "optifinehdu"},
                        {
                            "1.5.2",
                            "optifinehdu"},
                        {
                            "1.4.7",
                            "optifinehdu"}};
            }

            /// <summary>
            /// The outcome of Setup: 0 means both downloads were requested, and each other value
            /// names the check that stopped it.
            /// </summary>
            public enum ShadowSetupResult {

                OK = 0,

                VersionNull = 1,

                VersionError = 2,

                ForgeError = 3,
            }
        }
    }
}
