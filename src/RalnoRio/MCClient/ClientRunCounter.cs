/*
 * Keeps a run count per game client, both in memory and in client-run-counter.json under the app
 * data folder. Each client is keyed by the string HashSHA1 returns for the bytes of its jar file
 * path, using the system default encoding. The count therefore follows the path, not the jar's
 * contents. AddCount raises the count, rewrites the whole file through Save, then has the main
 * window re-sort its client list on the UI thread. GetCount reads the count back and gives 0 for
 * an unseen client. Load must run before any AddCount, or the next Save overwrites the file with
 * only this session's counts.
 */
namespace RalnoRio {
    namespace MCClient {
        internal class ClientRunCounter {
            private static System.Collections.Generic.Dictionary<string, int> m_dic = new System.Collections.Generic.Dictionary<string, int>();

            private static string m_config = (global::Base.App.AppDataPath + "\\client-run-counter.json");

            public static void AddCount(global::Base.MCGAMECLIENT _game) {
                string hash = MCHash.MCHashSHA1.HashSHA1(System.Text.Encoding.Default.GetBytes(_game.MinecraftJarFile));
                if (m_dic.ContainsKey(hash)) {
                    int count = m_dic[hash];
                    count = (count + 1);
                    m_dic[hash] = count;
                }
                else {
                    m_dic.Add(hash, 1);
                }

                // Every increment rewrites the file at once. A failed write is only logged, and
                // the in-memory count is kept.
                Save();
                UIThread.MainUIThread.RunOnUIThread(new System.Action(() => UIThread.MainUIThread.frmMain.UpdataClientListFromSort()));
            }

            public static void Save() {
                try {
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(m_dic);
                    System.IO.File.WriteAllText(m_config, json);
                }
                catch (System.Exception ex) {
                    global::Base.LogClass.WriteError(ex.ToString());
                }
            }

            public static void Load() {
                try {
                    if (System.IO.File.Exists(m_config)) {
                        string data = System.IO.File.ReadAllText(m_config);
                        // Replaces the dictionary outright. With no file, or when reading or
                        // parsing fails (the error is logged), the current dictionary stays.
                        m_dic = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, int>>(data);
                    }
                }
                catch (System.Exception ex) {
                    global::Base.LogClass.WriteError(ex.ToString());
                }
            }

            public static int GetCount(global::Base.MCGAMECLIENT _game) {
                string hash = MCHash.MCHashSHA1.HashSHA1(System.Text.Encoding.Default.GetBytes(_game.MinecraftJarFile));
                if (m_dic.ContainsKey(hash)) {
                    return m_dic[hash];
                }
                else {
                    return 0;
                }
            }
        }
    }
}
