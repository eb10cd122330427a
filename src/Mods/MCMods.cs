/*
 * Finds mod files in an enabled and a disabled folder, reads metadata from inside each archive and
 * keeps the latest scan in a static array that all instances share. GetAllMods lists the files and
 * GetMCMod builds each entry from up to two JSON sources, with elf values taking precedence and
 * standard values filling gaps. Each new scan is compared by full path with the previous one to
 * report additions, and only then is the snapshot replaced. The static lookups search that
 * snapshot alone, so they return null until GetAllMods has run once.
 */
using System;
using System.IO;
using System.Collections;
using Base;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mods
{
    class MCMods
    {
        private MCGAMECLIENT m_game;
        private String enable_path;
        private String disable_path;
        /// <summary>
        /// Latest scan result, shared by every instance. It is null before the first GetAllMods
        /// call, and each later call replaces it wholesale.
        /// </summary>
        public static MCMOD[] m_now_mods;

        /// <summary>
        /// Linear search of the last scan for an exact, case-sensitive Mod_Name match. When names
        /// repeat, the first match wins.
        /// </summary>
        public static MCMOD GetModFromModName(string _mod_name)
        {
            if (m_now_mods == null || m_now_mods.Length == 0)
                return null;

            foreach (var mod in m_now_mods)
            {
                if (mod.Mod_Name == _mod_name)
                    return mod;
            }
            return null;
        }

        /// <summary>
        /// Compares against Mod_NumId, which GetModFileElfJson fills from the "id" field, not
        /// against Mod_ElfId.
        /// </summary>
        public static MCMOD GetModFromModElfId(string _mod_id)
        {
            if (m_now_mods == null || m_now_mods.Length == 0)
                return null;

            foreach (var mod in m_now_mods)
            {
                if (mod.Mod_NumId == _mod_id)
                    return mod;
            }
            return null;
        }

        /// <summary>
        /// The base folder is chosen once, here: MinecraftJarPath when the game is independent,
        /// MinecraftPath otherwise. Later changes to the game object don't move these paths.
        /// </summary>
        public MCMods(MCGAMECLIENT _game)
        {
            m_game = _game;
            enable_path = m_game.MinecraftPath + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + ""; ;
            disable_path = m_game.MinecraftPath + "ralnorio" + "modsdis";
            if (m_game.MinecraftIndependent)
            {
                enable_path = m_game.MinecraftJarPath + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + ""; ;
                disable_path = m_game.MinecraftJarPath + "ralnorio" + "modsdis";
            }
        }

        /// <summary>
        /// Results come in a fixed order: enabled zip, elf and jar files, then disabled elf, zip
        /// and jar files. The disabled folder is read only when the enabled folder exists.
        /// </summary>
        public MCMOD[] GetAllMods(out MCMOD[] _new_mod)
        {
            String mods_path = enable_path; String mods_dis = disable_path;
            ArrayList mcmod = new ArrayList();

            if (Directory.Exists(mods_path))
            {
                string[] zipFiles = Directory.GetFiles(mods_path, "*.zip");
                foreach (string file in zipFiles)
                {
                    MCMOD mod = GetMCMod(file);
                    // GetMCMod gives null only when the file no longer exists, for example when it
                    // is removed between listing and reading.
                    if (mod != null)
                    {
                        mod.Mod_Enable = true;
                        mcmod.Add(mod);
                    }
                }

                string[] elfFiles = Directory.GetFiles(mods_path, "*.elf");
                foreach (string file in elfFiles)
                {
                    MCMOD mod = GetMCMod(file);
                    if (mod != null)
                    {
                        mod.Mod_Enable = true;
                        mcmod.Add(mod);
                    }
                }

                string[] jarFiles = Directory.GetFiles(mods_path, "*.jar");
                foreach (string file in jarFiles)
                {
                    MCMOD mod = GetMCMod(file);
                    if (mod != null)
                    {
                        mod.Mod_Enable = true;
                        mcmod.Add(mod);
                    }
                }

                if (Directory.Exists(mods_dis))
                {
                    string[] disabledElfFiles = Directory.GetFiles(mods_dis, "*.elf");
                    foreach (string file in disabledElfFiles)
                    {
                        MCMOD mod = GetMCMod(file);
                        if (mod != null)
                        {
                            mod.Mod_Enable = false;
                            mcmod.Add(mod);
                        }
                    }

                    string[] disabledZipFiles = Directory.GetFiles(mods_dis, "*.zip");
                    foreach (string file in disabledZipFiles)
                    {
                        MCMOD mod = GetMCMod(file);
                        if (mod != null)
                        {
                            mod.Mod_Enable = false;
                            mcmod.Add(mod);
                        }
                    }

                    string[] disabledJarFiles = Directory.GetFiles(mods_dis, "*.jar");
                    foreach (string file in disabledJarFiles)
                    {
                        MCMOD mod = GetMCMod(file);
                        if (mod != null)
                        {
                            mod.Mod_Enable = false;
                            mcmod.Add(mod);
                        }
                    }
                }
            }

            // This must run before m_now_mods is replaced below, because GetNewMods compares
            // against the previous snapshot. Example: an old scan {a.jar} and a new scan {a.jar,
            // b.jar} give _new_mod = {b.jar}. The first scan gives null, and removed files are
            // never reported.
            if (m_now_mods != null && m_now_mods.Length != 0)
                _new_mod = GetNewMods((MCMOD[])mcmod.ToArray(typeof(MCMOD)));
            else
                _new_mod = null;

            m_now_mods = (MCMOD[])mcmod.ToArray(typeof(MCMOD));

            return m_now_mods;
        }


        /// <summary>
        /// Returns the entries of _mods whose full path is absent from m_now_mods. It reads the
        /// static snapshot directly, so it needs a completed earlier scan.
        /// </summary>
        public MCMOD[] GetNewMods(MCMOD[] _mods)
        {
            ArrayList lists = new ArrayList();

            foreach (var mod in _mods)
            {
                if (ModIsExist(m_now_mods, mod) == false)
                    lists.Add(mod);
            }

            return (MCMOD[])lists.ToArray(typeof(MCMOD));
        }


        /// <summary>
        /// Matches by exact Mod_FullPath string only, so the same file written as a different path
        /// string counts as a different mod.
        /// </summary>
        public bool ModIsExist(MCMOD[] _mods, MCMOD _mod)
        {
            foreach (var m in _mods)
            {
                if (m.Mod_FullPath == _mod.Mod_FullPath)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Reads the standard metadata inside the archive. Three layouts are accepted: a plain
        /// array, whose first element is used; or an object with formatVersion or modListVersion 2,
        /// which uses modList[0]. Metadata that can't be read gives null.
        /// </summary>
        public MCMOD GetModFileInfo(string _file)
        {
            if (File.Exists(_file))
            {
                string _json = Zip.GetZipFileModInfo(_file);
                if (string.IsNullOrEmpty(_json) == false)
                {
                    try
                    {
                        // The reader only peeks at the first token to choose between the object
                        // and array layouts; the text is then parsed again in full.
                        JsonReader reader = new JsonTextReader(new System.IO.StringReader(_json));
                        JObject info = new JObject();
                        // Read returns false when the text holds no token, and that case falls
                        // through to the final null.
                        if (reader.Read())
                        {
                            switch (reader.TokenType)
                            {
                                case JsonToken.StartObject:
                                    {
                                        JObject _json_modinfo = JObject.Parse(_json);
                                        // If neither version field equals 2, info stays the empty
                                        // JObject and every field below becomes an empty string,
                                        // so a non-null MCMOD still comes back.
                                        if (_json_modinfo.Property("formatVersion") != null && (int)_json_modinfo["formatVersion"].ToObject(typeof(int)) == 2)
                                        {
                                            info = (JObject)_json_modinfo["modList"][0];
                                        }

                                        if (_json_modinfo.Property("modListVersion") != null && (int)_json_modinfo["modListVersion"].ToObject(typeof(int)) == 2)
                                        {
                                            info = (JObject)_json_modinfo["modList"][0];
                                        }
                                    }
                                    break;
                                case JsonToken.StartArray:
                                    {
                                        // The cast fails if the first array element is not an object;
                                        // the catch below then returns null.
                                        info = (JObject)JArray.Parse(_json)[0];
                                    }
                                    break;
                            }

                            if (info.Property("comment") == null)
                            {
                                info.Property("comment");
                            }
                            // GetJsonObjectString turns absent keys into empty strings, never
                            // null, so these fields are empty rather than null when a key is
                            // absent.
                            MCMOD mdata = new MCMOD
                            {
                                Mod_Id = GetJsonObjectString(info, "modid"),
                                Mod_Url = GetJsonObjectString(info, "url"),
                                Mod_Ver = GetJsonObjectString(info, "version"),
                                Mod_Name = GetJsonObjectString(info, "name"),
                                Mod_MCVer = GetJsonObjectString(info, "mcversion"),
                                Mod_Description = GetJsonObjectString(info, "description"),
                            };

                            return mdata;
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }


        public MCMOD GetModFileElfJson(string _file)
        {
            if (File.Exists(_file))
            {
                // One archive reader is tried first, and SharpZip is used as a fallback when it
                // yields nothing; both look up the same entry name.
                string _json = Zip.GetZipFile(_file, "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "");

                if (string.IsNullOrEmpty(_json))
                {
                    _json = SharpZip.UnZipFile(_file, "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "");
                }

                if (string.IsNullOrEmpty(_json) == false)
                {
                    try
                    {
                        JsonReader reader = new JsonTextReader(new System.IO.StringReader(_json));
                        if (reader.Read())
                        {
                            // JObject.Parse throws on a top-level array, so only object-shaped
                            // metadata gives a result; the exception path returns null.
                            JObject info = JObject.Parse(_json);
                            
                            // show_name takes precedence, and name is used only when show_name is
                            // absent or empty.
                            string name = GetJsonObjectString(info, "show_name");
                            if(string.IsNullOrEmpty(name) )
                            {
                                name = GetJsonObjectString(info, "name");
                            }

                            // elf_id fills both Mod_Id and Mod_ElfId, while the separate "id"
                            // field goes to Mod_NumId, which GetModFromModElfId searches.
                            MCMOD mdata = new MCMOD
                            {
                                Mod_Id = GetJsonObjectString(info, "elf_id"),
                                Mod_ElfId = GetJsonObjectString(info, "elf_id"),
                                Mod_Url = GetJsonObjectString(info, "url"),
                                Mod_Ver = GetJsonObjectString(info, "version"),
                                Mod_NumId = GetJsonObjectString(info, "id"),
                                Mod_Name = name,
                                Mod_ElfMod = true,
                                Mod_MCVer = GetJsonObjectString(info, "mcversion"),
                                Mod_Description = GetJsonObjectString(info, "description"),
                            };
                            return mdata;
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Returns an entry for any existing file, even one with no readable metadata, and null for
        /// a missing file. Each returned entry gets the file's full path, its file name and both
        /// folder paths.
        /// </summary>
        public MCMOD GetMCMod(string _file)
        {
            MCMOD mod_info = GetModFileInfo(_file);
            MCMOD elf_info = GetModFileElfJson(_file);
            if (File.Exists(_file))
            {
                if (elf_info == null && mod_info == null)
                {
                    // Fallback when no metadata is readable: the name comes from the file name
                    // without its extension, so mods\foo-1.2.jar gives Mod_Name "foo-1.2". The
                    // metadata fields stay unset.
                    MCMOD mdata = new MCMOD
                    {
                        Mod_Name = Path.GetFileNameWithoutExtension(_file),
                        Mod_FullPath = _file,
                        Mod_FileName = Path.GetFileName(_file),
                        Mod_EnablePath = enable_path,
                        Mod_DisablePath = disable_path
                    };
                    return mdata;
                }
                else
                if (elf_info == null && mod_info != null)
                {
                    mod_info.Mod_FullPath = _file;
                    mod_info.Mod_FileName = Path.GetFileName(_file);
                    mod_info.Mod_EnablePath = enable_path;
                    mod_info.Mod_DisablePath = disable_path;
                    return mod_info;
                }
                else
                if (elf_info != null && mod_info == null)
                {
                    elf_info.Mod_FullPath = _file;
                    elf_info.Mod_FileName = Path.GetFileName(_file);
                    elf_info.Mod_EnablePath = enable_path;
                    elf_info.Mod_DisablePath = disable_path;
                    return elf_info;
                }
                else
                {
                    // When both sources are found, elf values win, and the standard metadata only
                    // fills fields that are left empty.
                    MCMOD mdata = MergedMCMOD(elf_info, mod_info);
                    mdata.Mod_FullPath = _file;
                    mdata.Mod_FileName = Path.GetFileName(_file);
                    mdata.Mod_EnablePath = enable_path;
                    mdata.Mod_DisablePath = disable_path;
                    return mdata;
                }
            }
            return null;
        }


        /// <summary>
        /// Changes and returns _elfmod itself. Only the six shared text fields are merged;
        /// Mod_ElfId, Mod_NumId and Mod_ElfMod keep the elf values.
        /// </summary>
        public MCMOD MergedMCMOD(MCMOD _elfmod, MCMOD _mod)
        {
            _elfmod.Mod_Id = SetStringNoNull(_elfmod.Mod_Id, _mod.Mod_Id);
            _elfmod.Mod_Name = SetStringNoNull(_elfmod.Mod_Name, _mod.Mod_Name);
            _elfmod.Mod_Description = SetStringNoNull(_elfmod.Mod_Description, _mod.Mod_Description);
            _elfmod.Mod_Ver = SetStringNoNull(_elfmod.Mod_Ver, _mod.Mod_Ver);
            _elfmod.Mod_MCVer = SetStringNoNull(_elfmod.Mod_MCVer, _mod.Mod_MCVer);
            _elfmod.Mod_Url = SetStringNoNull(_elfmod.Mod_Url, _mod.Mod_Url);

            return _elfmod;
        }


        /// <summary>
        /// Returns _str1 unless it is null or empty. Example: ("", "1.2") gives "1.2", ("1.0",
        /// "1.2") gives "1.0", and two empty strings give the second.
        /// </summary>
        public string SetStringNoNull(string _str1, string _str2)
        {
            if (string.IsNullOrEmpty(_str1))
                return _str2;
            return _str1;
        }


        /// <summary>
        /// Returns "" when the key is absent. JToken.ToString gives the raw text of a plain string
        /// value and indented JSON for nested values; removing Environment.NewLine puts the latter
        /// on one line.
        /// </summary>
        public string GetJsonObjectString(JObject _json, string _key)
        {
            if (_json.Property(_key) != null)
                return _json[_key].ToString().Replace(Environment.NewLine, "");

            return "";
        }
    }
}
