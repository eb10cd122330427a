/*
 * Looks up clients in the shared SearchGame.m_mc_client_list and reads a numeric game version out
 * of a client's MinecraftId. ElfIdExist and JarFileExist scan the list in order and skip null
 * entries. They accept a client only while its MinecraftJsonFile still exists on disk, so stale
 * entries never match. GetGameVersion and GetGameVersionEx both cut MinecraftId at the first "-"
 * and test the rest with System.Version; one returns the text, the other the parsed Version.
 * GetCurrentDirectoryVersion uses GetGameVersionEx to pick a client under the working folder that
 * matches a requested version and Forge requirement.
 */
namespace RalnoRio {
    namespace MCClient {
        internal class FindClientInfo {

            public static bool ElfIdExist(string _http_elf_id) {
                for (int i = 0; (i < global::Base.SearchGame.m_mc_client_list.Count); i++) {
                    if ((global::Base.SearchGame.m_mc_client_list[i] != null)) {
                        global::Base.MCGAMECLIENT mc_client = (global::Base.MCGAMECLIENT)global::Base.SearchGame.m_mc_client_list[i];
                        // RalnoRioId must equal the given id exactly (ordinal, case-sensitive),
                        // and the first such client wins.
                        if (((mc_client.RalnoRioId == _http_elf_id)
                                    && System.IO.File.Exists(mc_client.MinecraftJsonFile))) {
                            return true;
                        }
                    }
                }

                return false;
            }

            public static global::Base.MCGAMECLIENT JarFileExist(string _jar) {
                for (int i = 0; (i < global::Base.SearchGame.m_mc_client_list.Count); i++) {
                    if ((global::Base.SearchGame.m_mc_client_list[i] != null)) {
                        global::Base.MCGAMECLIENT mc_client = (global::Base.MCGAMECLIENT)global::Base.SearchGame.m_mc_client_list[i];
                        // The jar path must match character for character, so the same file
                        // spelled another way is not found.
                        if (((mc_client.MinecraftJarFile == _jar)
                                    && System.IO.File.Exists(mc_client.MinecraftJsonFile))) {
                            return mc_client;
                        }
                    }
                }

                return null;
            }

            public static string GetGameVersion(global::Base.MCGAMECLIENT _game) {
                if (((_game == null)
                            || (_game.MinecraftId == ""))) {
                    return "";
                }

                string version_str = _game.MinecraftId;
                // "1.7.10-Forge10.13.4.1614" becomes "1.7.10", while "1.8" has no dash and stays
                // as it is.
                if ((version_str.IndexOf("-") != -1)) {
                    // '如果有- 那么取-前面的字符串
                    version_str = version_str.Substring(0, version_str.IndexOf("-"));
                }

                try {
                    // The parse only validates the text. "1.7.10" passes, but "b1.7.3" fails, and
                    // so does a lone "1" because Version needs at least a major and a minor
                    // number; both give "".
                    System.Version version = new System.Version(version_str);
                }
                catch (System.Exception ex) {
                    return "";
                }

                // The cut string is returned as written, not the Version's normalised form.
                return version_str;
            }

            public static System.Version GetGameVersionEx(global::Base.MCGAMECLIENT _game) {
                if (((_game == null)
                            || (_game.MinecraftId == ""))) {
                    return null;
                }

                string version_str = _game.MinecraftId;
                if ((version_str.IndexOf("-") != -1)) {
                    // '如果有- 那么取-前面的字符串
                    version_str = version_str.Substring(0, version_str.IndexOf("-"));
                }

                // Same rules as GetGameVersion, but a missing or unparsable version gives null
                // instead of "".
                System.Version version = null;
                try {
                    version = new System.Version(version_str);
                }
                catch (System.Exception ex) {
                    return null;
                }

                return version;
            }

            public static global::Base.MCGAMECLIENT GetCurrentDirectoryVersion(string _version, string _type) {
                try {
                    for (int i = 0; (i < global::Base.SearchGame.m_mc_client_list.Count); i++) {
                        global::Base.MCGAMECLIENT mc_client = (global::Base.MCGAMECLIENT)global::Base.SearchGame.m_mc_client_list[i];
                        // The client's MinecraftPath must contain the current directory's full
                        // path as a substring, so only clients inside the working folder are
                        // considered.
                        if (((mc_client != null)
                                    && (mc_client.MinecraftPath.IndexOf(System.IO.Directory.GetCurrentDirectory()) != -1))) {
                            System.Version game_version = GetGameVersionEx(mc_client);
                            // _version is parsed for each candidate. An unparsable _version
                            // throws, and the outer catch turns that into null.
                            System.Version mc_version = new System.Version(_version);
                            // CompareTo is 0 only when every field matches. Version "1.8" has
                            // build -1, so it does not equal "1.8.0". The IndexOf test below still
                            // matches, because "1.8.0" contains "1.8".
                            int code = ((game_version != null) ? game_version.CompareTo(mc_version) : -1);
                            // Only these two _type strings select anything. Any other value
                            // matches no client, and the method returns null after the loop.
                            if (((_type == "需要Forge版本Mod")
                                        && (mc_client.MinecraftForge && (game_version != null)))) {
                                if ((code == 0) || (_version.IndexOf(game_version.ToString()) != -1)) {
                                    return mc_client;
                                }
                            }

                            if ((_type == "不需要Forge")
                                        && ((mc_client.MinecraftForge == false) && (game_version != null))) {
                                if ((code == 0) || (_version.IndexOf(game_version.ToString()) != -1)) {
                                    return mc_client;
                                }
                            }
                        }
                    }

                    return null;
                }
                catch (System.Exception ex) {
                    return null;
                }
            }
        }
    }
}
