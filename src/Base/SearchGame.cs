/*
 * Keeps one shared, process-wide ArrayList of MCGAMECLIENT records, saves it as JSON under
 * App.AppDataPath and fills it from disk scans. The scan methods walk the folders that
 * SpeedFindPath finds and build one record per version directory through GetGameClientData. They
 * pass the batch to CopyMinecraftToList, which skips jar files already listed, appends the rest
 * and calls Save. Load appends the saved records, LoadInit rebuilds each one from its jar path,
 * and GetAllMinecraft returns a filtered, deduplicated, sorted copy.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.IO;



namespace Base
{
    internal class SearchGame
    {
        /// <summary>
        /// All methods use this list. It may hold null entries, because LoadInit can store a null
        /// result, and every method here skips or tolerates them.
        /// </summary>
        public static ArrayList m_mc_client_list;

        static SearchGame()
        {
            m_mc_client_list = new ArrayList();
        }

        /// <summary>
        /// Builds a fresh list without changing the shared one. A record is kept only if its jar
        /// file name is non-empty, its JSON file exists on disk and no earlier kept record has the
        /// same MinecraftJarFile. The result is then sorted with ClientListCompareUseCount.
        /// </summary>
        public static MCGAMECLIENT[] GetAllMinecraft()
        {
            ArrayList list = new ArrayList();
            for (int i = 0; i < m_mc_client_list.Count; i++)
            {
                if (m_mc_client_list[i] != null)
                {
                    MCGAMECLIENT _client = (MCGAMECLIENT)m_mc_client_list[i];
                    if (!string.IsNullOrEmpty(_client.MinecraftJarFile) && File.Exists(_client.MinecraftJsonFile) && !CheckListContains(list, _client))
                        list.Add(_client);
                }
            }
            IComparer reverse = new ClientListCompareUseCount();
            list.Sort(reverse);
            return (MCGAMECLIENT[])list.ToArray(typeof(MCGAMECLIENT));
        }

        /// <summary>
        /// Removes only the first entry whose MinecraftJarPath equals _path exactly (ordinal
        /// comparison) and returns true at once, so the loop never goes on with shifted indexes.
        /// Save is not called, so the file keeps the entry until the next save.
        /// </summary>
        public static bool DeleteMinecraftAtList(string _path)
        {
            for (int i = 0; i < m_mc_client_list.Count; i++)
            {
                if (m_mc_client_list[i] != null)
                {
                    MCGAMECLIENT _client = (MCGAMECLIENT)m_mc_client_list[i];
                    if (!string.IsNullOrEmpty(_client.MinecraftJarPath) && _client.MinecraftJarPath == _path)
                    {
                        m_mc_client_list.RemoveAt(i);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each incoming client is checked by MinecraftJarFile against the entries already stored,
        /// before any of the batch is added. The accepted clients are appended in one AddRange,
        /// written out by Save and returned, so callers see only what was new.
        /// </summary>
        public static ArrayList CopyMinecraftToList(MCGAMECLIENT[] _mc_client)
        {
            ArrayList _add_list = new ArrayList();
            for (int i = 0; i < _mc_client.Length; i++)
            {
                if (!CheckListContains(_mc_client[i]))
                    _add_list.Add(_mc_client[i]);
            }
            m_mc_client_list.AddRange(_add_list);
            Save();
            return _add_list;
        }

        public static void Save()
        {
            try
            {
                // Entries without a jar file name are left out of the JSON, so they are gone after
                // the next Load.
                ArrayList savelist = new ArrayList();
                for (int i = 0; i < m_mc_client_list.Count; i++)
                {
                    if (m_mc_client_list[i] != null && !string.IsNullOrEmpty(((MCGAMECLIENT)m_mc_client_list[i]).MinecraftJarFile))
                    {
                        savelist.Add(m_mc_client_list[i]);
                    }
                }
                File.WriteAllText(App.AppDataPath + Processor.find_list_path, JsonConvert.SerializeObject(savelist));
            }
            catch (Exception ex)
            {
                // Any failure, such as an IO error while writing, is logged and swallowed. The
                // in-memory list is not affected.
                LogClass.WriteError(ex.ToString());
            }
        }

        public static void Load()
        {
            try
            {
                if (File.Exists(App.AppDataPath + Processor.find_list_path))
                {
                    // AddRange appends the stored records to whatever the list already holds
                    // rather than replacing it. A missing file leaves the list unchanged.
                    m_mc_client_list.AddRange(JsonConvert.DeserializeObject<MCGAMECLIENT[]>(File.ReadAllText(App.AppDataPath + Processor.find_list_path)));
                }
            }
            catch (Exception ex)
            {
                LogClass.WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// Replaces each entry that has a jar path with a record freshly read by GetGameClientData,
        /// which refreshes stale stored fields; the replacement may be null. An exception stops the
        /// loop, so entries before it are refreshed and later ones stay as loaded.
        /// </summary>
        public static void LoadInit()
        {
            try
            {
                for (int i = 0; i < m_mc_client_list.Count; i++)
                {
                    MCGAMECLIENT _client = (MCGAMECLIENT)m_mc_client_list[i];
                    if (_client != null)
                    {
                        if (_client.MinecraftJarPath != "" && _client.MinecraftJarPath != null)
                        {
                            GetGameClientData get_client_data = new GetGameClientData(_client.MinecraftJarPath);
                            m_mc_client_list[i] = get_client_data.GetGameClientMCStruct();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogClass.WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// Two records count as the same when their MinecraftJarFile strings are equal. A null
        /// argument is never reported as contained.
        /// </summary>
        public static bool CheckListContains(MCGAMECLIENT _mc_client)
        {
            if (_mc_client == null)
                return false;
            foreach (MCGAMECLIENT mc_client in m_mc_client_list)
            {
                if (mc_client != null && mc_client.MinecraftJarFile == _mc_client.MinecraftJarFile)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same test run against a caller's list; GetAllMinecraft uses it to drop duplicates from
        /// its result.
        /// </summary>
        public static bool CheckListContains(ArrayList _list, MCGAMECLIENT _mc_client)
        {
            if (_mc_client == null)
                return false;
            foreach (MCGAMECLIENT mc_client in _list)
            {
                if (mc_client != null && mc_client.MinecraftJarFile == _mc_client.MinecraftJarFile)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// _find_count and the returned array cover every non-null record found, including ones
        /// already listed, while CopyMinecraftToList adds only new jar files. For example, 3
        /// records found with 1 already stored gives a count of 3 but only 2 additions.
        /// </summary>
        public MCGAMECLIENT[] SearchAllClient(out int _find_count)
        {
            SpeedFindPath find_path = new SpeedFindPath(App.FirstDrive, Processor.Search.versions_path);
            find_path.Start(6);
            ArrayList path_list = find_path.GetPathFind();
            ArrayList found_clients = new ArrayList();
            int find_count = 0;
            foreach (string _found_path in path_list)
            {
                // Nothing here catches an exception from GetDirectories, so it reaches the caller.
                string[] _versions_path = Directory.GetDirectories(_found_path + Processor.Search.versions_path);
                foreach (string _version_path in _versions_path)
                {
                    GetGameClientData client_data = new GetGameClientData(_version_path);
                    MCGAMECLIENT _mc_client = client_data.GetGameClientMCStruct();
                    if (_mc_client != null)
                    {
                        find_count++;
                        found_clients.Add(_mc_client);
                    }
                }
            }
            CopyMinecraftToList((MCGAMECLIENT[])found_clients.ToArray(typeof(MCGAMECLIENT)));
            _find_count = find_count;
            return (MCGAMECLIENT[])found_clients.ToArray(typeof(MCGAMECLIENT));
        }

        /// <summary>
        /// Like SearchAllClient, but passes 5 and _path to Start. It returns only the records that
        /// CopyMinecraftToList actually added, so rescanning a known folder gives an empty array.
        /// </summary>
        public MCGAMECLIENT[] GetGameClientFromPath(string _path)
        {
            SpeedFindPath find_path = new SpeedFindPath(App.FirstDrive, Processor.Search.versions_path);
            find_path.Start(5, _path);
            ArrayList path_list = find_path.GetPathFind();
            ArrayList found_clients = new ArrayList();
            foreach (string _found_path in path_list)
            {
                string[] _versions_path = Directory.GetDirectories(_found_path + Processor.Search.versions_path);
                foreach (var _version_path in _versions_path)
                {
                    GetGameClientData client_data = new GetGameClientData(_version_path);
                    MCGAMECLIENT _mc_client = client_data.GetGameClientMCStruct();
                    if (_mc_client != null)
                        found_clients.Add(_mc_client);
                }
            }
            return (MCGAMECLIENT[])CopyMinecraftToList((MCGAMECLIENT[])found_clients.ToArray(typeof(MCGAMECLIENT))).ToArray(typeof(MCGAMECLIENT));
        }
    }
}
