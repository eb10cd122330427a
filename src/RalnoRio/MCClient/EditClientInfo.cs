/*
 * Edits a client's stored details. A rename goes to MinecraftName, to the main window's two client
 * combo boxes and to RalnoRioClient.json beside the jar. The resource-pack and mod counts are
 * refreshed from what CheckModCount finds in the client's folders.
 */
namespace RalnoRio {
    namespace MCClient {
        internal class EditClientInfo {

            public static void EditClienName(global::Base.MCGAMECLIENT _game, string _new_name) {
                _game.MinecraftName = _new_name;
                UIThread.MainUIThread.RunOnUIThread(new System.Action(() => {
                    // Clearing DisplayMemberPath and then setting it back makes both combo boxes
                    // re-read their item text, so the new MinecraftName shows without rebuilding
                    // the lists.
                    global::Base.MainWindow.thisFrm.comboBoxGameClient.DisplayMemberPath = "";
                    global::Base.MainWindow.thisFrm.comboBoxGameClientMods.DisplayMemberPath = "";
                    global::Base.MainWindow.thisFrm.comboBoxGameClient.DisplayMemberPath = "MinecraftName";
                    global::Base.MainWindow.thisFrm.comboBoxGameClientMods.DisplayMemberPath = "MinecraftName";
                }));
                // The name is written into RalnoRioClient.json in the client's jar folder. If
                // the file already exists it is loaded first, so any other keys in it are kept and
                // only ralnorio_name is replaced.
                string json_file = (_game.MinecraftJarPath + "\\RalnoRioClient.json");
                Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
                if (System.IO.File.Exists(json_file)) {
                    json = global::Base.EasyJson.GetJson(json_file);
                }

                json["ralnorio_name"] = _new_name;
                System.IO.File.WriteAllText((_game.MinecraftJarPath + "\\RalnoRioClient.json"), json.ToString());
            }

            public static void UpdataClientResPackCount(global::Base.MCGAMECLIENT _game) {
                // Resource packs are counted with the same CheckModCount helper as mods, in the
                // resourcepacks folder under the run path rather than the mod path.
                _game.MinecraftResPackCount = global::Base.GetGameClientData.CheckModCount((_game.MinecraftRunPath + "\\resourcepacks"));
            }

            public static void UpdataClientModCount(global::Base.MCGAMECLIENT _game) {
                _game.MinecraftModCount = global::Base.GetGameClientData.CheckModCount(_game.MinecraftModPath);
            }
        }
    }
}
